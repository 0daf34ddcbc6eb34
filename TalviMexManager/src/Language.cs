/*
 * Translates between short and full language names using the two-column
 * GlobalParams.AvailableLanguages table, matching case-insensitively and returning the input
 * unchanged when no row matches.
 */
using System;

namespace TalviMex.Manager
{
    public class Language
    {
        public static string GetFullName(string shortName)
        {
            for (int i = 0; i < GlobalParams.AvailableLanguages.GetLength(0); i++)
                if (shortName.ToLower() == GlobalParams.AvailableLanguages[i, 0].ToLower())
                    return GlobalParams.AvailableLanguages[i, 1];

            return shortName;
        }
        public static string GetShortName(string fullName)
        {
            for (int i = 0; i < GlobalParams.AvailableLanguages.GetLength(0); i++)
                if (fullName.ToLower() == GlobalParams.AvailableLanguages[i, 1].ToLower())
                    return GlobalParams.AvailableLanguages[i, 0].ToLower();

            return fullName;
        }
    }
}
