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
		private static string getFunction(int index) { return GlobalParams.BuiltInFunctions[index].Text; }
		/// <summary>
		/// символьное дифференцирование
		/// </summary>
		public static string Diff { get { return getFunction(0); } }
		/// <summary>
		/// график
		/// </summary>
		public static string Graph { get { return getFunction(1); } }
		/// <summary>
		/// Выражает формулу, как правильная сумма одночленов и возвращает её (развертывание выражения)
		/// </summary>
		public static string Expand { get { return getFunction(2); } }
		/// <summary>
		/// Натуральный логарифм
		/// </summary>
		public static string Ln { get { return getFunction(3); } }
		/// <summary>
		/// гиперболический синус
		/// </summary>
		public static string Sh { get { return getFunction(4); } }
		/// <summary>
		/// гиперболический косинус
		/// </summary>
		public static string Ch { get { return getFunction(5); } }
		/// <summary>
		/// гиперболический тангенс
		/// </summary>
		public static string Th { get { return getFunction(6); } }
		/// <summary>
		/// гиперболический котангенс
		/// </summary>
		public static string Cth { get { return getFunction(7); } }
		/// <summary>
		/// гиперболический секанс
		/// </summary>
		public static string Sech { get { return getFunction(8); } }
		/// <summary>
		/// гиперболический косеканс
		/// </summary>
		public static string CosecH { get { return getFunction(9); } }
		/// <summary>
		/// обратный гиперболический синус
		/// </summary>
		public static string Arsh { get { return getFunction(10); } }
		/// <summary>
		/// обратный гиперболический косинус
		/// </summary>
		public static string Arch { get { return getFunction(11); } }
		/// <summary>
		/// обратный гиперболический тангенс
		/// </summary>
		public static string Arth { get { return getFunction(12); } }
		/// <summary>
		/// обратный гиперболический котангенс
		/// </summary>
		public static string Arcth { get { return getFunction(13); } }
		/// <summary>
		/// знак аргумента
		/// </summary>
		public static string Sign { get { return getFunction(14); } }
		/// <summary>
		/// обратный синус
		/// </summary>
		public static string Arcsin { get { return getFunction(15); } }
		/// <summary>
		/// обратный косинус
		/// </summary>
		public static string Arccos { get { return getFunction(16); } }
		/// <summary>
		/// обратный тангенс
		/// </summary>
		public static string Arctg { get { return getFunction(17); } }
		/// <summary>
		/// обратный котангенс
		/// </summary>
		public static string Arcctg { get { return getFunction(18); } }
		/// <summary>
		/// синус
		/// </summary>
		public static string Sin { get { return getFunction(19); } }
		/// <summary>
		/// косинус
		/// </summary>
		public static string Cos { get { return getFunction(20); } }
		/// <summary>
		/// тангенс
		/// </summary>
		public static string Tg { get { return getFunction(21); } }
		/// <summary>
		/// котангенс
		/// </summary>
		public static string Ctg { get { return getFunction(22); } }
		/// <summary>
		/// секанс
		/// </summary>
		public static string Sec { get { return getFunction(23); } }
		/// <summary>
		/// косеканс
		/// </summary>
		public static string Cosec { get { return getFunction(24); } }
		/// <summary>
		/// десятичный логарифм
		/// </summary>
		public static string Lg { get { return getFunction(25); } }
		/// <summary>
		/// логарифмическая функция
		/// </summary>
		public static string Log { get { return getFunction(26); } }
		/// <summary>
		/// процентное выражения аргумента
		/// </summary>
		public static string Perc { get { return getFunction(27); } }
		/// <summary>
		/// квадратный корень
		/// </summary>
		public static string Sqrt { get { return getFunction(28); } }
		/// <summary>
		/// корень степени N
		/// </summary>
		public static string Nthroot { get { return getFunction(29); } }
		/// <summary>
		/// след матрицы
		/// </summary>
		public static string Tr { get { return getFunction(30); } }
		/// <summary>
		/// абсолютная величина аргумента
		/// </summary>
		public static string Abs { get { return getFunction(31); } }
		/// <summary>
		/// определитель матрицы
		/// </summary>
		public static string Det { get { return getFunction(32); } }
		/// <summary>
		/// ранг матрицы
		/// </summary>
		public static string Rank { get { return getFunction(33); } }
		/// <summary>
		/// матрица обратная матрице
		/// </summary>
		public static string Invert { get { return getFunction(34); } }
		/// <summary>
		/// транспонирование матрицы
		/// </summary>
		public static string Transpose { get { return getFunction(35); } }
		/// <summary>
		/// аргумент комплексного числа
		/// </summary>
		public static string Arg { get { return getFunction(36); } }
		/// <summary>
		/// Vminor
		/// </summary>
		public static string Vminor { get { return getFunction(37); } }
		/// <summary>
		/// минор матрицы
		/// </summary>
		public static string Minor { get { return getFunction(38); } }
		/// <summary>
		/// алгебраическое дополнение
		/// </summary>
		public static string Alg { get { return getFunction(39); } }
		/// <summary>
		/// формат записи матрицы со скобяточками
		/// </summary>
		public static string Mat { get { return getFunction(40); } }
		/// <summary>
		/// система уравнений
		/// </summary>
		public static string Sys { get { return getFunction(41); } }
		/// <summary>
		/// обратный секанс
		/// </summary>
		public static string Arcsec { get { return getFunction(42); } }
		/// <summary>
		/// обратный косеканс
		/// </summary>
		public static string Arccosec { get { return getFunction(43); } }
		/// <summary>
		/// округление до целого числа
		/// </summary>
		public static string Int { get { return getFunction(44); } }
		/// <summary>
		/// преобразование выражения аргумента в выражение с типом text
		/// </summary>
		public static string A2t { get { return getFunction(45); } }
		/// <summary>
		/// вывод строки матрицы
		/// </summary>
		public static string Row { get { return getFunction(46); } }
		/// <summary>
		/// вывод столбца матрицы
		/// </summary>
		public static string Col { get { return getFunction(47); } }
		/// <summary>
		/// вывод элемента матрицы
		/// </summary>
		public static string El { get { return getFunction(48); } }
		/// <summary>
		/// количество строк матрицы
		/// </summary>
		public static string Rows { get { return getFunction(50); } }
		/// <summary>
		/// количество столбцов матрицы
		/// </summary>
		public static string Cols { get { return getFunction(51); } }
		/// <summary>
		/// перевод координат из прямоугольных координат в полярные
		/// </summary>
		public static string Xy2pol { get { return getFunction(52); } }
		/// <summary>
		/// перевод координат из полярных в прямоугольные координаты
		/// </summary>
		public static string Pol2xy { get { return getFunction(53); } }
		/// <summary>
		/// сумма
		/// </summary>
		public static string Sum { get { return getFunction(54); } }
		/// <summary>
		/// произведение всех аргументов
		/// </summary>
		public static string Product { get { return getFunction(55); } }
		/// <summary>
		/// действительная часть комплексного числа
		/// </summary>
		public static string Re { get { return getFunction(56); } }
		/// <summary>
		/// мнимая часть комплексного числа
		/// </summary>
		public static string Im { get { return getFunction(57); } }
		/// <summary>
		/// корни полинома
		/// </summary>
		public static string Polyroots { get { return getFunction(58); } }
		/// <summary>
		/// экспонента
		/// </summary>
		public static string Exp { get { return getFunction(59); } }
		/// <summary>
		/// максимум из присланных аргументов
		/// </summary>
		public static string Max { get { return getFunction(60); } }
		/// <summary>
		/// минимум из присланных аргументов
		/// </summary>
		public static string Min { get { return getFunction(61); } }
		/// <summary>
		/// подматрица (минор) матрицы
		/// </summary>
		public static string Submatrix { get { return getFunction(62); } }
		/// <summary>
		/// собственные числа квадратной матрицы
		/// </summary>
		public static string Eigenvals { get { return getFunction(63); } }
		/// <summary>
		/// округление до целого
		/// </summary>
		public static string Trunc { get { return getFunction(64); } }
		/// <summary>
		/// математическое округление числа до целого
		/// </summary>
		public static string Round { get { return getFunction(65); } }
		/// <summary>
		/// остаток от деления двух чисел
		/// </summary>
		public static string Mod { get { return getFunction(66); } }
		/// <summary>
		/// генерация единичной матрицы
		/// </summary>
		public static string Identity { get { return getFunction(67); } }
		/// <summary>
		/// размер массива аргументов
		/// </summary>
		public static string Length { get { return getFunction(68); } }
		/// <summary>
		/// логическое выражения "ЕСЛИ"
		/// </summary>
		public static string If { get { return getFunction(69); } }
		/// <summary>
		/// случайное значение из диапазона от 0 до аргумента
		/// </summary>
		public static string Random { get { return getFunction(70); } }
		/// <summary>
		/// нахождение корня уравнения
		/// </summary>
		public static string Solve { get { return getFunction(71); } }
		/// <summary>
		/// циклическое изменение выражения "С параметром"
		/// </summary>
		public static string For { get { return getFunction(72); } }
		/// <summary>
		/// выбор из нескольких условий
		/// </summary>
		public static string Switch { get { return getFunction(73); } }
		/// <summary>
		/// циклическое выражения "Пока"
		/// </summary>
		public static string While { get { return getFunction(74); } }
		/// <summary>
		/// вывод линии
		/// </summary>
		public static string Line { get { return getFunction(75); } }
		/// <summary>
		/// создание матрицы
		/// </summary>
		public static string Matrix { get { return getFunction(76); } }
		/// <summary>
		/// предел функции
		/// </summary>
		public static string Lim { get { return getFunction(77); } }
		/// <summary>
		/// запись в файл
		/// </summary>
		public static string WFile { get { return getFunction(78); } }
		/// <summary>
		/// чтение из файла
		/// </summary>
		public static string RFile { get { return getFunction(79); } }
		/// <summary>
		/// получение информации из файла (размер, дата, и т.д.)
		/// </summary>
		public static string DFile { get { return getFunction(80); } }
		/// <summary>
		/// нахождение разницы между максимумом и минимумом массива аргументов
		/// </summary>
		public static string Range { get { return getFunction(81); } }
		/// <summary>
		/// гамма-функция
		/// </summary>
		public static string Gamma { get { return getFunction(82); } }
		/// <summary>
		/// числитель и знаменатель частного
		/// </summary>
		public static string Numden { get { return getFunction(83); } }
		/// <summary>
		/// объединение нескольких матриц одинакового размера в одну значением "вставка снизу"
		/// </summary>
		public static string Stack { get { return getFunction(84); } }
		/// <summary>
		/// матрица, заполненная нулями, кроме диагонали, на которой расположены числа аргумента
		/// </summary>
		public static string Diag { get { return getFunction(85); } }
		/// <summary>
		/// объединение нескольких матриц одинакового размера в одну значением "вставка справа"
		/// </summary>
		public static string Augment { get { return getFunction(86); } }
		/// <summary>
		/// получает выражение из текстового
		/// </summary>
		public static string Eval { get { return getFunction(87); } }
		/// <summary>
		/// линейная интерполяция
		/// </summary>
		public static string Linterp { get { return getFunction(88); } }
		/// <summary>
		/// сплайновая интерполяция
		/// </summary>
		public static string Cinterp { get { return getFunction(89); } }
		/// <summary>
		/// линейная интерполяция для массива аргументов
		/// </summary>
		public static string Ainterp { get { return getFunction(90); } }
		/// <summary>
		/// бесконечная норма
		/// </summary>
		public static string NormI { get { return getFunction(91); } }
		/// <summary>
		/// норма 1
		/// </summary>
		public static string Norm1 { get { return getFunction(92); } }
		/// <summary>
		/// евклидова норма
		/// </summary>
		public static string NormE { get { return getFunction(93); } }
		/// <summary>
		/// сортировка
		/// </summary>
		public static string Sort { get { return getFunction(94); } }
		/// <summary>
		/// сортировка строк
		/// </summary>
		public static string RSort { get { return getFunction(95); } }
		/// <summary>
		/// сортировка столбцов
		/// </summary>
		public static string CSort { get { return getFunction(96); } }
		/// <summary>
		/// обратный порядок элементов
		/// </summary>
		public static string Reverse { get { return getFunction(97); } }
	}
}
