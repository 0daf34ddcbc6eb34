/*
 * Defines a measurement unit either by a relation expression or by a pair of conversion
 * expressions, plus a description, a section and a base-unit flag. Expression strings are parsed
 * with the standard separators and then changed to the user's decimal symbol. Static lookups
 * search GlobalParams.BuiltInUnitsLinear before BuiltInUnitsNonLinear and map between a unit's
 * current Text and its DefaultNames. A name found in both collections therefore resolves to the
 * linear one.
 */
using System;
using TalviMex.Localization;

namespace TalviMex.Manager
{
    public class UnitDefinition
    {
        private string _text;
        private Term[] _relation;
        private Term[] _convertFrom;
        private Term[] _convertTo;
        private string _description;
        private UnitSections _type;
        private bool _baseUnit;
        private string[] _defaultNames;

        public UnitDefinition(string text, string relation, string description, UnitSections type)
        {
            // The name is written with the standard decimal and argument separators and converted
            // to the user's; the other constructors store their name as given.
            _text = Converter.CorrectExpressionString(text, GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbol,
                GlobalParams.ArgumentsSeparatorStandard, GlobalParams.ArgumentsSeparator);
            // A null or empty relation leaves Relation null.
            if (!string.IsNullOrEmpty(relation))
            {
                _relation = Converter.ToTermsStandard(relation);
                Converter.CorrectExpressionTerms(ref _relation, GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbol);
            }
            else
                _relation = null;
            _description = description;
            _type = type;
        }
        public UnitDefinition(string text, string relation, string description, UnitSections type, bool baseUnit)
            : this(text, relation, description, type)
        {
            // Runs the relation constructor first; every other constructor leaves BaseUnit false.
            _baseUnit = baseUnit;
        }
        public UnitDefinition(string text, Term[] convertFrom, Term[] convertTo, string description, UnitSections type)
        {
            _text = text;
            _convertFrom = convertFrom;
            Converter.CorrectExpressionTerms(ref _convertFrom, GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbol);
            _convertTo = convertTo;
            Converter.CorrectExpressionTerms(ref _convertTo, GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbol);
            _description = description;
            _type = type;
        }
        public UnitDefinition(string text, string convertFrom, string convertTo, string description, UnitSections type)
        {
            _text = text;
            _convertFrom = Converter.ToTermsStandard(convertFrom);
            _convertFrom = Expression.SubTerms(_convertFrom, 1, _convertFrom.Length - 2);
            Converter.CorrectExpressionTerms(ref _convertFrom, GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbol);
            _convertTo = Converter.ToTermsStandard(convertTo);
            _convertTo = Expression.SubTerms(_convertTo, 1, _convertTo.Length - 1);
            Converter.CorrectExpressionTerms(ref _convertTo, GlobalParams.DecimalSymbolStandard, GlobalParams.DecimalSymbol);
            _description = description;
            _type = type;
        }

        public string Text
        {
            get { return _text; }
        }
        public string[] DefaultNames
        {
            // Set from outside; the lookups below read it with no null check, so every built-in
            // unit needs it set, even to an empty array.
            get { return _defaultNames; }
            set { _defaultNames = value; }
        }
        public Term[] Relation
        {
            get { return _relation; }
        }
        public Term[] ConvertFrom
        {
            get { return _convertFrom; }
        }
        public Term[] ConvertTo
        {
            get { return _convertTo; }
        }
        public string Description
        {
            get { return _description; }
        }
        public UnitSections Type
        {
            get { return _type; }
        }
        public bool BaseUnit
        {
            get { return _baseUnit; }
        }

        /// <summary>
        /// Finds the built-in unit with the same Text and returns its first default name; with no
        /// match or an empty DefaultNames, Text itself is returned.
        /// </summary>
        public string GetDefaultName()
        {
            foreach (var u in GlobalParams.BuiltInUnitsLinear)
            {
                if (u.Value.Text == Text)
                {
                    if (u.Value.DefaultNames.Length > 0)
                        return u.Value.DefaultNames[0];
                    else
                        return Text;
                }
            }
            foreach (var u in GlobalParams.BuiltInUnitsNonLinear)
            {
                if (u.Value.Text == Text)
                {
                    if (u.Value.DefaultNames.Length > 0)
                        return u.Value.DefaultNames[0];
                    else
                        return Text;
                }
            }

            return Text;
        }
        /// <summary>
        /// Inverse of GetDefaultName: returns the Text of the built-in unit listing the given
        /// default name, or the input itself if none does.
        /// </summary>
        public static string GetCurrentUnitName(string defaultName)
        {
            UnitDefinition def;
            if (TryGetCurrentUnit(defaultName, out def))
                return def.Text;

            return defaultName;
        }
        public static bool TryGetCurrentUnit(string defaultName, out UnitDefinition unitDef)
        {
            foreach (var u in GlobalParams.BuiltInUnitsLinear)
            {
                // Any entry in DefaultNames matches, not only the first.
                foreach (string name in u.Value.DefaultNames)
                    if (name == defaultName)
                    {
                        unitDef = u.Value;
                        return true;
                    }
            }
            foreach (var u in GlobalParams.BuiltInUnitsNonLinear)
            {
                foreach (string name in u.Value.DefaultNames)
                    if (name == defaultName)
                    {
                        unitDef = u.Value;
                        return true;
                    }
            }

            unitDef = null;
            return false;
        }

        /// <summary>
        /// Works like TermInfo.IsPreserved for units only, but hands back the shared built-in
        /// definition itself rather than a new object.
        /// </summary>
        public static bool IsUnitPreserved(Term term, out UnitDefinition result)
        {
            //Ignore numbers
            if (Char.IsDigit(term.Text[0]) || term.Text[0] == GlobalParams.DecimalSymbol || term.Text[0] == LanguageResource.GetString(LanguageKeys.LanguageDependent)[0])
            {
                result = null;
                return false;
            }

            //Check if it's a valid constant or unit
            if (term.Type == TermType.Operand)
            {
                foreach (var u in GlobalParams.BuiltInUnitsLinear)
                {
                    if (u.Value.Text == term.Text)
                    {
                        result = u.Value;
                        return true;
                    }
                }
                foreach (var u in GlobalParams.BuiltInUnitsNonLinear)
                {
                    if (u.Value.Text == term.Text)
                    {
                        result = u.Value;
                        return true;
                    }
                }
            }
            else
            {
                // Non-operand terms, like operands with no matching unit, give false and a null
                // result.
                result = null;
                return false;
            }

            result = null;
            return false;
        }
    }
}
