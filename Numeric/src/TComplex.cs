/*
 * Represents a complex number whose real and imaginary parts are TInfinity values and whose units
 * are held once, in the inherited Units, rather than on the parts. The constructors and the + and
 * - operators share one unit rule: a zero operand takes the other one's units, and otherwise the
 * units must be MathEqual or UnitsDontMatch is thrown. The BaseEntry overrides Add, Sub, Mul, Div
 * and Pow convert scalar operands to TComplex and route them through the static operators; matrix
 * and system operands are passed to those types. Power produces one result per root branch and
 * filters the branches by the global answer type. The trigonometric, hyperbolic and inverse
 * functions are built from Power, Ln, Abs and Arg.
 */
using System;
using System.Collections.Generic;
using TalviMex.Math.Symbolic;
using TalviMex.Manager;

namespace TalviMex.Math.Numeric
{
    public class TComplex : BaseEntry
    {

        #region Public Fields
        /// <summary>
        /// After the TFraction and TInfinity constructors both parts have their units reset to
        /// Constants.One, so the units of the value live only in Units.
        /// </summary>
        public TInfinity Re; //Real Part
        public TInfinity Im; //Imaginary Part

        #endregion

        #region Constructor, Cloning and Opertor Overload

        public TComplex(double re, double im)
        {
            Re = re;
            Im = im;
        }

        public TComplex(TDouble re, TDouble im)
        {
            // Example of the unit rule: a zero real part with an imaginary part in metres gives a
            // value in metres, even if the zero part has other units.
            if (re == 0) {
				Units = new MItem(im.Units);
			} else if (im == 0) {
				Units = new MItem(re.Units);
			} else if (!re.Units.MathEqual(im.Units)) {
				throw new EvaluationException(Errors.UnitsDontMatch);
			} else {
				Units = new MItem(re.Units);
			}
			// Only the numeric values go into the parts, so the units stay on the complex value
			// alone.
			Re = new TInfinity(re.Value);
			Im = new TInfinity(im.Value);
        }

        public TComplex(TFraction re, TFraction im)
        {
            // Zero is tested on the numerator only, because a fraction is zero exactly when its
            // numerator is.
            if (re.num.Value == 0) {
				Units = new MItem(im.Units);
			} else if (im.num.Value == 0) {
				Units = new MItem(re.Units);
			} else if (!re.Units.MathEqual(im.Units)) {
				throw new EvaluationException(Errors.UnitsDontMatch);
			} else {
				Units = new MItem(re.Units);
			}
			Re = new TInfinity(re);
			Im = new TInfinity(im);
			// Reset after copying, because the copied parts keep the units of the arguments.
			Re.Units = Symbolic.Constants.One;
			Im.Units = Symbolic.Constants.One;
        }

        public TComplex(TInfinity re, TInfinity im)
        {
            if (re == 0) {
				Units = new MItem(im.Units);
			} else if (im == 0) {
				Units = new MItem(re.Units);
			} else if (!re.Units.MathEqual(im.Units)) {
				throw new EvaluationException(Errors.UnitsDontMatch);
			} else {
				Units = new MItem(re.Units);
			}
			Re = new TInfinity(re);
			Im = new TInfinity(im);
			Re.Units = Symbolic.Constants.One;
			Im.Units = Symbolic.Constants.One;
        }

        /// <summary>
        /// Copies both parts and the units into new objects.
        /// </summary>
        public TComplex(TComplex value){
            Re = new TInfinity(value.Re);
            Im = new TInfinity(value.Im);
            Units = new MItem(value.Units);
        }
#endregion
        #region Opertor Overload

        public static implicit operator TComplex(double value)
        {
            return new TComplex(value, 0);
        }

        public static implicit operator TComplex(TDouble value)
        {
            return new TComplex(value, (TDouble)0);
        }

        public static implicit operator TComplex(TFraction value)
        {
            return new TComplex((TInfinity)value, (TInfinity)0);
        }

        public static implicit operator TComplex(TInfinity value)
        {
            return new TComplex(value, (TInfinity)0);
        }

