/*
 * Holds a flat list of numeric values and lifts arithmetic and functions over the whole list. The
 * BaseEntry overrides turn the other operand into a TSystem and call the static operators. Those
 * operators pair every left element with every right element and combine each pair through the
 * element's own BaseEntry method. Unary functions map entry by entry, keeping length and order.
 * ToTerms and ToString render more than one entry as a Sys(...) call, dropping entries whose text
 * repeats an earlier one unless GlobalParams.SystemItemsType is SysSettings.None.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TalviMex.Manager;

namespace TalviMex.Math.Numeric
{
    public class TSystem : BaseEntry
    {
        /// <summary>
        /// Single-column list of values, read by El as rows 1..Length. Arithmetic and rendering
        /// work on each entry's obj. ToTerms expects every entry to convert to TMatrix.
        /// </summary>
        public TNumber[] matrix;

        /// <summary>
        /// Keeps the given array reference itself, not a copy, so writes through either reference
        /// are shared. Clone also returns this same instance rather than a new one.
        /// </summary>
        public TSystem(TNumber[] matrix)
        { this.matrix = matrix; }

        /// <summary>
        /// Each single-value constructor builds a one-element system. Such a system converts to
        /// double and renders as its sole value.
        /// </summary>
        public TSystem(double value)
            : this(new TNumber[] { new TDouble(value) })
        { }

        public TSystem(TDouble value)
            : this(new TNumber[] { value })
        { }

        public TSystem(TFraction value)
            : this(new TNumber[] { value })
        { }

        public TSystem(TInfinity value)
            : this(new TNumber[] { value })
        { }

        public TSystem(TComplex value)
            : this(new TNumber[] { value })
        { }

        public TSystem(TMatrix value)
            : this(new TNumber[] { value })
        { }

        /// <summary>
        /// Implicit conversions let a scalar become a one-element system wherever a TSystem is
        /// expected. There is no such conversion from TMatrix, so the TMatrix branches below wrap
        /// the operand explicitly with new TSystem.
        /// </summary>
        public static implicit operator TSystem(double value)
        { return new TSystem(value); }

        public static implicit operator TSystem(TDouble value)
        { return new TSystem(value); }

        public static implicit operator TSystem(TFraction value)
        { return new TSystem(value); }

        public static implicit operator TSystem(TInfinity value)
        { return new TSystem(value); }

        public static implicit operator TSystem(TComplex value)
        { return new TSystem(value); }

        // metodi istanza per operazioni tra matrici/sistemi e oggetti generici
        public override BaseEntry Add(BaseEntry value)
        {
            // Each recognised operand type is combined through the cartesian operators, and .obj
            // unwraps the TNumber result back to a BaseEntry.
            if (value is TDouble)
                return (this + (TDouble)value).obj;
            if (value is TFraction)
                return (this + (TFraction)value).obj;
            if (value is TInfinity)
                return (this + (TInfinity)value).obj;
            if (value is TComplex)
                return (this + (TComplex)value).obj;
            if (value is TMatrix)
                return (this + new TSystem((TMatrix)value)).obj;
            if (value is TSystem)
                return (this + (TSystem)value).obj;

            // For any other type the call is reversed as value.Add(this), so that type must know
            // how to add a TSystem. Sub, Mul, Div and Pow have no such fallback and throw instead.
            return value.Add(this);
        }

        public override BaseEntry Sub(BaseEntry value)
        {
            if (value is TDouble)
                return (this - (TDouble)value).obj;
            if (value is TFraction)
                return (this - (TFraction)value).obj;
            if (value is TInfinity)
                return (this - (TInfinity)value).obj;
            if (value is TComplex)
                return (this - (TComplex)value).obj;
            if (value is TMatrix)
                return (this - new TSystem((TMatrix)value)).obj;
            if (value is TSystem)
                return (this - (TSystem)value).obj;

            // Unlike Add, an unrecognised operand is not handed back to the other type; it raises
            // WrongArguments.
            throw new EvaluationException(Errors.WrongArguments);
        }

        public override BaseEntry Mul(BaseEntry value)
        {
            if (value is TDouble)
                return (this * (TDouble)value).obj;
            if (value is TFraction)
                return (this * (TFraction)value).obj;
            if (value is TInfinity)
                return (this * (TInfinity)value).obj;
            if (value is TComplex)
                return (this * (TComplex)value).obj;
            if (value is TMatrix)
                return (this * new TSystem((TMatrix)value)).obj;
            if (value is TSystem)
                return (this * (TSystem)value).obj;

            throw new EvaluationException(Errors.WrongArguments);
        }

        public override BaseEntry Div(BaseEntry value)
        {
            if (value is TDouble)
                return (this / (TDouble)value).obj;
            if (value is TFraction)
                return (this / (TFraction)value).obj;
            if (value is TInfinity)
                return (this / (TInfinity)value).obj;
            if (value is TComplex)
                return (this / (TComplex)value).obj;
            if (value is TMatrix)
                return (this / new TSystem((TMatrix)value)).obj;
            if (value is TSystem)
                return (this / (TSystem)value).obj;

            throw new EvaluationException(Errors.WrongArguments);
        }

        public override BaseEntry Pow(BaseEntry value)
        {
            // Every branch ends in Power(TSystem): scalars reach it through the implicit
            // conversions, and TMatrix through explicit wrapping.
            if (value is TDouble)
                return Power((TDouble)value).obj;
            if (value is TFraction)
                return Power((TFraction)value).obj;
            if (value is TInfinity)
                return Power((TInfinity)value).obj;
            if (value is TComplex)
                return Power((TComplex)value).obj;
            if (value is TMatrix)
                return Power(new TSystem((TMatrix)value)).obj;
            if (value is TSystem)
                return Power((TSystem)value).obj;

            throw new EvaluationException(Errors.WrongArguments);
        }

        // operatori aritmetici tra sistemi
        public static TNumber operator +(TSystem c1, TSystem c2)
        {
            // The result length is the product of the two lengths, so an empty operand gives an
            // empty system. Because c2 drives the outer loop, entries are laid out c2-major: {a,
            // b} + {x, y} gives [a+x, b+x, a+y, b+y].
            TSystem r = new TSystem(new TNumber[c1.matrix.Length * c2.matrix.Length]);
            int pos = 0;
            for (int row2 = 0; row2 < c2.matrix.Length; ++row2) // ordine tra elementi di c1 e c2
            	for (int row1 = 0; row1 < c1.matrix.Length; ++row1)
                    r.matrix[pos++] = (TNumber)c1.matrix[row1].obj.Add(c2.matrix[row2].obj);

            return r;
        }

        public static TNumber operator -(TSystem c1, TSystem c2)
        {
            // Same layout as +, with the left operand always on the left of each pair: {5, 7} -
            // {1, 2} gives [4, 6, 3, 5].
            TSystem r = new TSystem(new TNumber[c1.matrix.Length * c2.matrix.Length]);
            int pos = 0;
            for (int row2 = 0; row2 < c2.matrix.Length; ++row2) // ordine tra elementi di c1 e c2
            	for (int row1 = 0; row1 < c1.matrix.Length; ++row1)
	                r.matrix[pos++] = (TNumber)c1.matrix[row1].obj.Sub(c2.matrix[row2].obj);

            return r;
        }

        public static TNumber operator *(TSystem c1, TSystem c2)
        {
            // Same pairing as +; for example {2, 3} * {10} gives [20, 30].
            TSystem r = new TSystem(new TNumber[c1.matrix.Length * c2.matrix.Length]);
            int pos = 0;
            for (int row2 = 0; row2 < c2.matrix.Length; ++row2) // ordine tra elementi di c1 e c2
            	for (int row1 = 0; row1 < c1.matrix.Length; ++row1)
	                r.matrix[pos++] = (TNumber)c1.matrix[row1].obj.Mul(c2.matrix[row2].obj);

            return r;
        }

        public static TNumber operator /(TSystem c1, TSystem c2)
        {
            // Same pairing as +. What a zero divisor does is left to each element type's Div.
            TSystem r = new TSystem(new TNumber[c1.matrix.Length * c2.matrix.Length]);
            int pos = 0;
            for (int row2 = 0; row2 < c2.matrix.Length; ++row2) // ordine tra elementi di c1 e c2
            	for (int row1 = 0; row1 < c1.matrix.Length; ++row1)
	                r.matrix[pos++] = (TNumber)c1.matrix[row1].obj.Div(c2.matrix[row2].obj);

            return r;
        }

        public static bool operator ==(TSystem c1, TSystem c2)
        {
            // Two nulls compare equal and a single null compares unequal. The casts to object keep
            // this check from calling the operator recursively.
            if ((object)c1 == null || (object)c2 == null)
                return (object)c1 == null && (object)c2 == null;

            // Comparison is positional: the lengths must match and entries must be pairwise equal
            // in the same order, so {1, 2} and {2, 1} differ.
            if (c1.matrix.Length != c2.matrix.Length)
                return false;

            for (int i = 0; i < c1.matrix.Length; ++i)
                if (c1.matrix[i] != c2.matrix[i])
                    return false;

            return true;
        }

        public static bool operator !=(TSystem c1, TSystem c2)
        { return !(c1 == c2); }

        /// <summary>
        /// Equals and GetHashCode defer to BaseEntry, not to the element-wise test done by ==.
        /// </summary>
        public override bool Equals(object obj)
        { return base.Equals(obj); }

        public override int GetHashCode()
        { return base.GetHashCode(); }

        public TNumber Power(TSystem value)
        {
            // Uses the same exponent-outer, base-inner layout as the operators, but splices flat
            // any power that is itself a system. So the result can be longer than the product of
            // lengths: two bases and three exponents, where one pair yields a two-element system,
            // give 7 entries.
            List<TNumber> l = new List<TNumber>();
            for (int j = 0; j < value.matrix.Length; j++)
            {
                for (int i = 0; i < matrix.Length; i++)
                {
                    TNumber e = matrix[i];
                    TNumber v = value.matrix[j];
                    TNumber r = e.Power(v);
                    if (r.obj is TSystem)
                    {
                        TSystem s = (TSystem)r.obj;
                        l.AddRange(s.matrix);
                    }
                    else
                        l.Add(r);
                }
            }

            return new TSystem(l.ToArray());
        }

        public TNumber El(int row, int col)
        {
            // Indices are 1-based and the system is a single column. With three entries, El(3, 1)
            // returns matrix[2], while El(4, 1), El(0, 1) or any col other than 1 throws
            // NoElementByIndex.
            if (matrix.Length < row || 1 != col || row < 1)
                throw new EvaluationException(Errors.NoElementByIndex);

            return matrix[row - 1];
        }

        public TNumber Sign()
        {
            // Like every unary function below, applies the operation to each entry on its own. It
            // fills a new system of the same length and order and leaves this one unchanged.
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Sign();
            return C;
        }

        public TNumber Factorial()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Factorial();
            return C;
        }

        public TNumber Transpose()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Transpose();
            return C;
        }

        public TNumber Trace()
        {
            // Trace, Rank and Determinant also act per entry, giving one result for each entry
            // rather than one for the whole system.
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Trace();
            return C;
        }

        public TNumber Rank()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Rank();
            return C;
        }

        public TNumber Determinant()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Determinant();
            return C;
        }

        public TNumber Arg()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Arg();
            return C;
        }

        public TNumber Abs()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Abs();
            return C;
        }

        public TNumber Re()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Re();
            return C;
        }

        public TNumber Im()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Im();
            return C;
        }

        public TNumber Max()
        {
            // Max and Min are taken inside each entry; the entries of the system are never
            // compared with one another.
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Max();
            return C;
        }

        public TNumber Min()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Min();
            return C;
        }

        public TNumber Sin()
        {
            // The trigonometric and hyperbolic functions follow the same per-entry mapping, so an
            // empty system yields an empty system.
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Sin();
            return C;
        }

        public TNumber Cos()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Cos();
            return C;
        }

        public TNumber Tan()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Tan();
            return C;
        }

        public TNumber Cot()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Cot();
            return C;
        }

        public TNumber ASin()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].ASin();
            return C;
        }

        public TNumber ACos()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].ACos();
            return C;
        }

        public TNumber ATan()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].ATan();
            return C;
        }

        public TNumber ACot()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].ACot();
            return C;
        }

        public TNumber ASinH()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].ASinH();
            return C;
        }

        public TNumber ACosH()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].ACosH();
            return C;
        }

        public TNumber ATanH()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].ATanH();
            return C;
        }

        public TNumber ACotH()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].ACotH();
            return C;
        }

        public TNumber SinH()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].SinH();
            return C;
        }

        public TNumber CosH()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].CosH();
            return C;
        }

        public TNumber TanH()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].TanH();
            return C;
        }

        public TNumber CotH()
        {
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].CotH();
            return C;
        }

        public TNumber Ln()
        {
            // Ln maps per entry, while Log below pairs every entry with every base.
            TSystem C = new TSystem(new TNumber[matrix.Length]);
            for (int i = 0; i < matrix.Length; ++i)
                C.matrix[i] = matrix[i].Ln();
            return C;
        }

        public TNumber Log(TSystem Base)
        {
            // Each entry's Log is called with each base entry, with bases in the outer loop.
            // Values {a, b} with bases {p, q} give [a.Log(p), b.Log(p), a.Log(q), b.Log(q)].
            TSystem S = new TSystem(new TNumber[matrix.Length * Base.matrix.Length]);
            int pos = 0;
            for (int row2 = 0; row2 < Base.matrix.Length; ++row2)
                for (int row1 = 0; row1 < matrix.Length; ++row1)
                    S.matrix[pos++] = matrix[row1].Log(Base.matrix[row2].obj);

            return S;
        }

        /// <summary>
        /// Returns true when any earlier entry has the same parameterless ToString text as entry
        /// index. This keeps the first occurrence of a value and skips later ones. Entries that
        /// print alike count as repeats, and the scan makes filtering quadratic in the number of
        /// entries.
        /// </summary>
        bool IsRepeated(int index)
        {
            for (int i = 0; i < index; ++i)
                if (matrix[i].obj.ToString() == matrix[index].obj.ToString())
                    return true;
            return false;
        }

        // implementazione metodi abstract
        public override BaseEntry Clone()
        { return this; }

        /// <summary>
        /// Only a one-element system has a double value; an empty or multi-element system gives NaN
        /// rather than throwing.
        /// </summary>
        public override double ToDouble()
        {
            if (matrix.Length == 1)
                return matrix[0].obj.ToDouble();
            return Double.NaN;
        }

        /// <summary>
        /// unit.Length counts every cell of the two-dimensional array, so only a 1x1 matrix is
        /// unwrapped to its single cell's terms. Any larger matrix renders as a whole matrix.
        /// </summary>
        public Term[] MatrixToTerms(TMatrix value, int decimalPlaces, int exponentialThreshold, FractionsType fractionType)
        {
            if (value.unit.Length == 1)
                return value.unit[0, 0].obj.ToTerms(decimalPlaces, exponentialThreshold, fractionType);

            return value.ToTerms(decimalPlaces, exponentialThreshold, fractionType);
        }

        public override Term[] ToTerms(int decimalPlaces, int exponentialThreshold, FractionsType fractionType)
        {
            // A single entry renders as its value alone, with no Sys wrapper and no check of the
            // repeat setting.
            if (matrix.Length == 1)
                return MatrixToTerms((TMatrix)matrix[0], decimalPlaces, exponentialThreshold, fractionType);

            int matrix_number = 0;
            // Terms are pushed in entry order, skipping repeats unless SystemItemsType is None.
            // matrix_number counts emitted entries, not terms, since one entry can yield several
            // terms.
            Stack stack = new Stack();
            for (int i = 0; i < matrix.Length; i++)
            {
                if (GlobalParams.SystemItemsType == SysSettings.None || !IsRepeated(i))
                {
                    Term[] E = MatrixToTerms((TMatrix)matrix[i], decimalPlaces, exponentialThreshold, fractionType);
                    for (int j = 0; j < E.Length; j++)
                        stack.Push(E[j]);
                    ++matrix_number;
                }
            }

            // The array has three extra slots for the tail. Popping fills from the last term slot
            // down, which restores push order. The start index is fixed before popping shrinks the
            // stack.
            Term[] l = new Term[stack.Count + 3];
            for (int i = stack.Count - 1; i >= 0; i--)
                l[i] = (Term)stack.Pop();
            // The tail is the entry count, the Help.csv operand and the Sys function term, whose
            // argument count is one per emitted entry plus those two. Kept entries with terms [A]
            // and [B] give [A, B, 2, csv, Sys with 4 arguments]; an empty system gives [0, csv,
            // Sys with 2 arguments].
            l[l.Length - 3] = new Term(matrix_number.ToString(), TermType.Operand, 0);
            l[l.Length - 2] = new Term(Help.csv, TermType.Operand, 0);
            l[l.Length - 1] = new Term(Functions.Sys, TermType.Function, matrix_number + 2);
            return l;
        }

        public override string ToString(int decimalPlaces, int exponentialThreshold, FractionsType fractionType)
        {
            // A single entry renders as its own text, with no wrapper and no repeat check.
            if (matrix.Length == 1)
                return matrix[0].obj.ToString(decimalPlaces, exponentialThreshold, fractionType);

            int matrix_number = 0;
            string L = string.Empty;
            for (int i = 0; i < matrix.Length; i++)
            {
                // Applies the same repeat filter as ToTerms, appending the separator after every
                // kept entry.
                if (GlobalParams.SystemItemsType == SysSettings.None || !IsRepeated(i))
                {
                    L += matrix[i].obj.ToString(decimalPlaces, exponentialThreshold, fractionType)
                      + GlobalParams.ArgumentsSeparator;
                    ++matrix_number;
                }
            }
            // If filtering leaves one entry, for example {2, 2} when repeats are dropped, the
            // trailing separator is trimmed and the plain value is returned.
            if (matrix_number == 1)
                return L.TrimEnd(GlobalParams.ArgumentsSeparator);
            // Otherwise the text is Functions.Sys and "(", then each kept entry followed by the
            // separator, then the count, one more separator, a double quote and ")". Entries 1 and
            // 2 with separator ; give Sys(1;2;2;"), and an empty system gives Sys(0;").
            return Functions.Sys + "(" + L + matrix_number
             + GlobalParams.ArgumentsSeparator + "\")";
        }
    } // TSystem finita   

}
