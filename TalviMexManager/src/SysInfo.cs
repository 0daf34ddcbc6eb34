using System;
using System.Windows.Forms;
using System.IO;

namespace TalviMex.Manager
{
	/// <summary>Kind of arguments.</summary>
	public enum ArgumentSections
	{
		/// <summary>None.</summary>
		None = 0,

		/// <summary>Complex number.</summary>
		ComplexNumber = 1,
		/// <summary>Real number.</summary>
		RealNumber = 2,
		/// <summary>Imaginary number.</summary>
		ImaginaryNumber = 4,

		/// <summary>String or character.</summary>
		String = 8,

		/// <summary>Variable, immediate.</summary>
		Variable = 16,
		/// <summary>Unit, immediate.</summary>
		Unit = 32,

		/// <summary>Function name, immediate.</summary>
		Function = 64,

        /// <summary>Unreducible expression.</summary>
        Expression = 128,
		/// <summary>Symbolic expression.</summary>
		SymbolicExpression = 256,
		/// <summary>Numeric expression.</summary>
		NumericExpression = 512,

		/// <summary>Matrix.</summary>
		Matrix = 1024,
		/// <summary>Row vector.</summary>
		RowVector = 2048,
		/// <summary>Column vector.</summary>
		ColumnVector = 4096,

		/// <summary>Filename.</summary>
		FileName = 8192,

		/// <summary>Condition.</summary>
		Condition = 16384,
		/// <summary>Incerement.</summary>
		Increment = 32768,

        /// <summary>Action.</summary>
        Action = 65536,

		/// <summary>Delimiter.</summary>
		Delimiter = 131072,

		/// <summary>Any numerial value.</summary>
		Default = 262144, 

		/// <summary>Name.</summary>
		Name = 524288, 

		/// <summary>Date.</summary>
		Date = 1048576, 

		/// <summary>Monetary value.</summary>
		Currency = 2097152,
	}

	/// <summary>
	/// Defines whether answer is real, imaginary or complex.
	/// </summary>
	public enum AnswerType : int
	{
		/// <summary>Expression result consists of real and (or) imaginary parts.</summary>
		All = 0,
		/// <summary>Expression result consists of real part only.</summary>
		Real = 1,
		/// <summary>Expression result consists of imaginary part only.</summary>
		Imaginary = 2,
		/// <summary>Single.</summary>
		Single = 3,
		/// <summary>Standard.</summary>
		Standart = 4
	}

	/// <summary>
	/// Defines kind of fractions used for displaying results of evaluation (or in other similar cases).
	/// </summary>
	public enum FractionsType : int
	{
		/// <summary>Decimal mode (p/q) evaluates as float.</summary>
		Decimal = 0,
		/// <summary>Fraction mode (p/q) remains (p/q).</summary>
		Fraction = 1,
		/// <summary>Auto mode do fractions only if has no float part.</summary>
		Auto = 2,
		/// <summary>Undefined mode.</summary>
		Undefined = 3
	}

	/// <summary>
	/// System settings.
	/// </summary>
	public enum SysSettings : int
	{
		/// <summary>None.</summary>
		None = 0,
		/// <summary>Do not repeat settings.</summary>
		UnRepeatable = 1 
	}

	/// <summary>
	/// Kind of optimization
	/// </summary>
	public enum OptimizationType : byte
	{
		/// <summary>"None" kind, no optimization. Intended to be used for debugging purpose only.</summary>
		None = 0,
		/// <summary>Symbolic optimization - optimization of expression without/ignoring values of its variables.</summary>
		Symbolic = 1,
		/// <summary>"Numeric" optimization - optimization of expression accounting for values of its variables.</summary>
		Numeric = 2
	}

