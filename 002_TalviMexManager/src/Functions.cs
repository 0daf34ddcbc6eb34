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
			// Names of the built-in functions that GlobalParams.BuiltInFunctions registers.
		public const string AngleToDegree = "angletodegree";
		public const string AngleToRad = "angletorad";
		public const string Atan2 = "atan2";
		public const string BinomialCoefficent = "binomialcoefficent";
		public const string Cbrt = "cbrt";
		public const string Christoffel = "christoffel";
		public const string Circul = "circul";
		public const string Colon = "colon";
		public const string Column = "column";
		public const string Conj = "conj";
		public const string Conjugate = "conjugate";
		public const string Conv = "conv";
		public const string Corrcoef = "corrcoef";
		public const string Cov = "cov";
		public const string CreateVector = "createvector";
		public const string Criticalpoints = "criticalpoints";
		public const string Cross = "cross";
		public const string Ctransp = "ctransp";
		public const string Ctranspose = "ctranspose";
		public const string Dawson = "dawson";
		public const string Default = "default";
		public const string Deg = "deg";
		public const string Determinant = "determinant";
		public const string Ei = "ei";
		public const string Eig = "eig";
		public const string Expm1 = "expm1";
		public const string Eye = "eye";
		public const string Fact = "fact";
		public const string Factorial = "factorial";
		public const string Fortran = "fortran";
		public const string Fractal = "fractal";
		public const string GammaFunction = "gammafunction";
		public const string Gcd = "gcd";
		public const string Gcdex = "gcdex";
		public const string Gradient = "gradient";
		public const string Hilbertmat = "hilbertmat";
		public const string ImaginaryPart = "imaginarypart";
		public const string Integral = "integral";
		public const string Integrate = "integrate";
		public const string Interpolate = "interpolate";
		public const string Invhilb = "invhilb";
		public const string Invhilbertmat = "invhilbertmat";
		public const string Jacobi = "jacobi";
		public const string Julia = "julia";
		public const string Koch = "koch";
		public const string Lambertw = "lambertw";
		public const string Latex = "latex";
		public const string Lb = "lb";
		public const string Lcm = "lcm";
		public const string Linspace = "linspace";
		public const string Ln1 = "ln1";
		public const string Log10 = "log10";
		public const string Log2 = "log2";
		public const string Logspace = "logspace";
		public const string Magic = "magic";
		public const string Mandelbrot = "mandelbrot";
		public const string Map = "map";
		public const string MapRow = "maprow";
		public const string Maximum = "maximum";
		public const string Mean = "mean";
		public const string Minimum = "minimum";
		public const string Norm = "norm";
		public const string OneStep = "onestep";
		public const string Plot = "plot";
		public const string Poly = "poly";
		public const string Polyderoot = "polyderoot";
		public const string Polyval = "polyval";
		public const string Polyvalm = "polyvalm";
		public const string Primes = "primes";
		public const string Prod = "prod";
		public const string ProductLog = "productlog";
		public const string Rad = "rad";
		public const string RealPart = "realpart";
		public const string Ref = "ref";
		public const string Root = "root";
		public const string Roots = "roots";
		public const string Rot90 = "rot90";
		public const string Rref = "rref";
		public const string Sierpinsky = "sierpinsky";
		public const string Slice = "slice";
		public const string Solveode = "solveode";
		public const string Spec = "spec";
		public const string Specrad = "specrad";
		public const string Step = "step";
		public const string Stieltjes = "stieltjes";
		public const string String = "string";
		public const string Summation = "summation";
		public const string Swapsize = "swapsize";
		public const string Taylor = "taylor";
		public const string Test = "test";
		public const string TotalDifferential = "totaldifferential";
		public const string Transp = "transp";
		// Names 003 and 008 compare with operator and operand texts.
		public const string Plus = Operators.Composition, Minus = Operators.Substraction, PlusMinus = Operators.PlusMinus, MinusPlus = Operators.MinusPlus, Not = Operators.BooleanNot;
		public const string Multiplication = Operators.Multiplication, Mul = Operators.Multiplication, Division = Operators.Division, Div = Operators.Division, Power = Operators.Exponentiation, Pow = Operators.Exponentiation;
		public const string Equal = Operators.BooleanEqual, NotEqual = Operators.BooleanNotEqual, Greater = Operators.BooleanMore, Less = Operators.BooleanLess;
		public const string GreaterEq = Operators.BooleanMoreOrEqual, GreaterEqual = Operators.BooleanMoreOrEqual, LessEq = Operators.BooleanLessOrEqual, LessEqual = Operators.BooleanLessOrEqual;
		public const string And = Operators.BooleanAnd, Or = Operators.BooleanOr, Xor = Operators.BooleanXor, MultiplicationVector = Operators.VectorMultiplication;
		public const string Empty = Symbols.EmptyOperand, Inf = Symbols.Infinity, Pi = "π", PiValue = "3.14159265358979323846", Eu = "%e", EuValue = "2.71828182845904523536", I = "%i";
		public const string VMinor = Vminor, FFT = "fft", solvels = "solvels";
	}
}
