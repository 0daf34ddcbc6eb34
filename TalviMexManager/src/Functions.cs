using System;

namespace TalviMex.Manager
{
	/// <summary>
	/// Описание функций и встроенных переменных.
	/// </summary>
	public class Functions
	{
		/// <summary>
		/// Конструктор <see cref="Functions"/> с параметрами по умолчанию.
		/// </summary>
		public Functions() { }
		/// <summary>
		/// символьное дифференцирование
		/// </summary>
		public const string Diff = "diff";
		/// <summary>
		/// график
		/// </summary>
		public const string Graph = "graph";
		/// <summary>
		/// Выражает формулу, как правильная сумма одночленов и возвращает её (развертывание выражения)
		/// </summary>
		public const string Expand = "expand";
		/// <summary>
		/// Натуральный логарифм
		/// </summary>
		public const string Ln = "ln";
		/// <summary>
		/// гиперболический синус
		/// </summary>
		public const string Sh = "sh";
		/// <summary>
		/// гиперболический косинус
		/// </summary>
		public const string Ch = "ch";
		/// <summary>
		/// гиперболический тангенс
		/// </summary>
		public const string Th = "th";
		/// <summary>
		/// гиперболический котангенс
		/// </summary>
		public const string Cth = "cth";
		/// <summary>
		/// гиперболический секанс
		/// </summary>
		public const string Sech = "sech";
		/// <summary>
		/// гиперболический косеканс
		/// </summary>
		public const string CosecH = "cosech";
		/// <summary>
		/// обратный гиперболический синус
		/// </summary>
		public const string Arsh = "arsh";
		/// <summary>
		/// обратный гиперболический косинус
		/// </summary>
		public const string Arch = "arch";
		/// <summary>
		/// обратный гиперболический тангенс
		/// </summary>
		public const string Arth = "arth";
		/// <summary>
		/// обратный гиперболический котангенс
		/// </summary>
		public const string Arcth = "arcth";
		/// <summary>
		/// знак аргумента
		/// </summary>
		public const string Sign = "sign";
		/// <summary>
		/// обратный синус
		/// </summary>
		public const string Arcsin = "arcsin";
		/// <summary>
		/// обратный косинус
		/// </summary>
		public const string Arccos = "arccos";
		/// <summary>
		/// обратный тангенс
		/// </summary>
		public const string Arctg = "arctg";
		/// <summary>
		/// обратный котангенс
		/// </summary>
		public const string Arcctg = "arcctg";
		/// <summary>
		/// синус
		/// </summary>
		public const string Sin = "sin";
		/// <summary>
		/// косинус
		/// </summary>
		public const string Cos = "cos";
		/// <summary>
		/// тангенс
		/// </summary>
		public const string Tg = "tg";
		/// <summary>
		/// котангенс
		/// </summary>
		public const string Ctg = "ctg";
		/// <summary>
		/// секанс
		/// </summary>
		public const string Sec = "sec";
		/// <summary>
		/// косеканс
		/// </summary>
		public const string Cosec = "cosec";
		/// <summary>
		/// десятичный логарифм
		/// </summary>
		public const string Lg = "lg";
		/// <summary>
		/// логарифмическая функция
		/// </summary>
		public const string Log = "log";
		/// <summary>
		/// процентное выражения аргумента
		/// </summary>
		public const string Perc = "perc";
		/// <summary>
		/// квадратный корень
		/// </summary>
		public const string Sqrt = "sqrt";
		/// <summary>
		/// корень степени N
		/// </summary>
		public const string Nthroot = "nthroot";
		/// <summary>
		/// след матрицы
		/// </summary>
		public const string Tr = "tr";
		/// <summary>
		/// абсолютная величина аргумента
		/// </summary>
		public const string Abs = "abs";
		/// <summary>
		/// определитель матрицы
		/// </summary>
		public const string Det = "det";
		/// <summary>
		/// ранг матрицы
		/// </summary>
		public const string Rank = "rank";
		/// <summary>
		/// матрица обратная матрице
		/// </summary>
		public const string Invert = "invert";
		/// <summary>
		/// транспонирование матрицы
		/// </summary>
		public const string Transpose = "transpose";
		/// <summary>
		/// аргумент комплексного числа
		/// </summary>
		public const string Arg = "arg";
		/// <summary>
		/// Vminor
		/// </summary>
		public const string Vminor = "vminor";
		/// <summary>
		/// минор матрицы
		/// </summary>
		public const string Minor = "minor";
		/// <summary>
		/// алгебраическое дополнение
		/// </summary>
		public const string Alg = "alg";
		/// <summary>
		/// формат записи матрицы со скобяточками
		/// </summary>
		public const string Mat = "mat";
		/// <summary>
		/// система уравнений
		/// </summary>
		public const string Sys = "sys";
		/// <summary>
		/// обратный секанс
		/// </summary>
		public const string Arcsec = "arcsec";
		/// <summary>
		/// обратный косеканс
		/// </summary>
		public const string Arccosec = "arccosec";
		/// <summary>
		/// округление до целого числа
		/// </summary>
		public const string Int = "int";
		/// <summary>
		/// преобразование выражения аргумента в выражение с типом text
		/// </summary>
		public const string A2t = "a2t";
		/// <summary>
		/// вывод строки матрицы
		/// </summary>
		public const string Row = "row";
		/// <summary>
		/// вывод столбца матрицы
		/// </summary>
		public const string Col = "col";
		/// <summary>
		/// вывод элемента матрицы
		/// </summary>
		public const string El = "el";
		/// <summary>
		/// количество строк матрицы
		/// </summary>
		public const string Rows = "rows";
		/// <summary>
		/// количество столбцов матрицы
		/// </summary>
		public const string Cols = "cols";
		/// <summary>
		/// перевод координат из прямоугольных координат в полярные
		/// </summary>
		public const string Xy2pol = "xy2pol";
		/// <summary>
		/// перевод координат из полярных в прямоугольные координаты
		/// </summary>
		public const string Pol2xy = "pol2xy";
		/// <summary>
		/// сумма
		/// </summary>
		public const string Sum = "sum";
		/// <summary>
		/// произведение всех аргументов
		/// </summary>
		public const string Product = "product";
		/// <summary>
		/// действительная часть комплексного числа
		/// </summary>
		public const string Re = "re";
		/// <summary>
		/// мнимая часть комплексного числа
		/// </summary>
		public const string Im = "im";
		/// <summary>
		/// корни полинома
		/// </summary>
		public const string Polyroots = "polyroots";
		/// <summary>
		/// экспонента
		/// </summary>
		public const string Exp = "exp";
		/// <summary>
		/// максимум из присланных аргументов
		/// </summary>
		public const string Max = "max";
		/// <summary>
		/// минимум из присланных аргументов
		/// </summary>
		public const string Min = "min";
		/// <summary>
		/// подматрица (минор) матрицы
		/// </summary>
		public const string Submatrix = "submatrix";
		/// <summary>
		/// собственные числа квадратной матрицы
		/// </summary>
		public const string Eigenvals = "eigenvals";
		/// <summary>
		/// округление до целого
		/// </summary>
		public const string Trunc = "trunc";
		/// <summary>
		/// математическое округление числа до целого
		/// </summary>
		public const string Round = "round";
		/// <summary>
		/// остаток от деления двух чисел
		/// </summary>
		public const string Mod = "mod";
		/// <summary>
		/// генерация единичной матрицы
		/// </summary>
		public const string Identity = "identity";
		/// <summary>
		/// размер массива аргументов
		/// </summary>
		public const string Length = "length";
		/// <summary>
		/// логическое выражения "ЕСЛИ"
		/// </summary>
		public const string If = "if";
		/// <summary>
		/// случайное значение из диапазона от 0 до аргумента
		/// </summary>
		public const string Random = "random";
		/// <summary>
		/// нахождение корня уравнения
		/// </summary>
		public const string Solve = "solve";
		/// <summary>
		/// циклическое изменение выражения "С параметром"
		/// </summary>
		public const string For = "for";
		/// <summary>
		/// выбор из нескольких условий
		/// </summary>
		public const string Switch = "switch";
		/// <summary>
		/// циклическое выражения "Пока"
		/// </summary>
		public const string While = "while";
		/// <summary>
		/// вывод линии
		/// </summary>
		public const string Line = "line";
		/// <summary>
		/// создание матрицы
		/// </summary>
		public const string Matrix = "matrix";
		/// <summary>
		/// предел функции
		/// </summary>
		public const string Lim = "lim";
		/// <summary>
		/// запись в файл
		/// </summary>
		public const string WFile = "wfile";
		/// <summary>
		/// чтение из файла
		/// </summary>
		public const string RFile = "rfile";
		/// <summary>
		/// получение информации из файла (размер, дата, и т.д.)
		/// </summary>
		public const string DFile = "dfile";
		/// <summary>
		/// нахождение разницы между максимумом и минимумом массива аргументов
		/// </summary>
		public const string Range = "range";
		/// <summary>
		/// гамма-функция
		/// </summary>
		public const string Gamma = "gamma";
		/// <summary>
		/// числитель и знаменатель частного
		/// </summary>
		public const string Numden = "numden";
		/// <summary>
		/// объединение нескольких матриц одинакового размера в одну значением "вставка снизу"
		/// </summary>
		public const string Stack = "stack";
		/// <summary>
		/// матрица, заполненная нулями, кроме диагонали, на которой расположены числа аргумента
		/// </summary>
		public const string Diag = "diag";
		/// <summary>
		/// объединение нескольких матриц одинакового размера в одну значением "вставка справа"
		/// </summary>
		public const string Augment = "augment";
		/// <summary>
		/// получает выражение из текстового
		/// </summary>
		public const string Eval = "eval";
		/// <summary>
		/// линейная интерполяция
		/// </summary>
		public const string Linterp = "linterp";
		/// <summary>
		/// сплайновая интерполяция
		/// </summary>
		public const string Cinterp = "cinterp";
		/// <summary>
		/// линейная интерполяция для массива аргументов
		/// </summary>
		public const string Ainterp = "ainterp";
		/// <summary>
		/// бесконечная норма
		/// </summary>
		public const string NormI = "normi";
		/// <summary>
		/// норма 1
		/// </summary>
		public const string Norm1 = "norm1";
		/// <summary>
		/// евклидова норма
		/// </summary>
		public const string NormE = "norme";
		/// <summary>
		/// сортировка
		/// </summary>
		public const string Sort = "sort";
		/// <summary>
		/// сортировка строк
		/// </summary>
		public const string RSort = "rsort";
		/// <summary>
		/// сортировка столбцов
		/// </summary>
		public const string CSort = "csort";
		/// <summary>
		/// обратный порядок элементов
		/// </summary>
		public const string Reverse = "reverse";
		/// <summary>
		/// перевод угла из радиан в градусы
		/// </summary>
		public const string AngleToDegree = "angletodegree";
		/// <summary>
		/// перевод угла из градусов в радианы
		/// </summary>
		public const string AngleToRad = "angletorad";
		/// <summary>
		/// арктангенс y/x с учётом четверти
		/// </summary>
		public const string Atan2 = "atan2";
		/// <summary>
		/// биномиальный коэффициент
		/// </summary>
		public const string BinomialCoefficent = "binomialcoefficent";
		/// <summary>
		/// кубический корень
		/// </summary>
		public const string Cbrt = "cbrt";
		/// <summary>
		/// символы Кристоффеля
		/// </summary>
		public const string Christoffel = "christoffel";
		/// <summary>
		/// циркулянтная матрица вектора
		/// </summary>
		public const string Circul = "circul";
		/// <summary>
		/// вектор чисел от начального значения до конечного
		/// </summary>
		public const string Colon = "colon";
		/// <summary>
		/// столбец матрицы
		/// </summary>
		public const string Column = "column";
		/// <summary>
		/// комплексно сопряжённое число
		/// </summary>
		public const string Conj = "conj";
		/// <summary>
		/// комплексно сопряжённое число
		/// </summary>
		public const string Conjugate = "conjugate";
		/// <summary>
		/// свёртка двух векторов (произведение многочленов)
		/// </summary>
		public const string Conv = "conv";
		/// <summary>
		/// коэффициенты корреляции
		/// </summary>
		public const string Corrcoef = "corrcoef";
		/// <summary>
		/// ковариация
		/// </summary>
		public const string Cov = "cov";
		/// <summary>
		/// создание вектора из заданных элементов
		/// </summary>
		public const string CreateVector = "createvector";
		/// <summary>
		/// критические точки функции
		/// </summary>
		public const string Criticalpoints = "criticalpoints";
		/// <summary>
		/// векторное произведение двух векторов
		/// </summary>
		public const string Cross = "cross";
		/// <summary>
		/// эрмитово сопряжение матрицы
		/// </summary>
		public const string Ctransp = "ctransp";
		/// <summary>
		/// эрмитово сопряжение матрицы
		/// </summary>
		public const string Ctranspose = "ctranspose";
		/// <summary>
		/// интеграл Доусона
		/// </summary>
		public const string Dawson = "dawson";
		/// <summary>
		/// значение по умолчанию
		/// </summary>
		public const string Default = "default";
		/// <summary>
		/// перевод угла из радиан в градусы
		/// </summary>
		public const string Deg = "deg";
		/// <summary>
		/// определитель матрицы
		/// </summary>
		public const string Determinant = "determinant";
		/// <summary>
		/// интегральная показательная функция Ei
		/// </summary>
		public const string Ei = "ei";
		/// <summary>
		/// собственные значения и собственные векторы матрицы
		/// </summary>
		public const string Eig = "eig";
		/// <summary>
		/// e в степени x минус 1, точно для малых x
		/// </summary>
		public const string Expm1 = "expm1";
		/// <summary>
		/// единичная матрица заданного размера
		/// </summary>
		public const string Eye = "eye";
		/// <summary>
		/// факториал числа
		/// </summary>
		public const string Fact = "fact";
		/// <summary>
		/// факториал числа
		/// </summary>
		public const string Factorial = "factorial";
		/// <summary>
		/// выражение в виде кода на Фортране
		/// </summary>
		public const string Fortran = "fortran";
		/// <summary>
		/// построение фрактала
		/// </summary>
		public const string Fractal = "fractal";
		/// <summary>
		/// гамма-функция
		/// </summary>
		public const string GammaFunction = "gammafunction";
		/// <summary>
		/// наибольший общий делитель
		/// </summary>
		public const string Gcd = "gcd";
		/// <summary>
		/// расширенный наибольший общий делитель
		/// </summary>
		public const string Gcdex = "gcdex";
		/// <summary>
		/// градиент функции
		/// </summary>
		public const string Gradient = "gradient";
		/// <summary>
		/// матрица Гильберта заданного размера
		/// </summary>
		public const string Hilbertmat = "hilbertmat";
		/// <summary>
		/// мнимая часть комплексного числа
		/// </summary>
		public const string ImaginaryPart = "imaginarypart";
		/// <summary>
		/// определённый интеграл
		/// </summary>
		public const string Integral = "integral";
		/// <summary>
		/// неопределённый интеграл (первообразная)
		/// </summary>
		public const string Integrate = "integrate";
		/// <summary>
		/// интерполяция между заданными точками
		/// </summary>
		public const string Interpolate = "interpolate";
		/// <summary>
		/// обратная матрица Гильберта заданного размера
		/// </summary>
		public const string Invhilb = "invhilb";
		/// <summary>
		/// матрица, обратная матрице Гильберта
		/// </summary>
		public const string Invhilbertmat = "invhilbertmat";
		/// <summary>
		/// матрица Якоби вектор-функции
		/// </summary>
		public const string Jacobi = "jacobi";
		/// <summary>
		/// фрактал множество Жюлиа
		/// </summary>
		public const string Julia = "julia";
		/// <summary>
		/// фрактал снежинка Коха
		/// </summary>
		public const string Koch = "koch";
		/// <summary>
		/// W-функция Ламберта (произведение-логарифм)
		/// </summary>
		public const string Lambertw = "lambertw";
		/// <summary>
		/// выражение в виде LaTeX
		/// </summary>
		public const string Latex = "latex";
		/// <summary>
		/// двоичный логарифм
		/// </summary>
		public const string Lb = "lb";
		/// <summary>
		/// наименьшее общее кратное
		/// </summary>
		public const string Lcm = "lcm";
		/// <summary>
		/// вектор равноотстоящих значений
		/// </summary>
		public const string Linspace = "linspace";
		/// <summary>
		/// натуральный логарифм 1+x, точно для малых x
		/// </summary>
		public const string Ln1 = "ln1";
		/// <summary>
		/// десятичный логарифм
		/// </summary>
		public const string Log10 = "log10";
		/// <summary>
		/// двоичный логарифм
		/// </summary>
		public const string Log2 = "log2";
		/// <summary>
		/// вектор значений, равноотстоящих в логарифмическом масштабе
		/// </summary>
		public const string Logspace = "logspace";
		/// <summary>
		/// магический квадрат заданного размера
		/// </summary>
		public const string Magic = "magic";
		/// <summary>
		/// фрактал множество Мандельброта
		/// </summary>
		public const string Mandelbrot = "mandelbrot";
		/// <summary>
		/// применение функции к каждому элементу
		/// </summary>
		public const string Map = "map";
		/// <summary>
		/// применение функции к каждой строке матрицы
		/// </summary>
		public const string MapRow = "maprow";
		/// <summary>
		/// наибольшее из значений
		/// </summary>
		public const string Maximum = "maximum";
		/// <summary>
		/// среднее значение элементов
		/// </summary>
		public const string Mean = "mean";
		/// <summary>
		/// наименьшее из значений
		/// </summary>
		public const string Minimum = "minimum";
		/// <summary>
		/// норма вектора или матрицы
		/// </summary>
		public const string Norm = "norm";
		/// <summary>
		/// один шаг вычисления
		/// </summary>
		public const string OneStep = "onestep";
		/// <summary>
		/// построение графика функции
		/// </summary>
		public const string Plot = "plot";
		/// <summary>
		/// коэффициенты многочлена по его корням
		/// </summary>
		public const string Poly = "poly";
		/// <summary>
		/// корни производной многочлена
		/// </summary>
		public const string Polyderoot = "polyderoot";
		/// <summary>
		/// значение многочлена в точке
		/// </summary>
		public const string Polyval = "polyval";
		/// <summary>
		/// значение многочлена от матрицы
		/// </summary>
		public const string Polyvalm = "polyvalm";
		/// <summary>
		/// простые числа до заданного числа
		/// </summary>
		public const string Primes = "primes";
		/// <summary>
		/// произведение элементов или ряда
		/// </summary>
		public const string Prod = "prod";
		/// <summary>
		/// W-функция Ламберта (произведение-логарифм)
		/// </summary>
		public const string ProductLog = "productlog";
		/// <summary>
		/// перевод угла из градусов в радианы
		/// </summary>
		public const string Rad = "rad";
		/// <summary>
		/// действительная часть комплексного числа
		/// </summary>
		public const string RealPart = "realpart";
		/// <summary>
		/// ступенчатый вид матрицы
		/// </summary>
		public const string Ref = "ref";
		/// <summary>
		/// корень заданной степени
		/// </summary>
		public const string Root = "root";
		/// <summary>
		/// корни многочлена по его коэффициентам
		/// </summary>
		public const string Roots = "roots";
		/// <summary>
		/// поворот матрицы на 90 градусов
		/// </summary>
		public const string Rot90 = "rot90";
		/// <summary>
		/// приведённый ступенчатый вид матрицы
		/// </summary>
		public const string Rref = "rref";
		/// <summary>
		/// фрактал треугольник Серпинского
		/// </summary>
		public const string Sierpinsky = "sierpinsky";
		/// <summary>
		/// часть вектора или матрицы
		/// </summary>
		public const string Slice = "slice";
		/// <summary>
		/// решение обыкновенного дифференциального уравнения
		/// </summary>
		public const string Solveode = "solveode";
		/// <summary>
		/// спектр (все собственные значения) матрицы
		/// </summary>
		public const string Spec = "spec";
		/// <summary>
		/// спектральный радиус матрицы
		/// </summary>
		public const string Specrad = "specrad";
		/// <summary>
		/// ступенчатая функция
		/// </summary>
		public const string Step = "step";
		/// <summary>
		/// постоянные Стилтьеса
		/// </summary>
		public const string Stieltjes = "stieltjes";
		/// <summary>
		/// преобразование значения в строку
		/// </summary>
		public const string String = "string";
		/// <summary>
		/// сумма элементов или ряда
		/// </summary>
		public const string Summation = "summation";
		/// <summary>
		/// обмен числа строк и столбцов матрицы
		/// </summary>
		public const string Swapsize = "swapsize";
		/// <summary>
		/// разложение в ряд Тейлора
		/// </summary>
		public const string Taylor = "taylor";
		/// <summary>
		/// тестовая функция
		/// </summary>
		public const string Test = "test";
		/// <summary>
		/// полный дифференциал выражения
		/// </summary>
		public const string TotalDifferential = "totaldifferential";
		/// <summary>
		/// транспонирование матрицы
		/// </summary>
		public const string Transp = "transp";
		/// <summary>
		/// число пи
		/// </summary>
		public const string Pi = "π";
		/// <summary>
		/// значение числа пи
		/// </summary>
		public const string PiValue = "3.14159265358979323846";
		/// <summary>
		/// число e
		/// </summary>
		public const string Eu = "%e";
		/// <summary>
		/// значение числа e
		/// </summary>
		public const string EuValue = "2.71828182845904523536";
		/// <summary>
		/// мнимая единица
		/// </summary>
		public const string I = "%i";
		/// <summary>
		/// быстрое преобразование Фурье
		/// </summary>
		public const string FFT = "fft";
		/// <summary>
		/// решение системы линейных уравнений
		/// </summary>
		public const string Solvels = "solvels";
	}
}