        /// <summary>
        /// Dispatches on the wrapped object's runtime type and reuses the matching conversion; any
        /// other wrapped type throws TypeConversionError.
        /// </summary>
        public static implicit operator TComplex(TNumber value)
        {
            if (value.obj is TDouble) {
				return (TDouble)value.obj;
			} else if (value.obj is TFraction) {
				return (TFraction)value.obj;
			} else if (value.obj is TInfinity) {
				return (TInfinity)value.obj;
			} else if (value.obj is TComplex) {
				return (TComplex)value.obj;
			} else {
				throw new EvaluationException(Errors.TypeConversionError);
			}
        }

        public override BaseEntry Add(BaseEntry value)
        {
            if (value is TDouble) {
				return (this + (TComplex)(TDouble)value).obj;
			} else if (value is TFraction) {
				return (this + (TComplex)(TFraction)value).obj;
			} else if (value is TInfinity) {
				return (this + (TComplex)(TInfinity)value).obj;
			} else if (value is TComplex) {
				return (this + (TComplex)value).obj;
			} else {
				// Unknown types are handed back to the operand's own Add, with this value as the
				// argument, since addition does not depend on operand order; Sub, Mul and Div
				// throw instead.
				return value.Add(this);
			}
        }

        public override BaseEntry Sub(BaseEntry value)
        {
            if (value is TDouble) {
				return (this - (TComplex)(TDouble)value).obj;
			} else if (value is TFraction) {
				return (this - (TComplex)(TFraction)value).obj;
			} else if (value is TInfinity) {
				return (this - (TComplex)(TInfinity)value).obj;
			} else if (value is TComplex) {
				return (this - (TComplex)value).obj;
			} else if (value is TMatrix) {
				// A matrix operand uses an operator between TComplex and TMatrix; a system operand
				// is handled by converting this value to a TSystem.
				return (this - (TMatrix)value).obj;
			} else if (value is TSystem) {
				return ((TSystem)this - (TSystem)value).obj;
			} else {
				throw new EvaluationException(Errors.WrongArguments);
			}
        }

        public override BaseEntry Mul(BaseEntry value)
        {
            if (value is TDouble) {
				return (this * (TComplex)(TDouble)value).obj;
			} else if (value is TFraction) {
				return (this * (TComplex)(TFraction)value).obj;
			} else if (value is TInfinity) {
				return (this * (TComplex)(TInfinity)value).obj;
			} else if (value is TComplex) {
				return (this * (TComplex)value).obj;
			} else if (value is TMatrix) {
				return (this * (TMatrix)value).obj;
			} else if (value is TSystem) {
				return ((TSystem)this * (TSystem)value).obj;
			} else {
				throw new EvaluationException(Errors.WrongArguments);
			}
        }

        public override BaseEntry Div(BaseEntry value)
        {
            if (value is TDouble) {
				return (this / (TComplex)(TDouble)value).obj;
			} else if (value is TFraction) {
				return (this / (TComplex)(TFraction)value).obj;
			} else if (value is TInfinity) {
				return (this / (TComplex)(TInfinity)value).obj;
			} else if (value is TComplex) {
				return (this / (TComplex)value).obj;
			} else if (value is TMatrix) {
				return (this / (TMatrix)value).obj;
			} else if (value is TSystem) {
				return ((TSystem)this / (TSystem)value).obj;
			} else {
				throw new EvaluationException(Errors.WrongArguments);
			}
        }

        public override BaseEntry Pow(BaseEntry value)
        {
            if (value is TDouble) {
				// Every scalar exponent goes through Power. Power may return a TSystem of several
				// roots rather than a single number.
				return Power((TNumber)value).obj;
			} else  if (value is TFraction) {
				return Power((TNumber)value).obj;
			} else if (value is TInfinity) {
				return Power((TNumber)value).obj;
			} else if (value is TComplex) {
				return Power((TNumber)value).obj;
			} else if (value is TMatrix) {
				return ((TMatrix)this).Power((TNumber)value).obj;
			} else if (value is TSystem) {
				return ((TSystem)this).Power((TSystem)value).obj;
			} else {
				throw new EvaluationException(Errors.WrongArguments);
			}
        }

