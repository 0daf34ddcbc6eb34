using System;

namespace TalviMex.Manager
{
    /// <summary>
    /// This class represents functions and their native names
    /// </summary>
    public class Function
    {
        /// <summary>
        /// Gets function's name of existed definition
        /// </summary>
        /// <param name="inc">index of function</param>
        /// <returns>function's name</returns>
        static string GetFunctionName(int inc)
        {
            if (GlobalParams.StringsFunctions.GetLength(0) <= inc)
                return "function" + inc.ToString();

            return GlobalParams.StringsFunctions[inc];
        }

        /// <summary>
        /// Checks whether the name is existed function of program
        /// </summary>
        /// <param name="name">function's name</param>
        /// <returns>true - contains, false - not</returns>
        public static bool Contains(string name)
        {
            for (int i = 0; i < GlobalParams.StringsFunctions.Length; i++)
                if (name == GlobalParams.StringsFunctions[i])
                    return true;

            return false;
        }

        /// <summary>
        /// Gets diff function's name
        /// </summary>
        public static string Diff { get { return GetFunctionName(0); } }

        /// <summary>
        /// Gets Graph function's name
        /// </summary>
        public static string Graph { get { return GetFunctionName(1); } }

        /// <summary>
        /// Gets Expand function's name
        /// </summary>
        public static string Expand { get { return GetFunctionName(2); } }

        /// <summary>
        /// Gets Ln function's name
        /// </summary>
        public static string Ln { get { return GetFunctionName(3); } }

        /// <summary>
        /// Gets Sh function's name
        /// </summary>
        public static string Sh { get { return GetFunctionName(4); } }

        /// <summary>
        /// Gets Ch function's name
        /// </summary>
        public static string Ch { get { return GetFunctionName(5); } }

        /// <summary>
        /// Gets Th function's name
        /// </summary>
        public static string Th { get { return GetFunctionName(6); } }

        /// <summary>
        /// Gets Cth function's name
        /// </summary>
        public static string Cth { get { return GetFunctionName(7); } }

        /// <summary>
        /// Gets Sech function's name
        /// </summary>
        public static string Sech { get { return GetFunctionName(8); } }

        /// <summary>
        /// Gets CosecH function's name
        /// </summary>
        public static string CosecH { get { return GetFunctionName(9); } }

        /// <summary>
        /// Gets Arsh function's name
        /// </summary>
        public static string Arsh { get { return GetFunctionName(10); } }

        /// <summary>
        /// Gets Arch function's name
        /// </summary>
        public static string Arch { get { return GetFunctionName(11); } }

        /// <summary>
        /// Gets Arth function's name
        /// </summary>
        public static string Arth { get { return GetFunctionName(12); } }

        /// <summary>
        /// Gets Arcth function's name
        /// </summary>
        public static string Arcth { get { return GetFunctionName(13); } }

        /// <summary>
        /// Gets Sign function's name
        /// </summary>
        public static string Sign { get { return GetFunctionName(14); } }

        /// <summary>
        /// Gets Arcsin function's name
        /// </summary>
        public static string Arcsin { get { return GetFunctionName(15); } }

        /// <summary>
        /// Gets Arccos function's name
        /// </summary>
        public static string Arccos { get { return GetFunctionName(16); } }

        /// <summary>
        /// Gets Arctg function's name
        /// </summary>
        public static string Arctg { get { return GetFunctionName(17); } }

        /// <summary>
        /// Gets Arcctg function's name
        /// </summary>
        public static string Arcctg { get { return GetFunctionName(18); } }

        /// <summary>
        /// Gets Sin function's name
        /// </summary>
        public static string Sin { get { return GetFunctionName(19); } }

        /// <summary>
        /// Gets Cos function's name
        /// </summary>
        public static string Cos { get { return GetFunctionName(20); } }

        /// <summary>
        /// Gets Tg function's name
        /// </summary>
        public static string Tg { get { return GetFunctionName(21); } }

        /// <summary>
        /// Gets Ctg function's name
        /// </summary>
        public static string Ctg { get { return GetFunctionName(22); } }

        /// <summary>
        /// Gets Sec function's name
        /// </summary>
        public static string Sec { get { return GetFunctionName(23); } }

        /// <summary>
        /// Gets Cosec function's name
        /// </summary>
        public static string Cosec { get { return GetFunctionName(24); } }

        /// <summary>
        /// Gets Lg function's name
        /// </summary>
        public static string Lg { get { return GetFunctionName(25); } }

        /// <summary>
        /// Gets Log function's name
        /// </summary>
        public static string Log { get { return GetFunctionName(26); } }

