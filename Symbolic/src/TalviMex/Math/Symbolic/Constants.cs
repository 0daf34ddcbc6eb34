using TalviMex.Manager;

namespace TalviMex.Math.Symbolic {
    public class Constants {
        public Constants() {}

        public static readonly MItem Zero = new MItem(
            new MItem[0],
            StringLookup.GetString(-996814103),
            TermType.Operand,
            TermOrigin.Numeric,
            false,
            false);

        public static readonly MItem One = new MItem(
            new MItem[0],
            StringLookup.GetString(-996814174),
            TermType.Operand,
            TermOrigin.Numeric,
            false,
            false);

        public static readonly MItem Two = new MItem(
            new MItem[0],
            StringLookup.GetString(-996814243),
            TermType.Operand,
            TermOrigin.Numeric,
            false,
            false);

        /// <summary>
        /// Text of the addition operator
        /// </summary>
        public const string Plus = Operators.Composition;

        /// <summary>
        /// Text of the subtraction operator
        /// </summary>
        public const string Minus = Operators.Substraction;

        /// <summary>
        /// Text of the multiplication operator
        /// </summary>
        public const string Product = Operators.Multiplication;

        /// <summary>
        /// Text of the division operator
        /// </summary>
        public const string Division = Operators.Division;

        /// <summary>
        /// Text of the exponentiation operator
        /// </summary>
        public const string Power = Operators.Exponentiation;

        /// <summary>
        /// Text of the derivative mark
        /// </summary>
        public const string Derivation = "'";

        /// <summary>
        /// Text of infinity
        /// </summary>
        public const string Infinity = Symbols.Infinity;

        /// <summary>
        /// Text of one
        /// </summary>
        public const string Unity = "1";

        /// <summary>
        /// Text of zero
        /// </summary>
        public const string ZeroStr = "0";

        /// <summary>
        /// Prefix "1/" printed before an inverse item
        /// </summary>
        public const string Reciprocal = Unity + Division;

        /// <summary>
        /// Text of the imaginary unit
        /// </summary>
        public const string ImaginaryUnit = Functions.I;

        /// <summary>
        /// Text of the negative imaginary unit
        /// </summary>
        public const string NegativeImaginaryUnit = Minus + ImaginaryUnit;

        /// <summary>
        /// Text of pi
        /// </summary>
        public const string Pi = Functions.Pi;

        /// <summary>
        /// Text of e, the base of the natural logarithm
        /// </summary>
        public const string NaturalLogarithm = Functions.Eu;

        /// <summary>
        /// Text of 10, the base of the common logarithm
        /// </summary>
        public const string CommonLogarithm = "10";

        /// <summary>
        /// Name of the logarithm function
        /// </summary>
        public const string Log = Functions.Log;

        /// <summary>
        /// Text of the visible opening bracket
        /// </summary>
        public const string OpenParentheses = Brackets.LeftVisible;

        /// <summary>
        /// Text of the visible closing bracket
        /// </summary>
        public const string CloseParentheses = Brackets.RightVisible;

        /// <summary>
        /// Text of the invisible opening bracket
        /// </summary>
        public const string OpenInvisibleBracket = Brackets.LeftInvisible;

        /// <summary>
        /// Text of the invisible closing bracket
        /// </summary>
        public const string CloseInvisibleBracket = Brackets.RightInvisible;

        /// <summary>
        /// Text of the string quote
        /// </summary>
        public const string Quote = Symbols.StringChar;

        /// <summary>
        /// Text of an empty operand
        /// </summary>
        public const string EmptyOperand = Symbols.EmptyOperand;

        /// <summary>
        /// Text of an empty operator
        /// </summary>
        public const string EmptyOperator = Operators.EmptyOperator;
    }
}
