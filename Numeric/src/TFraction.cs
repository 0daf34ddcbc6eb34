/*
 * Stores a fraction as a reduced numerator and denominator pair of TDouble values, with the
 * fraction's units held in Units. Every constructor that takes parts reduces them through
 * MakeSimple. MakeSimple keeps the denominator positive and divides both parts by their greatest
 * common divisor, so equality and printing can compare parts directly. The operators with TDouble
 * or TFraction check units for addition and subtraction, multiply or divide units otherwise, and
 * return a TNumber wrapper. Add, Sub, Mul, Div and Pow pick an operator by the runtime type of the
 * other operand, casting this fraction to the wider type when needed. ToString chooses between
 * fraction text and decimal text from the FractionsType and the decimalPlaces limit.
 */
using System;

using TalviMex.Manager;
using TalviMex.Math.Symbolic;

namespace TalviMex.Math.Numeric
{
    /// <summary> Fraction. This class is implicitly converted to any numeric object derived from BaseEntry class, for example, complex numbers, matrices, etc.</summary>
    public class TFraction : BaseEntry
    {
        /// <summary> Dividend. </summary>
        public TDouble num;
        /// <summary> Divisor. </summary>
        public TDouble denominator;
        /// <summary> Default constructor. </summary>
        public TFraction() { }
        /// <summary> Initilizaes <see cref="TFraction"/> instance, which converted from <see cref="TDouble"/> objet. </summary>
        /// <param name="num"> <see cref="TDouble"/> objet to initialize. </param>
        /// <param name="den"> <see cref="TDouble"/> divisor. </param>
        public TFraction(TDouble num, TDouble den)
        {
            // The zero check runs before anything is copied, so every fraction built here has a
            // nonzero denominator.
            if (den.Value == 0)
                throw new EvaluationException(Errors.ArgumentCanNotBeZero);
            // Fresh TDouble copies are made so that the in-place changes MakeSimple makes through
            // ref do not alter the caller's objects; the parts' own units are not copied, because
            // units live on the fraction.
            this.num = new TDouble(num.Value);
            // A zero numerator is stored as 0/1 with unit One, whatever the divisor was, so 0/5
            // and 0/7 end up with identical parts.
            if (num.Value == 0)
            {
                this.denominator = 1;
                this.Units = new MItem(Symbolic.Constants.One);
                return;
            }

            // After the copy, MakeSimple reduces in place; for example 6 over -4 first flips to
            // -6/4, then divides both parts by 2 to give -3/2.
            this.denominator = new TDouble(den.Value);
            TFraction.MakeSimple(ref this.num, ref this.denominator);
            // Units of the quotient are the numerator's units divided by the divisor's units.
            this.Units = num.Units / den.Units;
        }

        /// <summary>
        /// Units are not assigned here; only the numeric parts come from the decimal text of D.
        /// </summary>
        public TFraction(double D)
        {
            TFraction.SimplifyDecimal(D, out num, out denominator);
        }

        /// <summary>
        /// The chained constructor reduces the parts again and sets units from them, then this body
        /// replaces those units with a copy of the source fraction's units.
        /// </summary>
        public TFraction(TFraction value)
            : this(value.num, value.denominator)
        {
            this.Units = new MItem(value.Units);
        }

        /// <summary>
        /// Turns a double into an exact power-of-ten fraction and then reduces it.
        /// </summary>
        public static void SimplifyDecimal(double D, out TDouble num, out TDouble den)
        {
            // Formats D with a format string from StringLookup, then drops trailing zeros and a
            // trailing decimal symbol, so the count of digits left after the symbol is the count
            // of real decimal places.
            string str = D.ToString(StringLookup.GetString(1947197136)).TrimEnd('0').TrimEnd(GlobalParams.DecimalSymbolSystem);
            // Two pieces after splitting mean a fractional part exists; for text such as 0.25 the
            // numerator becomes 25 (the digits with the symbol removed) and the denominator
            // becomes 10 to the power 2, that is 100.
            if (str.Split(GlobalParams.DecimalSymbolSystem).Length == 2)
            {
                num = Convert.ToDouble(str.Replace(GlobalParams.DecimalSymbolSystem.ToString(), string.Empty));
                den = System.Math.Pow(10, str.Split(GlobalParams.DecimalSymbolSystem)[1].Length);
            }
            else
            {
                // No fractional part, so the whole text is the numerator over 1.
                num = Convert.ToDouble(str);
                den = 1;
            }
            // Reduces the power-of-ten fraction; 25/100 becomes 1/4.
            TFraction.MakeSimple(ref num, ref den);
        }

