/*
 * Normalizes and expands symbolic expression trees, and builds them from terms or strings. Two
 * looked-up operator texts recur, called S and P below: S is the one GetSummands splits into
 * terms, and P is the one MultiplyOut distributes. Prepare works bottom-up: Canonicalize turns two
 * other operator forms into S or P, and Flatten splices same-text children into their parent.
 * Expand, also bottom-up, turns each P node over S children into an S node of P products.
 * Converter builds trees from postfix terms with a stack, or from a string through
 * MItemConversion.
 */
using System.Collections;
using TalviMex.Manager;

namespace TalviMex.Math.Symbolic {
    public sealed class Expansion {
        public Expansion() {}

        /// <summary>
        /// Splices children that carry the node's own S or P text into the node, one level deep;
        /// inverted children of an S node are left in place. Each grandchild is inserted at the
        /// child's position, which pushes the child right, hence index++. Under S a negated child
        /// negates every grandchild, under P it negates only the first, and an inverted child
        /// inverts each grandchild. For example, negated S(y, z) inside S gives -y, -z, and
        /// inverted P(y, z) inside P gives y and z, both inverted.
        /// </summary>
        private static MItem Flatten(MItem a) {
            if (a.Type == TermType.Operator) {
                if (a.Text == StringLookup.GetString(-996814111) || a.Text == StringLookup.GetString(-996814119)) {
                    for (int index = 0; index < a.Items.Length; index++) {
                        if (a[index].Type == a.Type && a[index].Text == a.Text) {
                            if (a.Text != StringLookup.GetString(-996814111) || !a[index].Inverse) {
                                for (int i = 0, j = a[index].Items.Length; i < j; i++) {
                                    a.Items = MItem.ItemsInsertInto(a.Items, index, a[index][i]);
                                    int current = index++;
                                    if (a.Text == StringLookup.GetString(-996814111) || i == 0) {
                                        a[current].Negative = a[index].Negative ? !a[current].Negative : a[current].Negative;
                                    }

                                    a[current].Inverse = a[index].Inverse ? !a[current].Inverse : a[current].Inverse;
                                }

                                // After the child is removed, index-- makes the loop resume past
                                // the spliced grandchildren. They are not rescanned, because
                                // PrepareRecursive has already flattened them.
                                a.Items = MItem.ItemsRemoveAt(a.Items, index--);
                            }
                        }
                    }
                }
            }

            return a;
        }

        /// <summary>
        /// Rewrites two other operator texts. The first becomes P with its second child's Inverse
        /// flipped, so it needs at least two children. The second, with one child, is replaced by
        /// that child negated; with two children it becomes S with its second child negated. Other
        /// child counts are left as they are.
        /// </summary>
        private static MItem Canonicalize(MItem a) {
            if (a.Type == TermType.Operator) {
                if (a.Text == StringLookup.GetString(-996814138)) {
                    a.Text = StringLookup.GetString(-996814119);
                    a[1].Inverse = !a[1].Inverse;
                } else if (a.Text == StringLookup.GetString(-996814146)) {
                    if (a.Items.Length == 1) {
                        a = a[0];
                        a.Negative = !a.Negative;
                    } else if (a.Items.Length == 2) {
                        a.Text = StringLookup.GetString(-996814111);
                        a[1].Negative = !a[1].Negative;
                    }
                }
            }

            return a;
        }

        /// <summary>
        /// Children come first, and Canonicalize runs before Flatten, so a node just renamed to S
        /// or P is spliced with its already-flat children in one pass.
        /// </summary>
        private static MItem PrepareRecursive(MItem a) {
            for (int index = a.Items.Length - 1; index >= 0; index--) {
                a[index] = PrepareRecursive(a[index]);
            }

            a = Canonicalize(a);
            a = Flatten(a);
            return a;
        }

        /// <summary>
        /// value is not assigned here, so callers must take the returned tree, which is a different
        /// node when Canonicalize unwraps the root.
        /// </summary>
        public static MItem Prepare(ref MItem value) {
            return PrepareRecursive(value);
        }