        /// <summary>
        /// Gets Perc function's name
        /// </summary>
        public static string Perc { get { return GetFunctionName(27); } }

        /// <summary>
        /// Gets Sqrt function's name
        /// </summary>
        public static string Sqrt { get { return GetFunctionName(28); } }

        /// <summary>
        /// Gets Nthroot function's name
        /// </summary>
        public static string Nthroot { get { return GetFunctionName(29); } }

        /// <summary>
        /// Gets Tr function's name
        /// </summary>
        public static string Tr { get { return GetFunctionName(30); } }

        /// <summary>
        /// Gets Abs function's name
        /// </summary>
        public static string Abs { get { return GetFunctionName(31); } }

        /// <summary>
        /// Gets Det function's name
        /// </summary>
        public static string Det { get { return GetFunctionName(32); } }

        /// <summary>
        /// Gets Rank function's name
        /// </summary>
        public static string Rank { get { return GetFunctionName(33); } }

        /// <summary>
        /// Gets Invert function's name
        /// </summary>
        public static string Invert { get { return GetFunctionName(34); } }

        /// <summary>
        /// Gets Transpose function's name
        /// </summary>
        public static string Transpose { get { return GetFunctionName(35); } }

        /// <summary>
        /// Gets Arg function's name
        /// </summary>
        public static string Arg { get { return GetFunctionName(36); } }

        /// <summary>
        /// Gets Vminor function's name
        /// </summary>
        public static string Vminor { get { return GetFunctionName(37); } }

        /// <summary>
        /// Gets Minor function's name
        /// </summary>
        public static string Minor { get { return GetFunctionName(38); } }

        /// <summary>
        /// Gets Alg function's name
        /// </summary>
        public static string Alg { get { return GetFunctionName(39); } }

        /// <summary>
        /// Gets Mat function's name
        /// </summary>
        public static string Mat { get { return GetFunctionName(40); } }

        /// <summary>
        /// Gets Sys function's name
        /// </summary>
        public static string Sys { get { return GetFunctionName(41); } }

        /// <summary>
        /// Gets Arcsec function's name
        /// </summary>
        public static string Arcsec { get { return GetFunctionName(42); } }

        /// <summary>
        /// Gets Arccosec function's name
        /// </summary>
        public static string Arccosec { get { return GetFunctionName(43); } }

        /// <summary>
        /// Gets Int function's name
        /// </summary>
        public static string Int { get { return GetFunctionName(44); } }

        /// <summary>
        /// Gets A2t function's name
        /// </summary>
        public static string A2t { get { return GetFunctionName(45); } }

        /// <summary>
        /// Gets Row function's name
        /// </summary>
        public static string Row { get { return GetFunctionName(46); } }

        /// <summary>
        /// Gets Col function's name
        /// </summary>
        public static string Col { get { return GetFunctionName(47); } }

        /// <summary>
        /// Gets El function's name
        /// </summary>
        public static string El { get { return GetFunctionName(48); } }

        /// <summary>
        /// Gets Rows function's name
        /// </summary>
        public static string Rows { get { return GetFunctionName(49); } }

        /// <summary>
        /// Gets Cols function's name
        /// </summary>
        public static string Cols { get { return GetFunctionName(50); } }

        /// <summary>
        /// Gets Xy2pol function's name
        /// </summary>
        public static string Xy2pol { get { return GetFunctionName(51); } }

        /// <summary>
        /// Gets Pol2xy function's name
        /// </summary>
        public static string Pol2xy { get { return GetFunctionName(52); } }

        /// <summary>
        /// Gets Sum function's name
        /// </summary>
        public static string Sum { get { return GetFunctionName(53); } }

        /// <summary>
        /// Gets Product function's name
        /// </summary>
        public static string Product { get { return GetFunctionName(54); } }

        /// <summary>
        /// Gets Re function's name
        /// </summary>
        public static string Re { get { return GetFunctionName(55); } }

        /// <summary>
        /// Gets Im function's name
        /// </summary>
        public static string Im { get { return GetFunctionName(56); } }

        /// <summary>
        /// Gets Polyroots function's name
        /// </summary>
        public static string Polyroots { get { return GetFunctionName(57); } }

        /// <summary>
        /// Gets Exp function's name
        /// </summary>
        public static string Exp { get { return GetFunctionName(58); } }

        /// <summary>
        /// Gets Max function's name
        /// </summary>
        public static string Max { get { return GetFunctionName(59); } }

        /// <summary>
        /// Gets Min function's name
        /// </summary>
        public static string Min { get { return GetFunctionName(60); } }

        /// <summary>
        /// Gets Submatrix function's name
        /// </summary>
        public static string Submatrix { get { return GetFunctionName(61); } }