        /// <summary> Reduces a fraction. </summary>
        /// <param name="num"> Dividend. </param>
        /// <param name="den"> Divisor. </param>
        public static void MakeSimple(ref TDouble num, ref TDouble den)
        {
            // Moves any minus sign to the numerator so the denominator stays positive; both
            // objects are changed in place through the Value setter.
            if (den.Value < 0)
            {
                num.Value = -num.Value;
                den.Value = -den.Value;
            }
            // A part equal to 1 means the fraction is already in lowest terms, so the gcd search
            // is skipped.
            if (den.Value == 1 || num.Value == 1)
            {
                return;
            }
            // Euclid's algorithm on absolute values by repeated remainders; for example 12/18
            // gives i=12, j=18, then j=6, then i=0, so the gcd is 6 and the fraction becomes 2/3.
            double i = System.Math.Abs(num.Value);
            double j = System.Math.Abs(den.Value);
            // The loop stops when one of i and j reaches zero, so their sum is the other value,
            // the gcd; with a zero numerator the loop does not run and the sum is the denominator,
            // giving 0/1.
            while (i != 0 && j != 0)
            {
                if (i > j)
                    i %= j;
                else
                    j %= i;
            }
            // Both parts are divided by the same gcd, so the numerator keeps its sign.
            num.Value = num.Value / (i + j);
            den.Value = den.Value / (i + j);
        }

        /// <summary>
        /// Wraps the value over a denominator of 1 through the main constructor, so the result's
        /// units are the value's units divided by those of the literal 1.
        /// </summary>
        public static implicit operator TFraction(TDouble value)
        {
            return new TFraction(value, 1);
        }

        /// <summary>
        /// Only TDouble and TFraction operands are handled here; any other operand type performs
        /// the addition itself with this fraction as its argument.
        /// </summary>
        public override BaseEntry Add(BaseEntry value)
        {
            if (value is TDouble)
                return (this + (TDouble)value).obj;
            else if (value is TFraction)
                return (this + (TFraction)value).obj;
            else
                return value.Add(this);
        }

        /// <summary>
        /// Unlike addition, the operands cannot be swapped, so for a wider operand type this
        /// fraction is cast to that type and the type's own operator runs; a matrix is subtracted
        /// from this fraction cast to TComplex, and other types throw WrongArguments.
        /// </summary>
        public override BaseEntry Sub(BaseEntry value)
        {
            if (value is TDouble)
                return (this - (TDouble)value).obj;
            else if (value is TFraction)
                return (this - (TFraction)value).obj;
            else if (value is TInfinity)
                return ((TInfinity)this - (TInfinity)value).obj;
            else if (value is TComplex)
                return ((TComplex)this - (TComplex)value).obj;
            else if (value is TMatrix)
                return ((TComplex)this - (TMatrix)value).obj;
            else if (value is TSystem)
                return ((TSystem)this - (TSystem)value).obj;
            else
                throw new EvaluationException(Errors.WrongArguments);
        }

        /// <summary>
        /// Same dispatch as Sub: same-level types use this file's operators, wider types cast this
        /// fraction upward, and results are unwrapped from TNumber through obj.
        /// </summary>
        public override BaseEntry Mul(BaseEntry value)
        {
            if (value is TDouble)
                return (this * (TDouble)value).obj;
            else if (value is TFraction)
                return (this * (TFraction)value).obj;
            else if (value is TInfinity)
                return ((TInfinity)this * (TInfinity)value).obj;
            else if (value is TComplex)
                return ((TComplex)this * (TComplex)value).obj;
            else if (value is TMatrix)
                return ((TComplex)this * (TMatrix)value).obj;
            else if (value is TSystem)
                return ((TSystem)this * (TSystem)value).obj;
            else
                throw new EvaluationException(Errors.WrongArguments);
        }