        /// <summary>
        /// A non-inverted S node yields its children, and any other node yields a one-element
        /// array. The array is a's own Items, so pushing a's sign onto the terms also changes a's
        /// children: negated S(x, y) gives [-x, -y].
        /// </summary>
        private static void GetSummands(
            MItem a,
            out MItem[] summands) {
            if (a.Type == TermType.Operator &&
                a.Text == StringLookup.GetString(-996814111) &&
                !a.Inverse) {
                summands = a.Items;
                if (a.Negative) {
                    for (int index = 0;
                         index < summands.Length;
                         index++) {
                        summands[index].Negative =
                            !summands[index].Negative;
                    }
                }
            } else {
                MItem[] single = new MItem[1];
                single[0] = a;
                summands = single;
            }
        }

        /// <summary>
        /// For a P node, starts from the terms of the first child and crosses each further child's
        /// terms with the running list. Each pair becomes a P node that is flattened and then
        /// simplified by MMath. Counts multiply, so three children of two terms each give 8
        /// products; other nodes are returned unchanged.
        /// </summary>
        private static MItem MultiplyOut(MItem a) {
            if (a.Text == StringLookup.GetString(-996814119)) {
                MItem[] terms;
                Expansion.GetSummands(a[0], out terms);
                {
                    MItem[] summands, products;
                    int i = 1;
                    for (; i < a.Items.Length; i++) {
                        Expansion.GetSummands(a[i], out summands);
                        int u, w;
                        // products is filled from the end, which puts pair (w, u) at w *
                        // summands.Length + u: [x, y] crossed with [z, v] gives [P(x, z), P(x, v),
                        // P(y, z), P(y, v)].
                        int count = terms.Length * summands.Length;
                        products = new MItem[count];
                        for (w = terms.Length - 1; w >= 0; w--) {
                            for (u = summands.Length - 1; u >= 0; u--) {
                                count--;
                                products[count] = new MItem(
                                    new MItem[0],
                                    StringLookup.GetString(-996814119),
                                    TermType.Operator,
                                    TermOrigin.Numeric,
                                    false,
                                    false);
                                MItem product = products[count];
                                product.Items =
                                    new MItem[2]{
                                        MItem.Create(terms[w]),
                                        MItem.Create(summands[u]),
                                    };
                                products[count] =
                                    Flatten(products[count]);
                                products[count] =
                                    MMath.NumberSimplifier(products[count]);
                                products[count] =
                                    MMath.PowerSimp(products[count]);
                            }
                        }

                        terms = products;
                    }
                }

                // Several products become the children of a new S node that keeps a's Negative and
                // Inverse flags; a lone product takes those flags by toggling and replaces a.
                if (terms.Length > 1) {
                    a = new MItem(
                        new MItem[0],
                        StringLookup.GetString(-996814111),
                        TermType.Operator,
                        TermOrigin.Numeric,
                        a.Negative,
                        a.Inverse);
                    a.Items = terms;
                } else {
                    if (a.Negative) {
                        terms[0].Negative =
                            !terms[0].Negative;
                    }

                    if (a.Inverse) {
                        terms[0].Inverse =
                            !terms[0].Inverse;
                    }
                    a = terms[0];
                }
            }

            return a;
        }

        /// <summary>
        /// Works post-order, so MultiplyOut sees children that are already expanded.
        /// </summary>
        private static MItem ExpandRecursive(MItem a) {
            for (int index = a.Items.Length - 1;
                 index >= 0;
                 index--) {
                a[index] = ExpandRecursive(a[index]);
            }

            a = MultiplyOut(a);
            return a;
        }

        /// <summary>
        /// As in Prepare, value is not written back.
        /// </summary>
        public static MItem Expand(ref MItem value) {
            return ExpandRecursive(value);
        }
    }
}

namespace TalviMex.Math.Symbolic {
    public class Converter {
        public Converter() {}

        public static MItem ToMItem(string value) {
            return MItemConversion.Parse(value);
        }

