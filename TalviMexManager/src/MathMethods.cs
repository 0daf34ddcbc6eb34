/*
 * Static helpers for the expression engine: token tests, operator ranking and number-to-text
 * conversion. Numbers are written with fifteen fixed decimals, then trailing zeros and separators
 * are trimmed. Separators are swapped between the system symbol (GlobalParams.DecimalSymbolSystem)
 * and the user's chosen one (GlobalParams.DecimalSymbol), and text in double quotes is left as it
 * is.
 */
using System;
using TalviMex.Localization;

namespace TalviMex.Manager
{
    public class MathMethods
    {
        public static bool IsNumber(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            // The whole localized LanguageDependent string also counts as a number.
            if (value == LanguageResource.GetString(LanguageKeys.LanguageDependent))
                return true;
            for (int i = 0; i < value.Length; i++)
            {
                // Each character must be a Unicode numeric character or the user decimal symbol;
                // how many separators there are and where they sit is not checked.
                if (!Char.IsNumber(value[i]) && value[i] != GlobalParams.DecimalSymbol)
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Tokens not listed rank 12 (operands and functions); brackets and separators rank 0; a
        /// higher rank binds tighter, so multiplicative operators rank above additive ones, and
        /// "and" and "or" rank below comparisons.
        /// </summary>
        public static int Priority(string value)
        {
            // The separator is a runtime setting, so it cannot be a switch case label; it is
            // tested first and shares rank 0 with the structural tokens below.
            if (value == GlobalParams.ArgumentsSeparator.ToString())
                return 0;

            switch (value)
            {
                case "$$":
                case "##":
                case "**":
                case Brackets.LeftVisible:
                case Brackets.RightVisible:
                case Brackets.LeftInvisible:
                case Brackets.RightInvisible:
                    return 0;
                case "^-1":
                case "^+1":
                case "'":
                case Operators.Factorial:
                case Operators.UnitOperator:
                    return 11;
                case "%":
                case Operators.Exponentiation:
                    return 10;
                case "!!":
                    return 9;
                case "*":
                case "/":
                case "\\":
                case "Mod":
                case Operators.VectorMultiplication:
                    return 8;
                case "|Range`":
                case "|Exclude`":
                case "+":
                case "-":
                case Operators.PlusMinus:
                    return 7;
                case "where":
                case "where-User":
                case "where-System":
                case "where-All":
                case "=>":
                    return 6;
                case Operators.BooleanLess:
                case Operators.BooleanMore:
                case Operators.BooleanLessOrEqual:
                case Operators.BooleanMoreOrEqual:
                case Operators.BooleanEqual:
                case Operators.BooleanNotEqual:
                case "~":
                    return 5;
                case "and":
                case Operators.BooleanAnd:
                    return 4;
                case "or":
                case Operators.BooleanOr:
                case Operators.BooleanXor:
                    return 3;
                case "=":
                case Operators.SymbolicEqual:
                    return 2;
                case ":=":
                case Operators.Definition:
                case Operators.DefinitionOld:
                case ">>":
                case "<<":
                    return 1;
            }

            return 12;
        }

        public static bool IsParam(ref char value)
        {
            if (Char.IsLetterOrDigit(value)) return true;
            // Each of these marks is part of a parameter unless it is the current argument
            // separator; with ';' as separator, ',' and '.' are accepted and ';' is not.
            if (GlobalParams.ArgumentsSeparator != ';' && value == ';') return true;
            if (GlobalParams.ArgumentsSeparator != ',' && value == ',') return true;
            if (GlobalParams.ArgumentsSeparator != '.' && value == '.') return true;
            if (value == LanguageResource.GetString(LanguageKeys.LanguageDependent)[0]) return true;
            if (value == '°' || value == '\'' || value == '"') return true;
            if (value == '_') return true;
            if (value == '`' || value == Symbols.Infinity[0]) return true;

            return false;
        }
        public static string LongNumber(string D)
        {
            return LongNumber(Convert.ToDouble(D));
        }
        public static string LongNumber(double D)
        {
            // Example: 2.5 gives "2.500000000000000", trimming gives "2.5", then the user
            // separator is applied; 100 gives "100." then "100", because the separator protects
            // the zeros before it. Infinity is not checked here, unlike in LongNumberSystem.
            return SetUserSeparator(D.ToString("F15").TrimEnd('0').TrimEnd(GlobalParams.DecimalSymbolSystem).TrimEnd(GlobalParams.DecimalSymbol));
        }
        public static string LongNumberSystem(double D)
        {
            // An infinite result is raised as an error chosen by its sign instead of being
            // formatted.
            if (Double.IsInfinity(D))
            {
                if (D > 0.0d)
                    throw new EvaluationException(Errors.ResultIsAboveMaxAllowedPositiveNumber);
                else
                    throw new EvaluationException(Errors.ResultIsBelowMinAllowedNegativeNumber);
            }
            return D.ToString("F15").TrimEnd('0').TrimEnd(GlobalParams.DecimalSymbolSystem).TrimEnd(GlobalParams.DecimalSymbol);
        }

        public static string SetSystemSeparator(string value)
        {
            // Text of at least two characters wrapped in double quotes is a string literal and
            // comes back unchanged.
            if (!string.IsNullOrEmpty(value) && (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"'))
                return value;
            return value.Replace(GlobalParams.DecimalSymbol, GlobalParams.DecimalSymbolSystem);
        }
        public static string SetUserSeparator(string value)
        {
            if (!string.IsNullOrEmpty(value) && (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"'))
                return value;
            return value.Replace(GlobalParams.DecimalSymbolSystem, GlobalParams.DecimalSymbol);
        }

        public static string IntToFileSize(double s)
        {
            int order = 0;
            // Example: 1536 divides once to 1.5 with order 1, giving "1.50KB"; exactly 1024 stays
            // "1024.00B" because the test is strictly greater; order stops at 4.
            while ((s / 1024.0d) > 1.0d && order < 4)
            {
                s /= 1024.0d;
                order++;
            }
            string size = s.ToString("F2");
            if (order == 0)
                size += "B";
            else if (order == 1)
                size += "KB";
            else if (order == 2)
                size += "MB";
            else if (order == 3)
                size += "GB";
            else if (order == 4)
                size += "TB";
            return size;
        }
    }
}