	/// <summary>
	/// Defines kind of mathematical function.
	/// </summary>
	public enum FunctionSections
	{
		/// <summary>Unknown kind of a function.</summary>
		Unknown = 0,
		/// <summary>Matrix or vector kind of a function.</summary>
		MatricesAndVectors = 1,
		/// <summary>A function that works with a complex number.</summary>
		ComplexNumbers = 2,
		/// <summary>Trigonometric kind of function.</summary>
		Trigonometric = 4,
		/// <summary>Hyperbolic.</summary>
		Hyperbolic = 8,
		/// <summary>Programming.</summary>
		Programming = 16,
		/// <summary>String.</summary>
		Strings = 32,
		/// <summary>File.</summary>
		Files = 64,
		/// <summary>Common functions.</summary>
		Common = 128,
		/// <summary>Analysis (a section of PriteLor's FunctionPickerForm).</summary>
		Analytic = 256,
		/// <summary>Statistics (a section of PriteLor's FunctionPickerForm).</summary>
		Statistic = 512,
	}

	/// <summary>
    /// Defines origin of the function.
    /// </summary>
    public enum TermOrigin : byte
    {
        /// <summary>Undefined</summary>
        Undefined = 0,

        /// <summary>Built-in.</summary>
        BuiltIn = 1,

        /// <summary>This one defined by plugins.</summary>
        Plugin = 2,

        /// <summary>User-defined.</summary>
        UserDefined = 3,

        /// <summary>A number or constant (Symbolic).</summary>
        Numeric = 4,

        /// <summary>Built by evaluation (Symbolic).</summary>
        Calculated = 5,

        /// <summary>Parsed function (Symbolic).</summary>
        Explicit = 6,

        /// <summary>Preferred first when sorting (Symbolic).</summary>
        Suggested = 7,

        /// <summary>Matrix (Symbolic).</summary>
        Other = 8
    }

    /// <summary>
    /// Defines kind of term.
    /// </summary>
    public enum TermType : byte
    {
        /// <summary>Operand</summary>
        Operand = 1,

        /// <summary>Operator</summary>
        Operator = 2,

        /// <summary>Function</summary>
        Function = 3,

        /// <summary>Bracket</summary>
        Bracket = 4,

        /// <summary>Name (Symbolic).</summary>
        Name = 5
    }
    
    /// <summary>Defines kind of operating system.</summary>
    public enum OSType : int
    {
        /// <summary>Not defined.</summary>
        NotDefined = 0,

        /// <summary>Windows.</summary>
        Windows = 1,

        /// <summary>Linux.</summary>
        Linux = 2
    }

    /// <summary>Defines kind of run-time platform for the application.</summary>
    public enum PlatformType : int
    {
        /// <summary>Not defined.</summary>
        NotDefined = 0,

        /// <summary>Full-featured - desktop PC platform</summary>
        PC = 1,

        /// <summary>Pocket PC platform.</summary>
        PPC = 2,

        /// <summary>Smartphone platform.</summary>
        Smartphone = 3,

        /// <summary>Handheld PC platform: wide, low screen (PriteLor).</summary>
        H_HPC = 4
    }

    /// <summary>Kind of mouse cursor a region asks the worksheet to show.</summary>
    public enum CursorType : int
    {
        /// <summary>Default arrow.</summary>
        Default = 0,
        /// <summary>Text insertion (I-beam).</summary>
        Insertion = 1,
        /// <summary>Diagonal resize.</summary>
        SizeNWSE = 2,
        /// <summary>Vertical resize.</summary>
        SizeNS = 3,
        /// <summary>Horizontal resize.</summary>
        SizeWE = 4
    }