        /// <summary>
        /// Reads terms in postfix order: each term pops ChildCount nodes into its slots from last
        /// to first, which keeps left-to-right order, and pushes one node. For example, [x, y, op
        /// with two children] yields op(x, y). A bracket pushes only its first child, and other
        /// term types drop what they popped. An empty array makes the final Stack.Pop throw, and
        /// only the top node is returned.
        /// </summary>
        public static MItem ToMItem(TalviMex.Manager.Term[] value) {
            Stack stack = new Stack();
            for (int i = 0; i < value.Length; i++) {
                MItem[] items =
                    new MItem[value[i].ChildCount];
                for (int j = items.Length - 1; j >= 0; j--) {
                    items[j] = (MItem)stack.Pop();
                }
                switch (value[i].Type) {
                    case TermType.Operand:
                        stack.Push(
                            new MItem(
                                MathMethods.SetSystemSeparator(
                                    value[i].Text)));
                        break;
                    case TermType.Operator:
                        stack.Push(
                            MItem.Create(
                                items,
                                value[i].Text,
                                TermType.Operator,
                                TermOrigin.Numeric,
                                false,
                                false // operator
                            ));
                        break;
                    case TermType.Function:
                        stack.Push(
                            MItem.Create(
                                items,
                                value[i].Text,
                                TermType.Function,
                                TermOrigin.Explicit,
                                false,
                                false // function
                            ));
                        break;
                    case TermType.Bracket:
                        stack.Push(items[0]);
                        break; // bracket
                }
            }
            return (MItem)stack.Pop();
        }

        public static string ToString(MItem value) {
            return value.ToString();
        }

        /// <summary>
        /// Adapts the Conversion&lt;MItem&gt; parser to MItem trees. The Create overrides make
        /// nodes with empty child slots, a slots for operators and one for functions and brackets,
        /// and PushFromStack fills them from the result stack.
        /// </summary>
        private sealed class MItemConversion : TalviMex.Manager.Conversion<MItem> {
            public MItemConversion() {}

            internal static MItem Parse(string value) {
                return new MItemConversion().ToPostfix(ref value).Pop(); // the root
            }

            protected override MItem CreateOperand(
                ref string s) {
                return new MItem(s); // operand
            }

            protected override MItem CreateOperator(
                ref string s,
                int a) {
                return new MItem(
                    new MItem[a],
                    s,
                    TermType.Operator,
                    TermOrigin.Numeric,
                    false,
                    false); // operator
            }

            protected override MItem CreateFunction(
                ref string s) {
                return new MItem(
                    new MItem[1],
                    s,
                    TermType.Function,
                    TermOrigin.Explicit,
                    false,
                    false); // function
            }

            protected override MItem CreateBracket(
                ref string s) {
                return new MItem(
                    new MItem[1],
                    s,
                    TermType.Bracket,
                    TermOrigin.Numeric,
                    false,
                    false); // bracket
            }

            /// <summary>
            /// Rebuilds an operator or function from as many popped results as it has slots, filled
            /// last to first to keep argument order, with both flags false. Other node types push
            /// nothing.
            /// </summary>
            protected override void PushFromStack(
                MItem a) {
                if (a.Type == TermType.Function ||
                    a.Type == TermType.Operator) {
                    MItem[] items =
                        new MItem[a.Items.Length];
                    for (int i = items.Length - 1; i >= 0; i--) {
                        items[i] = this.result.Pop();
                    }
                    this.result.Push(
                        MItem.Create(items,
                                     a.Text,
                                     a.Type,
                                     a.Origin,
                                     false,
                                     false));
                }
            }

            /// <summary>
            /// When a bracket meets a function, the function's slots grow to the count popped from
            /// argumentCounts; for example, one slot and three arguments adds two empty slots.
            /// Returns the priority of b's text.
            /// </summary>
            protected override int PushFromStack(
                MItem a,
                MItem b) {
                if (a.Type ==
                        TermType.Bracket &&
                    b.Type == TermType.Function) {
                    b.Items = MItem.ItemsAddRange(
                        b.Items,
                        new MItem[this.argumentCounts.Pop() -
                        b.Items.Length]);
                }

                return MathMethods.Priority(b.Text);
            }
        }
    }
}
