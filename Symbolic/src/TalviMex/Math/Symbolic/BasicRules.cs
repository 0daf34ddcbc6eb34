/*
 * Rewrites symbolic expression trees with a fixed table of pattern and replacement rules. GetRules
 * parses each rule's two texts once and caches them. Compose applies the rules forward and
 * Decompose applies them backward, in list order, with each rule working on the previous one's
 * output. Apply finds nodes shaped like a pattern, Match binds the pattern's placeholder operands
 * to subtrees in a dictionary shared across that node's children, and Substitute fills those
 * placeholders in a copy of the replacement.
 */
using System;
using System.Collections.Generic;
using TalviMex.Manager;

namespace TalviMex.Math.Symbolic {
    public partial class BasicRules {
        /// <summary>
        /// Cached rules; null until the first GetRules call.
        /// </summary>
        private static List<Rule> rules;

        public BasicRules() {}

        /// <summary>
        /// Checks item against pattern and records placeholder bindings in dic. A placeholder is an
        /// operand pattern that is not numeric or whose text starts with the looked-up prefix, and
        /// it takes any item with the same Inverse flag. Bindings accumulate across sibling calls,
        /// so a placeholder used twice must meet equal subtrees. Bindings made before a failure
        /// stay in dic.
        /// </summary>
        private static bool Match(
            MItem item,
            MItem pattern,
            ref Dictionary<string, MItem> dic) {
            if (pattern.Type == TermType.Operand) {
                if (pattern.Origin != TermOrigin.Numeric ||
                    pattern.Text.StartsWith(StringLookup.GetString(-996813947))) {
                    if (item.Inverse == pattern.Inverse) {
                        var value = item.Inverse ?
                                item.GetItemWithOptions(false, true) :
                                item;
                        // A negated placeholder binds the negated item: pattern -x against y binds
                        // x to -y, and Substitute flips the sign back when it fills a negated x.
                        if (pattern.Negative) {
                            value = -value;
                        }

                        MItem bound;
                        if (dic.TryGetValue(pattern.Text, out bound)) {
                            return value == bound;
                        }
                        dic.Add(pattern.Text, value);
                        return true;
                    }
                }
            }

            // Other nodes, and placeholders whose Inverse flag differs from the item's, need equal
            // type, text, child count and flags, then children that match by position.
            if (item.Type != pattern.Type ||
                item.Text != pattern.Text ||
                item.Items.Length != pattern.Items.Length ||
                item.Inverse != pattern.Inverse ||
                item.Negative != pattern.Negative) {
                return false; // main check
            }

            for (int index = item.Items.Length - 1;
                 index >= 0;
                 index--) {
                if (!Match(item.Items[index],
                           pattern.Items[index],
                           ref dic)) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Replaces each operand whose text is bound in dic with a new MItem made from the bound
        /// value, flipping its Negative and Inverse for each flag the placeholder carried; unbound
        /// operands stay as they are. Children are passed by ref so the replacements land in the
        /// Items arrays.
        /// </summary>
        private static void Substitute(
            Dictionary<string, MItem> dic,
            ref MItem item) {
            if (item.Type == TermType.Operand) {
                foreach (var pair in dic) {
                    if (item.Text == pair.Key) {
                        bool negative = item.Negative;
                        bool inverse = item.Inverse;
                        item = new MItem(pair.Value);
                        if (negative) {
                            item.Negative = !item.Negative;
                        }
                        if (inverse) {
                            item.Inverse = !item.Inverse;
                        }
                        return;
                    }
                }
            } else {
                for (int index = item.Items.Length - 1;
                     index >= 0;
                     index--) {
                    Substitute(dic, ref item.Items[index]);
                }
            }
        }

        /// <summary>
        /// Rewrites nodes that match pattern and returns the resulting tree. The root test skips
        /// the Negative and Inverse flags; those flags are toggled onto the replacement instead.
        /// The children of the result are then visited, so rewriting continues below both kept and
        /// newly built nodes.
        /// </summary>
        private static MItem Apply(
            MItem item,
            MItem pattern,
            MItem replacement) {
            MItem result = item;

            if (item.Type == pattern.Type &&
                item.Text == pattern.Text &&
                item.Items.Length == pattern.Items.Length) {

                Dictionary<string, MItem> dic = new Dictionary<string, MItem>();

                for (
                    int index = pattern.Items.Length - 1;
                    index >= 0;
                    index--) {
                    if (!Match(item.Items[index],
                               pattern.Items[index],
                               ref dic)) {
                        // Partial bindings are dropped so a failed match cannot trigger the
                        // rewrite.
                        dic.Clear();
                        break;
                    }
                }

                // Success is read from a non-empty dictionary, so a match that binds no
                // placeholder leaves the node unchanged.
                if (dic.Count > 0) {
                    result = new MItem(replacement);

                    if (item.Negative) {
                        result.Negative = !result.Negative;
                    }
                    if (item.Inverse) {
                        result.Inverse = !result.Inverse;
                    }

                    Substitute(dic, ref result);
                }
            }

            for (int index = result.Items.Length - 1;
                 index >= 0;
                 index--) {
                result[index] =
                    Apply(result[index], pattern, replacement);
            }

            return result;
        }

        /// <summary>
        /// Turns a rule's two texts into trees along one path and appends the Rule. Each text is
        /// adjusted using the standard and current decimal symbol and argument separator, split
        /// into terms, set to the global naming type, built into a tree, prepared and simplified.
        /// Match compares text and child counts exactly, so the shape a pattern has after this path
        /// decides what it can match.
        /// </summary>
        private static void AddRule(List<Rule> list,
                                    string patternText,
                                    string replacementText,
                                    RuleKind type) {
            patternText = TalviMex.Manager.Converter.CorrectExpressionString(patternText,
                GlobalParams.DecimalSymbolStandard,
                GlobalParams.DecimalSymbol,
                GlobalParams.ArgumentsSeparatorStandard,
                GlobalParams.ArgumentsSeparator);

            Term[] patternTerms =
                TalviMex.Manager.Converter.ToTerms(patternText);
            foreach (Term term in patternTerms) {
                TermInfo.ChangeTermNamingType(term, Guid.Empty, GlobalParams.NamingType);
            }

            // Converter here resolves to the class in this namespace, whose Term[] overload builds
            // the tree from postfix order.
            MItem pattern = Converter.ToMItem(patternTerms);
            pattern = Expansion.Prepare(ref pattern);
            pattern = Expression.Simplify(pattern, new ActionContext());

            replacementText = TalviMex.Manager.Converter.CorrectExpressionString(replacementText,
                GlobalParams.DecimalSymbolStandard,
                GlobalParams.DecimalSymbol,
                GlobalParams.ArgumentsSeparatorStandard,
                GlobalParams.ArgumentsSeparator);

            Term[] replacementTerms =
                TalviMex.Manager.Converter.ToTerms(replacementText);
            foreach (Term term in replacementTerms) {
                TermInfo.ChangeTermNamingType(term, Guid.Empty, GlobalParams.NamingType);
            }

            MItem replacement = Converter.ToMItem(replacementTerms);
            replacement = Expansion.Prepare(ref replacement);
            replacement = Expression.Simplify(replacement, new ActionContext());

            list.Add(
                new Rule(
                    pattern,
                    replacement,
                    type));
        }

        /// <summary>
        /// The list is built only once, so the symbol, separator and naming type in effect on the
        /// first call are fixed into every rule.
        /// </summary>
        private static IEnumerable<Rule> GetRules() {
            if (rules == null) {
                List<Rule> list = new List<Rule>();
                // Two rules run in both directions, two only in Decompose and six only in Compose;
                // the last two rules share one replacement text.
                AddRule(list, StringLookup.GetString(-996813939), StringLookup.GetString(-996813925), RuleKind.Both);
                AddRule(list, StringLookup.GetString(-996813911), StringLookup.GetString(-996813897), RuleKind.Both);
                AddRule(list, StringLookup.GetString(-996813880), StringLookup.GetString(-996813855), RuleKind.Decompose);
                AddRule(list, StringLookup.GetString(-996813845), StringLookup.GetString(-996814080), RuleKind.Decompose);
                AddRule(list, StringLookup.GetString(-996814070), StringLookup.GetString(-996814050), RuleKind.Compose);
                AddRule(list, StringLookup.GetString(-996814035), StringLookup.GetString(-996814015), RuleKind.Compose);
                AddRule(list, StringLookup.GetString(-996814004), StringLookup.GetString(-996813984), RuleKind.Compose);
                AddRule(list, StringLookup.GetString(-996813969), StringLookup.GetString(-996814205), RuleKind.Compose);
                AddRule(list, StringLookup.GetString(-996814194), StringLookup.GetString(-996814174), RuleKind.Compose);
                AddRule(list, StringLookup.GetString(-996814166), StringLookup.GetString(-996814174), RuleKind.Compose);
                rules = list;
            }

            return rules;
        }

        /// <summary>
        /// Uses the rules that are not Compose-only in reverse, with the replacement as the pattern
        /// and the pattern as the replacement.
        /// </summary>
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

        /// <summary>
        /// Uses the rules that are not Decompose-only forward, from pattern to replacement.
        /// </summary>
        public static MItem Compose(MItem item) {
            MItem result = item;
            foreach (var rule in GetRules()) {
                if (rule.Kind != RuleKind.Decompose) {
                    result = Apply(result, rule.Pattern, rule.Replacement);
                }
            }

            return result;
        }

        /// <summary>
        /// Pairs a parsed pattern and replacement with the kind that decides whether Compose,
        /// Decompose or both use the rule.
        /// </summary>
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