	/// <summary>System codes for errors.</summary>
	public enum Errors : int
	{
		/// <summary>None.</summary>
		NoError = -1,
		/// <summary>Error while evaluating: found two operands in sequence in series of terms.</summary>
		EmptyElements = 0,
		/// <summary>Error while evaluating: found two operators in sequence in series of terms.</summary>
		EmptyOperators = 1,
		/// <summary>Error while evaluating: function variable is not defined.</summary>
		NotDefined = 2,
		/// <summary>Systems are not supported.</summary>
		SystemsNotSupported = 3,
		/// <summary>Error while evaluating: argument must a scalar.</summary>
		ArgumentMustBeScalar = 4 ,
		/// <summary>Error while evaluating: limits must be integer.</summary>
		LimitsMustBeInteger = 5,
		/// <summary>Error while evaluating: something can not be converted to something.</summary>
		TypeConversionError = 6 ,
		/// <summary>Error while evaluating: argument must not be zero.</summary>
		ArgumentCanNotBeZero = 7 ,
		/// <summary>Error while evaluating: no result was produced.</summary>
		NoResult = 8 ,
		/// <summary>General error.</summary>
		CriticalError = 9 ,
		/// <summary>Restoration started.</summary>
		RestorationStarted = 10 ,
		/// <summary>Error while evaluating: uncertainty.</summary>
		Uncertainty = 11 ,
		/// <summary>Error while evaluating: argument must be a positive integer.</summary>
		ArgumentMustBePositiveInteger = 12 ,
		/// <summary>Rounding coefficient error.</summary>
		RoundingCoefficientError = 13 ,
		/// <summary>Variable of integration is not specified.</summary>
		VariableOfIntegrationNotSpecified = 14 ,
		/// <summary>Error while evaluating: limits must be real.</summary>
		LimitsMustBeReal = 15 ,
		/// <summary>Solver has found no real roots.</summary>
		NoRealRoots = 16 ,
		/// <summary>Error while evaluating: inequalities are not supported.</summary>
		InequalitiesNotSupported = 17 ,
		/// <summary>File could not be found.</summary>
		CanNotFindFile = 18 ,
		/// <summary>Name can not start with a number.</summary>
        CanNotStartsWithNumber = 19 ,
		/// <summary>Control can not be displayed.</summary>
		ControlCanNotBeDisplayed = 20,
		/// <summary>Error while opening XMCD file.</summary>
		XMCDFileCanNotBeFullyParsed = 21 ,
		/// <summary>Error while evaluating: real part must be more than zero.</summary>
		RealPartMustBeMoreThanZero = 22 ,
		/// <summary>Expression can't be compiled to XMCD.</summary>
		XMCDFileCanNotBeFullySaved = 23 ,
		/// <summary>Error while evaluating: matrice's dimensionals do not fit.</summary>
		DimensionsDifferent = 24 ,
		/// <summary>Computation aborted by user.</summary>
		ProcessingInterruptedByUser = 25,
		/// <summary>Error while evaluating: argument must be a vector.</summary>
		ArgumentMustBeVector = 26 ,
		/// <summary>Resource file could not be loaded because it requires newer version of a TalviMex program.</summary>
		FileRequiresNewerProgram = 27,
		/// <summary>Resource file could not be loaded because it requires newer version of a TalviMex component.</summary>
		FileRequiresNewerPlugin = 28,
		/// <summary>Resource file could not be loaded because it requires a specific TalviMex component.</summary>
		FileRequiresForPlugin = 29,
		/// <summary>Resouce file was loaded, but some alert/warning occured.</summary>
		AlertsOccuredOnFileOpen = 30,
		/// <summary>Resource file was loaded in distorted manner.</summary>
		FileCanBeOpenedWithErrors = 31,
		/// <summary>TalviMex component could not be loaded.</summary>
		PluginCannotBeEnabled = 32,
		/// <summary>TalviMex component could not be loaded because it requires newer version of a TalviMex program.</summary>
		PluginRequiresNewerProgram = 33,
		/// <summary>TalviMex component could not be loaded because it requires newer version of a TalviMex component.</summary>
		PluginRequiresNewerPlugin = 34,
		/// <summary>TalviMex component could not be loaded because it requires a specific TalviMex component.</summary>
		PluginRequiresForPlugin = 35,
		/// <summary>TalviMex component was loaded, but some alert/warning occured.</summary>
		AlertsOccuredOnPluginOpen = 36,
		/// <summary>TalviMex component was loaded, but some error intercepted.</summary>
		PluginCanBeOpenedWithErrors = 37,
		/// <summary>Error while evaluating: specified not matching cloud  domain or IP address.</summary>
		WrongDomainOrIpSpecified = 38,
		/// <summary>Error while evaluating: user not registered in cloud service.</summary>
		WrongLoginNameSpecified = 39,
		/// <summary>Error while evaluating: wrong password used for cloud service.</summary>
		WrongPasswordSpecified = 40,
		/// <summary>Error while evaluating: Wrong session identificator used.</summary>
		WrongSessionIdSpecified = 41,
		/// <summary>Error while evaluation: functions with specified name was not found.</summary>
		FunctionNotDefined = 42,
		/// <summary>Error while evaluation: result is greater than allowed positive number.</summary>
		ResultIsAboveMaxAllowedPositiveNumber = 43,
		/// <summary>Error while evaluation: result is smaller than allowed negative number.</summary>
		ResultIsBelowMinAllowedNegativeNumber = 44,
		/// <summary>While evaluating: argument of function can only be string.</summary>
		ArgumentMustBeString = 45,
		/// <summary>Text to number conversionn is impossible.</summary>
		CanNotParseString = 46,
		/// <summary>Wrong arguments.</summary>
		WrongArguments = 47,
		/// <summary>Action could not be performed with text.</summary>
		ActionCouldNotBePerformedWithText = 48,
		/// <summary>Parse error: result is greater than allwed number for byte.</summary>
		ResultIsAboveMaxAllowedForByte = 49,
		/// <summary>Data errror: resource file has wrong format.</summary>
		FileHasWrongFormat = 50,
		/// <summary>Data error: resource file is empty.</summary>
		FileIsEmpty = 51, 
		/// <summary>Error while evaluating: result is above max allowed for integer while increment (++) performed.</summary>
		ResultIsAboveMaxAllowedWhenIncreasing = 52,
		/// <summary>Error while evaluating: result is below min allowed while decrement (--) performed.</summary>
		ResultIsBelowMinAllowedWhenDecreasing = 53,
		/// <summary>Parse error: maximum number length exceeded.</summary>
		IncreaseMaximumNumberLength = 54,
        /// <summary>Variables should be defined for argument functions.</summary>
        VariablesShouldBeDefinedForArgumentFunctions = 55,
		/// <summary>Parse error: wrong numeral system base.</summary>
		NumeralSystemBaseError = 56,
		/// <summary>Error while evaluating: division by zero.</summary>
		DivisionByZero = 57,
		/// <summary>Error while evaluating: logarithm of zero is not defined.</summary>
		LogarithmOfZeroIsNotDefined = 58,
		/// <summary>Error while evaluating: argument must be a real number.</summary>
		ArgumentMustBeRealNumber = 59,
		/// <summary>Error while evaluating: The number of rows or columns of two matrices does not coincide.</summary>
		NumberOfRowsOrColumnsDoNotMatch = 60,
		/// <summary>Error while evaluating: matrices do not match.</summary>
		MatricesDoNotMatch = 61,
		/// <summary>Error while evaluating: divisor matrix must be square.</summary>
		DivisorMatrixMustBeSquare = 62,
		/// <summary>Error while evaluating: cross product can't be calculated.</summary>
		CrossProductCanNotBeCalculated = 63,
		/// <summary>Error while evaluating: could not calculate.</summary>
		CanNotCalculate = 64,
		/// <summary>Error while evaluating: matrix must be square.</summary>
		MatrixMustBeSquare = 65,
		/// <summary>Error while evaluating: factorial is not defined.</summary>
		FactorialNotDefined = 66,
		/// <summary>Error while evaluating: inverse matrix can't be calculated.</summary>
		MatrixNoninvertible = 67,
		/// <summary>Parse error: error in example.</summary>
		ExampleIncorrect = 68,
		/// <summary>Error while evaluating: must be a matrix or a vector.</summary>
		ArgumentMustBeMatrixOrVector = 69,
		/// <summary>Error while evaluating: could not solve.</summary>
		CanNotSolve = 70,
		/// <summary>Error while evaluating: logarithm can't be calculated for zero base.</summary>
		LogarithmCanNotBeZeroBase = 71,
		/// <summary>Error while evaluating: logarithm can't be calculated for one base.</summary>
		LogarithmCanNotBeOneBase = 72,
		/// <summary>Parse error: invalid format of matrix.</summary>
		CanNotParseMatrix = 73,
		/// <summary>Units don't match.</summary>
		UnitsDontMatch = 74,
		/// <summary>Can not insert.</summary>
		CanNotInsert = 75,
		/// <summary>Parse or reduction error: something can not be parsed or processed.</summary>
		CanNotParse = 76,
		/// <summary>Select expression.</summary>
		SelectExpression = 77,
		/// <summary>Export error.</summary>
		ExportError = 78,
		/// <summary>Syntax error: operations can not be performed with units.</summary>
		OperationCanNotBePerformedWithUnits = 79,
		/// <summary>Argument does not match to expected kind.</summary>
		ArgumentDoesNotMatchToExpectedKind = 80,
		/// <summary>Equation is too long for visualisation.</summary>
		EquationTooLongForVisualisation = 81,
		/// <summary>Diagnostic: result was placed to the clipboard.</summary>
		ResultPlacedToClipboard = 82,
		/// <summary>Highlight variable.</summary>
		HighlightVariable = 83,
		/// <summary>Assign variable.</summary>
		AssignVariable = 84,
		/// <summary>File operations error: no such file in file system.</summary>
		FileNotExists = 85,
		/// <summary>File operations error: filename not specified while minaipulating with files.</summary>
		FillInFileName = 86,
		/// <summary>File operations error: file already exists in file system, continue export/save and overwrite existing file?</summary>
		FileAlreadyExistsContinue = 87,
		/// <summary>File operations: no element exists on speciifed index.</summary>
		NoElementByIndex = 88,
		/// <summary>Error while storing/transmitting file via cloud: password should not be empty.</summary>
		PasswordCannotBeEmpty = 89,
		/// <summary>Error while storing/transmitting file via cloud: passwors do not match.</summary>
		PasswordEntriesDoNotMatch = 90,
		/// <summary>Error while storing/transmitting file via cloud: wrong password.</summary>
		PasswordDoesNotMatch = 91
	}

