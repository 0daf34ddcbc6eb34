using System;

namespace TalviMex.Manager
{
    /// <summary>
    /// Error codes of the program
    /// </summary>
    public enum Error : int
    {
		/// <summary>
		/// No error
		/// </summary>
		NoError = -1,

		/// <summary>
		/// Empty list of elements
		/// </summary>
		EmptyElements,

		/// <summary>
		/// Empty list of operators
		/// </summary>
		EmptyOperators,

		/// <summary>
		/// Expression is not defined
		/// </summary>
		NotDefined,

		/// <summary>
		/// Systems are not supported
		/// </summary>
		SystemsNotSupported,

		/// <summary>
		/// Argument must be scalar (not a matrix)
		/// </summary>
		ArgumentMustBeScalar,

		/// <summary>
		/// Limits must be integer. Real number was specified
		/// </summary>
		LimitsMustBeInteger,

		/// <summary>
		/// Error occurs during type conversion
		/// </summary>
		TypeConversionError,

		/// <summary>
		/// Argument can not be equal to zero
		/// </summary>
		ArgumentCanNotBeZero,

		/// <summary>
		/// Function has empty result (void function)
		/// </summary>
		NoResult,

		/// <summary>
		/// Critical error. Calculations were interrupted
		/// </summary>
		CriticalError,

		/// <summary>
		/// Restoration of work state was started
		/// </summary>
		RestorationStarted,

		/// <summary>
		/// Calculation can not be continued because result is uncertain
		/// </summary>
		Uncertainty,

		/// <summary>
		/// Argument must be positive integer
		/// </summary>
		ArgumentMustBePositiveInteger,

		/// <summary>
		/// Wrong rounding coefficient
		/// </summary>
		RoundingCoefficientError,

		/// <summary>
		/// Variable of integration is not specified
		/// </summary>
		VariableOfIntegrationNotSpecified,

		/// <summary>
		/// Limits must be real. Complex number was specified
		/// </summary>
		LimitsMustBeReal,

		/// <summary>
		/// Algebraic equation or system has no real roots (are only complex roots)
		/// </summary>
		NoRealRoots,

		/// <summary>
		/// Inequalities are not supported
		/// </summary>
		InequalitiesNotSupported,

		/// <summary>
		/// Can not find specified file
		/// </summary>
		CanNotFindFile,

		/// <summary>
		/// Variable can not starts with number sign
		/// </summary>
		CanNotStartsWithNumber,

		/// <summary>
		/// Control can not be displayed
		/// </summary>
		ControlCanNotBeDisplayed,

		/// <summary>
		/// XMCD file can not be fully read
		/// </summary>
		XMCDFileCanNotBeFullyParsed,

		/// <summary>
		/// Real part must be more than zero
		/// </summary>
		RealPartMustBeMoreThanZero,

		/// <summary>
		/// XMCD file can not be fully saved
		/// </summary>
		XMCDFileCanNotBeFullySaved,

		/// <summary>
		/// Dimensions must be the same
		/// </summary>
		DimensionsDifferent = 24,

		/// <summary>
		/// Processing was interrupted by user
		/// </summary>
		ProcessingInterruptedByUser,

		/// <summary>
		/// Argument must be vector
		/// </summary>
		ArgumentMustBeVector,

		/// <summary>
		/// File was created with a new version of the program. Formats of these files are not supported
		/// </summary>
		FileRequiresNewerProgram,

		/// <summary>
		/// File was created with a new version of the plugin. Formats of these files are not supported
		/// </summary>
		FileRequiresNewerPlugin,

		/// <summary>
		/// File was created in new mode.
		/// This mode is not supported now
		/// </summary>
		FileRequiresForPlugin,

		/// <summary>
		/// During open file alerts occurred
		/// </summary>
		AlertsOccuredOnFileOpen,

		/// <summary>
		/// File can be opened with errors
		/// </summary>
		FileCanBeOpenedWithErrors,

		/// <summary>
		/// Plugin can not be enabled
		/// </summary>
		PluginCannotBeEnabled,

		/// <summary>
		/// Plugin was created for newer version of program
		/// </summary>
		PluginRequiresNewerProgram,

		/// <summary>
		/// Other plugin was created with newer version
		/// </summary>
		PluginRequiresNewerPlugin,

		/// <summary>
		/// Plugin requires other dependences
		/// </summary>
		PluginRequiresForPlugin,

		/// <summary>
		/// During open plugin alerts occurred
		/// </summary>
		AlertsOccuredOnPluginOpen,

		/// <summary>
		/// Plugin can be opened with errors
		/// </summary>
		PluginCanBeOpenedWithErrors,

		/// <summary>
		/// Wrong domain name or IP address specified
		/// </summary>
		WrongDomainOrIpSpecified,

		/// <summary>
		/// Wrong login name specified
		/// </summary>
		WrongLoginNameSpecified,

		/// <summary>
		/// Wrong password specified
		/// </summary>
		WrongPasswordSpecified,

		/// <summary>
		/// Wrong session id specified
		/// </summary>
		WrongSessionIdSpecified,

		/// <summary>
		/// Function not defined or not found in specified domain or library
		/// </summary>
		FunctionNotDefined,