        /// <summary>
        /// Add two values
        /// </summary>
        public static TNumber operator +(TComplex c1, TComplex c2)
        {
            MItem units;
			// A zero operand takes the units of the other operand, so 0 + 5 m gives 5 m without a
			// unit mismatch. The zero test goes through ==, which also compares units.
			if (c1 == 0) {
				units = c2.Units;
			} else if (c2 == 0) {
				units = c1.Units;
			} else {
				if (!c1.Units.MathEqual(c2.Units)) {
					throw new EvaluationException(Errors.UnitsDontMatch);
				}
				units = c1.Units;
			}
			// The constructor would take its units from the unitless sums, so the computed units
			// are assigned afterwards as a fresh copy.
			TComplex d = new TComplex((TInfinity)(c1.Re + c2.Re), (TInfinity)(c1.Im + c2.Im));
			d.Units = new MItem(units);
			return d;
        }

        /// <summary>
        /// Subtract two values
        /// </summary>
        public static TNumber operator -(TComplex c1, TComplex c2)
        {
            MItem units;
			if (c1 == 0) {
				units = c2.Units;
			} else if (c2 == 0) {
				units = c1.Units;
			} else {
				if (!c1.Units.MathEqual(c2.Units)) {
					throw new EvaluationException(Errors.UnitsDontMatch);
				}
				units = c1.Units;
			}
			TComplex d = new TComplex((TInfinity)(c1.Re - c2.Re), (TInfinity)(c1.Im - c2.Im));
			d.Units = new MItem(units);
			return d;
        }

        /// <summary>
        /// Multiply the values
        /// </summary>
        public static TNumber operator *(TComplex c1, TComplex c2)
        {
            // multiZero is static state on TInfinity. It is raised only while the product is
            // computed and cleared afterwards, so it affects every TInfinity operation in between.
            TInfinity.multiZero = true;
			// (a+bi)(c+di) = (ac-bd) + (ad+bc)i. Example: (1+2i)(3+4i) = (3-8) + (4+6)i = -5+10i.
			TComplex result = new TComplex((TInfinity)(c1.Re * c2.Re - c1.Im * c2.Im), (TInfinity)(c1.Re * c2.Im + c2.Re * c1.Im));
			// The units multiply with no match check, so metres times metres gives square metres.
			result.Units = c1.Units * c2.Units;
			TInfinity.multiZero = false;
			return result;
        }

        /// <summary>
        /// Divide the two values
        /// </summary>
        public static TNumber operator /(TComplex c1, TComplex c2)
        {
            TInfinity.multiZero = true;
			// Multiplies by the conjugate: ((ac+bd) + (cb-ad)i)/(c²+d²). Example: (1+2i)/(3+4i)
			// gives 11/25 + (2/25)i = 0.44+0.08i.
			TComplex result = new TComplex((TInfinity)((c1.Re * c2.Re + c1.Im * c2.Im)
			                               / (c2.Re * c2.Re + c2.Im * c2.Im)),
			                               (TInfinity)((c2.Re * c1.Im - c1.Re * c2.Im)
			                               / (c2.Re * c2.Re + c2.Im * c2.Im)));
			result.Units = c1.Units / c2.Units;
			TInfinity.multiZero = false;
			return result;
        }

        /// <summary>
        /// Check for equality
        /// </summary>
        public static bool operator ==(TComplex c1, TComplex c2)
        {
            // Reference checks are done through object so that this operator is not called
            // recursively. Two nulls are equal, and one null is unequal.
            if ((object)c1 == null || (object)c2 == null) {
				return (object)c1 == null && (object)c2 == null;
			}
			// Both parts and the units must be equal.
			return c1.Re == c2.Re && c1.Im == c2.Im && c1.Units == c2.Units;
        }

        /// <summary>
        /// Check for inequality
        /// </summary>
        public static bool operator !=(TComplex c1, TComplex c2)
        {
            return !(c1 == c2);
        }

        /// <summary>
        /// Equals and GetHashCode use the base behaviour, not the part and unit comparison done by
        /// ==.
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

        #region Methods

