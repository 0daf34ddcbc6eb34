/*
 * Represents a symbolic expression as a tree of MItem nodes and implements its algebra. Each node
 * holds a text (an operator, function name or operand), a term type, an origin, and flags for sign
 * and reciprocal. The arithmetic operators send matrices to MMatrix and treat infinity, zero and
 * one specially. Otherwise they build or merge Composition, Multiplication and Exponentiation
 * nodes and pass the results through the MMath simplifiers. Equality comes in three strengths:
 * structural ==, FactorEqual and order-insensitive MathEqual. The private ToString overloads
 * render the tree back to text with visible or invisible brackets, and ToTerms reparses that text
 * through the Converter.
 */
namespace TalviMex.Math.Symbolic
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using TalviMex.Manager;

    #endregion Using Directives

    /// <summary>
    /// Every property has a public setter, and some nodes share child arrays (see ItemsAddRange and
    /// the division operator). Changing a node in place can therefore also change other trees that
    /// hold it. The copy constructor and Create give deep copies.
    /// </summary>
    public class MItem
    {
        /// <summary>
        /// Child nodes: the operands of an operator or the arguments of a function, and empty for a
        /// plain operand. Slots may be null, and the copying constructor keeps them null.
        /// </summary>
        private MItem[] items;
        /// <summary>
        /// Sign flag: the node stands for the negation of what Text and Items describe.
        /// </summary>
        private bool negative;
        /// <summary>
        /// Reciprocal flag: the node stands for 1 divided by its value, and products use it to mark
        /// their denominator factors.
        /// </summary>
        private bool inverse;
        private TermType type;
        /// <summary>
        /// Numeric marks numbers and numerically built operator nodes. Operands whose origin is not
        /// Numeric count as variables in ContainsVariable and GetVariablesList.
        /// </summary>
        private TermOrigin origin;
        private string text;

        /// <summary>
        /// Makes a deep copy by going through the full constructor, which copies every child
        /// recursively.
        /// </summary>
        public MItem(MItem value)
            : this(value.Items, value.Text, value.Type, value.Origin, value.Negative, value.Inverse)
        {
        }

        /// <summary>
        /// Copies each child instead of keeping the caller's array, so the new node owns its whole
        /// subtree. MMatrix children are copied through the MMatrix constructor so that their
        /// subtype survives. A null items array throws.
        /// </summary>
        public MItem(MItem[] items, string text, TermType type, TermOrigin origin, bool negative, bool inverse)
        {
            this.Items = new MItem[items.Length];
            for (int j = 0; j < items.Length; j++)
            {
                if (items[j] != null)
                    if (items[j] is MMatrix)
                        this.Items[j] = new MMatrix(items[j]);
                    else
                        this.Items[j] = new MItem(items[j]);
            }
            this.Type = type;
            this.Negative = negative;
            this.Inverse = inverse;
            this.Origin = origin;
            this.Text = text;
        }

        /// <summary>
        /// Parses one operand token. A leading minus becomes the Negative flag. Text that starts
        /// with a digit or the system decimal symbol is Numeric, and anything else is Undefined.
        /// Empty text, or a lone minus, fails when the first character is indexed.
        /// </summary>
        public MItem(string text)
        {
            this.Items = new MItem[0];
            this.Type = TermType.Operand;
            if (text[0] == '-')
            {
                this.Negative = true;
                text = text.Remove(0, 1);
            }
            else
                this.Negative = false;
            this.Inverse = false;
            if (Char.IsDigit(text[0]) || text[0] == GlobalParams.DecimalSymbolSystem)
                this.Origin = TermOrigin.Numeric;
            else
                this.Origin = TermOrigin.Undefined;
            //case if it is numeric
            if (this.Origin == TermOrigin.Numeric && text.IndexOf(GlobalParams.DecimalSymbolSystem) > -1)
            {
                // Turns a decimal number into an exact fraction. The value is reformatted in long
                // form with the system separator. If it still has a fractional part, the node
                // becomes a Division operator over an integer numerator and denominator.
                string numberText = MathMethods.SetSystemSeparator(MathMethods.LongNumber(Convert.ToDouble(text)));
                string[] s = numberText.Split(GlobalParams.DecimalSymbolSystem);
                // A single part means the long form has no fractional digits, so the normalized
                // text is kept as a plain operand.
                if (s.Length == 2)
                {
                    this.Type = TermType.Operator;
                    this.Origin = TermOrigin.Numeric;
                    this.Text = Operators.Division;
                    // Removing the separator gives the digits as an integer, and the denominator
                    // is 10 to the power of the number of fractional digits. For example, "0.25"
                    // gives num 25 and dem 100, which FractionReduction then reduces in place.
                    double num = Convert.ToDouble(numberText.Replace(GlobalParams.DecimalSymbolSystem.ToString(), string.Empty));
                    double dem = System.Math.Pow(10, s[1].Length);
                    MMath.FractionReduction(ref num, ref dem);
                    MItem[] tempItems = new MItem[2];
                    tempItems[0] = new MItem(MathMethods.LongNumberSystem(num));
                    tempItems[1] = new MItem(MathMethods.LongNumberSystem(dem));
                    this.Items = tempItems;
                }
                else
                    this.Text = numberText;
            }
            else
                this.Text = text;
        }

        public MItem[] Items
        {
            get { return items; }
            set { this.items = value; }
        }

        /// <summary>
        /// Indexes straight into Items, so an index out of range throws from the array.
        /// </summary>
        public MItem this[int index]
        {
            get { return this.Items[index]; }
            set { this.Items[index] = value; }
        }

        public bool Negative
        {
            get { return negative; }
            set { negative = value; }
        }

        public bool Inverse
        {
            get { return inverse; }
            set { inverse = value; }
        }

        public TermType Type
        {
            get { return type; }
            set { type = value; }
        }

        public TermOrigin Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Lets literals such as 1 and -1 be used directly in the operators below. The double is
        /// formatted with ToString and parsed by the string constructor. A negative value therefore
        /// sets Negative, and a text containing the system decimal symbol becomes a Division node.
        /// </summary>
        public static implicit operator MItem(double value)
        {
            return new MItem(value.ToString());
        }

        /// <summary>
        /// Negation of an MItem
        /// </summary>
        /// <param name="c1">MItem</param>
        /// <returns>Result</returns>
        public static MItem operator -(MItem c1)
        {
            // Create copies the children and flips only the sign, so negating twice restores the
            // original flag.
            return Create(c1.Items, c1.Text, c1.Type, c1.Origin, !c1.Negative, c1.Inverse);
        }

        /// <summary>
        /// Algebraic subtraction of two MItems
        /// </summary>
        /// <param name="c1">1st MItem</param>
        /// <param name="c2">2nd MItem</param>
        /// <returns>Result</returns>
        public static MItem operator -(MItem c1, MItem c2)
        {
            // Subtraction is addition of the negated right operand, so every rule of + applies to
            // it.
            return c1 + -c2;
        }

        /// <summary>
        /// Algebraic addition of two MItems
        /// </summary>
        /// <param name="c1">1st MItem</param>
        /// <param name="c2">2nd MItem</param>
        /// <returns>Result</returns>
        public static MItem operator +(MItem c1, MItem c2)
        {
            // The checks run in a fixed order: matrices, infinity, opposites and zeros, plain
            // numbers, fractions, and then sums, logarithms and general factoring.
            if (c1 is MMatrix && c2 is MMatrix)
                return (MMatrix)c1 + (MMatrix)c2;
            else if (c1 is MMatrix)
                return (MMatrix)c1 + c2;
            else if (c2 is MMatrix)
                return c1 + (MMatrix)c2;
            else if (c1.Text == Symbols.Infinity && c2.Text == Symbols.Infinity &&
                        c1.Type == c2.Type && c1.Type == TermType.Operand)
            {
                // With two infinite operands, equal signs give a copy of that infinity and
                // opposite signs are an indeterminate form. If either one is inverted, nothing
                // returns here and control falls to the general rules below.
                if (!c1.Inverse && !c2.Inverse)
                {
                    if (c1.Negative != c2.Negative)
                        throw new EvaluationException(Errors.Uncertainty);
                    else
                        return new MItem(c1);
                }
            }
            else
            {
                // An infinite operand on either side decides the result, with c1 checked first. A
                // plain infinity keeps its own sign and the other operand is dropped. A reciprocal
                // infinity counts as zero, so the result is Zero.
                if (c1.Text == Symbols.Infinity && c1.Type == TermType.Operand)
                {
                    if (!c1.Inverse)
                        return new MItem(new MItem[0], Symbols.Infinity, TermType.Operand, TermOrigin.Undefined, c1.Negative, false);
                    else
                        return Constants.Zero;
                }
                else if (c2.Text == Symbols.Infinity && c2.Type == TermType.Operand)
                {
                    if (!c2.Inverse)
                        return new MItem(new MItem[0], Symbols.Infinity, TermType.Operand, TermOrigin.Undefined, c2.Negative, false);
                    else
                        return Constants.Zero;
                }
            }
            //addition of opposite terms
            if (c1.MathEqual(-c2))
                return Constants.Zero;
            else if (c1 == Constants.Zero)
                return new MItem(c2);
            else if (c2 == Constants.Zero)
                return new MItem(c1);
            // Reaching this point means the operands are neither opposites nor zero. Two plain
            // numbers are added as doubles, and the sum is re-parsed by the string constructor,
            // which turns a decimal text into a Division node.
            if (c1.IsDouble() && c2.IsDouble())
                return new MItem(MathMethods.LongNumberSystem(c1.ToDouble() + c2.ToDouble()));
            else if (c1.Text == Operators.Multiplication || c2.Text == Operators.Multiplication || c1.Inverse || c2.Inverse)
            {
                // When either side is a product or a reciprocal, both sides are brought to a
                // common denominator, so a/b + c/d becomes (a*d + c*b)/(b*d). numerator1 collects
                // c1's numerator factors times c2's denominator factors, and numerator2 the
                // reverse. denum is the product of all denominator factors. With no denominator
                // factor at all, control moves on to the sum rules.
                List<MItem> denums1 = c1.GetDenumeratorList();
                List<MItem> denums2 = c2.GetDenumeratorList();
                if (denums1.Count != 0 || denums2.Count != 0)
                {
                    // The numerator list of a plain operand drops its outer sign, and a product
                    // keeps only its factors' own signs. That is why each operand's outer sign is
                    // applied again below, before the two numerators are added.
                    List<MItem> nums1 = c1.GetNumeratorList();
                    List<MItem> nums2 = c2.GetNumeratorList();
                    MItem numerator1 = 1;
                    MItem numerator2 = 1;
                    MItem denum = 1;
                    for (int j = 0; j < nums1.Count; j++)
                        numerator1 *= nums1[j];
                    for (int j = 0; j < denums2.Count; j++)
                    {
						numerator1 *= denums2[j];
						denum *= denums2[j];
                    }
                    for (int j = 0; j < nums2.Count; j++)
						numerator2 *= nums2[j];
                    for (int j = 0; j < denums1.Count; j++)
                    {
						numerator2 *= denums1[j];
						denum *= denums1[j];
                    }
                    //negative not distributed
                    numerator1.Negative = c1.Negative ? !numerator1.Negative : numerator1.Negative;
                    numerator2.Negative = c2.Negative ? !numerator2.Negative : numerator2.Negative;
                    //returns (final) numerator / denominator
                    return (numerator1 + numerator2) / denum;
                }
            }
            // Composition nodes act as sums: their items are printed joined by the Composition
            // symbol, or by a minus for negative items. They are kept flat by merging instead of
            // nesting.
            MItem result = null;
            if (c1.Text == Operators.Composition && c2.Text == Operators.Composition)
            {
                // With equal signs, the item arrays are concatenated (the child nodes are shared)
                // and c1's outer sign still covers them all. With different signs, each outer sign
                // is pushed into copies of its items and the new sum is positive. For example,
                // (a+b) + -(c+d) gives a+b-c-d.
                if (c1.Negative == c2.Negative)
                    result = new MItem(ItemsAddRange(c1.Items, c2.Items), c1.Text, c1.Type, c1.Origin, c1.Negative, c1.Inverse);
                else
                {
                    int itemIndex = 0;
                    MItem[] items = new MItem[c1.Items.Length + c2.Items.Length];
                    for (int j = 0; j < c1.Items.Length; j++, itemIndex++)
                    {
                        items[itemIndex] = new MItem(c1[j]);
                        if (c1.Negative)
                            items[itemIndex].Negative = !items[itemIndex].Negative;
                    }
                    for (int j = 0; j < c2.Items.Length; j++, itemIndex++)
                    {
                        items[itemIndex] = new MItem(c2[j]);
                        if (c2.Negative)
                            items[itemIndex].Negative = !items[itemIndex].Negative;
                    }
                    result = MItem.Create(items, Operators.Composition, TermType.Operator, TermOrigin.Numeric, false, false);
                }
            }
            else if (c1.Text == Operators.Composition)
            {
                // Appends a single term to a sum. The term is taken unsigned and marked negative
                // only when its sign differs from the sum's, because the sum's outer sign will
                // still apply to it. For example, -(a+b) + c appends -c and stays negative, giving
                // -(a+b-c).
                MItem c2new = c2.GetItemWithOptions(true, false);
                result = new MItem(c1);
                if (c1.Negative == c2.Negative)
                    result.Items = ItemsAddRange(result.Items, new MItem[] { c2new });
                else
                {
                    c2new.Negative = true;
                    result.Items = ItemsAddRange(result.Items, new MItem[] { c2new });
                }
            }
            else if (c2.Text == Operators.Composition)
            {
                // Mirrors the branch above with the sum on the right. c1's term is appended after
                // c2's items, so c1 no longer comes first.
                MItem c1new = c1.GetItemWithOptions(true, false);
                result = new MItem(c2);
                if (c1.Negative == c2.Negative)
                    result.Items = ItemsAddRange(result.Items, new MItem[] { c1new });
                else
                {
                    c1new.Negative = true;
                    result.Items = ItemsAddRange(result.Items, new MItem[] { c1new });
                }
            }
            else
            {
                //sums of natural or common logarithms are merged into one logarithm
                if (!c1.Inverse && !c2.Inverse && c1.Text == c2.Text && c1.Items.Length == 1 && c2.Items.Length == 1 && c1.Type == TermType.Function && c2.Type == TermType.Function)
                    if (c1.Text == Functions.Lg || c1.Text == Functions.Ln)
                    {
                        // Two single-argument Ln functions, or two Lg functions, neither inverted,
                        // combine by the log rules. ln a + ln b gives ln(a*b), ln a - ln b gives
                        // ln(a/b), -ln a + ln b gives ln(b/a), and -ln a - ln b gives ln(1/(a*b)).
                        // The merged function is positive.
                        MItem itemFunc;
                        if (!c1.Negative && !c2.Negative)
                            itemFunc = c1.Items[0] * c2.Items[0];
                        else if (!c1.Negative && c2.Negative)
                            itemFunc = c1.Items[0] / c2.Items[0];
                        else if (c1.Negative && !c2.Negative)
                            itemFunc = c2.Items[0] / c1.Items[0];
                        else
                            itemFunc = 1 / (c2.Items[0] * c1.Items[0]);
                        return MItem.Create(new MItem[] { itemFunc }, c1.Text, c1.Type, c1.Origin, false, false);
                    }
                // Operands that are neither sums nor mergeable logarithms are combined by
                // MMath.Factor.
                result = MMath.Factor(c1, c2);
            }
            // Every sum built in the branches above goes through MMath.Factorization. The numeric,
            // fraction and logarithm cases returned earlier and skip this step.
            return MMath.Factorization(result);
        }

        /// <summary>
        /// Algebraic multiplication of two MItems
        /// </summary>
        /// <param name="c1">1st MItem</param>
        /// <param name="c2">2nd MItem</param>
        /// <returns>Result</returns>
        public static MItem operator *(MItem c1, MItem c2)
        {
            // A reciprocal of an operand whose text is zero, on either side, is division by zero.
            // It throws before any other rule, including the matrix ones.
            if ((c1.Inverse && c1.Text == Constants.ZeroStr) || (c2.Inverse && c2.Text == Constants.ZeroStr))
                throw new EvaluationException(Errors.DivisionByZero);
            else if (c1 is MMatrix && c2 is MMatrix)
                return (MMatrix)c1 * (MMatrix)c2;
            else if (c1 is MMatrix)
                return (MMatrix)c1 * c2;
            else if (c2 is MMatrix)
                return c1 * (MMatrix)c2;
            else if (c1.Text == Symbols.Infinity && c2.Text == Symbols.Infinity &&
                     c1.Type == c2.Type && c1.Type == TermType.Operand)
            {
                // When both factors are infinite, the product is infinity, negative when exactly
                // one factor is negative. Two reciprocals give Zero. One reciprocal means infinity
                // over infinity, an indeterminate form.
                if (!c1.Inverse && !c2.Inverse)
                    return new MItem(c1.Items, c1.Text, c1.Type, c1.Origin, !(c1.Negative == c2.Negative), false);
                else if (c1.Inverse && c2.Inverse)
                    return Constants.Zero;
                else if (c1.Inverse != c2.Inverse)
                    throw new EvaluationException(Errors.Uncertainty);
            }
            else
            {
                // With one infinite factor, a plain infinity makes the product infinite with the
                // combined sign. A reciprocal infinity makes the product Zero.
                if (c1.Text == Symbols.Infinity && c1.Type == TermType.Operand)
                {
                    if (!c1.Inverse)
                        return new MItem(new MItem[0], Symbols.Infinity, TermType.Operand, TermOrigin.Undefined, !(c1.Negative == c2.Negative), false);
                    else
                        return Constants.Zero;
                }
                else if (c2.Text == Symbols.Infinity && c2.Type == TermType.Operand)
                {
                    if (!c2.Inverse)
                        return new MItem(new MItem[0], Symbols.Infinity, TermType.Operand, TermOrigin.Undefined, !(c1.Negative == c2.Negative), false);
                    else
                        return Constants.Zero;
                }
            }
            // The result sign is the exclusive-or of the two signs, and both factors are then
            // handled unsigned. The sign is written back at the end or in the shortcut returns.
            // For example, (-a)*(-b) works on a and b with resultNegative false.
            bool resultNegative = !(c1.Negative == c2.Negative);
            //sign is applied at the end
            MItem item1 = c1.GetItemWithOptions(true, false);
            MItem item2 = c2.GetItemWithOptions(true, false);
            // Zero absorbs and One is neutral. The factor that is returned is an unsigned copy, so
            // setting its sign does not change the caller's operand.
            if (item1 == Constants.Zero || item2 == Constants.Zero)
                return Constants.Zero;
            else if (item1 == Constants.One)
            {
                //sign was computed beforehand
                item2.Negative = resultNegative;
                return item2;
            }
            else if (item2 == Constants.One)
            {
                item1.Negative = resultNegative;
                return item1;
            }
            MItem result;
            //inversion of position between items, if necessary
            if (item1.Inverse && !item2.Inverse)
            {
                // Swapping puts the non-reciprocal factor first, so the next branch only has to
                // handle the case where item2 alone is inverted.
                MItem temp;
                temp = item2;
                item2 = item1;
                item1 = temp;
            }
            // A plain factor times a reciprocal is spliced into one product. When item2 is an
            // inverted product, its children's inverse flags are toggled, turning 1/(b*c) into the
            // factors 1/b and 1/c. These are copies made by GetItemWithOptions, so the operands
            // are not touched.
            if (!item1.Inverse && item2.Inverse)
            {
                List<MItem> newItems;
                if (item1.Text == Operators.Multiplication && item2.Text == Operators.Multiplication)
                {
                    newItems = new List<MItem>(new MItem[item1.Items.Length + item2.Items.Length]);
                    int itemIndex = 0;
                    for (int j = 0; j < item1.Items.Length; j++)
                    {
                        newItems[itemIndex] = item1[itemIndex];
                        itemIndex++;
                    }
                    for (int j = 0; j < item2.Items.Length; j++)
                    {
                        newItems[itemIndex] = item2[j];
                        newItems[itemIndex].Inverse = item2.Inverse ? !newItems[itemIndex].Inverse : newItems[itemIndex].Inverse;
                        itemIndex++;
                    }
                }
                else if (item1.Text == Operators.Multiplication)
                {
                    newItems = new List<MItem>(new MItem[item1.Items.Length + 1]);
                    for (int j = 0; j < item1.Items.Length; j++)
                        newItems[j] = item1[j];
                    newItems[newItems.Count - 1] = item2;
                }
                else if (item2.Text == Operators.Multiplication)
                {
                    newItems = new List<MItem>(new MItem[item2.Items.Length + 1]);
                    newItems[0] = item1;
                    for (int j = 1; j < newItems.Count; j++)
                    {
                        newItems[j] = item2[j - 1];
                        newItems[j].Inverse = item2.Inverse ? !newItems[j].Inverse : newItems[j].Inverse;
                    }
                }
                else
                {
                    // A bare number times the reciprocal of a bare number is reduced as a
                    // fraction, and both texts are rewritten in place. For example, 6 * 1/4 passes
                    // 6 and 4 to MMath.FractionReduction, and item2 stays inverted.
                    if (item1.IsDouble() && item2.GetItemWithOptions(false, true).IsDouble())
                    {
                        double val1 = item1.ToDouble();
                        double val2 = item2.GetItemWithOptions(false, true).ToDouble();
                        MMath.FractionReduction(ref val1, ref val2);
                        item1.Text = MathMethods.LongNumberSystem(val1);
                        item2.Text = MathMethods.LongNumberSystem(val2);
                    }
                    newItems = new List<MItem>(new MItem[2]);
                    newItems[0] = item1;
                    newItems[1] = item2;
                }
                result = MItem.Create(newItems.ToArray(), Operators.Multiplication, TermType.Operator, TermOrigin.Numeric, false, false);
            }
            else if (!item1.Inverse && !item2.Inverse)
            {
                // Two plain numbers multiply numerically. The values come from c1 and c2, so their
                // original signs are already in the product, and the early return skips the sign
                // step below. A product that overflows to infinity falls through and is kept
                // symbolic.
                if (item1.IsDouble() && item2.IsDouble())
                {
                    //calculation avoiding errors of precisions
                    double val1 = c1.ToDouble();
                    double val2 = c2.ToDouble();
                    if (!Double.IsInfinity(val1 * val2))
                        return new MItem(MathMethods.LongNumberSystem(val1 * val2));
                }
                // Products are flattened: an existing product takes in the other factor, or the
                // other product's children, instead of nesting.
                if (item1.Text == Operators.Multiplication && item2.Text == Operators.Multiplication)
                {
                    result = new MItem(item1);
                    result.Items = ItemsAddRange(result.Items, item2.Items);
                }
                else if (item1.Text == Operators.Multiplication)
                {
                    result = new MItem(item1);
                    result.Items = ItemsAddRange(result.Items, new MItem[] { item2 });
                }
                else if (item2.Text == Operators.Multiplication)
                {
                    result = new MItem(item2);
                    result.Items = ItemsAddRange(result.Items, new MItem[] { item1 });
                }
                else
                    result = MItem.Create(new MItem[] { item1, item2 }, Operators.Multiplication, TermType.Operator, TermOrigin.Numeric, false, false);
            }
            else if (item1.Inverse && item2.Inverse)
            {
                // Two reciprocals multiply their uninverted values and invert the result, so
                // (1/a)*(1/b) becomes 1/(a*b). The recursive call does the flattening and
                // simplifying.
                result = item1.GetItemWithOptions(false, true) * item2.GetItemWithOptions(false, true);
                result.Inverse = !result.Inverse;
            }
            else
                result = MItem.Create(new MItem[] { item1, item2 }, Operators.Multiplication, TermType.Operator, TermOrigin.Numeric, false, false);
            //sign is placed regardless of what was done before
            result.Negative = resultNegative;
            // The sign is set before simplifying, so MMath.NumberSimplifier and MMath.PowerSimp
            // see the final value.
            result = MMath.NumberSimplifier(result);
            result = MMath.PowerSimp(result);
            return result;
        }

        /// <summary>
        /// Algebraic division of two MItems
        /// </summary>
        /// <param name="c1">1st MItem</param>
        /// <param name="c2">2nd MItem</param>
        /// <returns>Result</returns>
        public static MItem operator /(MItem c1, MItem c2)
        {
            // A divisor equal to +1 once its inverse flag is ignored returns a copy of c1. A
            // dividend whose text is zero returns Zero, and mathematically equal operands return
            // One.
            if (c2.GetItemWithOptions(false, true) == Constants.One)
                return Create(c1);
            else if (c1.Text == Constants.ZeroStr)
                return Constants.Zero;
            else if (c1.MathEqual(c2))
                return Constants.One;
            // Division is multiplication by the reciprocal: the new node copies c2's fields with
            // Inverse toggled. It is built with an empty array, which skips the constructor's deep
            // copy. It then takes c2's own Items array, so the two nodes share their children.
            MItem inverted = new MItem(new MItem[0], c2.Text, c2.Type, c2.Origin, c2.Negative, !c2.Inverse);
            inverted.Items = c2.Items;
            return c1 * inverted;
        }

        /// <summary>
        /// Power operations and transcendental functions MItems
        /// </summary>
        /// <param name="c1">1st MItem</param>
        /// <param name="c2">2nd MItem</param>
        /// <returns>Result</returns>
        public static MItem operator ^(MItem c1, MItem c2)
        {
            // The rules are tried in order: matrix base, base one, infinite exponent, infinite
            // base, zero exponent, zero base, exponent one, negative exponent. The first rule that
            // matches returns.
            if (c1 is MMatrix && !(c2 is MMatrix))
                return (MMatrix)c1 ^ c2;
            else if (c1.Text == Constants.Unity && !c1.Negative)
                return Constants.One;
            else if (c2.Text == Symbols.Infinity && c2.Type == TermType.Operand)
                if (c1 == Constants.Zero)
                {
                    // Zero raised to infinity is Zero, and zero raised to a reciprocal infinity is
                    // infinity. Any other base gives infinity for a positive infinite exponent,
                    // and Zero for a negative or reciprocal one.
                    if(!c2.Inverse)
                        return Constants.Zero;
                    else
                        return new MItem(Symbols.Infinity);
                }
                else if (!c2.Inverse)
                {
                    if (!c2.Negative)
                        return new MItem(Symbols.Infinity);
                    else
                        return Constants.Zero;
                }
                else
                    return Constants.Zero;
            else if (c1.Text == Symbols.Infinity && c1.Type == TermType.Operand)
                if (c2 == Constants.Zero)
                    throw new EvaluationException(Errors.Uncertainty);
                else if (c2.Negative)
                    return Constants.Zero;
                else
                    return new MItem(c1);
            else if (c2 == Constants.Zero)
            {
                // 0^0 is an indeterminate form, and any other base raised to zero gives 1.
                if (c1 == Constants.Zero)
                    throw new EvaluationException(Errors.Uncertainty);
                else
                    return 1;
            }
            else if(c1== Constants.Zero && !c2.Negative)
                return Constants.Zero;
            else if (c2 == Constants.One)
                return c1;
            else if (c2.Negative)
                return Constants.One / (c1 ^ c2.GetItemWithOptions(true, false));
            // A negative exponent was already turned into 1 over the positive power, so c2 is
            // unsigned from here on. Two plain numbers are evaluated with Math.Pow and re-parsed.
            if (c1.IsDouble() && c2.IsDouble())
                return new MItem(MathMethods.LongNumberSystem(System.Math.Pow(c1.ToDouble(), c2.ToDouble())));
            else if (c1.GetItemWithOptions(false, true).IsDouble() && c2.IsDouble())
            {
                // A reciprocal numeric base with a numeric exponent, (1/a)^n, is computed as a^n
                // and then inverted.
                MItem result = new MItem(MathMethods.LongNumberSystem(System.Math.Pow(c1.GetItemWithOptions(false, true).ToDouble(), c2.ToDouble())));
                result.Inverse = !result.Inverse;
                return result;
            }
            else if (c1.Type == TermType.Operand && !c1.Negative && c1.Text == Functions.I && c2.IsDouble())
            {
                // Integer powers of the imaginary unit repeat every four. Even exponents give 1
                // when exponent/2 is even and -1 otherwise, so 4 gives 1 and 2 gives -1. Odd
                // exponents give the negative imaginary unit when (exponent+1)/2 is even and the
                // unit itself otherwise, so 3 gives the negative unit and 1 gives the unit. A
                // non-integer exponent falls through.
                double exponent = c2.ToDouble();
                if (exponent == (int)exponent)
                    if (exponent % 2 == 0)
                    {
                        if (((exponent / 2) % 2) == 0)
                            return 1;
                        else
                            return -1;
                    }
                    else
                        if ((((exponent + 1) / 2) % 2) == 0)
                        return new MItem(Constants.NegativeImaginaryUnit);
                    else
                        return new MItem(Functions.I);
            }
            //power exponentiation
            if (c1.Text == Operators.Exponentiation && !c1.Negative && ((c1[0].Text == Functions.Eu || c1[0].Text == Functions.Pi) && !c1[0].Negative || c1[0].Text[0] == Functions.Log[0] && !c1[0].Negative || c1[0].IsDouble() && !c1[0].Negative || c1[1].Inverse == c2.Inverse && c1[1].GetItemWithOptions(false, true).IsDouble() && c2.GetItemWithOptions(false, true).IsDouble()))
            {
                // (a^b)^c collapses to a^(b*c) only in these cases: the inner base is a
                // non-negative e or pi, its text starts with the first character of the Log
                // function name, it is a non-negative number, or both exponents are numeric with
                // matching inversion. An inverted outer power stays inverted. For example, (2^3)^2
                // becomes 2 raised to 3*2, that is 2^6.
                MItem newitem = MItem.Create(c1[0] ^ (c1[1] * c2));
                if (c1.Inverse)
                    newitem.Inverse = !newitem.Inverse;
                return newitem;
            }
            else if (c1.Text == Operators.Multiplication)
            {
                // A product raised to a power distributes, so (a*b)^c becomes a^c*b^c. If the
                // product is negative, the copy moves that sign onto its first factor first, so
                // -(a*b) is powered as (-a)*b.
                MItem newc1 = new MItem(c1);
                if (c1.Negative)
                {
                    newc1.Negative = false;
                    newc1[0].Negative = !newc1[0].Negative;
                }
                for (int j = 0; j < c1.Items.Length; j++)
                    newc1[j] = newc1[j] ^ c2;
                return newc1;
            }
            // No rule simplified the power, so a plain Exponentiation node over copies of c1 and
            // c2 is built.
            MItem power = MItem.Create(new MItem[] { c1, c2 }, Operators.Exponentiation, TermType.Operator, TermOrigin.Numeric, false, false);
            if (c1.Negative && c2.IsDouble())
            {
                // For a negative base with a numeric exponent, the base is made positive. The
                // result is marked negative when the exponent has a nonzero remainder modulo two,
                // so (-x)^3 becomes -(x^3) and (-x)^2 becomes x^2.
                power[0].Negative = false;
                if (c2.ToDouble() % 2 != 0)
                    power.Negative = true;
            }
            else
            {
                // If the exponent is a product containing 1/ln(base), the two cancel, because
                // a^(k/ln a) equals e^k. That factor is removed, its sign moves to the product,
                // and the power is rebuilt with e as the base. A product left with a single factor
                // is unwrapped.
                if (power.Text == Operators.Exponentiation && power[1].Type == TermType.Operator && power[1].Text == Operators.Multiplication)
                    for (int j = 0; j < power[1].Items.Length; j++)
                        if (power[1][j].Inverse && power[1][j].Type == TermType.Function && power[1][j].Text == Functions.Ln &&
                            power[1][j][0].MathEqual(power[0]))
                        {
                            power[1].Negative = power[1][j].Negative ? !power[1].Negative : power[1].Negative;
                            power[1].Items = ItemsRemoveAt(power[1].Items, j);
                            if (power[1].Items.Length >= 2)
                                power = (new MItem(Functions.Eu) ^ power[1]);
                            else
                                power = (new MItem(Functions.Eu) ^ power[1][0]);
                            break;
                        }
                // Runs once for natural logarithms (e with Ln) and once for common ones (the
                // CommonLogarithm constant with Lg). It stops early once a rewrite leaves a node
                // that is no longer a power.
                for (int logtype = 0; power.Text == Operators.Exponentiation && logtype < 2; logtype++)
                {
                    string sign, funcName;
                    if (logtype == 0)
                    //if natural
                    {
                        sign = Functions.Eu;
                        funcName = Functions.Ln;
                    }
                    else
                    //if common
                    {
                        sign = Constants.CommonLogarithm;
                        funcName = Functions.Lg;
                    }
                    // base^(log x) becomes x, and a negative logarithm gives 1/x. base^(k*log x)
                    // becomes x^k, with the logarithm's sign moving to the remaining product. This
                    // applies only to a positive, non-reciprocal base equal to the matching
                    // constant, with a non-reciprocal exponent.
                    if (!power[0].Negative && !power[0].Inverse && power[0].Type == TermType.Operand && power[0].Text == sign && !power[1].Inverse)
                        if (power[1].Items.Length == 1 && power[1].Type == TermType.Function && power[1].Text == funcName)
                        {
                            bool neg = power[1].Negative;
                            power = power[1][0];
                            if (neg)
                                power.Inverse = !power.Inverse;
                        }
                        else if (power[1].Type == TermType.Operator && power[1].Text == Operators.Multiplication)
                            for (int itemNumber = 0; itemNumber < power[1].Items.Length; itemNumber++)
                                if (!power[1][itemNumber].Inverse && power[1][itemNumber].Type == TermType.Function && power[1][itemNumber].Text == funcName &&
                                    power[1][itemNumber].Items.Length == 1)
                                {
                                    MItem newitem = power[1][itemNumber][0];
                                    power[1].Negative = power[1][itemNumber].Negative ? !power[1].Negative : power[1].Negative;
                                    power[1].Items = ItemsRemoveAt(power[1].Items, itemNumber);
                                    if (power[1].Items.Length >= 2)
                                        power = (newitem ^ power[1]);
                                    else
                                        power = (newitem ^ power[1][0]);
                                    break;
                                }
                }
            }
            return power;
        }

        /// <summary>
        /// Structural equality. The inverse flags must match. Then either both texts are zero,
        /// ignoring sign, origin, type and children, or sign, origin, text, type and every child
        /// match recursively in the same order. So a+b is not equal to b+a here, and a null child
        /// is equal only to null.
        /// </summary>
        public static bool operator ==(MItem c1, MItem c2)
        {
            if (ReferenceEquals(c1, c2))
                return true;
            if (((object)c1 == null) || ((object)c2 == null))
                return false;
            if (c1.Inverse != c2.Inverse)
                return false;
            //special test for zero
            if (c1.Text == Constants.ZeroStr && c2.Text == Constants.ZeroStr)
                return true;
            else
            {
                if (c1.Items.Length != c2.Items.Length || c1.Negative != c2.Negative ||
                    c1.Origin != c2.Origin || c1.Text != c2.Text || c1.Type != c2.Type)
                    return false;
                else
                {
                    for (int j = c1.Items.Length - 1; j >= 0; j--)
                    {
                        if (c1.Items[j] != c2.Items[j])
                            return false;
                    }
                    return true;
                }
            }
        }

        public static bool operator !=(MItem c1, MItem c2)
        {
            return !(c1 == c2);
        }

        /// <summary>
        /// Test for factor equality
        /// </summary>
        /// <remarks>differs from equality test "==",
        ///inversion and origin are not compared</remarks>
        /// <param name="value">MItem for comparison</param>
        /// <returns>true or false</returns>
        public bool FactorEqual(MItem value)
        {
            // Works like == but ignores the top node's Inverse and Origin, so a and 1/a are equal
            // factors. Children are still compared with ==, flags included. A null argument
            // throws.
            if (this.Text == Constants.ZeroStr && value.Text == Constants.ZeroStr)
                return true;
            else
            {
                if ((this.Items.Length != value.Items.Length) || (this.Negative != value.Negative) ||
                    (this.Text != value.Text) || (this.Type != value.Type))
                    return false;
                else
                {
                    for (int j = this.Items.Length - 1; j >= 0; j--)
                    {
                        if (this.Items[j] != value.Items[j])
                            return false;
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// Test of mathematical equivalence
        /// </summary>
        /// <param name="value">MItem for comparison</param>
        /// <returns>true or false</returns>
        public bool MathEqual(MItem value)
        {
            // The texts must match first, and ordinary nodes then fall back to ==. Sums and
            // products are compared as unordered collections: sign, inverse and child count must
            // match. Each child is then paired greedily with an unmatched equal child on the other
            // side, and v1 and v2 mark matched positions with -1. For example, [a, b] against [b,
            // a] pairs a with position 1 and b with position 0, so they are equal.
            if (this.Text != value.Text)
                return false;
            else if (this.Text != Operators.Composition && this.Text != Operators.Multiplication)
                return this == value;
            else
            {
                if ((this.Negative != value.Negative) || (this.Inverse != value.Inverse) ||
                     (this.Items.Length != value.Items.Length))
                    return false;
                else
                {
                    int[] v1 = new int[this.Items.Length];
                    int[] v2 = new int[this.Items.Length];
                    int count = v2.Length;
                    for (int j = 0; j < count; j++)
                        for (int k = 0; k < count; k++)
                            if (v1[j] != -1 && v2[k] != -1 /*not yet matched*/ &&
                                 this[j] == value[k])
                            {
                                v1[j] = -1;
                                v2[k] = -1;
                            }
                    for (int j = 0; j < count; j++)
                        //not matched
                        if (v1[j] != -1 || v2[j] != -1)
                            return false;
                    return true;
                }
            }
        }

        /// <summary>
        /// Casts without a type check, so an argument that is not an MItem throws
        /// InvalidCastException, while null gives false through ==.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this == (MItem)obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Factory the operators use instead of new. It rebuilds the node through the constructor,
        /// so the children are deep-copied.
        /// </summary>
        public static MItem Create(MItem item)
        {
            return Create(item.Items, item.Text, item.Type, item.Origin, item.Negative, item.Inverse);
        }

        public static MItem Create(MItem[] items, string text, TermType type, TermOrigin origin, bool negative, bool inverse)
        {
            // A Mat function with more than two items becomes an MMatrix, so a matrix stays a
            // matrix through copies made by Create and GetItemWithOptions.
            if (type == TermType.Function && text == Functions.Mat && items.Length > 2)
                return new MMatrix(items, negative, inverse);
            return new MItem(items, text, type, origin, negative, inverse);
        }

        /// <summary>
        /// Concatenates without copying: the result shares the child nodes of both arrays, so a
        /// node merged into a sum or product is the same object as in its source.
        /// </summary>
        public static MItem[] ItemsAddRange(MItem[] c1, MItem[] c2)
        {
            MItem[] result = new MItem[c1.Length + c2.Length];
            int i, ri = 0;
            for (i = 0; i < c1.Length; i++)
                result[ri++] = c1[i];
            for (i = 0; i < c2.Length; i++)
                result[ri++] = c2[i];
            return result;
        }

        /// <summary>
        /// Returns a new array with item placed at index and the later items shifted right. index
        /// may range from 0 to items.Length.
        /// </summary>
        public static MItem[] ItemsInsertInto(MItem[] items, int index, MItem item)
        {
            MItem[] newItems = new MItem[items.Length + 1];
            for (int j = 0; j < index; j++)
                newItems[j] = items[j];
            newItems[index] = item;
            for (int j = index; j < items.Length; j++)
                newItems[j + 1] = items[j];
            return newItems;
        }

        public static MItem[] ItemsRemoveAt(MItem[] items, int index)
        {
            return ItemsRemoveRange(items, index, 1);
        }

        /// <summary>
        /// Copies every element except the countNo elements that start at index: once j reaches
        /// index, the read offset jumps by countNo. For example, [a,b,c,d] with index 1 and count 2
        /// gives [a,d].
        /// </summary>
        public static MItem[] ItemsRemoveRange(MItem[] items, int index, int countNo)
        {
            MItem[] result = new MItem[items.Length - countNo];
            int i = 0;
            for (int j = 0; j < result.Length; j++)
            {
                if (j == index)
                    i = countNo;
                result[j] = items[j + i];
            }
            return result;
        }

        /// <summary>
        /// Returns a list of the numerator factors
        /// </summary>
        public List<MItem> GetNumeratorList()
        {
            // For a product, the numerator factors are the children whose inverse flag matches the
            // product's own, so an inverted product swaps numerator and denominator. They are
            // returned uninverted, with their signs. A plain non-product gives its unsigned self,
            // and an inverted one gives nothing. For example, a*(1/b) gives [a].
            List<MItem> numerator = new List<MItem>(this.Items.Length);
            bool inversed = this.Inverse;
            if (this.Text == Operators.Multiplication)
            {
                for (int j = 0; j < this.Items.Length; j++)
                    if (this.Items[j].Inverse == inversed)
                        numerator.Add(Items[j].GetItemWithOptions(false, true));
            }
            else if (!inversed)
                numerator.Add(GetItemWithOptions(true, false));
            return numerator;
        }

        /// <summary>
        /// Returns a list of the denominator factors
        /// </summary>
        public List<MItem> GetDenumeratorList()
        {
            // Counterpart of GetNumeratorList: it takes the product children whose inverse flag
            // differs from the product's, returned uninverted. An inverted non-product gives its
            // unsigned, uninverted self. For example, a*(1/b) gives [b], and 1/x gives [x].
            List<MItem> denumerator = new List<MItem>(this.Items.Length);
            bool inversed = this.Inverse;
            if (this.Text == Operators.Multiplication)
            {
                for (int j = 0; j < this.Items.Length; j++)
                    if (this.Items[j].Inverse == !inversed)
                        denumerator.Add(Items[j].GetItemWithOptions(false, true));
            }
            else if (inversed)
                denumerator.Add(GetItemWithOptions(true, true));
            return denumerator;
        }

        /// <summary>
        /// Fills the "list" argument transmitted for a list of MItems variables
        /// that make up this item
        /// </summary>
        /// <param name="variables">list for filling</param>
        public void GetVariablesList(ref List<MItem> variables)
        {
            // Adds the node itself, not a copy, for each non-numeric operand, walking the children
            // from last to first. A variable that occurs several times is added each time.
            if (this.Type == TermType.Operand && this.Origin != TermOrigin.Numeric)
                variables.Add(this);
            for (int j = this.Items.Length - 1; j >= 0; j--)
                this.Items[j].GetVariablesList(ref variables);
        }

        /// <summary>
        /// Returns the MItem, but changes the sign and / or inversion
        /// </summary>
        /// <param name="unSigned">true to make it positive</param>
        /// <param name="unInversed">true to uninvert</param>
        /// <returns>new MItem with specified options</returns>
        public MItem GetItemWithOptions(bool unSigned, bool unInversed)
        {
            // Always returns a new node through Create. A flag is cleared only when asked;
            // otherwise it keeps its current value. (true, false) drops the sign and (false, true)
            // drops the reciprocal.
            return Create(Items, Text, Type, Origin, (!unSigned) && Negative, (!unInversed) && Inverse);
        }

        /// <summary>
        /// Returns true if this MItem is a numeric value,
        /// which is not inverted and can be converted to a double-precision
        /// floating point value
        /// </summary>
        public bool IsDouble()
        {
            return this.Type == TermType.Operand && !this.Inverse && this.Origin == TermOrigin.Numeric;
        }
        
        /// <summary>
        /// Returns a double-precision number that has been converted
        /// from this MItem, this MItem will not be checked if it is
        /// really double, for this, use MItem.IsDouble ()
        /// </summary>
        public double ToDouble()
        {
            return Convert.ToDouble((this.Negative ? Operators.Substraction : string.Empty) + this.Text);
        }

        public bool ContainsVariable()
        {
            // True when any node in the subtree is a non-numeric operand.
            if (this.Type == TermType.Operand && this.Origin != TermOrigin.Numeric)
                return true;
            for (int j = this.Items.Length - 1; j >= 0; j--)
                if (this.Items[j].ContainsVariable())
                    return true;
            return false;
        }

        public bool ContainsVariable(List<MItem> variables)
        {
            // Variables are matched by type, origin and text only, so sign and inverse are
            // ignored: -x and 1/x both match x.
            if (this.Type == TermType.Operand && this.Origin != TermOrigin.Numeric)
                for (int j = variables.Count - 1; j >= 0; j--)
                    if (this.Type == variables[j].Type && this.Origin == variables[j].Origin &&
                        this.Text == variables[j].Text)
                        return true;
            for (int j = this.Items.Length - 1; j >= 0; j--)
                if (this.Items[j].ContainsVariable(variables))
                    return true;
            return false;
        }

        public Term[] ToTerms()
        {
            // Renders the tree with ToString and parses the text again through the Converter, so
            // the rendering must be text that the parser accepts.
            return TalviMex.Manager.Converter.ToTerms(ToString());
        }

        public override string ToString()
        {
            // Top-level rendering uses no outer brackets, the node's own text as the parent text,
            // and its own inverse flag as parentInverted. An inverted root therefore prints with
            // the reciprocal prefix.
            return ToString(MItemBrackets.None, this.Text, this.Inverse);
        }

        #region Private Methods

        private static string ToString(string text, bool inverted, TermType type)
        {
            // Prefixes the Reciprocal constant for an inverted node. An operator's text is first
            // wrapped in invisible brackets, so the prefix covers all of it.
            if (inverted)
            {
                if (type == TermType.Operator)
                    return Constants.Reciprocal + ToString(text, MItemBrackets.Invisible);
                else
                    return Constants.Reciprocal + text;
            }
            else
                return text;
        }

        private static string ToString(string text, MItemBrackets brackets)
        {
            // Wraps the text in visible or invisible bracket symbols, and None returns it
            // unchanged.
            if (brackets == MItemBrackets.Visible)
                return Brackets.LeftVisible + text + Brackets.RightVisible;
            else if (brackets == MItemBrackets.Invisible)
                return Brackets.LeftInvisible + text + Brackets.RightInvisible;
            else
                return text;
        }

        /// <summary>
        /// Decides which brackets a child actually gets from the kind its parent asked for. None
        /// stays None, and a signed or reciprocal node keeps the requested kind. Operands,
        /// functions and operators of priority 8 to 10 need none, except that such operators keep
        /// invisible brackets under an exponentiation. Any other requested value gives Visible.
        /// </summary>
        private static MItemBrackets ChooseBrackets(MItem item, MItemBrackets brackets, string parentText)
        {
            if (brackets == MItemBrackets.None)
                return MItemBrackets.None;
            else if (brackets == MItemBrackets.Invisible)
                if (item.Negative || item.Inverse)
                    return MItemBrackets.Invisible;
                else if (item.Type == TermType.Operand || item.Type == TermType.Function ||
                    (MathMethods.Priority(item.Text) >= 8 && MathMethods.Priority(item.Text) <= 10 &&
                    parentText != Operators.Exponentiation))
                    return MItemBrackets.None;
                else
                    return MItemBrackets.Invisible;
            else if (brackets == MItemBrackets.Visible)
                if (item.Negative || item.Inverse)
                    return MItemBrackets.Visible;
                else if (item.Type == TermType.Operand || item.Type == TermType.Function ||
                    (MathMethods.Priority(item.Text) >= 8 && MathMethods.Priority(item.Text) <= 10))
                    return MItemBrackets.None;
                else
                    return MItemBrackets.Visible;
            else
                return MItemBrackets.Visible;
        }

        /// <summary>
        /// Recursive renderer. parentText is the text of the enclosing node. Callers pass the
        /// rendered node's own inverse flag as parentInverted, or false for factors already placed
        /// in a numerator or denominator. The sign is prefixed as text, and most branches end by
        /// adding the reciprocal prefix and the brackets ChooseBrackets picks.
        /// </summary>
        private string ToString(MItemBrackets outerBrackets, string parentText, bool parentInverted)
        {
            string result = string.Empty;
            string negativeText = this.Negative ? Operators.Substraction : string.Empty;
            switch (this.Type)
            {
                case TermType.Operator:
                    // A two-item power renders as base, symbol, exponent. The base asks for
                    // visible brackets and the exponent for invisible ones, both filtered by
                    // ChooseBrackets.
                    if (this.Text == Operators.Exponentiation && this.Items.Length == 2)
                        result = this.Items[0].ToString(MItemBrackets.Visible, this.Text, this.Items[0].Inverse) + this.Text + this.Items[1].ToString(MItemBrackets.Invisible, this.Text, this.Items[1].Inverse);
                    else if (this.Text == Operators.Composition)
                    {
                        // Sum: the first term prints as it is. Each later negative term prints as
                        // a subtraction of its positive copy, in brackets when ChooseBrackets
                        // requires them, and the other terms join with the Composition symbol. A
                        // negative sum is wrapped in visible brackets so its leading minus covers
                        // it.
                        result = this.Items[0].ToString(MItemBrackets.None, this.Text, this.Items[0].Inverse);
                        for (int j = 1; j < this.Items.Length; j++)
                        {
                            if (this.Items[j].Negative)
                            {
                                MItem temp = new MItem(this.Items[j]);
                                temp.Negative = false;
                                result += Operators.Substraction + temp.ToString(MItemBrackets.Visible, Operators.Substraction, temp.Inverse);
                            }
                            else
                                result = result + Operators.Composition + this.Items[j].ToString(MItemBrackets.None, this.Text, this.Items[j].Inverse);
                        }
                        if (this.Negative)
                            result = ToString(result, MItemBrackets.Visible);
                    }
                    else if (this.Text == Operators.Multiplication)
                    {
                        // Prints a product as a fraction built from the numerator and denominator
                        // lists, with factors joined by the multiplication text and trailing
                        // separators trimmed. An empty numerator prints as the Unity constant, and
                        // a*(1/b) prints as a, then Division, then b.
                        string num = string.Empty;
                        string den = string.Empty;
                        List<MItem> numList = this.GetNumeratorList();
                        List<MItem> denList = this.GetDenumeratorList();
                        bool hasOneOperator = false;
                        if (numList.Count > 0)
                        {
                            MItemBrackets itemBrackets;
                            for (int j = 0; j < numList.Count; j++)
                            {
                                // hasOneOperator becomes true at the first numerator operator of
                                // priority 1 to 8 and stays true. A single numerator factor of
                                // that kind is left bare. With several factors, each operator
                                // factor gets visible brackets. A single operator of another
                                // priority gets invisible brackets only when a denominator
                                // follows.
                                if (numList[j].Type == TermType.Operator)
                                    //bracket all operator items except a single one
                                {
                                    if (!hasOneOperator)
                                    {
                                        int priority = MathMethods.Priority(numList[j].Text);
                                        if (priority <= 8 && priority >= 1)
                                            hasOneOperator = true;
                                    }
                                    if (numList.Count == 1 && hasOneOperator != false)
                                        itemBrackets = MItemBrackets.None;
                                    else
                                        itemBrackets = (numList.Count > 1 ? MItemBrackets.Visible : denList.Count > 0 ? MItemBrackets.Invisible : MItemBrackets.None);
                                }
                                else
                                    itemBrackets = MItemBrackets.None;
                                num = num + numList[j].ToString(itemBrackets, this.Text, false) + this.Text;
                            }
                            num = num.TrimEnd(this.Text[0]);
                        }
                        else
                            num = Constants.Unity;
                        if (denList.Count > 0)
                        {
                            // When there is a denominator, a numerator with several factors, or
                            // with such an operator, is wrapped in invisible brackets so the
                            // division applies to all of it.
                            if (numList.Count > 1 || hasOneOperator)
                                num = ToString(num, MItemBrackets.Invisible);
                        }
                        bool hasOneDenOperator = false;
                        if (denList.Count > 0)
                        {
                            MItemBrackets itemBrackets;
                            for (int j = 0; j < denList.Count; j++)
                            {
                                // Denominator factors follow the same bracket rules, except that a
                                // single operator outside priority 1 to 8 always gets invisible
                                // brackets. The whole denominator is wrapped when it has several
                                // factors or such an operator.
                                if (denList[j].Type == TermType.Operator)
                                {
                                    if (!hasOneDenOperator)
                                    {
                                        //check for the presence of any operator
                                        //within the denominator
                                        int priority = MathMethods.Priority(denList[j].Text);
                                        if (priority <= 8 && priority >= 1)
                                            hasOneDenOperator = true;
                                    }
                                    //bracket all operator items except a single one
                                    if (denList.Count == 1 && hasOneDenOperator != false)
                                        itemBrackets = MItemBrackets.None;
                                    else
                                        itemBrackets = (denList.Count > 1 ? MItemBrackets.Visible : MItemBrackets.Invisible);
                                }
                                else
                                    itemBrackets = MItemBrackets.None;
                                den = den + denList[j].ToString(itemBrackets, this.Text, false) + this.Text;
                            }
                            den = den.TrimEnd(this.Text[0]);
                        }
                        if (denList.Count > 1 || hasOneDenOperator)
                            den = ToString(den, MItemBrackets.Invisible);
                        if (denList.Count == 0)
                            result = result + num;
                        else
                            result = result + num + Operators.Division + den;
                        // The product's own inversion already shows in how its factors split into
                        // numerator and denominator, so this branch returns without the reciprocal
                        // prefix. Under a division or a power the requested brackets are used as
                        // given; elsewhere ChooseBrackets decides.
                        if (parentText == Operators.Division || parentText == Operators.Exponentiation)
                            return ToString(negativeText + result, outerBrackets);
                        else
                            return ToString(negativeText + result, ChooseBrackets(this, outerBrackets, parentText));
                    }
                    else if (this.Text == Constants.Derivation)
                    {
                        // Derivative: the operand, in visible brackets when it is an operator,
                        // followed by the derivation symbol as a suffix.
                        result = this.Items[0].ToString();
                        if (this.Items[0].Type == TermType.Operator)
                            result = ToString(result, MItemBrackets.Visible);
                        result = result + this.Text;
                    }
                    else if (this.Items.Length == 1)
                    {
                        // A single-argument operator prints in prefix form with its argument in
                        // requested visible brackets, and the whole is wrapped when the operator
                        // is negative.
                        result = this.Text + this.Items[0].ToString(MItemBrackets.Visible, this.Text, this.Items[0].Inverse);
                        if (this.Negative)
                            result = ToString(result, MItemBrackets.Visible);
                    }
                    else if (this.Items.Length == 2)
                    {
                        // A binary operator prints in infix form. It is bracketed when it is
                        // negative or when its priority is lower than its parent's.
                        result = this.Items[0].ToString(MItemBrackets.Visible, this.Text, this.Items[0].Inverse) + this.Text + this.Items[1].ToString(MItemBrackets.Visible, this.Text, this.Items[1].Inverse);
                        if ((this.Negative || MathMethods.Priority(this.Text) < MathMethods.Priority(parentText)))
                            result = ToString(result, MItemBrackets.Visible);
                    }
                    else
                    {
                        // Operators with any other number of items cannot be rendered.
                        throw new EvaluationException(Errors.CanNotParse);
                    }
                    return ToString(negativeText + ToString(result, parentInverted, TermType.Operator), ChooseBrackets(this, outerBrackets, parentText));
                case TermType.Function:
                    // Function: the name, an opening bracket, then the arguments separated by
                    // GlobalParams.ArgumentsSeparator. The reciprocal prefix is added before the
                    // closing bracket is appended, so it sits in front of the name.
                    result += this.Text + Brackets.LeftVisible + this.Items[0].ToString(MItemBrackets.None, this.Text, this.Items[0].Inverse);
                    for (int j = 1; j < this.Items.Length; j++)
                        result += GlobalParams.ArgumentsSeparator.ToString() + this.Items[j].ToString(MItemBrackets.None, this.Text, this.Items[j].Inverse);
                    return ToString(negativeText + ToString(result, parentInverted, TermType.Function) + Brackets.RightVisible, ChooseBrackets(this, outerBrackets, parentText));
                case TermType.Bracket:
                    // A bracket node always prints its single child inside visible brackets and
                    // passes its own inverse flag on to the child.
                    return ToString(negativeText + this.Items[0].ToString(MItemBrackets.None, this.Text, parentInverted), MItemBrackets.Visible);
                case TermType.Operand:
                    // Zero prints with neither sign nor reciprocal prefix, and the Unity text
                    // prints with its sign but no reciprocal prefix. Other operands get both. Text
                    // enclosed in the string character is kept as it is; otherwise the system
                    // decimal symbol is replaced by the display decimal symbol.
                    if (this.Text == Constants.ZeroStr)
                        return ToString(this.Text, ChooseBrackets(this, outerBrackets, parentText));
                    else if (this.Text == Constants.Unity)
                        return ToString(negativeText + this.Text, ChooseBrackets(this, outerBrackets, parentText));
                    else
                        return ToString(negativeText +
                                       ToString(this.Text.StartsWith(Symbols.StringChar) &&
                                                this.Text.EndsWith(Symbols.StringChar) ?
                                                this.Text : this.Text.Replace(GlobalParams.DecimalSymbolSystem, GlobalParams.DecimalSymbol),
                                                parentInverted, TermType.Operand), ChooseBrackets(this, outerBrackets, parentText));
                default:
                    throw new EvaluationException(Errors.CanNotParse);
            }
        }

        #endregion Private Methods
    }
}
