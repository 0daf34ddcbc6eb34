using System;
using System.Collections.Generic;
using TalviMex.Manager;

namespace TalviMex.Math.Symbolic {
    public partial class BasicRules {
        private static List<Rule> rules;

        public BasicRules() {}

        private static bool Match(
            MItem a,
            MItem b,
            ref Dictionary<string, MItem> dic) {
            if (b.Type == TermType.Operand) {
                if (b.Origin != TermOrigin.Implicit ||
                    b.Text.StartsWith(StringLookup.GetString(-996813947))) {
                    if (a.Inverse == b.Inverse) {
                        var c = a.Inverse ?
                                a.GetItemWithOptions(false, true) :
                                a;
                        if (b.Negative) {
                            c = -c;
                        }

                        MItem cc;
                        if (dic.TryGetValue(b.Text, out cc)) {
                            return c == cc;
                        }
                        dic.Add(b.Text, c);
                        return true;
                    }
                }
            }

            if (a.Type != b.Type ||
                a.Text != b.Text ||
                a.Items.Length != b.Items.Length ||
                a.Inverse != b.Inverse ||
                a.Negative != b.Negative) {
                return false; // main check
            }

            for (int index = a.Items.Length - 1;
                 index >= 0;
                 index--) {
                if (!Match(a.Items[index],
                           b.Items[index],
                           ref dic)) {
                    return false;
                }
            }

            return true;
        }

        private static void Substitute(
            Dictionary<string, MItem> dic,
            ref MItem b) {
            if (b.Type == TermType.Operand) {
                foreach (var pair in dic) {
                    if (b.Text == pair.Key) {
                        bool negative = b.Negative;
                        bool inverse = b.Inverse;
                        b = new MItem(pair.Value);
                        if (negative) {
                            b.Negative = !b.Negative;
                        }
                        if (inverse) {
                            b.Inverse = !b.Inverse;
                        }
                        return;
                    }
                }
            } else {
                for (int index = b.Items.Length - 1;
                     index >= 0;
                     index--) {
                    Substitute(dic, ref b.Items[index]);
                }
            }
        }

        private static MItem Apply(
            MItem a,
            MItem b,
            MItem c) {
            MItem result = a;

            if (a.Type == b.Type &&
                a.Text == b.Text &&
                a.Items.Length == b.Items.Length) {

                Dictionary<string, MItem> dic = new Dictionary<string, MItem>();

                for (
                    int index = b.Items.Length - 1;
                    index >= 0;
                    index--) {
                    if (!Match(a.Items[index],
                               b.Items[index],
                               ref dic)) {
                        dic.Clear();
                        break;
                    }
                }

                if (dic.Count > 0) {
                    result = new MItem(c);

                    if (a.Negative) {
                        result.Negative = !result.Negative;
                    }
                    if (a.Inverse) {
                        result.Inverse = !result.Inverse;
                    }

                    Substitute(dic, ref result);
                }
            }

            for (int index = result.Items.Length - 1;
                 index >= 0;
                 index--) {
                result[index] =
                    Apply(result[index], b, c);
            }

            return result;
        }

        private static void AddRule(List<Rule> a,
                                    string b,
                                    string c,
                                    RuleKind type) {
            b = TalviMex.Manager.Converter.CorrectExpressionString(b,
                GlobalParams.DecimalSymbolStandard,
                GlobalParams.DecimalSymbol,
                GlobalParams.ArgumentsSeparatorStandard,
                GlobalParams.ArgumentsSeparator);

            Term[] patternTerms =
                TalviMex.Manager.Converter.ToTerms(b);
            foreach (Term term in patternTerms) {
                TermInfo.ChangeTermNamingType(term, Guid.Empty, GlobalParams.NamingType);
            }

            MItem pattern = Converter.ToMItem(patternTerms);
            pattern = Expansion.Prepare(ref pattern);
            pattern = Expression.Simplify(pattern, new ActionContext());

            c = TalviMex.Manager.Converter.CorrectExpressionString(c,
                GlobalParams.DecimalSymbolStandard,
                GlobalParams.DecimalSymbol,
                GlobalParams.ArgumentsSeparatorStandard,
                GlobalParams.ArgumentsSeparator);

            Term[] replacementTerms =
                TalviMex.Manager.Converter.ToTerms(c);
            foreach (Term term in replacementTerms) {
                TermInfo.ChangeTermNamingType(term, Guid.Empty, GlobalParams.NamingType);
            }

            MItem replacement = Converter.ToMItem(replacementTerms);
            replacement = Expansion.Prepare(ref replacement);
            replacement = Expression.Simplify(replacement, new ActionContext());

            a.Add(
                new Rule(
                    pattern,
                    replacement,
                    type));
        }

        private static IEnumerable<Rule> GetRules() {
            if (rules == null) {
                List<Rule> a = new List<Rule>();
                AddRule(a, StringLookup.GetString(-996813939), StringLookup.GetString(-996813925), RuleKind.Both);
                AddRule(a, StringLookup.GetString(-996813911), StringLookup.GetString(-996813897), RuleKind.Both);
                AddRule(a, StringLookup.GetString(-996813880), StringLookup.GetString(-996813855), RuleKind.Decompose);
                AddRule(a, StringLookup.GetString(-996813845), StringLookup.GetString(-996814080), RuleKind.Decompose);
                AddRule(a, StringLookup.GetString(-996814070), StringLookup.GetString(-996814050), RuleKind.Compose);
                AddRule(a, StringLookup.GetString(-996814035), StringLookup.GetString(-996814015), RuleKind.Compose);
                AddRule(a, StringLookup.GetString(-996814004), StringLookup.GetString(-996813984), RuleKind.Compose);
                AddRule(a, StringLookup.GetString(-996813969), StringLookup.GetString(-996814205), RuleKind.Compose);
                AddRule(a, StringLookup.GetString(-996814194), StringLookup.GetString(-996814174), RuleKind.Compose);
                AddRule(a, StringLookup.GetString(-996814166), StringLookup.GetString(-996814174), RuleKind.Compose);
                rules = a;
            }

            return rules;
        }

        public static MItem Decompose(MItem item) {
            MItem result =
                item;
            foreach (var rule in GetRules()) {
                if (rule.Kind != RuleKind.Compose) {
                    result = Apply(
                        result,
                        rule.Replacement,
                        rule.Pattern);
                }
            }
            return result;
        }

        public static MItem Compose(MItem item) {
            MItem result = item;
            foreach (var rule in GetRules()) {
                if (rule.Kind != RuleKind.Decompose) {
                    result = Apply(result, rule.Pattern, rule.Replacement);
                }
            }

            return result;
        }

        private sealed class Rule {
            public MItem Pattern;
            public MItem Replacement;
            public RuleKind Kind;

            public Rule(MItem pattern, MItem replacement, RuleKind kind) {
                Pattern = pattern;
                Replacement = replacement;
                Kind = kind;
            }
        }
    }
}