        public TNumber Power(TNumber value)
        {
            if (value.obj is TComplex || value.obj is TDouble || value.obj is TFraction || value.obj is TInfinity)
			{
				// The exponent is checked with FireExceptionIfUnits before it is converted to
				// TComplex through the TNumber conversion.
				FireExceptionIfUnits(value.obj);
				TComplex c = (TComplex)value;
				// Infinite or undefined parts in either the base or the exponent make the result
				// undetermined.
				if (Re.Kind != InfType.val || Im.Kind != InfType.val || c.Re.Kind != InfType.val || c.Im.Kind != InfType.val) {
					throw new EvaluationException(Errors.Uncertainty);
				}
				// Zero raised to a negative real exponent is a division by zero. Zero raised to
				// any other nonzero exponent gives 0, and any base raised to 0 gives 1, including
				// 0^0.
				if (Re.num.Value == 0 && Im.num.Value == 0 && c.Re.num.Value < 0) {
					throw new EvaluationException(Errors.DivisionByZero);
				}
				if (Re.num.Value == 0 && Im.num.Value == 0) {
					if (c.Re.num.Value != 0 || c.Im.num.Value != 0) {
						return (TNumber)0d;
					}
				}
				if (c.Re.num.Value == 0 && c.Im.num.Value == 0) {
					return (TNumber)1d;
				}

				// now the function is ln(Abs(x)) + i * Arg(x)
				double mRe = c.Re.ToDouble();
				// The exponent is y = mRe + i·mIm. Real and Imag are ln|x| and Arg(x) of the base.
				double mIm = c.Im.ToDouble();
				double Real = System.Math.Log(Abs());
				double Imag = Arg();

				// A real exponent whose denominator is below 100 gets that many branches, one per
				// root. Example: 1/3 gives 3 branches. Any other exponent gets only the principal
				// branch.
				int nPie = 1;
				if (mIm == 0 && c.Re.Denominator.Value < 100) {
					nPie = System.Convert.ToInt32(c.Re.Denominator.Value);
				}
				if (nPie < 1) {
					nPie = 1;
				}
				TSystem s = new TSystem(new TNumber[nPie]);

				for (int i = 0; i < nPie; i++)
				{
					// x^y = exp(y * (ln(Abs(x)) + i * Arg(x)))
					//     = exp(y * ln(Abs(x))) * (cos(y * Arg(x)) + i sin(y * Arg(x))
					double ftempArg = Imag + 2 * System.Math.PI * i;
					// The modulus is exp(mRe·ln|x| - mIm·θ), where θ = Arg(x) + 2πi is the angle
					// of branch i.
					double ftemp = System.Math.Exp(mRe * Real - mIm * ftempArg);
					// The branch angle is mIm·ln|x| + mRe·θ. The block below adds mRe·θ reduced by
					// whole multiples of 2π.
					double temp = mIm * Real;

					// here is the fraction check, like 1/3
					// denominator is 3 -> 2 * 3.14 / 3 = 2.094
					// the coefficient is 1 / 3 = 0.333333
					// y * Arg(x) will always be a natural number in x^y
					// but in 1/3 check we have an extra 2 * pi * i and try to eliminate it
					// 2 * 3.14 * i * 1 / 3 = 0.333333 2 * 3.14 *i = 2pi * i - 2.094 * 2 loops(0.333333 = 1 / 3 - 2.094 * 2 / (2 * 3.14))
					// it is important because of negetive base indices
					if (ftempArg != 0) {
						// Trace of (-8)^(1/3): for branch 0, θ = π and pie = 1, so temp1 =
						// (int)(1/6) = 0 and the angle is π/3. For branch 1, θ = 3π and pie = 1/3,
						// so the angle is π. For branch 2, θ = 5π and the angle is 5π/3. The
						// modulus is 2, giving 1+1.732i, -2 and 1-1.732i.
						double pie = System.Math.PI / ftempArg;
						int temp1 = (int)(mRe / (2 * pie));
						temp += (mRe / pie - 2 * temp1) * System.Math.PI;
					}
					// Cosine and sine are rounded to 15 decimals so that values such as cos(π/2)
					// come out as exact zeros. The real-branch tests below depend on that.
					s.matrix[i] = new TComplex(ftemp * System.Math.Round(System.Math.Cos(temp), 15), ftemp * System.Math.Round(System.Math.Sin(temp), 15));
					MItem iUnit = TalviMex.Math.Symbolic.Converter.ToMItem(c.ToTerms());
					// The result units are the base units raised to the exponent, after the
					// exponent has been turned into a unit expression.
					s.matrix[i].obj.Units = Units ^ Expansion.Prepare(ref iUnit);

					// Single returns the principal branch during the first pass of the loop.
					if (GlobalParams.ansType_ISO == AnswerType.Single)
						return ((TMatrix)s.matrix[0]).unit[0, 0];
					// Standart returns the first branch with a zero imaginary part as a real
					// TInfinity that carries the units. If no branch is real, it returns the
					// principal branch on the last pass. Example: (-8)^(1/3) gives -2.
					if (GlobalParams.ansType_ISO == AnswerType.Standart) {
						if (((TComplex)((TMatrix)s.matrix[i]).unit[0, 0]).Im.ToDouble() == 0) {
							TInfinity itemp = ((TComplex)((TMatrix)s.matrix[i]).unit[0, 0]).Re;
							itemp.Units = ((TMatrix)s.matrix[i]).unit[0, 0].obj.Units;
							return itemp;
						} else if (i == nPie - 1) {
							return ((TMatrix)s.matrix[0]).unit[0, 0];
						}
					}
				}

				// The stack is pushed in branch order and popped into the array from the end, so
				// the kept branches keep their original order.
				Stack<TInfinity> st = new Stack<TInfinity>();
				// Real keeps only the real parts of the real branches. Imaginary keeps only the
				// imaginary parts of the non-real branches.
				if (GlobalParams.ansType_ISO == AnswerType.Real) {
					for (int i = 0; i < s.matrix.Length; i++) {
						if (((TComplex)((TMatrix)s.matrix[i]).unit[0, 0]).Im.ToDouble() == 0) {
							TInfinity temp = ((TComplex)((TMatrix)s.matrix[i]).unit[0, 0]).Re;
							temp.Units = ((TMatrix)s.matrix[i]).unit[0, 0].obj.Units;
							st.Push(temp);
						}
					}
					s = new TSystem(new TNumber[st.Count]);
					for (int i = s.matrix.Length - 1; i >= 0; i--) {
						s.matrix[i] = st.Pop();
					}
				} else if (GlobalParams.ansType_ISO == AnswerType.Imaginary) {
					for (int i = 0; i < s.matrix.Length; i++) {
						if (((TComplex)((TMatrix)s.matrix[i]).unit[0, 0]).Im.ToDouble() != 0) {
							TInfinity temp = ((TComplex)((TMatrix)s.matrix[i]).unit[0, 0]).Im;
							temp.Units = ((TMatrix)s.matrix[i]).unit[0, 0].obj.Units;
							st.Push(temp);
						}
					}
					s = new TSystem(new TNumber[st.Count]);
					for (int i = s.matrix.Length - 1; i >= 0; i--) {
						s.matrix[i] = st.Pop();
					}
				}
				// Filtering can leave no branches, which is reported as NoResult. Otherwise every
				// remaining branch is returned as a TSystem.
				if (s.matrix.Length == 0) {
					throw new EvaluationException(Errors.NoResult);
				}
				return s;
            }
            throw new EvaluationException(Errors.CanNotCalculate);
        }