		/// <summary>
		/// Result is above max allowed positive number
		/// </summary>
		ResultIsAboveMaxAllowedPositiveNumber,

		/// <summary>
		/// Result is below min allowed negative number
		/// </summary>
		ResultIsBelowMinAllowedNegativeNumber,

		/// <summary>
		/// Argument must be string
		/// </summary>
		ArgumentMustBeString,

		/// <summary>
		/// Can not parse string
		/// </summary>
		CanNotParseString,

		/// <summary>
		/// Wrong arguments of function
		/// </summary>
		WrongArguments,

		/// <summary>
		/// Action could not be performed with text
		/// </summary>
		ActionCouldNotBePerformedWithText,

		/// <summary>
		/// Result is above that Byte's allowed max value
		/// </summary>
		ResultIsAboveMaxAllowedForByte,

		/// <summary>
		/// File has wrong format
		/// </summary>
		FileHasWrongFormat,

		/// <summary>
		/// File is empty
		/// </summary>
		FileIsEmpty,

		/// <summary>
		/// Result is above max allowed number when increasing
		/// </summary>
		ResultIsAboveMaxAllowedWhenIncreasing,

		/// <summary>
		/// Result is below min allowed number when decreasing
		/// </summary>
		ResultIsBelowMinAllowedWhenDecreasing,

		/// <summary>
		/// Maximum number length should be increased
		/// </summary>
		IncreaseMaximumNumberLength = 54,

		/// <summary>
		/// Variables should be defined for argument functions
		/// </summary>
		VariablesShouldBeDefinedForArgumentFunctions,

		/// <summary>
		/// Numeral system base error
		/// </summary>
		NumeralSystemBaseError,

		/// <summary>
		/// Division by zero
		/// </summary>
		DivisionByZero,

		/// <summary>
		/// Logarithm of zero is not defined
		/// </summary>
		LogarithmOfZeroIsNotDefined,

		/// <summary>
		/// Argument must be real number
		/// </summary>
		ArgumentMustBeRealNumber,

		/// <summary>
		/// Number of rows or columns do not match
		/// </summary>
		NumberOfRowsOrColumnsDoNotMatch,

		/// <summary>
		/// Matrices do not match
		/// </summary>
		MatricesDoNotMatch,

		/// <summary>
		/// Divisor matrix must be square
		/// </summary>
		DivisorMatrixMustBeSquare,

		/// <summary>
		/// Cross product can not be calculated for matrices of these sizes
		/// </summary>
		CrossProductCanNotBeCalculated,

		/// <summary>
		/// Can not calculate
		/// </summary>
		CanNotCalculate,

		/// <summary>
		/// Matrix must be square
		/// </summary>
		MatrixMustBeSquare,

		/// <summary>
		/// Factorial is not defined
		/// </summary>
		FactorialNotDefined,

		/// <summary>
		/// Matrix is noninvertible (singular)
		/// </summary>
		MatrixNoninvertible,

		/// <summary>
		/// Sample is incorrect
		/// </summary>
		ExampleIncorrect,

		/// <summary>
		/// Argument must be matrix or vector
		/// </summary>
		ArgumentMustBeMatrixOrVector,

		/// <summary>
		/// Can not solve
		/// </summary>
		CanNotSolve,

		/// <summary>
		/// Zero is prohibited for logarithm base
		/// </summary>
		LogarithmCanNotBeZeroBase,

		/// <summary>
		/// One is prohibited for logarithm base
		/// </summary>
		LogarithmCanNotBeOneBase,

		/// <summary>
		/// Can not parse matrix
		/// </summary>
		CanNotParseMatrix,

		/// <summary>
		/// Units don't match
		/// </summary>
		UnitsDontMatch,

		/// <summary>
		/// Can not insert
		/// </summary>
		CanNotInsert,

		/// <summary>
		/// Can not parse expression
		/// </summary>
		CanNotParse,

		/// <summary>
		/// Select expression to calculate
		/// </summary>
		SelectExpression,

		/// <summary>
		/// Error occurs during export
		/// </summary>
		ExportError,

		/// <summary>
		/// Operation can not be performed with units
		/// </summary>
		OperationCanNotBePerformedWithUnits,

		/// <summary>
		/// Argument does not match to expected argument kind
		/// </summary>
		ArgumentDoesNotMatchToExpectedKind,

		/// <summary>
		/// Equation is too long for corresponding visualisation
		/// </summary>
		EquationTooLongForVisualisation,

		/// <summary>
		/// Result was placed to clipboard
		/// </summary>
		ResultPlacedToClipboard,

		/// <summary>
		/// Highlight variable is not defined
		/// </summary>
		HighlightVariable,

		/// <summary>
		/// You may define this variable
		/// </summary>
		AssignVariable,

		/// <summary>
		/// File not exists
		/// </summary>
		FileNotExists,

		/// <summary>
		/// File name is empty
		/// </summary>
		FillInFileName,

		/// <summary>
		/// File already exists. Continue saving with overwriting?
		/// </summary>
		FileAlreadyExistsContinue,

		/// <summary>
		/// There is no element by index
		/// </summary>
		NoElementByIndex = 88
    }
}