        /// <summary>
        /// Follows the same dispatch pattern as Sub and Mul, with division by a zero fraction
        /// rejected inside the TFraction constructor.
        /// </summary>
        public override BaseEntry Div(BaseEntry value)
        {
            if (value is TDouble)
                return (this / (TDouble)value).obj;
            else if (value is TFraction)
                return (this / (TFraction)value).obj;
            else if (value is TInfinity)
                return ((TInfinity)this / (TInfinity)value).obj;
            else if (value is TComplex)
                return ((TComplex)this / (TComplex)value).obj;
            else if (value is TMatrix)
                return ((TComplex)this / (TMatrix)value).obj;
            else if (value is TSystem)
                return ((TSystem)this / (TSystem)value).obj;
            else
                throw new EvaluationException(Errors.WrongArguments);
        }

        /// <summary>
        /// A TDouble exponent is widened to a TFraction first, so both plain and fractional
        /// exponents go through Power and its complex computation.
        /// </summary>
        public override BaseEntry Pow(BaseEntry value)
        {
            if (value is TDouble)
                return this.Power((TFraction)(TDouble)value).obj;
            else if (value is TFraction)
                return this.Power((TFraction)value).obj;
            else if (value is TInfinity)
                return ((TInfinity)this).Power((TNumber)(TInfinity)value).obj;
            else if (value is TComplex)
                return ((TComplex)this).Power((TNumber)(TComplex)value).obj;
            else if (value is TMatrix)
                return ((TMatrix)this).Power((TNumber)(TMatrix)value).obj;
            else if (value is TSystem)
                return ((TSystem)this).Power((TSystem)value).obj;
            else
                throw new EvaluationException(Errors.WrongArguments);
        }

        /// <summary>
        /// A zero operand lends the other operand's units, so 0 + 1/3 m is allowed; otherwise units
        /// must match. The sum is placed over c2's denominator, for example 2 + 1/3 gives (2*3+1)/3
        /// = 7/3.
        /// </summary>
        public static TNumber operator +(TDouble c1, TFraction c2)
        {
            MItem un = null;
            if (c1.Value == 0)
                un = c2.Units;
            else if (c2.num.Value == 0)
                un = c1.Units;
            else if (!c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);
            else un = c1.Units;

            TNumber rest = new TNumber(c1.Value * c2.denominator.Value + c2.num.Value, c2.denominator.Value);
            rest.obj.Units = new MItem(un);
            return rest;
        }

        /// <summary>
        /// Mirror of the previous operator: c2 is scaled by c1's denominator, so 1/4 + 2 gives
        /// (1+2*4)/4 = 9/4.
        /// </summary>
        public static TNumber operator +(TFraction c1, TDouble c2)
        {
            MItem un = null;
            if (c1.num.Value == 0)
                un = c2.Units;
            else if (c2.Value == 0)
                un = c1.Units;
            else if (!c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);
            else un = c1.Units;
            TNumber rest = new TNumber(c1.num.Value + c2.Value * c1.denominator.Value, c1.denominator.Value);
            rest.obj.Units = new MItem(un);
            return rest;
        }

        /// <summary>
        /// Cross-multiplies over the product of the denominators rather than a least common
        /// denominator, so 1/2 + 1/3 gives (1*3+1*2)/(2*3) = 5/6.
        /// </summary>
        public static TNumber operator +(TFraction c1, TFraction c2)
        {
            MItem un = null;
            if (c1.num.Value == 0)
                un = c2.Units;
            else if (c2.num.Value == 0)
                un = c1.Units;
            else if (!c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);
            else un = c1.Units;

            TNumber rest = new TNumber(c1.num.Value * c2.denominator.Value + c2.num.Value * c1.denominator.Value, c1.denominator.Value * c2.denominator.Value);
            rest.obj.Units = new MItem(un);
            return rest;
        }