        public TNumber xy2pol()
        {
            // Treats the real and imaginary parts as two separate real numbers, x and y.
            TComplex val1 = (TComplex)this.Re;
            TComplex val2 = (TComplex)this.Im;
            return val1.xy2pol(val2);
        }

        public TNumber xy2pol(TComplex value)
        {
            // Both numbers must be real. Example: x = 3, y = 4 gives {5, atan2(4, 3) ≈ 0.927}.
            if (Im.num.Value != 0 || value.Im.num.Value != 0) {
				throw new EvaluationException(Errors.ArgumentMustBeRealNumber);
			}
			TComplex temp = new TComplex(Re, value.Re);
			return new TSystem(new TNumber[] { temp.Abs(), temp.Arg() });
        }

        public TNumber pol2xy(TComplex value)
        {
            // This value is the radius and value is the angle. The result is {r·cos, r·sin}, with
            // units taken from the radius.
            if (Im.num.Value != 0 || value.Im.num.Value != 0) {
				throw new EvaluationException(Errors.ArgumentMustBeRealNumber);
			}
			return new TSystem(new TNumber[] { (TNumber)this * value.Cos(), (TNumber)this * value.Sin() });
        }

        public TNumber Sin()
        {
            if (Im.Kind != InfType.val) {
				throw new EvaluationException(Errors.Uncertainty);
			}
			// With ei set to ComplexExpOne raised to this value, the sine is (ei - 1/ei)/(2i) and
			// the cosine below is (ei + 1/ei)/2.
			TComplex ei = (TComplex)Constants.ComplexExpOne.Power(this);
			return (ei - (TComplex)((TComplex)1 / ei)) / ((TComplex)2 * new TComplex(0, 1));
        }

