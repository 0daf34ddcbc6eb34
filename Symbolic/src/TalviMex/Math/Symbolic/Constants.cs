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
        /// Text of the derivative mark
        /// </summary>
        public const string Derivation = "'";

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
        public const string Reciprocal = Unity + Operators.Division;

        /// <summary>
        /// Text of the negative imaginary unit
        /// </summary>
        public const string NegativeImaginaryUnit = Operators.Substraction + Functions.I;

        /// <summary>
        /// Text of 10, the base of the common logarithm
        /// </summary>
        public const string CommonLogarithm = "10";
    }
}
