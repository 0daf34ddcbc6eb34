using System;
using TalviMex.Manager;
using TalviMex.Math.Symbolic;

namespace TalviMex.Math.Numeric
{
    /// <summary> Represents a type corresponding to a real number. This class is implicitly converted to any numerical object derived
    /// from the <see cref="BaseEntry"/> class, for example, complex numbers, fractions, matrices, etc.</summary>
    public class TDouble : BaseEntry
    {
        /// <summary> Indicates that this object is the literal. The literal is quoted and is not computable. </summary>
        public bool isText;
        double d;
        /// <summary> Literal text. </summary>
        public string Text;
        /// <summary> Initializes <see cref="TDouble"/> instance which is corresponds to the literal. </summary>
        /// <param name="text">Literal</param>
        public TDouble(string text)
        {
            if (text.Length > 0 && text[0] == '\'')
            {
                Units = new MItem(text);
                d = 1;
                return;
            }
            Text = text;
            isText = true;
        }
        /// <summary> Initializes <see cref="TDouble"/> instance which is corresponds to the current number. </summary>
        /// <param name="D">Value to assign.</param>
        public TDouble(double D)
        {
            if (double.IsNaN(D) || double.IsInfinity(D))
                throw new EvaluationException(Errors.CanNotCalculate);
            this.Value = D;
        }
        /// <summary> Initializes <see cref="TDouble"/> instance which is equivalent to the current object. </summary>
        /// <param name="D">Object to copy.</param>
        public TDouble(TDouble D)
        {
            if (D.isText)
            {
                this.isText = D.isText;
                this.Text = D.Text;
                return;
            }
            if (double.IsNaN(D.d) || double.IsInfinity(D.d))
                throw new EvaluationException(Errors.CanNotCalculate);
            this.Value = D.d;
            if (D.d != 0)
                Units = D.Units;
        }
        /// <summary> Returns a value of the current number. If the object is the literal, an exception is thrown. </summary>
        public double Value
        {
            get
            {
                if (isText)
                    throw new EvaluationException(Errors.ActionCouldNotBePerformedWithText);
                return this.d;
            }
            set { this.d = value; }
        }

        public static implicit operator TDouble(double value)
        {
            return new TDouble(value);
        }

        public override BaseEntry Add(BaseEntry value)
        {
            if (value is TDouble)
                return this + (TDouble)value;
            else
                return value.Add(this);
        }