        public TNumber Cos()
        {
            if (Im.Kind != InfType.val) {
				throw new EvaluationException(Errors.Uncertainty);
			}
			TComplex ei = (TComplex)Constants.ComplexExpOne.Power(this);
			return (ei + (TComplex)((TComplex)1 / ei)) / (TNumber)2;
        }

        public TNumber Tan()
        {
            if (Im.Kind != InfType.val) {
				throw new EvaluationException(Errors.Uncertainty);
			}
			TComplex ei = (TComplex)Constants.ComplexExpOne.Power(this);
			// Tangent is (ei² - 1)/(i(ei² + 1)). Cotangent below is i(1 + 2/(ei² - 1)).
			return (ei * ei - (TNumber)1) / (new TComplex(0, 1) * (TComplex)((TComplex)(ei * ei) + (TComplex)1));
        }

        public TNumber Cot()
        {
            if (Im.Kind != InfType.val) {
				throw new EvaluationException(Errors.Uncertainty);
			}
			TComplex ei = (TComplex)Constants.ComplexExpOne.Power(this);
			return new TComplex(0, 1) * (TComplex)((TNumber)1 + (TNumber)2 / (ei * ei - (TNumber)1));
        }

        public TNumber ASin()
        {
            // A real argument strictly inside (-1, 1) uses Math.Asin. Otherwise the result is
            // -i·ln(iz + √(1 - z²)).
            if (Im.num == 0 && System.Math.Abs(Re.ToDouble()) < 1) {
				return System.Math.Asin(Re.ToDouble());
			}
			TComplex b = (TComplex)(new TComplex(0, 1) * this + new TComplex((TComplex)((TNumber)1 - this * this)).Power(new TFraction(1, 2)));
			return (TNumber)new TComplex(0, -1) * (TNumber)b.Ln();
        }

        public TNumber ACos()
        {
            if (Im.num == 0 && System.Math.Abs(Re.ToDouble()) < 1) {
				return System.Math.Acos(Re.ToDouble());
			}
			// The complex path uses -i·ln(z + i√(1 - z²)).
			TComplex b = (TComplex)((TNumber)this + (TNumber)new TComplex(0, 1) * new TComplex((TComplex)((TNumber)1 - this * this)).Power(new TFraction(1, 2)));
			return (TNumber)new TComplex(0, -1) * (TNumber)b.Ln();
        }

        public TNumber ATan()
        {
            // Any real argument uses Math.Atan. Otherwise the result is (-i/2)·ln((1 + iz)/(1 -
            // iz)).
            if (Im.num == 0) {
				return System.Math.Atan(Re.ToDouble());
			}
			TNumber b = (TNumber)new TComplex(0, 1).Mul(this);
			TNumber c = (TNumber)new TDouble(1).Add(b.obj).Div(new TDouble(1).Sub(b.obj));
			return (TNumber)new TComplex((TInfinity)0, (TInfinity)new TFraction(-1, 2)).Mul(c.Ln().obj);
        }

        public TNumber ACot()
        {
            // Computed as π/2 minus ATan.
            return (TNumber)new TDouble(System.Math.PI / 2).Sub(ATan().obj);
        }