        /// <summary>
        /// Same unit rule as addition; 2 - 1/3 gives (2*3-1)/3 = 5/3.
        /// </summary>
        public static TNumber operator -(TDouble c1, TFraction c2)
        {
            MItem un = null;
            if (c1.Value == 0)
                un = c2.Units;
            else if (c2.num.Value == 0)
                un = c1.Units;
            else if (!c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);
            else un = c1.Units;
            TNumber rest = new TNumber(c1.Value * c2.denominator.Value - c2.num.Value, c2.denominator.Value);
            rest.obj.Units = new MItem(un);
            return rest;
        }

        /// <summary>
        /// 1/4 - 2 gives (1-2*4)/4 = -7/4.
        /// </summary>
        public static TNumber operator -(TFraction c1, TDouble c2)
        {
            MItem un = null;
            if (c1.num.Value == 0)
                un = c2.Units;
            else if (c2.Value == 0)
                un = c1.Units;
            else if (!c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);
            else un = c1.Units;
            TNumber rest = new TNumber(c1.num.Value - c2.Value * c1.denominator.Value, c1.denominator.Value);
            rest.obj.Units = new MItem(un);
            return rest;
        }

        /// <summary>
        /// Unlike the other sums and differences here, units are attached only to a nonzero result,
        /// so 1/2 - 1/2 gives a result without the operands' units.
        /// </summary>
        public static TNumber operator -(TFraction c1, TFraction c2)
        {
            MItem un = null;
            if (c1.num.Value == 0)
                un = c2.Units;
            else if (c2.num.Value == 0)
                un = c1.Units;
            else if (!c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);
            else un = c1.Units;
            double rest = c1.num.Value * c2.denominator.Value - c2.num.Value * c1.denominator.Value;
            TNumber num = new TNumber(rest, c1.denominator.Value * c2.denominator.Value);
            if (rest != 0)
                num.obj.Units = new MItem(un);
            return num;
        }

        /// <summary>
        /// Cross-reduces before multiplying to keep the parts small; for 4 * 3/8, mul is 4/8
        /// reduced to 1/2, and res is (1*3)/2 = 3/2. Units are the product of both units.
        /// </summary>
        public static TNumber operator *(TDouble c1, TFraction c2)
        {
            TFraction mul = new TFraction((TDouble)c1.Value, (TDouble)c2.denominator.Value);

            TFraction res = new TFraction((TDouble)(mul.num.Value * c2.num.Value)
                                         , (TDouble)mul.denominator.Value);

            res.Units = c1.Units * c2.Units;

            return (TNumber)res;
        }

        /// <summary>
        /// Reduces c2 against c1's denominator first; 3/8 * 4 gives mul = 4/8 = 1/2, then res =
        /// (3*1)/2 = 3/2.
        /// </summary>
        public static TNumber operator *(TFraction c1, TDouble c2)
        {
            TFraction mul = new TFraction((TDouble)c2.Value, (TDouble)c1.denominator.Value);
            TFraction res = new TFraction((TDouble)(c1.num.Value * mul.num.Value)
                                         , (TDouble)mul.denominator.Value);
            res.Units = c1.Units * c2.Units;

            return (TNumber)res;
        }

        /// <summary>
        /// Cancels along both diagonals before multiplying; for 4/9 * 3/8, mul1 = 4/8 = 1/2 and
        /// mul2 = 3/9 = 1/3, so res = (1*1)/(2*3) = 1/6.
        /// </summary>
        public static TNumber operator *(TFraction c1, TFraction c2)
        {
            TFraction mul1 = new TFraction((TDouble)c1.num.Value, (TDouble)c2.denominator.Value);
            TFraction mul2 = new TFraction((TDouble)c2.num.Value, (TDouble)c1.denominator.Value);
            TFraction res = new TFraction((TDouble)(mul1.num.Value * mul2.num.Value),
                                          mul1.denominator.Value * mul2.denominator.Value);
            res.Units = c1.Units * c2.Units;

            return (TNumber)res;
        }

