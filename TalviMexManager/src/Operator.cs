namespace TalviMex.Manager
{
    /// <summary>
    /// This struct represents string names of operators
    /// </summary>
    public struct Operator
    {
        /// <summary>
        /// Gets string names of all operators
        /// </summary>
        public static string[] GetArray
        {
            get
            {
                if (array == null)
                    array = new string[] {
                        EmptyOperator,
                        BooleanEqual,
                        BooleanNotEqual,
                        BooleanOr,
                        BooleanXor,
                        BooleanAnd,
                        BooleanLess,
                        BooleanMore,
                        BooleanLessOrEqual,
                        BooleanMoreOrEqual,
                        BooleanNot,
                        NumericEqual,
                        SymbolicEqual,
                        Definition,
                        DefinitionOld,
                        Composition,
                        Substraction,
                        Multiplication,
                        Division,
                        Exponentiation,
                        MinusPlus,
                        PlusMinus,
                        VectorMultiplication,
                        Factorial
                    };

                return array;
            }
        }

        /// <summary>
        /// The empty operator
        /// </summary>
        public const string EmptyOperator = "$";

        /// <summary>
        /// Operator boolean equal
        /// </summary>
        public const string BooleanEqual = "≡";

        /// <summary>
        /// Operator boolean not equal
        /// </summary>
        public const string BooleanNotEqual = "≠";

        /// <summary>
        /// Operator boolean or
        /// </summary>
        public const string BooleanOr = "|";

        /// <summary>
        /// Operator exclusive or (XOR)
        /// </summary>
        public const string BooleanXor = "¤";

        /// <summary>
        /// Operator boolean and
        /// </summary>
        public const string BooleanAnd = "&";

        /// <summary>
        /// Operator boolean less than
        /// </summary>
        public const string BooleanLess = "<";

        /// <summary>
        /// Operator boolean more than
        /// </summary>
        public const string BooleanMore = ">";

        /// <summary>
        /// Operator boolean less or equal
        /// </summary>
        public const string BooleanLessOrEqual = "≤";

        /// <summary>
        /// Operator boolean more or equal
        /// </summary>
        public const string BooleanMoreOrEqual = "≥";

        /// <summary>
        /// Operator boolean not
        /// </summary>
        public const string BooleanNot = "~";

        /// <summary>
        /// The numeric equal
        /// </summary>
        public const string NumericEqual = "=";

        /// <summary>
        /// The symbolic equal
        /// </summary>
        public const string SymbolicEqual = "—";

        /// <summary>
        /// The definition
        /// </summary>
        public const string Definition = "←";

        /// <summary>
        /// The definition (old)
        /// </summary>
        public const string DefinitionOld = ":";

        /// <summary>
        /// Operator composition
        /// </summary>
        public const string Composition = "+";

        /// <summary>
        /// Operator substraction
        /// </summary>
        public const string Substraction = "-";

        /// <summary>
        /// Operator multiplication
        /// </summary>
        public const string Multiplication = "*";

        /// <summary>
        /// Operator division 
        /// </summary>
        public const string Division = "/";

        /// <summary>
        /// Operator power to
        /// </summary>
        public const string Exponentiation = "^";

        /// <summary>
        /// Operator minus plus
        /// </summary>
        public const string MinusPlus = "%";

        /// <summary>
        /// Operator plus minus
        /// </summary>
        public const string PlusMinus = "±";

        /// <summary>
        /// Operator vector multiplication
        /// </summary>
        public const string VectorMultiplication = "†";

        /// <summary>
        /// The factorial
        /// </summary>
        public const string Factorial = "!";

        /// <summary>
        /// The unit operator
        /// </summary>
        public const string UnitOperator = "@";

        private static string[] array;
    }
}