	/// <summary>
	/// Struct with System operators constants.
	/// </summary>
	public struct Operators
	{
		/// <summary>Empty operator.</summary>
		public const string EmptyOperator = "$";

		/// <summary>Boolean equal</summary>
		public const string BooleanEqual = "≡";
		/// <summary>Boolean not equal</summary>
		public const string BooleanNotEqual = "≠";
		/// <summary>Boolean OR</summary>
		public const string BooleanOr = "|";
		/// <summary>Boolean XOR</summary>
		public const string BooleanXor = "¤";
		/// <summary>Boolean AND</summary>
		public const string BooleanAnd = "&";
		/// <summary>Boolean less</summary>
		public const string BooleanLess = "<";
		/// <summary>Boolean more</summary>
		public const string BooleanMore = ">";
		/// <summary>Boolean less or equal</summary>
		public const string BooleanLessOrEqual = "≤";
		/// <summary>Boolean more or equal</summary>
		public const string BooleanMoreOrEqual = "≥";
		/// <summary>Boolean NOT</summary>
		public const string BooleanNot = "~";

		/// <summary>Numeric equal</summary>
		public const string NumericEqual = "=";
		/// <summary>Symbolic  equal</summary>
		public const string SymbolicEqual = "—";

		/// <summary>Definition</summary>
		public const string Definition = "←";
		/// <summary>Old definition</summary>
		public const string DefinitionOld = ":";