        /// <summary>
        /// Computes c1 * denominator / numerator after reducing c1 against c2's numerator; a zero
        /// numerator makes the first constructor throw ArgumentCanNotBeZero. Example: 6 / (3/4)
        /// gives mul = 6/3 = 2/1, then res = (2*4)/1 = 8.
        /// </summary>
        public static TNumber operator /(TDouble c1, TFraction c2)
        {
            TFraction mul = new TFraction((TDouble)c1.Value, (TDouble)c2.num.Value);

            TFraction res = new TFraction((TDouble)(mul.num.Value * c2.denominator.Value),
                                                     (TDouble)mul.denominator.Value);
            res.Units = c1.Units / c2.Units;

            return (TNumber)res;
        }

        /// <summary>
        /// Reduces c1's numerator against c2 before building the result; (4/5) / 2 gives mul = 4/2
        /// = 2/1, then res = 2/(5*1) = 2/5.
        /// </summary>
        public static TNumber operator /(TFraction c1, TDouble c2)
        {
            TFraction mul = new TFraction((TDouble)c1.num.Value, (TDouble)c2.Value);
            TFraction res = new TFraction((TDouble)mul.num.Value, (TDouble)(c1.denominator.Value * mul.denominator.Value));

            res.Units = c1.Units / c2.Units;

            return (TNumber)res;
        }

        /// <summary>
        /// Multiplies by the reciprocal, cancelling numerator against numerator and denominator
        /// against denominator; (2/3) / (4/9) gives mul1 = 2/4 = 1/2 and mul2 = 9/3 = 3/1, so res =
        /// 3/2.
        /// </summary>
        public static TNumber operator /(TFraction c1, TFraction c2)
        {
            TFraction mul1 = new TFraction((TDouble)c1.num.Value, (TDouble)c2.num.Value);
            TFraction mul2 = new TFraction((TDouble)c2.denominator.Value, (TDouble)c1.denominator.Value);
            TFraction res = new TFraction((TDouble)(mul1.num.Value * mul2.num.Value),
                                                                             mul2.denominator.Value * mul1.denominator.Value);
            res.Units = c1.Units / c2.Units;

            return (TNumber)res;
        }

        /// <summary>
        /// Units are checked only when both values are nonzero, so zero compares with any unit; the
        /// comparison itself uses the double quotients.
        /// </summary>
        public static bool operator >(TFraction c1, TFraction c2)
        {
            if (c1.num.Value != 0 && c2.num.Value != 0 && !c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);
            return c1.ToDouble() > c2.ToDouble();
        }

        public static bool operator <(TFraction c1, TFraction c2)
        {
            if (c1.num.Value != 0 && c2.num.Value != 0 && !c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);
            return c1.ToDouble() < c2.ToDouble();
        }

        /// <summary>
        /// The casts to object avoid calling this operator again while testing for null; two nulls
        /// are equal, one null is not.
        /// </summary>
        public static bool operator ==(TFraction c1, TFraction c2)
        {
            if ((object)c1 == null || (object)c2 == null
                                                   )
                return (object)c1 == null && (object)c2 == null;

            // Parts are compared directly, which relies on both fractions being reduced with
            // positive denominators, so 2/4 built through a constructor equals 1/2.
            return c1.num.Value == c2.num.Value && c1.denominator.Value == c2.denominator.Value && c1.Units == c2.Units;
        }

        public static bool operator !=(TFraction c1, TFraction c2)
        {
            return !(c1 == c2);
        }

        /// <summary> Sine. </summary>
        /// <returns> Sine of the current value. </returns>
        public TNumber Sin()
        {
            // Quotients above 1E18 in magnitude are rejected; exactly plus or minus Math.PI
            // returns 0 instead of the small nonzero value Math.Sin gives at that double.
            double th = this.ToDouble();
            if (System.Math.Abs(th) > 1E18)
                throw new EvaluationException(Errors.CanNotCalculate);
            if (System.Math.Abs(th) == System.Math.PI)
                return (TNumber)0;
            return (TNumber)System.Math.Sin(th);
        }

