/*
 * Represents a real value that is positive infinity, negative infinity, or an ordinary fraction
 * held as a numerator and denominator, and implements arithmetic, comparison and elementary
 * functions using the usual limit rules. The BaseEntry overrides Add, Sub, Mul, Div and Pow
 * convert the right operand to TInfinity and call the static operators or Power; for wider operand
 * types they cast this value to TComplex, TMatrix or TSystem instead. Each operator branches on
 * the pair of Kind values, throws EvaluationException with Errors.Uncertainty for indeterminate
 * forms such as infinity minus infinity, and passes two finite values to TFraction arithmetic.
 * Units travel with every result: addition, subtraction and ordering require equal units, while
 * multiplication, division and powers combine them. The static multiZero flag is shared by all
 * instances and decides whether infinity times zero gives 0 or throws.
 */
using System;
using TalviMex.Manager;

namespace TalviMex.Math.Numeric
{
    public class TInfinity : BaseEntry
    {
        /// <summary>
        /// Numerator and denominator of the finite value. They are read only when Kind is val, and
        /// the InfType constructor sets both to null.
        /// </summary>
        public TDouble num, Denominator;
        /// <summary>
        /// Process-wide switch read by operator *. When it is true, an infinity times a factor
        /// whose num.Value is 0 gives 0.0; when it is false, that product throws
        /// Errors.Uncertainty. Because the field is static, changing it affects every calculation.
        /// </summary>
        public static bool multiZero = false;
        /// <summary>
        /// Chooses the case that applies: infPos or infNeg for the two infinities, val for a finite
        /// fraction stored in num/Denominator. Every operator below branches on this field first.
        /// </summary>
        public InfType Kind;

        #region Create
        /// <summary>
        /// Sets num and Denominator to null and does not assign units, so Kind alone describes the
        /// resulting value.
        /// </summary>
        public TInfinity(InfType inf)
        {
            this.num = null;
            this.Denominator = null;
            this.Kind = inf;
        }

        /// <summary>
        /// Goes through TFraction, so a double such as 0.5 is stored as a numerator/denominator
        /// pair with Kind val.
        /// </summary>
        public TInfinity(double d)
            : this(new TFraction(d))
        {
        }

        /// <summary>
        /// Takes the fraction's numerator and denominator objects directly, builds a new MItem from
        /// its units, and marks the result finite.
        /// </summary>
        public TInfinity(TFraction d)
        {
            this.num = d.num;
            this.Denominator = d.denominator;
            this.Kind = InfType.val;
            this.Units = new TalviMex.Math.Symbolic.MItem(d.Units);
        }

        /// <summary>
        /// Takes Kind and the num/Denominator references from the source as they are, and rebuilds
        /// the units through a new MItem.
        /// </summary>
        public TInfinity(TInfinity d)
        {
            this.num = d.num;
            this.Denominator = d.Denominator;
            this.Kind = d.Kind;
            this.Units = new TalviMex.Math.Symbolic.MItem(d.Units);
        }


        public static implicit operator TInfinity(double value)
        {
            return new TInfinity(value);
        }

        /// <summary>
        /// There is no direct TDouble path, so the value is converted to TFraction first and then
        /// goes through the TFraction conversion below.
        /// </summary>
        public static implicit operator TInfinity(TDouble value)
        {
            return (TInfinity)(TFraction)value;
        }

        public static implicit operator TInfinity(TFraction value)
        {
            return new TInfinity(value);
        }

        /// <summary>
        /// Unwraps the TNumber container and reuses the conversions above according to the stored
        /// type. Any other payload, such as a complex number, raises TypeConversionError.
        /// </summary>
        public static implicit operator TInfinity(TNumber value)
        {
            if (value.obj is TDouble)
                return (TDouble)value.obj;
            if (value.obj is TFraction)
                return (TFraction)value.obj;
            if (value.obj is TInfinity)
                return (TInfinity)value.obj;

            throw new EvaluationException(Errors.TypeConversionError);
        }
        #endregion