        /// <summary>
        /// Gets Eigenvals function's name
        /// </summary>
        public static string Eigenvals { get { return GetFunctionName(62); } }

        /// <summary>
        /// Gets Trunc function's name
        /// </summary>
        public static string Trunc { get { return GetFunctionName(63); } }

        /// <summary>
        /// Gets Round function's name
        /// </summary>
        public static string Round { get { return GetFunctionName(64); } }

        /// <summary>
        /// Gets Mod function's name
        /// </summary>
        public static string Mod { get { return GetFunctionName(65); } }

        /// <summary>
        /// Gets Identity function's name
        /// </summary>
        public static string Identity { get { return GetFunctionName(66); } }

        /// <summary>
        /// Gets Length function's name
        /// </summary>
        public static string Length { get { return GetFunctionName(67); } }

        /// <summary>
        /// Gets If function's name
        /// </summary>
        public static string If { get { return GetFunctionName(68); } }

        /// <summary>
        /// Gets Random function's name
        /// </summary>
        public static string Random { get { return GetFunctionName(69); } }

        /// <summary>
        /// Gets Solve function's name
        /// </summary>
        public static string Solve { get { return GetFunctionName(70); } }

        /// <summary>
        /// Gets For function's name
        /// </summary>
        public static string For { get { return GetFunctionName(71); } }

        /// <summary>
        /// Gets Switch function's name
        /// </summary>
        public static string Switch { get { return GetFunctionName(72); } }

        /// <summary>
        /// Gets While function's name
        /// </summary>
        public static string While { get { return GetFunctionName(73); } }

        /// <summary>
        /// Gets Line function's name
        /// </summary>
        public static string Line { get { return GetFunctionName(74); } }

        /// <summary>
        /// Gets Matrix function's name
        /// </summary>
        public static string Matrix { get { return GetFunctionName(75); } }

        /// <summary>
        /// Gets Lim function's name
        /// </summary>
        public static string Lim { get { return GetFunctionName(76); } }

        /// <summary>
        /// Gets WFile function's name
        /// </summary>
        public static string WFile { get { return GetFunctionName(77); } }

        /// <summary>
        /// Gets RFile function's name
        /// </summary>
        public static string RFile { get { return GetFunctionName(78); } }

        /// <summary>
        /// Gets DFile function's name
        /// </summary>
        public static string DFile { get { return GetFunctionName(79); } }

        /// <summary>
        /// Gets Range function's name
        /// </summary>
        public static string Range { get { return GetFunctionName(80); } }

        /// <summary>
        /// Gets Gamma function's name
        /// </summary>
        public static string Gamma { get { return GetFunctionName(81); } }

        /// <summary>
        /// Gets Numden function's name
        /// </summary>
        public static string Numden { get { return GetFunctionName(82); } }

        /// <summary>
        /// Gets Stack function's name
        /// </summary>
        public static string Stack { get { return GetFunctionName(83); } }

        /// <summary>
        /// Gets Diag function's name
        /// </summary>
        public static string Diag { get { return GetFunctionName(84); } }

        /// <summary>
        /// Gets Augment function's name
        /// </summary>
        public static string Augment { get { return GetFunctionName(85); } }

        /// <summary>
        /// Gets Eval function's name
        /// </summary>
        public static string Eval { get { return GetFunctionName(86); } }

        /// <summary>
        /// Gets Linterp function's name
        /// </summary>
        public static string Linterp { get { return GetFunctionName(87); } }

        /// <summary>
        /// Gets Cinterp function's name
        /// </summary>
        public static string Cinterp { get { return GetFunctionName(88); } }

        /// <summary>
        /// Gets Ainterp function's name
        /// </summary>
        public static string Ainterp { get { return GetFunctionName(89); } }

        /// <summary>
        /// Gets NormI function's name
        /// </summary>
        public static string NormI { get { return GetFunctionName(90); } }

        /// <summary>
        /// Gets Norm1 function's name
        /// </summary>
        public static string Norm1 { get { return GetFunctionName(91); } }

        /// <summary>
        /// Gets NormE function's name
        /// </summary>
        public static string NormE { get { return GetFunctionName(92); } }

        /// <summary>
        /// Gets Sort function's name
        /// </summary>
        public static string Sort { get { return GetFunctionName(93); } }

        /// <summary>
        /// Gets RSort function's name
        /// </summary>
        public static string RSort { get { return GetFunctionName(94); } }

        /// <summary>
        /// Gets CSort function's name
        /// </summary>
        public static string CSort { get { return GetFunctionName(95); } }

        /// <summary>
        /// Gets Reverse function's name
        /// </summary>
        public static string Reverse { get { return GetFunctionName(96); } }
    }
}