        /// <summary> Cosine. </summary>
        /// <returns> Cosine of the current value. </returns>
        public TNumber Cos()
        {
            double th = this.ToDouble();
            if (System.Math.Abs(th) > 1E18)
                throw new EvaluationException(Errors.CanNotCalculate);
            // At exactly plus or minus Math.PI/2 a clean 0 replaces the tiny residue that Math.Cos
            // returns for that double.
            if (System.Math.Abs(th) == System.Math.PI / 2)
                return (TNumber)0;
            return (TNumber)System.Math.Cos(th);
        }

        /// <summary> Tangent. </summary>
        /// <returns> Tangent of the current value. </returns>
        public TNumber Tan()
        {
            double th = this.ToDouble();
            if (System.Math.Abs(th) > 1E18)
                throw new EvaluationException(Errors.CanNotCalculate);
            // Exactly plus or minus Math.PI gives 0 rather than the tiny nonzero value Math.Tan
            // returns there.
            if (System.Math.Abs(th) == System.Math.PI)
                return (TNumber)0;
            return (TNumber)System.Math.Tan(th);
        }

        /// <summary> Cotangent. </summary>
        /// <returns> Cotangent of the current value. </returns>
        public TNumber Cot()
        {
            double th = this.ToDouble();
            if (System.Math.Abs(th) > 1E18)
                throw new EvaluationException(Errors.CanNotCalculate);
            // At exactly plus or minus Math.PI/2 the cotangent is 0, which is returned directly
            // instead of the reciprocal of Math.Tan's very large result.
            if (System.Math.Abs(th) == System.Math.PI / 2)
                return (TNumber)0;
            return (TNumber)(1 / System.Math.Tan(th));
        }

        public TDouble Round(TDouble value)
        {
            // The digit count must be a whole number from 0 to 15.
            if (System.Math.Round(value.Value) == value.Value && value.Value >= 0 && value.Value <= 15)
            {
                double A = System.Math.Pow(10, value.ToDouble());
                TDouble res;
                // Rounds half away from zero: positive values add 0.5 and floor, negative values
                // subtract 0.5 and ceil; -1.25 with 1 digit gives ceiling(-12.5 - 0.5) / 10 =
                // -1.3.
                if (this.ToDouble() >= 0)
                    //Scientific convention
                    res = (TDouble)(System.Math.Floor(this.ToDouble() * A + 0.5) / A);
                else
                    res = (TDouble)(System.Math.Ceiling(this.ToDouble() * A - 0.5) / A);
                return res;
            }
            else
                throw new EvaluationException(Errors.RoundingCoefficientError);
        }

        public TDouble Trunc()
        {
            TDouble res;
            // Drops the fractional part toward zero, so 7/2 gives 3 and -7/2 gives -3.
            if (this.ToDouble() >= 0)
                res = (TDouble)System.Math.Floor(this.ToDouble());
            else
                res = (TDouble)System.Math.Ceiling(this.ToDouble());
            return res;
        }
        /// <summary> Determines whether two object instances are equal.</summary>
        /// <param name="obj">The object to compare with the current instance.</param>
        /// <returns>Returns <c>true</c> is the two oblects are equal ot <c>false</c> in any other case.</returns>
        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }
        /// <summary>Serves as a hash function for a particular type. </summary>
        /// <returns>A hash code for the current <see cref="T:System.Object"></see>.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary> Raises one number to a power. </summary>
        /// <param name="value">Number to raise.</param>
        /// <returns>Number raised to a power.</returns>
        public TNumber Power(TFraction value)
        {
            return new TComplex((TComplex)this).Power((TNumber)new TComplex((TComplex)value));
        }

        public override BaseEntry Clone()
        {
            // The result is the obj of a TNumber built from this fraction, so its runtime type is
            // whatever TNumber holds.
            return new TNumber(this).obj;
        }

        public override double ToDouble()
        {
            return this.num.Value / this.denominator.Value;
        }