        #region BaseEntry
        /// <summary>
        /// Finite and infinite real operands become TInfinity and are summed by operator +; the
        /// BaseEntry inside the TNumber result is returned. For any other type the call is reversed
        /// to value.Add(this), so the wider type handles the sum.
        /// </summary>
        public override BaseEntry Add(BaseEntry value)
        {
            if (value is TDouble)
                return (this + (TInfinity)(TDouble)value).obj;
            if (value is TFraction)
                return (this + (TInfinity)(TFraction)value).obj;
            if (value is TInfinity)
                return (this + (TInfinity)value).obj;

            return value.Add(this);
        }

        /// <summary>
        /// Unlike Add, subtraction is not reversed for wider types, because that would swap the
        /// operand order. Instead this value is cast to TComplex (for TComplex and TMatrix
        /// operands) or to TSystem, and the left-minus-right order is kept. Unsupported types raise
        /// WrongArguments.
        /// </summary>
        public override BaseEntry Sub(BaseEntry value)
        {
            if (value is TDouble)
                return (this - (TInfinity)(TDouble)value).obj;
            if (value is TFraction)
                return (this - (TInfinity)(TFraction)value).obj;
            if (value is TInfinity)
                return (this - (TInfinity)value).obj;
            if (value is TComplex)
                return ((TComplex)this - (TComplex)value).obj;
            if (value is TMatrix)
                return ((TComplex)this - (TMatrix)value).obj;
            if (value is TSystem)
                return ((TSystem)this - (TSystem)value).obj;

            throw new EvaluationException(Errors.WrongArguments);
        }

        /// <summary>
        /// Uses the same dispatch as Sub. Real operands go to operator *, where units multiply and
        /// multiZero applies; wider operands are handled after casting this value to TComplex or
        /// TSystem.
        /// </summary>
        public override BaseEntry Mul(BaseEntry value)
        {
            if (value is TDouble)
                return (this * (TInfinity)(TDouble)value).obj;
            if (value is TFraction)
                return (this * (TInfinity)(TFraction)value).obj;
            if (value is TInfinity)
                return (this * (TInfinity)value).obj;
            if (value is TComplex)
                return ((TComplex)this * (TComplex)value).obj;
            if (value is TMatrix)
                return ((TComplex)this * (TMatrix)value).obj;
            if (value is TSystem)
                return ((TSystem)this * (TSystem)value).obj;

            throw new EvaluationException(Errors.WrongArguments);
        }

        /// <summary>
        /// Uses the same dispatch as Sub and Mul. Real operands go to operator /, which gives a
        /// signed infinity for infinity over a finite value and 0 for a finite value over infinity.
        /// </summary>
        public override BaseEntry Div(BaseEntry value)
        {
            if (value is TDouble)
                return (this / (TInfinity)(TDouble)value).obj;
            if (value is TFraction)
                return (this / (TInfinity)(TFraction)value).obj;
            if (value is TInfinity)
                return (this / (TInfinity)value).obj;
            if (value is TComplex)
                return ((TComplex)this / (TComplex)value).obj;
            if (value is TMatrix)
                return ((TComplex)this / (TMatrix)value).obj;
            if (value is TSystem)
                return ((TSystem)this / (TSystem)value).obj;

            throw new EvaluationException(Errors.WrongArguments);
        }