		/// <summary>Plus</summary>
		public const string Composition = "+";
		/// <summary>Minus</summary>
		public const string Substraction = "-";

		/// <summary>Multiplication</summary>
		public const string Multiplication = "*";
		/// <summary>Division</summary>
		public const string Division = "/";

		/// <summary>Exponent</summary>
		public const string Exponentiation = "^";

		/// <summary>Minus plus (after)</summary>
		public const string MinusPlus = "%";
		/// <summary>Plus minus (before)</summary>
		public const string PlusMinus = "±";

		/// <summary>Vector multiplication</summary>
		public const string VectorMultiplication = "†";

		/// <summary>Factorial</summary>
		public const string Factorial = "!";

		/// <summary>Unit operator used in calculations of units.</summary>
		public const string UnitOperator = "@";
	}

	/// <summary>
	/// Struct with System brackets constants.
	/// </summary>
	public struct Brackets
	{
		/// <summary>Left visible bracket.</summary>
		public const string LeftVisible = "(";
		/// <summary>Right visible bracket.</summary>
		public const string RightVisible = ")";
		/// <summary>Left invisible bracket.</summary>
		public const string LeftInvisible = "{";
		/// <summary>Right invisible bracket.</summary>
		public const string RightInvisible = "}";
	}

	/// <summary>
	/// Struct with System symbols constants.
	/// </summary>
	public struct Symbols
	{
		/// <summary>Empty operand.</summary>
		public const string EmptyOperand = "#";

