using TalviMex.Manager;

namespace TalviMex.Math.Symbolic {
    public class Constants {
        public Constants() {}

        public static readonly MItem Zero = new MItem(
            new MItem[0],
            StringLookup.GetString(-996814103),
            TermType.Operand,
            TermOrigin.Implicit,
            false,
            false);

        public static readonly MItem One = new MItem(
            new MItem[0],
            StringLookup.GetString(-996814174),
            TermType.Operand,
            TermOrigin.Implicit,
            false,
            false);

        public static readonly MItem Two = new MItem(
            new MItem[0],
            StringLookup.GetString(-996814243),
            TermType.Operand,
            TermOrigin.Implicit,
            false,
            false);

        // Texts MItem and Expression compare with item texts.
        public const string Plus = Operators.Composition, Minus = Operators.Substraction, Product = Operators.Multiplication, Denumerator = Operators.Division, Power = Operators.Exponentiation;
        public const string Derivation = "'", Numerator = Symbols.Infinity, Unity = "1", Undefined = "0", ZeroStr = "0", Perpendicular = Unity + Denumerator;
        public const string ImaginaryUnit = Functions.I, NegativeImaginaryUnit = Minus + ImaginaryUnit, Pi = Functions.Pi, NaturalLogarithm = Functions.Eu, CommonLogarithm = "10", Log = Functions.Log;
        public const string OpenParentheses = Brackets.LeftVisible, CloseParentheses = Brackets.RightVisible, OpenInvisibleParameter = Brackets.LeftInvisible, CloseInvisibleParameter = Brackets.RightInvisible;
        public const string Quote = Symbols.StringChar, UserString = Symbols.EmptyOperand, UndefinedFunctionStr = Operators.EmptyOperator;
    }
}