        public override BaseEntry Sub(BaseEntry value)
        {
            if (value is TDouble)
                return this - (TDouble)value;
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

        public override BaseEntry Mul(BaseEntry value)
        {
            if (value is TDouble)
                return this * (TDouble)value;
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

        public override BaseEntry Div(BaseEntry value)
        {
            if (value is TDouble)
                return this / (TDouble)value;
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

        public override BaseEntry Pow(BaseEntry value)
        {
            if (value is TDouble)
                return this.Power((TDouble)value);
            else if (value is TFraction)
                return ((TFraction)this).Power((TFraction)value).obj;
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
        /// <summary> Sum of two numbers. If the units are not equal, an exception is thrown.</summary>
        /// <param name="c1">First number.</param>
        /// <param name="c2">Second number.</param>
        /// <returns>This number is equal to the sum of the numbers.</returns>
        public static TDouble operator +(TDouble c1, TDouble c2)
        {
            MItem un = null;
            if (c1.Value == 0)
                un = c2.Units;
            else if (c2.Value == 0)
                un = c1.Units;
            else if (!c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);
            else un = c1.Units;
            TDouble rest = new TDouble(c1.Value + c2.Value);
            if (rest.d != 0)
                rest.Units = new MItem(un);
            return rest;
        }
        /// <summary> The difference between two numbers. If the units are not equal, an exception is thrown. </summary>
        /// <param name="c1">Lowered number.</param>
        /// <param name="c2">Subtracable number.</param>
        /// <returns>This number is equal to the difference of values.</returns>
        public static TDouble operator -(TDouble c1, TDouble c2)
        {
            MItem un = null;
            if (c1.Value == 0)
                un = c2.Units;
            else if (c2.Value == 0)
                un = c1.Units;
            else if (!c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);
            else un = c1.Units;
            TDouble rest = new TDouble(c1.Value - c2.Value);
            if (rest.d != 0)
                rest.Units = new MItem(un);
            return rest;
        }

        /// <summary> The product of two numbers. </summary>
        /// <param name="c1">Multiplier.</param>
        /// <param name="c2">Multiplier.</param>
        /// <returns>This number is equal to the product of values.</returns>
        public static TDouble operator *(TDouble c1, TDouble c2)
        {
            TDouble rest = new TDouble(c1.Value * c2.Value);
            if (rest.d != 0)
                rest.Units = c1.Units * c2.Units;
            return rest;
        }

        /// <summary> The quotient of two numbers. </summary>
        /// <param name="c1">Dividend.</param>
        /// <param name="c2">Divisor.</param>
        /// <returns>This number is equal to the quotient of values.</returns>
        public static TFraction operator /(TDouble c1, TDouble c2)
        {
            return new TFraction(c1, c2);
        }

        public static bool operator >(TDouble c1, TDouble c2)
        {
            if (c1.Value != 0 && c2.Value != 0 && !c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);
            return c1.Value > c2.Value;
        }

        public static bool operator <(TDouble c1, TDouble c2)
        {
            if (c1.Value != 0 && c2.Value != 0 && !c1.Units.MathEqual(c2.Units))
                throw new EvaluationException(Errors.UnitsDontMatch);
            return c1.Value < c2.Value;
        }
        /// <summary> Determines whether two specified objects are equal. </summary>
        /// <param name="c1">The first number to compare.</param>
        /// <param name="c2">The second number to compare.</param>
        /// <returns>If objects are equals returns true; false if does not.</returns>
        public static bool operator ==(TDouble c1, TDouble c2)
        {
            if ((object)c1 == null || (object)c2 == null)
                return (object)c1 == null && (object)c2 == null;
            if (c1.isText != c2.isText) return false;
            if (c1.isText && c2.isText) return c1.Text == c2.Text && c1.Units == c2.Units;
            return c1.Value == c2.Value && c1.Units == c2.Units;
        }
        /// <summary> Determines whether two specified objects are NOT equal. </summary>
        /// <param name="c1">The first number to compare.</param>
        /// <param name="c2">The second number to compare.</param>
        /// <returns>If objects are equals returns false; true if does not.</returns>
        public static bool operator !=(TDouble c1, TDouble c2)
        {
            return !(c1 == c2);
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
        public TDouble Power(TDouble value)
        {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { value });

            if (this.Value == 0)
            {
                if (value.Value < 0)
                    throw new EvaluationException(Errors.ArgumentCanNotBeZero);
                else if (value.Value == 0)
                    throw new EvaluationException(Errors.Uncertainty);
            }

            TDouble rest = new TDouble(System.Math.Pow(this.Value, value.Value));
            rest.Units = Units ^ new MItem(value.ToString());
            return rest;
        }
        /// <summary> Returns sign of the value. </summary>
        /// <returns>0 if number is zero, -1 if it is negative, and 1 if it is positive. <see cref="TDouble"/>.</returns>
        public TDouble Sign()
        {
            if (this.Value == 0)
                return (TDouble)0;
            else if (this.Value < 0)
                return (TDouble)(-1);
            return (TDouble)1;
        }
        /// <summary> Creates an identity matrix corresponding to the<see cref="TDouble"/> value.</summary>
        /// <returns> An identity matrix <see cref="TDouble"/>.</returns>
        public TMatrix Identity()
        {
            if (System.Math.Round(this.Value, 0) != this.Value)
                throw new EvaluationException(Errors.ArgumentMustBePositiveInteger);
            TMatrix c = new TMatrix(new TNumber[(int)this.Value, (int)this.Value]);
            for (int i = 0; i < this.Value; i++)
            {
                for (int j = 0; j < this.Value; j++)
                {
                    if (j == i)
                        c.unit[j, i] = (TNumber)1;
                    else
                        c.unit[j, i] = (TNumber)0;
                }
            }
            return c;
        }

        public TMatrix Matrix(TDouble value)
        {
            if (System.Math.Round(this.Value, 0) != this.Value)
                throw new EvaluationException(Errors.ArgumentMustBePositiveInteger);
            if (System.Math.Round(value.Value, 0) != value.Value)
                throw new EvaluationException(Errors.ArgumentMustBePositiveInteger);
            TMatrix c = new TMatrix(new TNumber[(int)this.Value, (int)value.Value]);
            for (int i = 0; i < value.Value; i++)
            {
                for (int j = 0; j < this.Value; j++)
                    c.unit[j, i] = (TNumber)0;
            }
            return c;
        }
        /// <summary> Factorial of number. </summary>
        /// <returns>Factioral of current number.</returns>
        public TDouble Factorial()
        {
            if (System.Math.Round(this.Value) != this.Value || this.Value < 0)
                throw new EvaluationException(Errors.FactorialNotDefined);
            double i = 1;
            for (double j = 1; j <= this.Value; j++)
                i *= j;
            return new TDouble(i);
        }

        public TNumber Mod(TDouble value)
        {
            return (TNumber)(this.Value % value.Value);
        }
        /// <summary> Returns a random integer between zero and the current value. </summary>
        /// <returns> A random <see cref="TDouble"/> value. </returns>
        public TDouble Random()
        {
            return (TDouble)Constants.random.Next((int)this.Value);
        }

        public override BaseEntry Clone()
        {
            return new TDouble(this);
        }

        public override double ToDouble()
        {
            return this.Value;
        }

        public override string ToString(int decimalPlaces, int exponentialThreshold, FractionsType fractionType)
        {
            if (isText)
                return Text;
            String units = Units.ToString();
            if (units == StringLookup.GetString(1947197156))
                units = String.Empty;
            else
                units = StringLookup.GetString(1947196580) + units;

            string[] exponent = Value.ToString(StringLookup.GetString(1947197180) + decimalPlaces).Split('E');

            string number = MathMethods.LongNumber(exponent[0]);
            int n = Convert.ToInt32(exponent[1]);

            if (number == StringLookup.GetString(1947197172))
                return number;

            if (System.Math.Abs(n) < exponentialThreshold)
                return MathMethods.SetUserSeparator(MathMethods.LongNumber(System.Math.Round(Value, decimalPlaces))) +
                    units;

            else
                return MathMethods.SetUserSeparator(number + StringLookup.GetString(1947197132) + n.ToString() + StringLookup.GetString(1947197144)) +
                    units;
        }
    }
}