		/// <summary>Infinity.</summary>
		public const string Infinity = "∞";

		/// <summary>String char.</summary>
		public const string StringChar = "\"";

        /// <summary>Unit char.</summary>
        public const string UnitChar = "'";
	}

	/// <summary>
	/// Sections of units.
	/// </summary>
	public enum UnitSections : int
	{
		/// <summary>All sections.</summary>
		All = 91,
		/// <summary>Acceleration (SI).</summary>
		Acceleration = 250,
		/// <summary>Activity (SI).</summary>
		Activity = 251,
		/// <summary>Angle (SI).</summary>
		Angle = 252,
		/// <summary>Area (SI).</summary>
		Area = 253,
		/// <summary>Capacitance (SI).</summary>
		Capacitance = 254,
		/// <summary>CatalyticActivity (SI).</summary>
		CatalyticActivity = 255,
		/// <summary>Charge (SI).</summary>
		Charge = 256,
		/// <summary>Conductance (SI).</summary>
		Conductance = 257,
		/// <summary>Dose (SI).</summary>
		Dose = 258,
		/// <summary>ElectricCurrent (SI).</summary>
		ElectricCurrent = 259,
		/// <summary>Energy (SI).</summary>
		Energy = 260,
		/// <summary>FlowRate (SI).</summary>
		FlowRate = 261,
		/// <summary>Force (SI).</summary>
		Force = 262,
		/// <summary>ForceDensity (SI).</summary>
		ForceDensity = 263,
		/// <summary>ForcePerLength (SI).</summary>
		ForcePerLength = 264,
		/// <summary>Frequency (SI).</summary>
		Frequency = 265,
		/// <summary>Illuminance (SI).</summary>
		Illuminance = 266,
		/// <summary>Inductance (SI).</summary>
		Inductance = 267,
		/// <summary>Information (SI).</summary>
		Information = 423,
		/// <summary>Length (SI).</summary>
		Length = 268,
		/// <summary>LuminousIntensity (SI).</summary>
		LuminousIntensity = 269,
		/// <summary>MagneticFieldStrength (SI).</summary>
		MagneticFieldStrength = 270,
		/// <summary>MagneticFlux (SI).</summary>
		MagneticFlux = 271,
		/// <summary>MagneticFluxDensity (SI).</summary>
		MagneticFluxDensity = 272,
		/// <summary>Mass (SI).</summary>
		Mass = 273,
		/// <summary>Money (SI).</summary>
		Money = 274,
		/// <summary>Permeability (SI).</summary>
		Permeability = 275,
		/// <summary>Permittivity (SI).</summary>
		Permittivity = 276,
		/// <summary>Potential (SI).</summary>
		Potential = 277,
		/// <summary>Power (SI).</summary>
		Power = 278,
		/// <summary>Pressure (SI).</summary>
		Pressure = 279,
		/// <summary>Resistance (SI).</summary>
		Resistance = 280,
		/// <summary>Resolution (SI).</summary>
		Resolution = 281,
		/// <summary>Substance (SI).</summary>
		Substance = 282,
		/// <summary>Temperature (SI).</summary>
		Temperature = 283,
		/// <summary>Time (SI).</summary>
		Time = 284,
		/// <summary>Torgue (SI).</summary>
		Torgue = 285,
		/// <summary>Velocity (SI).</summary>
		Velocity = 286,
		/// <summary>ViscosityDynamic (SI).</summary>
		ViscosityDynamic = 287,
		/// <summary>ViscosityKinematic (SI).</summary>
		ViscosityKinematic = 288,
		/// <summary>Volume (SI).</summary>
		Volume = 289
	}

}