        public TNumber SinH()
        {
			// temp1 is e^z and temp2 is e^-z. All four hyperbolic functions are ratios of their
			// sum and difference.
			BaseEntry temp1 = new TDouble(System.Math.E).Pow(this);
			BaseEntry temp2 = new TDouble(1).Div(temp1);
			return (TNumber)temp1.Sub(temp2).Div(new TDouble(2));
        }

        public TNumber CosH()
        {
			BaseEntry temp1 = new TDouble(System.Math.E).Pow(this);
			BaseEntry temp2 = new TDouble(1).Div(temp1);
			return (TNumber)temp1.Add(temp2).Div(new TDouble(2));
        }

        public TNumber TanH()
        {
			BaseEntry temp1 = new TDouble(System.Math.E).Pow(this);
			BaseEntry temp2 = new TDouble(1).Div(temp1);
			return (TNumber)temp1.Sub(temp2).Div(temp1.Add(temp2));
        }

        public TNumber CotH()
        {
			BaseEntry temp1 = new TDouble(System.Math.E).Pow(this);
			BaseEntry temp2 = new TDouble(1).Div(temp1);
			return (TNumber)temp1.Add(temp2).Div(temp1.Sub(temp2));
        }

        public TNumber ASinH()
        {
            // Computed as ln(z + √(z² + 1)).
            BaseEntry value = Add(Mul(this).Add(new TDouble(1)).Pow(new TFraction(1, 2)));
			return ((TNumber)value).Ln();
        }

        public TNumber ACosH()
        {
            // Computed as ln(z + √(z² - 1)).
            TComplex val1 = (TComplex)(TNumber)this.Add(new TComplex((TComplex)(this * this - (TNumber)1)).Power(new TFraction(1, 2)).obj);
			return (TNumber)val1.Ln();
        }

        public TNumber ATanH()
        {
			// Computed as ln(√(1 - z²)/(1 - z)).
			TComplex val1 = (TComplex)((TNumber)((TNumber)1 - this * this).obj.Pow(new TFraction(1, 2)) / ((TComplex)1 - this));
			return (TNumber)val1.Ln();
        }

        public TNumber ACotH()
        {
			// Computed as ½·ln((z + 1)/(z - 1)).
			TComplex val1 = (TComplex)((this + (TComplex)1) / (this - (TComplex)1));
			return (TNumber)new TFraction(1, 2).Mul(val1.Ln());
        }


        public double Abs()
        {
            // A part that is exactly integer zero takes the shortcut |Re|.
            if (Im.Denominator.Value == 1 && Im.num.Value == 0) {
				return System.Math.Abs(Re.ToDouble());
			}
			// With Re = a/b and Im = c/d, the modulus is √((a²d² + c²b²)/(b²d²)). Example: 1/2 and
			// 1/3 give √(13/36) ≈ 0.601.
			return System.Math.Sqrt((Re.num.Value * Re.num.Value * Im.Denominator.Value * Im.Denominator.Value + (Im.num.Value * Im.num.Value * Re.Denominator.Value * Re.Denominator.Value))
				                        / (Re.Denominator.Value * Re.Denominator.Value * Im.Denominator.Value * Im.Denominator.Value));
        }

        public double Arg()
        {
            // The argument of zero is undefined.
            if (Re.num.Value == 0 && Im.num.Value == 0) {
				throw new EvaluationException(Errors.Uncertainty);
			}
			double arg = 0;
			if (Re.num.Value == 0) {
				// Values on the imaginary axis give ±π/2, following the sign of the imaginary
				// numerator.
				arg = System.Math.Sign(Im.num.Value) * System.Math.PI / 2;
			} else if (Re.num.Value > 0) {
				// The ratio Im/Re is cross-multiplied as c·b over d·a, so neither fraction is
				// divided.
				arg = System.Math.Atan2(Im.num.Value * Re.Denominator.Value, Im.Denominator.Value * Re.num.Value);
			} else if (Re.num.Value < 0) {
				if (Im.num.Value >= 0) {
					// A negative real part is shifted by ±π. Example: -1 + i gives atan(-1) + π =
					// 3π/4, and -1 - i gives π/4 - π = -3π/4.
					arg = System.Math.PI + System.Math.Atan(Im.num.Value * Re.Denominator.Value / (Im.Denominator.Value * Re.num.Value));
				} else {
					arg = System.Math.Atan(Im.num.Value * Re.Denominator.Value / (Im.Denominator.Value * Re.num.Value)) - System.Math.PI;
				}
			}
			return arg;
        }

