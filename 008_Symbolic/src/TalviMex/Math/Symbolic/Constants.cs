using TalviMex.Manager;

namespace TalviMex.Math.Symbolic {
    public class Constants {
        public Constants() {}

        public static readonly MItem Zero = new MItem(
            new MItem[0],
            Strings.Get(-996814103),
            TermType.Operand,
            TermOrigin.Implicit,
            false,
            false);

        public static readonly MItem One = new MItem(
            new MItem[0],
            Strings.Get(-996814174),
            TermType.Operand,
            TermOrigin.Implicit,
            false,
            false);

        public static readonly MItem Two = new MItem(
            new MItem[0],
            Strings.Get(-996814243),
            TermType.Operand,
            TermOrigin.Implicit,
            false,
            false);
    }
}
