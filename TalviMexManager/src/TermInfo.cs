/*
 * Describes a built-in or plugin-provided term with names under several naming types, a
 * description, a section, visibility and argument texts. NameGuid selects which stored name Text
 * shows. IsPreserved decides whether a parsed Term is a known function, unit, built-in variable or
 * plugin term, using Exists to compare texts under a chosen naming type. ChangeTermNamingType
 * builds on it to rename a term from one naming type to another.
 */
using System;
using System.Collections;
using TalviMex.Localization;

namespace TalviMex.Manager
{
    public class TermInfo : Term
    {
        /// <summary>
        /// Maps a naming-type Guid to a name; the entry under Guid.Empty is the constructor's name
        /// and serves as the fallback.
        /// </summary>
        private Hashtable _texts;
        private Guid _typeInUse;
        private string _description;
        private bool _visible;
        private FunctionSections _section;
        private ArgumentInfo[] _args;

        public TermInfo(string name, TermType type, string description, FunctionSections section, bool visible, params ArgumentInfo[] args)
            : base(name, type, args.Length == 0 ? -1 : args.Length)
        {
            _texts = new Hashtable();
            _typeInUse = Guid.Empty;
            _texts.Add(_typeInUse, name);
            _description = description;
            _section = section;
            _visible = visible;
            _args = args;
        }

        public string Description
        {
            get { return _description; }
        }
        public bool Visible
        {
            get { return _visible; }
        }
        public FunctionSections Section
        {
            get { return _section; }
        }

        public Guid NameGuid
        {
            get { return _typeInUse; }
            set
            {
                // A Guid with a stored name switches Text to it; an unknown Guid or empty name
                // falls back to the default name, and nothing changes if the default is already in
                // use.
                string tmp = (string)_texts[value];
                if (!string.IsNullOrEmpty(tmp))
                {
                    Text = tmp;
                    _typeInUse = value;
                }
                else if (_typeInUse != Guid.Empty)
                {
                    Text = (string)_texts[Guid.Empty];
                    _typeInUse = Guid.Empty;
                }
            }
        }

        private ArgumentInfo[] Args
        {
            get { return _args; }
        }

        public void AddNameGuidPair(string name, Guid guid)
        {
            // Hashtable.Add throws if the Guid already has a name, Guid.Empty included.
            _texts.Add(guid, name);
        }

        /// <summary>
        /// The name stored for a naming type, else the default name (as NameGuid would choose).
        /// </summary>
        public string GetName(Guid guid)
        {
            string tmp = (string)_texts[guid];
            return string.IsNullOrEmpty(tmp) ? (string)_texts[Guid.Empty] : tmp;
        }

        public static bool ChangeTermNamingType(Term term, Guid fromType, Guid toType)
        {
            TermInfo result;

            if (fromType == toType || !IsPreserved(term, fromType, out result))
                return false;

            // Switching to toType yields the new text for the term; the info is then set back to
            // the current naming type, because built-in function entries are shared. Units and
            // variables come back as new TermInfo objects holding only the default name, so their
            // text stays the same.
            result.NameGuid = toType;
            term.Text = result.Text;

            if (toType != GlobalParams.NamingType)
                result.NameGuid = GlobalParams.NamingType;

            return true;
        }

        public static bool Exists(TermInfo[] infos, Term term, Guid functionType, out TermInfo result)
        {
            foreach (TermInfo info in infos)
            {
                if (!info.Visible)
                    continue;

                if (info.Type == term.Type)
                    if ((info.ChildCount == -1 && term.Type == TermType.Function) || (info.ChildCount == term.ChildCount))
                    {
                        string tmp;
                        // For another naming type, Text is switched for the comparison and then
                        // restored, so the info ends as it started.
                        if (functionType != GlobalParams.NamingType)
                        {
                            Guid t = info.NameGuid;
                            info.NameGuid = functionType;
                            tmp = info.Text;
                            info.NameGuid = t;
                        }
                        else
                            tmp = info.Text;

                        if (tmp == term.Text)
                        {
                            result = info;
                            return true;
                        }
                    }
            }

            result = null;
            return false;
        }
        public static bool IsPreserved(Term term, Guid functionType, out TermInfo result)
        {
            //Ignore numbers
            if (Char.IsDigit(term.Text[0]) || term.Text[0] == GlobalParams.DecimalSymbol || term.Text[0] == LanguageResource.GetString(LanguageKeys.LanguageDependent)[0])
            {
                result = null;
                return false;
            }

            //Check if it's a valid function
            if (term.Type == TermType.Function)
            {
                // A function missing from the built-ins falls through to the plugin search below.
                if (Exists(GlobalParams.BuiltInFunctions, term, functionType, out result))
                    return true;
            }
            //Check if it's a valid constant or unit
            else if (term.Type == TermType.Operand)
            {
                foreach (var u in GlobalParams.BuiltInUnitsLinear)
                {
                    if (u.Value.Text == term.Text)
                    {
                        result = new TermInfo(term.Text, term.Type, u.Value.Description, FunctionSections.Unknown, true);
                        return true;
                    }
                }
                foreach (var u in GlobalParams.BuiltInUnitsNonLinear)
                {
                    if (u.Value.Text == term.Text)
                    {
                        result = new TermInfo(term.Text, term.Type, u.Value.Description, FunctionSections.Unknown, true);
                        return true;
                    }
                }
                for (int i = 0; i < GlobalParams.BuiltInVariables.GetLength(0); i++)
                {
                    if ((string)GlobalParams.BuiltInVariables[i, 0] == term.Text)
                    {
                        result = new TermInfo(term.Text, term.Type, (string)GlobalParams.BuiltInVariables[i, 1], FunctionSections.Unknown, true);
                        return true;
                    }
                }
            }
            else
            {
                // Terms that are neither functions nor operands, such as operators, are rejected
                // without the plugin search.
                result = null;
                return false;
            }

            //Check if it's a valid plugin-handled function
            foreach (PluginInfo p in GlobalParams.Plugins)
            {
                if (p.Enabled && p.Plugin is IPluginHandleEvaluation)
                {
                    IPluginHandleEvaluation ip = (IPluginHandleEvaluation)p.Plugin;

                    if (Exists(ip.TermsHandled, term, functionType, out result))
                        return true;
                }
            }

            result = null;
            return false;
        }

        public override string ToString()
        {
            string name = Text;
            string[] args = new string[0];

            if (Type == TermType.Function)
            {
                name += "(";
                if (ChildCount > 0)
                {
                    // Example: two argument texts with ',' as separator build "f(#0**, #1**)";
                    // Remove drops the last separator and space, and args holds the texts numbered
                    // "1: " and "2: ".
                    args = new string[ChildCount];
                    for (int i = 0; i < _args.Length; i++)
                    {
                        name += "#" + i + "**" + GlobalParams.ArgumentsSeparator + " ";

                        string optn = (_args.Length > 1 ? (i + 1) + ": " : string.Empty);

                        args[i] = "\n\n" + optn + _args[i] + "\n\n";
                    }
                    name = name.Remove(name.Length - 2, 2);
                }
                name += ")";
            }

            name += "\n\n" + Description;

            // string.Format fills any {n} placeholders in the signature and description with the
            // argument texts; a malformed format is ignored and the text comes back unformatted.
            try
            {
                name = string.Format(name, args);
            }
            catch { }

            return name;
        }
    }
}