        public TComplex Ln()
        {
            // The == test compares units as well as both parts.
            if (this == 0) {
				throw new EvaluationException(Errors.LogarithmOfZeroIsNotDefined);
			}
			if (Im.Kind != InfType.val) {
				throw new EvaluationException(Errors.Uncertainty);
			}
			// An infinite or undefined real part with a finite imaginary part is passed to
			// TInfinity.Ln. Otherwise the result is ln|z| + i·Arg(z).
			if (Re.Kind != InfType.val) {
				return (TComplex)Re.Ln();
			}
			return new TComplex(System.Math.Log(Abs()), Arg());
        }

        public TComplex Log(TComplex Base)
        {
            if (this == 0) {
				throw new EvaluationException(Errors.LogarithmOfZeroIsNotDefined);
			}
			if (Base == 0) {
				throw new EvaluationException(Errors.LogarithmCanNotBeZeroBase);
			}
			if (Base == 1) {
				throw new EvaluationException(Errors.LogarithmCanNotBeOneBase);
			}
			// Change of base: ln(this)/ln(Base). Base zero and base one are rejected first.
			return (TComplex)(TNumber)Ln().Div(Base.Ln());
        }

        #endregion

		#region BaseEntry Implementation

		public override BaseEntry Clone()
		{
			// Wraps this value in a TNumber and returns its inner object.
			return new TNumber(this).obj;
		}

		#endregion

		#region ToDouble And ToString

		public override double ToDouble()
		{
            // A value with a nonzero imaginary part has no real equivalent and gives NaN.
            if (Im.ToDouble() != 0) {
				return double.NaN;
			}
			return Re.ToDouble();
		}

		string ConvertString(string s1, string s2)
		{
			// A unit suffix makes the number be wrapped in braces before the suffix. Without units
			// the number is returned as it is.
			if (string.IsNullOrEmpty(s2)) {
				return s1;
			}
			return "{" + s1 + "}" + s2;
		}

		public override string ToString(int decimalPlaces, int exponentialThreshold, FractionsType fractionType)
		{
			string s = this.Units.ToString();
			// The units string "@" is treated as no units. Any other units string is prefixed with
			// "~".
			if (s == "@") {
				s = string.Empty;
			} else {
				s = "~" + s;
			}
			string rStr = Re.ToString(decimalPlaces, exponentialThreshold, fractionType);
			string iStr = Im.ToString(decimalPlaces, exponentialThreshold, fractionType);
			// A part whose text is \bs is treated as absent, so the four branches cover both parts
			// present, imaginary only, real only and neither.
			if (rStr != @"\bs" && iStr != @"\bs") {
				// An imaginary text of "1" gives \Ri, and "@" gives a bare \Rj. A leading minus
				// sign stands in for the plus sign.
				if (iStr == "1") {
					return ConvertString(rStr + @"\Ri", s);
				} else if (iStr == "@") {
					return ConvertString(rStr + @"\Rj", s);
				} else if (iStr.StartsWith("-")) {
					return ConvertString(rStr + iStr + @"\Rj", s);
				} else {
					return ConvertString(rStr + "+" + iStr + @"\Rj", s);
				}
			} else if (rStr == @"\bs" && iStr != @"\bs") {
				if (iStr == "1") {
					// In the imaginary-only case the unit suffix is added without braces.
					return @"\Ri" + s;
				} else if (iStr == "@") {
					return @"\Rj" + s;
				} else {
					return iStr + @"\Rj" + s;
				}
			} else if (iStr == @"\bs" && rStr != @"\bs") {
				return rStr + s;
			} else {
				return @"\bs";
			}
		}
		#endregion
	}
}
