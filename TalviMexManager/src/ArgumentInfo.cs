/*
 * Describes one function argument, either by free text or by a section kind, and renders it as a
 * camelCase name. Text takes priority when it is set. Otherwise the section picks a fixed entry
 * from GlobalParams.StringsGUI. ToString splits the chosen text into words, capitalises each word,
 * joins them and lowercases the first letter.
 */
using System;

namespace TalviMex.Manager
{
    public class ArgumentInfo
    {
        /// <summary>
        /// Section None means ToString would use the default table entry if this text were empty.
        /// </summary>
        public ArgumentInfo(string text)
        {
            this.Text = text;
            this.Section = ArgumentSections.None;
        }

        /// <summary>
        /// Text is left empty so that ToString falls back to the section's string.
        /// </summary>
        public ArgumentInfo(ArgumentSections section)
        {
            this.Text = string.Empty;
            this.Section = section;
        }

        private string _Text;
        private ArgumentSections _Section;

        public string Text
        {
            get { return this._Text; }
            set { this._Text = value; }
        }

        public ArgumentSections Section
        {
            get { return this._Section; }
            set { this._Section = value; }
        }

        /// <summary>
        /// Each section maps to a fixed index in the shared GUI string table. None and any unlisted
        /// value fall through to the default entry.
        /// </summary>
        private string ConvertToString()
        {
            switch (this.Section)
            {
                case ArgumentSections.Action:
                    return GlobalParams.StringsGUI[497];

                case ArgumentSections.ColumnVector:
                    return GlobalParams.StringsGUI[493];

                case ArgumentSections.ComplexNumber:
                    return GlobalParams.StringsGUI[481];

                case ArgumentSections.Condition:
                    return GlobalParams.StringsGUI[495];

                case ArgumentSections.Currency:
                    return GlobalParams.StringsGUI[502];

                case ArgumentSections.Date:
                    return GlobalParams.StringsGUI[501];

                case ArgumentSections.Default:
                    return GlobalParams.StringsGUI[499];

                case ArgumentSections.Delimiter:
                    return GlobalParams.StringsGUI[498];

                case ArgumentSections.Expression:
                    return GlobalParams.StringsGUI[488];

                case ArgumentSections.FileName:
                    return GlobalParams.StringsGUI[494];

                case ArgumentSections.Function:
                    return GlobalParams.StringsGUI[487];

                case ArgumentSections.ImaginaryNumber:
                    return GlobalParams.StringsGUI[483];

                case ArgumentSections.Increment:
                    return GlobalParams.StringsGUI[496];

                case ArgumentSections.Matrix:
                    return GlobalParams.StringsGUI[491];

                case ArgumentSections.Name:
                    return GlobalParams.StringsGUI[500];

                case ArgumentSections.NumericExpression:
                    return GlobalParams.StringsGUI[490];

                case ArgumentSections.RealNumber:
                    return GlobalParams.StringsGUI[482];

                case ArgumentSections.RowVector:
                    return GlobalParams.StringsGUI[492];

                case ArgumentSections.String:
                    return GlobalParams.StringsGUI[484];

                case ArgumentSections.SymbolicExpression:
                    return GlobalParams.StringsGUI[489];

                case ArgumentSections.Unit:
                    return GlobalParams.StringsGUI[486];

                case ArgumentSections.Variable:
                    return GlobalParams.StringsGUI[485];

                default:
                    return GlobalParams.StringsGUI[480];
            }
        }

        public override string ToString()
        {
            string text;

            // Null or empty text triggers the section lookup.
            if (string.IsNullOrEmpty(this._Text))
                text = this.ConvertToString();
            else
                text = this._Text;

            string[] words;

            // Consecutive separators produce empty pieces, and the loop below skips them.
            words = text.Split(' ', '-', '_', '\t');

            text = string.Empty;
            foreach (string s in words)
            {
                // Example: "FILE_name-x" splits into FILE, name and x, which join as "FileNameX".
                // The next step turns that into "fileNameX".
                if (!string.IsNullOrEmpty(s))
                    text += s[0].ToString().ToUpper() + s.Substring(1).ToLower();
            }

            // If every piece was empty, for example text " - ", the result is "value".
            if (!string.IsNullOrEmpty(text))
                text = text[0].ToString().ToLower() + text.Substring(1);
            else
                text = "value";

            return text;
        }
    }
}