        /// <summary>
        /// Real exponents go to Power below, which applies the limit table for infinite bases and
        /// exponents. Complex, matrix and system exponents are handled by casting this value to
        /// that type and calling its Power.
        /// </summary>
        public override BaseEntry Pow(BaseEntry value)
        {
            if (value is TDouble)
                return this.Power((TInfinity)(TDouble)value).obj;
            if (value is TFraction)
                return this.Power((TInfinity)(TFraction)value).obj;
            if (value is TInfinity)
                return this.Power((TInfinity)value).obj;
            if (value is TComplex)
                return ((TComplex)this).Power((TComplex)value).obj;
            if (value is TMatrix)
                return ((TMatrix)this).Power((TMatrix)value).obj;
            if (value is TSystem)
                return ((TSystem)this).Power((TSystem)value).obj;

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region ICompare

        /// <summary>
        /// Adds using limit rules. Infinities of the same sign keep that sign, an infinity absorbs
        /// any finite value, and opposite infinities throw Uncertainty. Two finite values are added
        /// as TFractions; for example +inf + 3 gives +inf, and 1/2 + 1/3 gives 5/6 through
        /// TFraction.Add.
        /// </summary>
        public static TNumber operator +(TInfinity c1, TInfinity c2)
        {
            // A sum is defined only for matching units, so metres plus seconds is rejected before
            // any case is examined.
            if (!c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);

            TNumber rez = null;

            if (c1.Kind == InfType.infPos)
            {
                if (c2.Kind == InfType.infPos) rez = new TInfinity(InfType.infPos);
                else if (c2.Kind == InfType.infNeg) throw new EvaluationException(Errors.Uncertainty);
                else if (c2.Kind == InfType.val) rez = new TInfinity(InfType.infPos);
            }
            else if (c1.Kind == InfType.infNeg)
            {
                if (c2.Kind == InfType.infPos) throw new EvaluationException(Errors.Uncertainty);
                else if (c2.Kind == InfType.infNeg) rez = new TInfinity(InfType.infNeg);
                else if (c2.Kind == InfType.val) rez = new TInfinity(InfType.infNeg);

            }
            else if (c1.Kind == InfType.val)
            {
                if (c2.Kind == InfType.infPos) rez = new TInfinity(InfType.infPos);
                else if (c2.Kind == InfType.infNeg) rez = new TInfinity(InfType.infNeg);
                else if (c2.Kind == InfType.val) rez = 
                    new TFraction(c1.num, c1.Denominator).Add(new TFraction(c2.num, c2.Denominator));
            }

            // The result takes c1's units, which equal c2's because of the check above.
            rez.obj.Units = new Math.Symbolic.MItem(c1.Units);
            
            return rez;
        }

        /// <summary>
        /// Mirrors operator +. Subtracting an infinity gives the opposite infinity, so 5 - (+inf)
        /// is -inf, while +inf - +inf and -inf - -inf are indeterminate and throw.
        /// </summary>
        public static TNumber operator -(TInfinity c1, TInfinity c2)
        {
            if (!c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);

            TNumber rez = null;

            if (c1.Kind == InfType.infPos)
            {
                if (c2.Kind == InfType.infPos) throw new EvaluationException(Errors.Uncertainty);
                else if (c2.Kind == InfType.infNeg) rez = new TNumber(InfType.infPos);
                else if (c2.Kind == InfType.val) rez = new TNumber(InfType.infPos);
            }
            else if (c1.Kind == InfType.infNeg)
            {
                if (c2.Kind == InfType.infPos) rez = new TNumber(InfType.infNeg);
                else if (c2.Kind == InfType.infNeg) throw new EvaluationException(Errors.Uncertainty);
                else if (c2.Kind == InfType.val) rez = new TNumber(InfType.infNeg);
            }
            else if (c1.Kind == InfType.val)
            {
                if (c2.Kind == InfType.infPos) rez = new TNumber(InfType.infNeg);
                else if (c2.Kind == InfType.infNeg) rez = new TNumber(InfType.infPos);
                else if (c2.Kind == InfType.val) rez =
                    new TFraction(c1.num, c1.Denominator).Sub(new TFraction(c2.num, c2.Denominator));
            }

            rez.obj.Units = new Math.Symbolic.MItem(c1.Units);

            return rez;
        }

        /// <summary>
        /// There is no unit check here, because products of different units are valid. The sign of
        /// an infinite product comes from the signs of the factors, read from num.Value for the
        /// finite one: +inf * -2 gives -inf, and -inf * -inf gives +inf. A finite factor whose
        /// num.Value is 0 is the zero-times-infinity form, which multiZero resolves.
        /// </summary>
        public static TNumber operator *(TInfinity c1, TInfinity c2)
        {
            TNumber rez = null;

            if (c1.Kind == InfType.infPos)
            {
                if (c2.Kind == InfType.infPos) rez = new TNumber(InfType.infPos);
                else if (c2.Kind == InfType.infNeg) rez = new TNumber(InfType.infNeg);
                else if (c2.Kind == InfType.val)
                    if (c2.num.Value == 0)
                        if (multiZero) rez = (TNumber)0.0;
                        else throw new EvaluationException(Errors.Uncertainty);
                    else rez = new TNumber(c2.num.Value > 0 ? InfType.infPos : InfType.infNeg);
            }
            else if (c1.Kind == InfType.infNeg)
            {
                if (c2.Kind == InfType.infPos) rez = new TNumber(InfType.infNeg);
                else if (c2.Kind == InfType.infNeg) rez = new TNumber(InfType.infPos);
                else if (c2.Kind == InfType.val)
                    if (c2.num.Value == 0)
                        if (multiZero) rez = (TNumber)0.0;
                        else throw new EvaluationException(Errors.Uncertainty);
                    else rez = new TNumber(c2.num.Value > 0 ? InfType.infNeg : InfType.infPos);
            }
            else if (c1.Kind == InfType.val)
            {
                if (c2.Kind == InfType.infPos)
                    if (c1.num.Value == 0)
                        if (multiZero) rez = (TNumber)0.0;
                        else throw new EvaluationException(Errors.Uncertainty);
                    else rez = new TNumber(c1.num.Value > 0 ? InfType.infPos : InfType.infNeg);
                else if (c2.Kind == InfType.infNeg)
                    if (c1.num.Value == 0)
                        if (multiZero) rez = (TNumber)0.0;
                        else throw new EvaluationException(Errors.Uncertainty);
                    else rez = new TNumber(c1.num.Value > 0 ? InfType.infNeg : InfType.infPos);
                else if (c2.Kind == InfType.val)
                    rez = new TFraction(c1.num, c1.Denominator).Mul(new TFraction(c2.num, c2.Denominator));
            }

            // Units are multiplied, so an infinite length times a finite length carries squared
            // length units.
            rez.obj.Units = c1.Units * c2.Units;

            return rez;
        }

        /// <summary>
        /// Infinity over infinity is indeterminate and throws. Infinity over a finite value keeps
        /// its sign when the divisor's num.Value is &gt;= 0 and flips it otherwise, so +inf / 0
        /// gives +inf and -inf / -4 gives +inf. A finite value over either infinity gives a zero
        /// fraction.
        /// </summary>
        public static TNumber operator /(TInfinity c1, TInfinity c2)
        {
            TNumber rez = null;

            if (c1.Kind == InfType.infPos)
            {
                if (c2.Kind == InfType.infPos) throw new EvaluationException(Errors.Uncertainty);
                else if (c2.Kind == InfType.infNeg) throw new EvaluationException(Errors.Uncertainty);
                else if (c2.Kind == InfType.val)
                    rez = new TNumber(c2.num.Value >= 0 ? InfType.infPos : InfType.infNeg);
            }
            else if (c1.Kind == InfType.infNeg)
            {
                if (c2.Kind == InfType.infPos) throw new EvaluationException(Errors.Uncertainty);
                else if (c2.Kind == InfType.infNeg) throw new EvaluationException(Errors.Uncertainty);
                else if (c2.Kind == InfType.val)
                    rez = new TNumber(c2.num.Value >= 0 ? InfType.infNeg : InfType.infPos);
            }
            else if (c1.Kind == InfType.val)
            {
                if (c2.Kind == InfType.infPos) rez = new TNumber(new TFraction(0));
                else if (c2.Kind == InfType.infNeg) rez = new TNumber(new TFraction(0));
                else if (c2.Kind == InfType.val)
                    rez = new TFraction(c1.num, c1.Denominator).Div(new TFraction(c2.num, c2.Denominator));
            }

            // Units are divided, c1's over c2's, whichever case produced rez.
            rez.obj.Units = c1.Units / c2.Units;

            return rez;
        }

        /// <summary>
        /// Orders values with -inf below every finite value, and every finite value below +inf.
        /// +inf is greater than anything except +inf, -inf is never greater, and two finite values
        /// compare as TFractions.
        /// </summary>
        public static bool operator >(TInfinity c1, TInfinity c2)
        {
            if (!c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);

            if (c1.Kind == InfType.infPos)
            {
                if (c2.Kind == InfType.infPos) return false;
                else if (c2.Kind == InfType.infNeg) return true;
                else if (c2.Kind == InfType.val) return true;
            }
            else if (c1.Kind == InfType.infNeg)
            {
                return false;
            }
            else if (c1.Kind == InfType.val)
                if (c2.Kind == InfType.infPos) return false;
                else if (c2.Kind == InfType.infNeg) return true;
                else if (c2.Kind == InfType.val) return new TFraction(c1.num, c1.Denominator) > new TFraction(c2.num, c2.Denominator);

            // Reached only when a Kind is outside the three handled values, since every handled
            // pair returns above.
            throw new EvaluationException(Errors.Uncertainty);
        }

        /// <summary>
        /// Applies the same ordering as operator &gt; from the other side. +inf is never less than
        /// anything, -inf is less than everything except -inf, and finite pairs use TFraction
        /// comparison.
        /// </summary>
        public static bool operator <(TInfinity c1, TInfinity c2)
        {
            if (!c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);
            if (c1.Kind == InfType.infPos)
            {
                return false;
            }
            else if (c1.Kind == InfType.infNeg)
            {
                if (c2.Kind == InfType.infPos)
                {
                    return true;
                }
                else if (c2.Kind == InfType.infNeg)
                {
                    return false;
                }
                else if (c2.Kind == InfType.val)
                {
                    return true;
                }
            }
            else if (c1.Kind == InfType.val)
            {
                if (c2.Kind == InfType.infPos)
                {
                    return true;
                }
                else if (c2.Kind == InfType.infNeg)
                {
                    return false;
                }
                else if (c2.Kind == InfType.val)
                {
                    return new TFraction(c1.num, c1.Denominator) < new TFraction(c2.num, c2.Denominator);
                }
            }

            throw new EvaluationException(Errors.Uncertainty);
        }

        /// <summary>
        /// Nulls are checked through object casts so this operator does not call itself
        /// recursively. Two nulls are equal and one null is not; otherwise num, Denominator, Kind
        /// and Units must all match under their own == operators.
        /// </summary>
        public static bool operator ==(TInfinity c1, TInfinity c2)
        {
            if ((object)c1 == null || (object)c2 == null) return (object)c1 == null && (object)c2 == null;
            else return c1.num == c2.num && c1.Denominator == c2.Denominator && c1.Kind == c2.Kind && c1.Units == c2.Units;
        }

        public static bool operator !=(TInfinity c1, TInfinity c2)
        {
            return !(c1 == c2);
        }

        /// <summary>
        /// Equals and GetHashCode keep the BaseEntry behaviour and do not use the field comparison
        /// in operator ==.
        /// </summary>
        public override bool Equals(object obj)
        {
           return base.Equals(obj);
        }

        public override int GetHashCode()
        {
           return base.GetHashCode();
        }

        #endregion

        #region TFunctions

        /// <summary>
        /// Accepts only real exponents (TInfinity, TDouble or TFraction payloads) and throws
        /// Uncertainty for anything else. The result follows the limit table below, and then the
        /// units are raised to the exponent.
        /// </summary>
        public TNumber Power(TNumber value)
        {
            if (value.obj is TInfinity || value.obj is TDouble || value.obj is TFraction)
            {
                TInfinity powInf = (TInfinity)value;
                TNumber rez = null;

                if (this.Kind == InfType.infPos)
                {
                    // +inf raised to a positive power is +inf, to a negative power is 0, and to
                    // exactly 0 is indeterminate.
                    if (powInf.Kind == InfType.infPos) rez = new TNumber(InfType.infPos);
                    else if (powInf.Kind == InfType.infNeg) rez = new TNumber((TFraction)(TDouble)0);
                    else if (powInf.Kind == InfType.val)
                        if (powInf.num.Value > 0) rez = new TNumber(InfType.infPos);
                        else if (powInf.num.Value < 0) rez = new TNumber((TFraction)(TDouble)0);
                        else throw new EvaluationException(Errors.Uncertainty);
                }
                else if (this.Kind == InfType.infNeg)
                {
                    // For -inf, the parity test reads powInf.num.Value, the exponent's numerator.
                    // Exponent 2 gives +inf, 3 gives -inf, and 2/3 gives +inf because its
                    // numerator is 2. A zero exponent gives 1, and a negative one gives 0.
                    if (powInf.Kind == InfType.infPos) rez = new TNumber(InfType.infPos);
                    else if (powInf.Kind == InfType.infNeg) rez = new TNumber((TFraction)(TDouble)0);
                    else if (powInf.Kind == InfType.val)
                        if (powInf.num.Value == 0) rez = 1;
                        else if (powInf.num.Value > 0) rez = new TNumber(powInf.num.Value % 2 == 0 ? InfType.infPos : InfType.infNeg);
                        else rez = new TNumber((TFraction)(TDouble)0);
                }
                else if (this.Kind == InfType.val)
                {
                    // A finite base raised to +inf tends to 0 when |x| < 1 and to +inf when x > 1.
                    // A base of 0 gives 0, while a base of exactly 1/1 or x <= -1 has no limit and
                    // throws. For example, 0.5 and -0.5 give 0, and 2 gives +inf.
                    if (powInf.Kind == InfType.infPos)
                        if (this.num.Value == 0) rez = new TNumber((TFraction)(TDouble)0);
                        else if ((num.Value == 1 && Denominator.Value == 1) || ToDouble() <= -1) throw new EvaluationException(Errors.Uncertainty);
                        else rez = System.Math.Abs(ToDouble()) < 1 ? new TNumber((TFraction)(TDouble)0) : new TNumber(InfType.infPos);
                    else if (powInf.Kind == InfType.infNeg)
                        if (this.num.Value == 0) rez = new TNumber(InfType.infPos);
                        else if ((num.Value == 1 && Denominator.Value == 1) || (ToDouble() < 0 && ToDouble() >= -1)) throw new EvaluationException(Errors.Uncertainty);
                        else rez = System.Math.Abs(ToDouble()) < 1 ? new TNumber(InfType.infPos) : new TNumber((TFraction)(TDouble)0);
                    else if (powInf.Kind == InfType.val)
                        rez = new TNumber(new TFraction(num, Denominator)).Power(new TFraction(powInf.num, powInf.Denominator));
                }

                // The exponent is turned into a symbolic term so the units can be raised to it;
                // for example, metres raised to 2 become square metres. Prepare takes powVal by
                // ref.
                Math.Symbolic.MItem powVal = Math.Symbolic.Converter.ToMItem(powInf.ToTerms());
                rez.obj.Units = Units ^ Math.Symbolic.Expansion.Prepare(ref powVal);

                return rez;
            }

            throw new EvaluationException(Errors.Uncertainty);
        }

        /// <summary>
        /// The infinities map directly to -1 and 1; finite values defer to TNumber.Sign.
        /// </summary>
        public TNumber Sign()
        {
            if (this.Kind == InfType.infNeg) return (TDouble)(-1);
            else if (this.Kind == InfType.infPos) return (TDouble)1;

            return new TNumber(this).Sign();
        }

        /// <summary>
        /// +inf! is taken as +inf. -inf! has no value and throws, and finite values go to
        /// TNumber.Factorial.
        /// </summary>
        public TNumber Factorial()
        {
            if (this.Kind != InfType.val)
                if (this.Kind == InfType.infPos) return new TInfinity(InfType.infPos);
                else throw new EvaluationException(Errors.Uncertainty);

            return new TNumber(this).Factorial();
        }

        /// <summary>
        /// Periodic functions have no limit at infinity, so both infinities throw Uncertainty; the
        /// same holds for Cos, Tan and Cot below.
        /// </summary>
        public TNumber Sin()
        {
            if (this.Kind != InfType.val) throw new EvaluationException(Errors.Uncertainty);
            else return new TNumber(this).Sin();
        }

        public TNumber Cos()
        {
            if (this.Kind != InfType.val) throw new EvaluationException(Errors.Uncertainty);
            else return new TNumber(this).Cos();
        }

        public TNumber Tan()
        {
            if (this.Kind != InfType.val) throw new EvaluationException(Errors.Uncertainty);
            else return new TNumber(this).Tan();
        }

        public TNumber Cot()
        {
            if (this.Kind != InfType.val) throw new EvaluationException(Errors.Uncertainty);
            else return new TNumber(this).Cot();
        }

        /// <summary>
        /// Hyperbolic sine keeps the sign of its infinite argument.
        /// </summary>
        public TNumber SinH()
        {
            if (this.Kind == InfType.infNeg) return new TInfinity(InfType.infNeg);
            else if (this.Kind == InfType.infPos) return new TInfinity(InfType.infPos);

            return new TNumber(this).SinH();
        }

        /// <summary>
        /// Hyperbolic cosine is even, so both infinities give +inf.
        /// </summary>
        public TNumber CosH()
        {
            if (this.Kind == InfType.infNeg) return new TInfinity(InfType.infPos);
            else if (this.Kind == InfType.infPos) return new TInfinity(InfType.infPos);

            return new TNumber(this).CosH();
        }

        /// <summary>
        /// tanh approaches -1 as the argument goes to -inf and 1 as it goes to +inf.
        /// </summary>
        public TNumber TanH()
        {
            if (this.Kind == InfType.infNeg) return (TDouble)(-1);
            else if (this.Kind == InfType.infPos) return (TDouble)1;

            return new TNumber(this).TanH();
        }

        /// <summary>
        /// coth also approaches -1 and 1 as its argument goes to -inf and +inf.
        /// </summary>
        public TNumber CotH()
        {
            if (this.Kind == InfType.infNeg) return (TDouble)(-1);
            else if (this.Kind == InfType.infPos) return (TDouble)1;

            return new TNumber(this).CotH();
        }

        /// <summary>
        /// arctan tends to -pi/2 and pi/2 at the two ends, about -1.5708 and 1.5708.
        /// </summary>
        public TNumber ATan()
        {
            if (this.Kind == InfType.infNeg) return (TDouble)(-System.Math.PI / 2);
            else if (this.Kind == InfType.infPos) return (TDouble)(System.Math.PI / 2);

            return new TNumber(this).ATan();
        }

        /// <summary>
        /// Uses the convention where arccot decreases from pi to 0, so -inf gives pi and +inf gives
        /// 0.
        /// </summary>
        public TNumber ACot()
        {
            if (this.Kind == InfType.infNeg) return (TDouble)System.Math.PI;
            else if (this.Kind == InfType.infPos) return (TDouble)0;

            return new TNumber(this).ACot();
        }

        /// <summary>
        /// ln of -inf is returned as a complex number with real part +inf and imaginary part pi,
        /// following ln(-x) = ln x + i*pi. ln of +inf is +inf.
        /// </summary>
        public TNumber Ln()
        {
            if (this.Kind == InfType.infNeg)
                return new TNumber(new TComplex(new TInfinity(InfType.infPos), (TInfinity)System.Math.PI));
            else if (this.Kind == InfType.infPos) return new TInfinity(InfType.infPos);

            return new TNumber(this).Ln();
        }

        /// <summary>
        /// Applies the change of base log_b(x) = ln x / ln b, so the limit rules of Ln and of
        /// TNumber division both apply. For example, log base 2 of +inf becomes +inf / ln 2.
        /// </summary>
        public TNumber Log(TInfinity Base)
        {
            return this.Ln() / Base.Ln();
        }

        #endregion

        #region Convert

        /// <summary>
        /// Returns the payload of a TNumber built around this value, rather than calling a
        /// TInfinity constructor here.
        /// </summary>
        public override BaseEntry Clone()
        {
            return new TNumber(this).obj;
        }

        /// <summary>
        /// Infinities have no double value and raise ArgumentMustBeRealNumber; finite values are
        /// converted through TFraction.
        /// </summary>
        public override double ToDouble()
        {
            if (this.Kind != InfType.val) throw new EvaluationException(Errors.ArgumentMustBeRealNumber);
            
            return new TFraction(num, Denominator).ToDouble();
        }

        //ponemos unidades en las cdenas infinitas.
        public override string ToString(int decimalPlaces, int exponentialThreshold, FractionsType fractionType)
        {
            // A unit text of "1" marks a dimensionless value and is dropped. Other units are
            // appended after a space, giving output such as "Infinity m".
            string unidad = (this.Units).ToString();
            if (unidad == "1") unidad = string.Empty;
            else unidad = " " + unidad;
            if (this.Kind == InfType.infNeg) return "-Infinity" + unidad;
            else if (this.Kind == InfType.infPos) return "Infinity" + unidad;

            // Finite values use the fraction formatter, so decimalPlaces, exponentialThreshold and
            // fractionType affect only this case.
            return
                new TFraction(num, Denominator).ToString(decimalPlaces, exponentialThreshold, fractionType) + unidad;
        }
        #endregion
    }
}