        public override string ToString(int decimalPlaces, int exponentialThreshold, FractionsType fractionType)
        {
            // A units string equal to a StringLookup value prints as nothing; any other units text
            // gets a StringLookup prefix and is appended to every form below.
            String units = Units.ToString();
            if (units == StringLookup.GetString(1947197156))
                units = String.Empty;
            else
                units = StringLookup.GetString(1947196580) + units;

            // Zero, and whole numbers over 1, print as plain numbers through TDouble.ToString.
            if (num.Value == 0 || (System.Math.Round(num.Value) == num.Value && denominator.Value == 1))
                return num.ToString(decimalPlaces, exponentialThreshold, fractionType) + units;
            bool reducedFraction = false;
            bool notReducedFraction = false;
            // In Auto mode a fraction whose parts are both shorter than decimalPlaces characters
            // prints as stored; otherwise the quotient, rounded to decimalPlaces + 2 places, is
            // rebuilt as a power-of-ten fraction, and a short part in that fraction marks it for
            // fraction output.
            if (fractionType == FractionsType.Auto)
            {
                if (num.Value.ToString().Length < decimalPlaces && denominator.Value.ToString().Length < decimalPlaces)
                    notReducedFraction = true;
                else
                {
                    TFraction tryCorrect = new TFraction(System.Math.Round(num.Value / denominator.Value, decimalPlaces + 2));
                    if (tryCorrect.num.Value.ToString().Length < decimalPlaces || tryCorrect.denominator.Value.ToString().Length < decimalPlaces)
                        reducedFraction = true;
                }
            }
            if (notReducedFraction)
            {
                // The sign is taken from the numerator and put in front, the numerator's own minus
                // is stripped, and StringLookup strings surround the numerator and denominator
                // text.
                return (num.Value < 0 ? StringLookup.GetString(1947196620) : String.Empty) +
                StringLookup.GetString(1947197098) + num.ToString(decimalPlaces, exponentialThreshold, fractionType).TrimStart('-') +
                     StringLookup.GetString(1947197090) + denominator.ToString(decimalPlaces, exponentialThreshold, fractionType) + StringLookup.GetString(1947197144) + units;
            }
            // FractionsType.Fraction uses this fraction itself; the Auto case uses the rounded
            // decimal value cast through TInfinity.
            if (fractionType == FractionsType.Fraction || reducedFraction)
            {
                TNumber nap = null;
                if (fractionType == FractionsType.Fraction)
                    nap = new TNumber(this);
                else nap = new TNumber((TInfinity)System.Math.Round(ToDouble(), decimalPlaces));
                if (nap.obj is TFraction)
                {
                    TFraction tmp = (TFraction)nap.obj;
                    // If the rebuilt fraction has a longer numerator or denominator than the
                    // stored one, and the stored denominator is not 1, the stored fraction is
                    // printed instead.
                    if (denominator.Value != 1 && (tmp.num.Value.ToString().Length > num.Value.ToString().Length
                            || tmp.denominator.Value.ToString().Length > denominator.Value.ToString().Length))
                        return (num.Value < 0 ? StringLookup.GetString(1947196620) : String.Empty) +
                            StringLookup.GetString(1947197098) + num.ToString(decimalPlaces, exponentialThreshold, fractionType).TrimStart('-') +
                            StringLookup.GetString(1947197090) + denominator.ToString(decimalPlaces, exponentialThreshold, fractionType) + StringLookup.GetString(1947197144) + units;
                    return (tmp.num.Value < 0 ? StringLookup.GetString(1947196620) : String.Empty) +
                        StringLookup.GetString(1947197098) + tmp.num.ToString(decimalPlaces, exponentialThreshold, fractionType).TrimStart('-') +
                        StringLookup.GetString(1947197090) + tmp.denominator.ToString(decimalPlaces, exponentialThreshold, fractionType) + StringLookup.GetString(1947197144) + units;
                }
                else if (nap.obj is TDouble)
                {
                    // The rebuilt value came back as a plain number, so it prints as a decimal
                    // with the units text.
                    TDouble tmp = (TDouble)nap.obj;
                    return tmp.ToString(decimalPlaces, exponentialThreshold, fractionType) + units;
                }
                else
                    throw new EvaluationException(Errors.TypeConversionError);
            }
            else
                return new TDouble(num.Value / denominator.Value).ToString(decimalPlaces, exponentialThreshold, fractionType) + units;
        }
    }
}
