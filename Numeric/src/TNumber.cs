/*
 * Wraps one numeric value (a real double, a fraction, a TInfinity, a complex number, a matrix or a
 * system) and exposes arithmetic, comparisons and a library of math functions over it. Most
 * methods follow one pattern. They reject operands that carry units through
 * BaseEntry.FireExceptionIfUnits, test the runtime type of obj and of any argument, convert the
 * narrower operand to the wider type, and call that type's own method. The BaseEntry result is
 * turned back into a TNumber, and any type combination that is not listed throws
 * EvaluationException with an Errors code. The constructors reduce values to their plainest form:
 * a denominator of 1 becomes a plain number, a finite TInfinity becomes a number, and a complex
 * value with a zero imaginary part becomes real. Vector functions read column vectors into double
 * arrays for TMatrix, and some indices are shifted here from 1-based to 0-based.
 */
namespace TalviMex.Math.Numeric {
    using System;
    using TalviMex.Manager;
    using TalviMex.Math.Symbolic;
    
    #region <TNumber>
    public class TNumber {
        #region <Variables>
        /// <summary>
        /// The wrapped value, whose runtime type selects the branch taken in every method below. It
        /// is public, so callers can replace it directly. It is null after the parameterless
        /// constructor, and then every type test fails, so most methods fall through to their final
        /// throw.
        /// </summary>
        public BaseEntry obj;
        #endregion

        #region <Constructors>
        /// <summary>
        /// Leaves obj null; the BaseEntry cast operator creates an empty TNumber this way and then
        /// fills obj.
        /// </summary>
        public TNumber() {
            obj = null;
        }

        public TNumber(TFraction D) {
            // A denominator of exactly 1 collapses the fraction to its numerator, so 6/1 is stored
            // as the plain number 6. The fraction's units are set on the result so they survive
            // the collapse; any other denominator keeps the fraction as it is.
            if (D.denominator.Value == 1) {
                obj = D.num;
                obj.Units = D.Units;
            }
            else obj = D;
        }

        /// <summary>
        /// Picks the plainest form. (3, 1) yields a TDouble 3 and (1, 2) yields a fraction 1/2. No
        /// units are attached by this constructor.
        /// </summary>
        public TNumber(TDouble num, TDouble den) {
            // The numerator is wrapped in a new TDouble rather than stored as the argument itself.
            if (den.Value == 1) obj = new TDouble(num);
            else obj = new TFraction(num, den);
        }

        /// <summary>
        /// Wraps both doubles in TDouble and applies the same denominator-1 rule, so (4, 1) yields
        /// a plain 4.
        /// </summary>
        public TNumber(double num, double den)
            : this(new TDouble(num), new TDouble(den)) {
        }

        /// <summary>
        /// Wraps a new TInfinity of the requested kind and applies no reduction to it.
        /// </summary>
        public TNumber(InfType D) {
            obj = new TInfinity(D);
        }

        public TNumber(TInfinity value) {
            // Kind val marks an ordinary finite value held inside a TInfinity. That value is
            // rebuilt through the numerator/denominator constructor so it ends up as a TDouble or
            // a TFraction; for example, num 5 over Denominator 1 becomes a plain 5. Every other
            // kind is stored unchanged.
            if (value.Kind == InfType.val) {
                TNumber result = new TNumber(value.num, value.Denominator);
                obj = result.obj;
                // Units are copied into a new MItem built from the source's units, which is then
                // attached to the rebuilt value.
                obj.Units = new MItem(value.Units);
            }
            else obj = value;
        }

        public TNumber(TComplex value) {
            // The imaginary part counts as zero only when it is a finite value (Kind val) with
            // numerator exactly 0. In that case the number is reduced to its real part, so 3 + 0i
            // is stored as the real 3 and keeps its units.
            if (value.Im.Kind == InfType.val && value.Im.num.Value == 0)
            {
                // The real part goes through its own matching constructor, which can reduce it
                // further, for example to a TDouble when its denominator is 1.
                TNumber result = new TNumber(value.Re);
                obj = result.obj;
                obj.Units = new MItem(value.Units);
            }
            else obj = value;
        }

        /// <summary>
        /// Builds the complex number first and then runs it through the complex constructor, so the
        /// zero-imaginary reduction applies: (2/3, 0) ends up as a real fraction.
        /// </summary>
        public TNumber(TFraction Re, TFraction Im)
            : this(new TComplex(Re, Im)) {
        }
        #endregion

        #region <Casting>
        /// <summary>
        /// Wraps the double in a TDouble and converts that to a TNumber, so plain doubles follow
        /// the same path as other numeric entries.
        /// </summary>
        public static implicit operator TNumber(double value) {
            return (TNumber)new TDouble(value);
        }

        /// <summary>
        /// Stores value.Clone() rather than the reference that was passed in. A null value throws
        /// NullReferenceException at the Clone call.
        /// </summary>
        public static implicit operator TNumber(BaseEntry value) {
            TNumber result = new TNumber();
            result.obj = value.Clone();
            return result;
        }
        #endregion

        #region <operator +>
        /// <summary>
        /// Hands the right operand's obj to the left operand's own Add. The left operand's class
        /// therefore decides how the right one is promoted and how units combine. The BaseEntry
        /// result is converted back through the cast operator above. A null obj on the left throws
        /// NullReferenceException.
        /// </summary>
        public static TNumber operator +(TNumber c1, TNumber c2) {
            return (TNumber)c1.obj.Add(c2.obj);
        }
        #endregion

        #region <operator ->
        /// <summary>
        /// Delegates to Sub in the same way; the operand order matters, because only the left
        /// operand's class runs the code.
        /// </summary>
        public static TNumber operator -(TNumber c1, TNumber c2) {
            return (TNumber)c1.obj.Sub(c2.obj);
        }
        #endregion

        #region <operator *>
        /// <summary>
        /// Delegates to Mul; promotion and unit handling are left to the left operand's class, as
        /// with Add.
        /// </summary>
        public static TNumber operator *(TNumber c1, TNumber c2) {
            return (TNumber)c1.obj.Mul(c2.obj);
        }
        #endregion

        #region <operator />
        /// <summary>
        /// Delegates to Div; how division by zero is handled is decided by the left operand's
        /// class.
        /// </summary>
        public static TNumber operator /(TNumber c1, TNumber c2) {
            return (TNumber)c1.obj.Div(c2.obj);
        }
        #endregion

        #region <operator >>
        /// <summary>
        /// Ordering is defined only among TDouble, TFraction and TInfinity. The narrower operand is
        /// cast up, TDouble to TFraction and either of them to TInfinity, so both sides share one
        /// type before they are compared. Complex values, matrices and systems reach the final
        /// throw.
        /// </summary>
        public static bool operator >(TNumber c1, TNumber c2) {
            if (c1.obj is TDouble) {
                if (c2.obj is TDouble)
                    return (TDouble)c1.obj > (TDouble)c2.obj;
                // A double against a fraction is compared as two fractions; for example, 0.5 > 1/3
                // is decided after 0.5 has been converted to TFraction.
                if (c2.obj is TFraction)
                    return (TFraction)(TDouble)c1.obj > (TFraction)c2.obj;
                // Any pair that includes a TInfinity is compared as two TInfinity values.
                if (c2.obj is TInfinity)
                    return (TInfinity)(TDouble)c1.obj > (TInfinity)c2.obj;
            }
            if (c1.obj is TFraction) {
                if (c2.obj is TDouble)
                    return (TFraction)c1.obj > (TFraction)(TDouble)c2.obj;
                if (c2.obj is TFraction)
                    return (TFraction)c1.obj > (TFraction)c2.obj;
                if (c2.obj is TInfinity)
                    return (TInfinity)(TFraction)c1.obj > (TInfinity)c2.obj;
            }
            if (c1.obj is TInfinity) {
                if (c2.obj is TDouble)
                    return (TInfinity)c1.obj > (TInfinity)(TDouble)c2.obj;
                if (c2.obj is TFraction)
                    return (TInfinity)c1.obj > (TInfinity)(TFraction)c2.obj;
                if (c2.obj is TInfinity)
                    return (TInfinity)c1.obj > (TInfinity)c2.obj;
            }
            // Reached for every pair outside the nine listed, and for a null obj on either side,
            // so an ordering test can throw rather than return false.
            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <operator <<
        /// <summary>
        /// Mirrors operator &gt; with the same promotion table and the same WrongArguments failure
        /// for types outside it.
        /// </summary>
        public static bool operator <(TNumber c1, TNumber c2) {
            if (c1.obj is TDouble) {
                if (c2.obj is TDouble)
                    return (TDouble)c1.obj < (TDouble)c2.obj;
                if (c2.obj is TFraction)
                    return (TFraction)(TDouble)c1.obj < (TFraction)c2.obj;
                if (c2.obj is TInfinity)
                    return (TInfinity)(TDouble)c1.obj < (TInfinity)c2.obj;
            }
            if (c1.obj is TFraction) {
                if (c2.obj is TDouble)
                    return (TFraction)c1.obj < (TFraction)(TDouble)c2.obj;
                if (c2.obj is TFraction)
                    return (TFraction)c1.obj < (TFraction)c2.obj;
                if (c2.obj is TInfinity)
                    return (TInfinity)(TFraction)c1.obj < (TInfinity)c2.obj;
            }
            if (c1.obj is TInfinity) {
                if (c2.obj is TDouble)
                    return (TInfinity)c1.obj < (TInfinity)(TDouble)c2.obj;
                if (c2.obj is TFraction)
                    return (TInfinity)c1.obj < (TInfinity)(TFraction)c2.obj;
                if (c2.obj is TInfinity)
                    return (TInfinity)c1.obj < (TInfinity)c2.obj;
            }
            // The same fall-through as in operator >: complex values, matrices, systems and null
            // obj values throw here.
            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <operator ==>
        /// <summary>
        /// Equality covers six types. The lower-ranked operand is promoted to the higher one in the
        /// order TDouble, TFraction, TInfinity, TComplex, TMatrix, TSystem. So 2 == 2 + 0i compares
        /// two TComplex values, and a scalar against a matrix compares two TMatrix values.
        /// </summary>
        public static bool operator ==(TNumber c1, TNumber c2) {
            // Uses the is null pattern instead of == so the check does not call this operator
            // again. Two null references are equal, and exactly one null reference is unequal.
            if (c1 is null || c2 is null)
            {
                return c1 is null && c2 is null;
            }
            if (c1.obj is TDouble) {
                if (c2.obj is TDouble)
                    return (TDouble)c1.obj == (TDouble)c2.obj;
                if (c2.obj is TFraction)
                    return (TFraction)(TDouble)c1.obj == (TFraction)c2.obj;
                if (c2.obj is TComplex)
                    return (TComplex)(TDouble)c1.obj == (TComplex)c2.obj;
                // A scalar is cast to TMatrix before it is compared with a matrix; what that cast
                // produces is decided by TMatrix.
                if (c2.obj is TMatrix)
                    return(TMatrix)(TDouble)c1.obj == (TMatrix)c2.obj;
                if (c2.obj is TSystem)
                    return (TSystem)(TDouble)c1.obj == (TSystem)c2.obj;
                if (c2.obj is TInfinity)
                    return (TInfinity)(TDouble)c1.obj == (TInfinity)c2.obj;
            }
            if (c1.obj is TFraction) {
                if (c2.obj is TDouble)
                    return (TFraction)c1.obj == (TFraction)(TDouble)c2.obj;
                if (c2.obj is TFraction)
                    return (TFraction)c1.obj == (TFraction)c2.obj;
                if (c2.obj is TComplex)
                    return (TComplex)(TFraction)c1.obj == (TComplex)c2.obj;
                if (c2.obj is TMatrix)
                    return (TMatrix)(TFraction)c1.obj == (TMatrix)c2.obj;
                if (c2.obj is TSystem)
                    return (TSystem)(TFraction)c1.obj == (TSystem)c2.obj;
                if (c2.obj is TInfinity)
                    return (TInfinity)(TFraction)c1.obj == (TInfinity)c2.obj;
            }
            if (c1.obj is TComplex) {
                if (c2.obj is TDouble)
                    return (TComplex)c1.obj == (TComplex)(TDouble)c2.obj;
                if (c2.obj is TFraction)
                    return (TComplex)c1.obj == (TComplex)(TFraction)c2.obj;
                if (c2.obj is TComplex)
                    return (TComplex)c1.obj == (TComplex)c2.obj;
                if (c2.obj is TMatrix)
                    return (TMatrix)(TComplex)c1.obj == (TMatrix)c2.obj;
                if (c2.obj is TSystem)
                    return (TSystem)(TComplex)c1.obj == (TSystem)c2.obj;
                // Complex against infinity converts the infinity to TComplex, which keeps the
                // comparison in the higher-ranked type.
                if (c2.obj is TInfinity)
                    return (TComplex)c1.obj == (TComplex)(TInfinity)c2.obj;
            }
            if (c1.obj is TMatrix) {
                if (c2.obj is TDouble)
                    return (TMatrix)c1.obj == (TMatrix)(TDouble)c2.obj;
                if (c2.obj is TFraction)
                    return (TMatrix)c1.obj == (TMatrix)(TFraction)c2.obj;
                if (c2.obj is TComplex)
                    return (TMatrix)c1.obj == (TMatrix)(TComplex)c2.obj;
                if (c2.obj is TMatrix)
                    return (TMatrix)c1.obj == (TMatrix)c2.obj;
                // A matrix against a system wraps the matrix with the TSystem constructor instead
                // of casting it.
                if (c2.obj is TSystem)
                    return new TSystem((TMatrix)c1.obj) == (TSystem)c2.obj;
                if (c2.obj is TInfinity)
                    return (TMatrix)c1.obj == (TMatrix)(TInfinity)c2.obj;
            }
            if (c1.obj is TSystem) {
                if(c2.obj is TDouble)
                    return (TSystem)c1.obj == (TSystem)(TDouble)c2.obj;
                if (c2.obj is TFraction)
                    return (TSystem)c1.obj == (TSystem)(TFraction)c2.obj;
                if (c2.obj is TComplex)
                    return (TSystem)c1.obj == (TSystem)(TComplex)c2.obj;
                // The symmetric case: the right-hand matrix is wrapped in a new TSystem so that
                // both sides are systems.
                if (c2.obj is TMatrix)
                    return (TSystem)c1.obj == new TSystem((TMatrix)c2.obj);
                if (c2.obj is TSystem)
                    return (TSystem)c1.obj == (TSystem)c2.obj;
                if (c2.obj is TInfinity)
                    return (TSystem)c1.obj == (TSystem)(TInfinity)c2.obj;
            }
            if(c1.obj is TInfinity) {
                if (c2.obj is TDouble)
                    return (TInfinity)c1.obj == (TInfinity)(TDouble)c2.obj;
                if (c2.obj is TFraction)
                    return (TInfinity)c1.obj == (TInfinity)(TFraction)c2.obj;
                if(c2.obj is TComplex)
                    return (TComplex)(TInfinity)c1.obj == (TComplex)c2.obj;
                if (c2.obj is TMatrix)
                    return (TMatrix)(TInfinity)c1.obj == (TMatrix)c2.obj;
                if (c2.obj is TSystem)
                    return (TSystem)(TInfinity)c1.obj == (TSystem)c2.obj;
                if(c2.obj is TInfinity)
                    return (TInfinity)c1.obj == (TInfinity)c2.obj;
            }
            // Reached when obj on either side is null or of an unlisted type, so == can throw
            // EvaluationException instead of returning false.
            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <operator !=>
        /// <summary>
        /// Negates ==, so it follows the same null rules and throws for the same unmatched types.
        /// </summary>
        public static bool operator !=(TNumber c1, TNumber c2) {
            return !(c1 == c2);
        }
        #endregion

        /// <summary>
        /// Defers to object, so Equals compares references and does not share the value comparison
        /// done by ==.
        /// </summary>
        public override bool Equals(object obj) {
          return base.Equals(obj);
        }

        /// <summary>
        /// Defers to object's hash code, which goes with the reference-based Equals above.
        /// </summary>
        public override int GetHashCode() {
          return base.GetHashCode();
        }

        #region <public TNumber Power()>
        /// <summary>
        /// Only the exponent is checked for units here; how units on the base are treated is left
        /// to obj.Pow.
        /// </summary>
        public TNumber Power(TNumber value) {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[1] { value.obj });
            return (TNumber)obj.Pow(value.obj);
        }
        #endregion

        #region <public TNumber VMultiplication()>
        /// <summary>
        /// Both operands must be matrices; their shape requirements are checked inside
        /// TMatrix.VMultiplication.
        /// </summary>
        public TNumber VMultiplication(TNumber value) {
            if ((obj is TMatrix) && (value.obj is TMatrix))
                return (TNumber)((TMatrix)obj).VMultiplication((TMatrix)value.obj);
            else throw new EvaluationException(Errors.ArgumentMustBeVector);
        }
        #endregion

        #region <public TNumber PolyRootsByRadicals()>
        /// <summary>
        /// Takes the coefficients as a column vector, highest power first: a, b for a linear
        /// polynomial, a, b, c for a quadratic, and up to five rows for a quartic. Each degree has
        /// its own closed-form branch, and the quartic branch reuses the cubic and quadratic
        /// branches by calling this method. The roots come back as a column vector with one row per
        /// root. Any other shape throws WrongArguments.
        /// </summary>
        public TNumber PolyRootsByRadicals() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[1] { obj });
            if (obj is TMatrix)
            {
                TMatrix m = (TMatrix)obj;
                // The input must have exactly one column.
                if (m.unit.GetLength(1) == 1)
                {
                    // At least two coefficients are needed, which is degree 1.
                    if (m.unit.GetLength(0) > 1)
                    {
                        // At most five coefficients are accepted, which is degree 4.
                        if (m.unit.GetLength(0) < 6)
                        {
                            // The leading coefficient is read as a TComplex and counts as zero
                            // only when the numerators of its real and imaginary parts are both 0.
                            if (((TComplex)m.unit[0, 0]).Re.num.Value == 0 && ((TComplex)m.unit[0, 0]).Im.num.Value == 0)
                            {
                                // A zero leading coefficient lowers the degree: the remaining rows
                                // are copied one place up and solved again, so [0, 1, 2] becomes
                                // [1, 2] with root -2. A two-row input with a zero leading
                                // coefficient shrinks to one row, which the recursive call
                                // rejects.
                                TMatrix res = new TMatrix(new TNumber[m.unit.GetLength(0) - 1, 1]);
                                for (int i = 0; i < res.unit.GetLength(0); i++) res.unit[i, 0] = m.unit[i + 1, 0];
                                return ((TNumber)res).PolyRootsByRadicals();
                            }
                            else if (m.unit.GetLength(0) == 2)
                            {
                                TMatrix res = new TMatrix(new TNumber[1, 1]);
                                // Linear case a·x + b: the root is -b / a, so [2, 4] gives -2.
                                res.unit[0, 0] = (TNumber)0 - m.unit[1, 0] / m.unit[0, 0];
                                return (TNumber)res;
                            }
                            else if (m.unit.GetLength(0) == 3)
                            {
                                TMatrix res = new TMatrix(new TNumber[2, 1]);
                                // Takes the square root of the discriminant b² - 4ac as a complex
                                // power of 1/2, so a negative discriminant still yields a value.
                                // For [1, 0, 1] the discriminant is -4, and if its root is 2i the
                                // roots become i and -i.
                                TComplex root = (TComplex)(new TComplex(m.unit[1, 0] * m.unit[1, 0] - 4 * m.unit[0, 0] * m.unit[2, 0])).Power(new TFraction(1, 2));
                                // Quadratic formula (-b ± root) / (2a), with the + root first. For
                                // [1, -3, 2] the discriminant is 1, and with its root taken as 1
                                // the roots are (3 + 1)/2 = 2 and then (3 - 1)/2 = 1.
                                res.unit[0, 0] = (TNumber)0 - m.unit[1, 0] + (TNumber)root;
                                res.unit[0, 0] /= 2 * m.unit[0, 0];
                                res.unit[1, 0] = (TNumber)0 - m.unit[1, 0] - (TNumber)root;
                                res.unit[1, 0] /= 2 * m.unit[0, 0];
                                return (TNumber)res;
                            }
                            else if (m.unit.GetLength(0) == 4)
                            {
                                TMatrix res = new TMatrix(new TNumber[3, 1]);
                                // With coefficients a, b, c, d this equals -3 times the cubic's
                                // discriminant 18abcd - 4b³d + b²c² - 4ac³ - 27a²d².
                                TComplex ro = new TComplex(3 * (4 * m.unit[0, 0] * m.unit[2, 0] * m.unit[2, 0] * m.unit[2, 0] - m.unit[1, 0] * m.unit[1, 0] * m.unit[2, 0] * m.unit[2, 0] + m.unit[0, 0] * m.unit[3, 0] * (27 * m.unit[0, 0] * m.unit[3, 0] - 18 * m.unit[1, 0] * m.unit[2, 0]) + 4 * m.unit[3, 0] * m.unit[1, 0] * m.unit[1, 0] * m.unit[1, 0]));
                                // Before the cube root this is -4(2b³ - 9abc + 27a²d) +
                                // 12a·sqrt(ro), which is -8 times Cardano's C³. After the cube
                                // root on the next line, de plays the role of -2C.
                                TComplex de = new TComplex(12 * m.unit[0, 0] * (3 * m.unit[1, 0] * m.unit[2, 0] - 9 * m.unit[0, 0] * m.unit[3, 0] + ro.Power(new TFraction(1, 2))) - 8 * m.unit[1, 0] * m.unit[1, 0] * m.unit[1, 0]);
                                de = (TComplex)de.Power(new TFraction(1, 3));
                                // One root of the cubic: s = (-C - Δ0/C - b) / (3a) with Δ0 = b² -
                                // 3ac, written through de = -2C. de/2 gives -C, and -2(3ac -
                                // b²)/de gives -Δ0/C.
                                TComplex s = (TComplex)((de / 2 - 2 * (3 * m.unit[2, 0] * m.unit[0, 0] - m.unit[1, 0] * m.unit[1, 0]) / (TNumber)de - m.unit[1, 0]) / (3 * m.unit[0, 0]));
                                // Dividing out (x - s) leaves a·x² + n·x + k with n = b + a·s.
                                // Matching the constant term d = -s·k gives k = -d/s.
                                TComplex n = (TComplex)(m.unit[1, 0] + m.unit[0, 0] * (TNumber)s);
                                // The discriminant of the remaining quadratic is n² - 4a(-d/s) =
                                // n² + 4ad/s, and it is square-rooted as a complex value.
                                TComplex r = (TComplex)new TComplex(n * n + 4 * m.unit[0, 0] * m.unit[3, 0] / (TNumber)s).Power(new TFraction(1, 2));
                                // s is stored as the first root; the other two come from the
                                // quadratic formula applied to the reduced polynomial.
                                res.unit[0, 0] = s;
                                res.unit[1, 0] = (TNumber)0 - (TNumber)n + (TNumber)r;
                                res.unit[1, 0] /= 2 * m.unit[0, 0];
                                res.unit[2, 0] = (TNumber)0 - (TNumber)n - (TNumber)r;
                                res.unit[2, 0] /= 2 * m.unit[0, 0];
                                return (TNumber)res;
                            }
                            else if (m.unit.GetLength(0) == 5)
                            {
                                // Quartic case: every coefficient is divided by the leading one to
                                // give the monic x⁴ + p·x³ + q·x² + r·x + s. Here s names the
                                // constant term, not the cubic's root.
                                TNumber p = m.unit[1, 0] / m.unit[0, 0];
                                TNumber q = m.unit[2, 0] / m.unit[0, 0];
                                TNumber r = m.unit[3, 0] / m.unit[0, 0];
                                TNumber s = m.unit[4, 0] / m.unit[0, 0];
                                // Substituting x = y - p/4 gives y⁴ + P·y² + Q·y + R. The values
                                // g, h and z hold -P, -Q and -R.
                                TNumber g = 3 * p * p / 8 - q;
                                TNumber h = q * p / 2 - r - p * p * p / 8;
                                TNumber z = 3 * p * p * p * p / 256 - s + r * p / 4 - q * p * p / 16;
                                // Builds the resolvent cubic 8m³ + 4g·m² + 8z·m + (4gz - h²),
                                // which equals 8m³ - 4P·m² - 8R·m + 4PR - Q². Its roots m make (2m
                                // - P)y² - Q·y + (m² - R) a perfect square. The cubic branch above
                                // solves it.
                                TNumber[,] m1 = new TNumber[4, 1];
                                m1[0, 0] = 8;
                                m1[1, 0] = 4 * g;
                                m1[2, 0] = 8 * z;
                                m1[3, 0] = 4 * g * z - h * h;
                                TMatrix resu = (TMatrix)(((TNumber)new TMatrix(m1)).PolyRootsByRadicals());
                                TComplex zz = null;
                                // A resolvent root equal to -g/2 would make M = sqrt(g + 2m) zero
                                // and h / (2M) a division by zero. So the loop takes the first
                                // root whose real and imaginary numerators and denominators are
                                // not all equal to those of -g/2.
                                TComplex D = (TComplex)(0 - g / 2);
                                for (int i = 0; i < 3; i++)
                                    if (((TComplex)resu.unit[i, 0]).Re.num.Value != D.Re.num.Value || ((TComplex)resu.unit[i, 0]).Re.Denominator.Value != D.Re.Denominator.Value || ((TComplex)resu.unit[i, 0]).Im.num.Value != D.Im.num.Value || ((TComplex)resu.unit[i, 0]).Im.Denominator.Value != D.Im.Denominator.Value)
                                    {
                                        zz = (TComplex)resu.unit[i, 0];
                                        break;
                                    }
                                // When all three roots equal -g/2 there is no usable root, and the
                                // method stops with CanNotCalculate.
                                if (zz == null) throw new EvaluationException(Errors.CanNotCalculate);
                                // M = sqrt(2m - P) is the slope of the perfect square M·y -
                                // Q/(2M).
                                TComplex M = (TComplex)(g + 2 * zz).Power(new TFraction(1, 2));
                                TNumber[,] m2 = new TNumber[3, 1];
                                // With w = -y, the two sign choices of y² + m = ±(M·y - Q/(2M))
                                // become w² - M·w + (m + h/(2M)) and w² + M·w + (m - h/(2M)). The
                                // quadratic branch solves each of them.
                                m2[0, 0] = 1;
                                m2[1, 0] = 0 - M;
                                m2[2, 0] = h / (2 * M) + (TNumber)zz;
                                // x = y - p/4 = -(w + p/4) turns each root w of this factor back
                                // into a root of the original quartic.
                                TMatrix r1 = (TMatrix)((TNumber)0 - (((TNumber)new TMatrix(m2)).PolyRootsByRadicals() + p / 4));
                                TNumber[,] m3 = new TNumber[3, 1];
                                m3[0, 0] = 1;
                                m3[1, 0] = (TNumber)M;
                                m3[2, 0] = (TNumber)zz - h / (2 * M);
                                // The second factor is mapped back to x in the same way as the
                                // first.
                                TMatrix r2 = (TMatrix)((TNumber)0 - (((TNumber)new TMatrix(m3)).PolyRootsByRadicals() + p / 4));
                                // The result holds the two roots of the first factor followed by
                                // the two roots of the second.
                                TNumber[,] res = new TNumber[4, 1];
                                res[0, 0] = r1.unit[0, 0];
                                res[1, 0] = r1.unit[1, 0];
                                res[2, 0] = r2.unit[0, 0];
                                res[3, 0] = r2.unit[1, 0];
                                return (TNumber)new TMatrix(res);
                            }
                        }
                    }
                }
            }
            // Every failed check ends here: not a matrix, more than one column, or fewer than two
            // or more than five rows.
            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber FFT()>
        public TNumber FFT(TNumber c1) {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[2] { obj, c1.obj });
            if (obj is TMatrix && c1.obj is TDouble) {
                TMatrix m1 = (TMatrix)obj;
                if (m1.unit.GetLength(1) == 1)
                    if (m1.unit.GetLength(0) > 1) {
                        double[] re = new double[m1.unit.GetLength(0)];
                        for (int i = re.Length - 1; i >= 0; i--)
                            re[i] = m1.unit[i, 0].obj.ToDouble();
                        // The (int) cast truncates toward zero, so 8.9 is passed as 8; the third
                        // argument is always 0 from this caller.
                        return (TNumber)((TMatrix)obj).FFT(re, (int)((TDouble)c1.obj).ToDouble(), 0);
                    }
            }
            // A wrong type for either argument and a wrong vector shape both end here with
            // ArgumentMustBeVector.
            throw new EvaluationException(Errors.ArgumentMustBeVector);
        }
        #endregion

        #region <public TNumber Linterp()>
        /// <summary>
        /// obj and c2 must be column vectors of the same length, at least two, and pnt must be a
        /// real number. Entries at the same row are read as doubles into matching positions of the
        /// two arrays and passed with pnt as a double to TMatrix.Linterp.
        /// </summary>
        public TNumber Linterp(BaseEntry c2, BaseEntry pnt) {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[3] { obj, c2, pnt });
            // The point is checked before the vectors, so a complex point fails with
            // ArgumentMustBeRealNumber even when the vectors are also wrong.
            if (!(pnt is TDouble) && !(pnt is TFraction))
                throw new EvaluationException(Errors.ArgumentMustBeRealNumber);
            if (obj is TMatrix && c2 is TMatrix) {
                TMatrix m1 = (TMatrix)obj;
                TMatrix m2 = (TMatrix)c2;
                if (m1.unit.GetLength(1) == 1)
                    if (m2.unit.GetLength(1) == 1)
                        if (m1.unit.GetLength(0) > 1)
                            if (m1.unit.GetLength(0) == m2.unit.GetLength(0)) {
                                double[] re = new double[m1.unit.GetLength(0)];
                                double[] im = new double[m2.unit.GetLength(0)];
                                // The loop runs backwards but fills the same positions a forward
                                // loop would, so the order has no effect on the arrays.
                                for (int i = re.Length - 1; i >= 0; i--) {
                                    re[i] = m1.unit[i, 0].obj.ToDouble();
                                    im[i] = m2.unit[i, 0].obj.ToDouble();
                                }
                                return (TNumber)((TMatrix)obj).Linterp(re, im, pnt.ToDouble());
                            }
            }
            // Non-matrix arguments, extra columns, single-row vectors and length mismatches all
            // end with ArgumentMustBeVector.
            throw new EvaluationException(Errors.ArgumentMustBeVector);
        }
        #endregion

        #region <public TNumber Cinterp()>
        /// <summary>
        /// Applies the same unit, point and shape checks and the same double conversion as Linterp;
        /// only the TMatrix routine called differs.
        /// </summary>
        public TNumber Cinterp(BaseEntry c2, BaseEntry pnt) {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[3] { obj, c2, pnt });
            if (!(pnt is TDouble) && !(pnt is TFraction))
                throw new EvaluationException(Errors.ArgumentMustBeRealNumber);
            if (obj is TMatrix && c2 is TMatrix) {
                TMatrix m1 = (TMatrix)obj;
                TMatrix m2 = (TMatrix)c2;
                if (m1.unit.GetLength(1) == 1)
                    if (m2.unit.GetLength(1) == 1)
                        if (m1.unit.GetLength(0) > 1)
                            if (m1.unit.GetLength(0) == m2.unit.GetLength(0)) {
                                double[] re = new double[m1.unit.GetLength(0)];
                                double[] im = new double[m2.unit.GetLength(0)];
                                for (int i = re.Length - 1; i >= 0; i--) {
                                    re[i] = m1.unit[i, 0].obj.ToDouble();
                                    im[i] = m2.unit[i, 0].obj.ToDouble();
                                }
                                // The equal-length double arrays and the point are handed to
                                // TMatrix.Cinterp.
                                return (TNumber)((TMatrix)obj).Cinterp(re, im, pnt.ToDouble());
                            }
            }
            throw new EvaluationException(Errors.ArgumentMustBeVector);
        }
        #endregion

        #region <public TNumber Ainterp()>
        /// <summary>
        /// Applies the same checks and conversion as Linterp and Cinterp, but finishes in
        /// TMatrix.Ainterp.
        /// </summary>
        public TNumber Ainterp(BaseEntry c2, BaseEntry pnt) {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[3] { obj, c2, pnt });
            if (!(pnt is TDouble) && !(pnt is TFraction))
                throw new EvaluationException(Errors.ArgumentMustBeRealNumber);
            if (obj is TMatrix && c2 is TMatrix) {
                TMatrix m1 = (TMatrix)obj;
                TMatrix m2 = (TMatrix)c2;
                if (m1.unit.GetLength(1) == 1)
                    if (m2.unit.GetLength(1) == 1)
                        if (m1.unit.GetLength(0) > 1)
                            if (m1.unit.GetLength(0) == m2.unit.GetLength(0)) {
                                double[] re = new double[m1.unit.GetLength(0)];
                                double[] im = new double[m2.unit.GetLength(0)];
                                for (int i = re.Length - 1; i >= 0; i--) {
                                    re[i] = m1.unit[i, 0].obj.ToDouble();
                                    im[i] = m2.unit[i, 0].obj.ToDouble();
                                }
                                // The equal-length double arrays and the point are handed to
                                // TMatrix.Ainterp.
                                return (TNumber)((TMatrix)obj).Ainterp(re, im, pnt.ToDouble());
                            }
            }
            throw new EvaluationException(Errors.ArgumentMustBeVector);
        }
        #endregion

        #region <public TNumber Reverse()>
        /// <summary>
        /// Any matrix shape is passed on; what is reversed is decided by TMatrix.Reverse.
        /// </summary>
        public TNumber Reverse() {
            if (obj is TMatrix) {
                return (TNumber)((TMatrix)obj).Reverse();
            }
            else
                throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Sort()>
        /// <summary>
        /// Only matrices are accepted; everything else throws ArgumentMustBeVector, even though the
        /// shape check is left to TMatrix.Sort.
        /// </summary>
        public TNumber Sort() {
            if (obj is TMatrix)
                return (TNumber)((TMatrix)obj).Sort();
            else throw new EvaluationException(Errors.ArgumentMustBeVector);
        }
        #endregion

        #region <public TNumber RSort()>
        /// <summary>
        /// ind must be a TDouble holding a 1-based index. It is truncated and shifted to 0-based,
        /// so 2 selects index 1 and 2.7 also selects index 1.
        /// </summary>
        public TNumber RSort(TNumber ind) {
            if (obj is TMatrix) {
                if (!(ind.obj is TDouble))
                    throw new EvaluationException(Errors.WrongArguments);
                return (TNumber)((TMatrix)obj).RSort((int)ind.obj.ToDouble() - 1);
            }
            else
                throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber CSort()>
        /// <summary>
        /// Uses the same 1-based to 0-based shift as RSort, but the index is handed to
        /// TMatrix.CSort.
        /// </summary>
        public TNumber CSort(TNumber ind) {
            if (obj is TMatrix) {
                if (!(ind.obj is TDouble))
                    throw new EvaluationException(Errors.WrongArguments);
                return (TNumber)((TMatrix)obj).CSort((int)ind.obj.ToDouble() - 1);
            }
            else
                throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber NormI()>
        /// <summary>
        /// Units are rejected before the matrix test, and the norm itself is computed by TMatrix.
        /// </summary>
        public TNumber NormI() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TMatrix)
                return ((TMatrix)obj).NormI();
            else
                throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Norm1()>
        /// <summary>
        /// Uses the same units and matrix checks as NormI, then delegates to TMatrix.Norm1.
        /// </summary>
        public TNumber Norm1() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TMatrix)
                return ((TMatrix)obj).Norm1();
            else
                throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber NormE()>
        /// <summary>
        /// Uses the same units and matrix checks, then delegates to TMatrix.NormE.
        /// </summary>
        public TNumber NormE() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TMatrix)
                return ((TMatrix)obj).NormE();
            else
                throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber ToPolar()>
        /// <summary>
        /// Each real or complex scalar is turned into a TComplex and converted by xy2pol;
        /// infinities, matrices and systems throw WrongArguments.
        /// </summary>
        public TNumber ToPolar() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble)
                return ((TComplex)(TDouble)obj).xy2pol();
            if (obj is TFraction)
                return ((TComplex)(TFraction)obj).xy2pol();
            if (obj is TComplex)
                return ((TComplex)obj).xy2pol();
            throw new EvaluationException(Errors.WrongArguments);
        }

        /// <summary>
        /// Both operands are widened to TComplex, which gives nine accepted type pairs. Only obj is
        /// checked for units; value is not.
        /// </summary>
        public TNumber ToPolar(TNumber value) {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                if (value.obj is TDouble)
                    return ((TComplex)(TDouble)obj).xy2pol((TComplex)(TDouble)value.obj);
                if (value.obj is TFraction)
                    return ((TComplex)(TDouble)obj).xy2pol((TComplex)(TFraction)value.obj);
                if (value.obj is TComplex)
                    return ((TComplex)(TDouble)obj).xy2pol((TComplex)value.obj);
            }
            if (obj is TFraction) {
                if (value.obj is TDouble)
                    return ((TComplex)(TFraction)obj).xy2pol((TComplex)(TDouble)value.obj);
                if (value.obj is TFraction)
                    return ((TComplex)(TFraction)obj).xy2pol((TComplex)(TFraction)value.obj);
                if (value.obj is TComplex)
                    return ((TComplex)(TFraction)obj).xy2pol((TComplex)value.obj);
            }
            if (obj is TComplex) {
                if (value.obj is TDouble)
                    return ((TComplex)obj).xy2pol((TComplex)(TDouble)value.obj);
                if (value.obj is TFraction)
                    return ((TComplex)obj).xy2pol((TComplex)(TFraction)value.obj);
                if (value.obj is TComplex)
                    return ((TComplex)obj).xy2pol((TComplex)value.obj);
            }
            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber FromPolar()>
        /// <summary>
        /// Converts in the other direction through pol2xy, with the same nine type pairs and the
        /// same units check on obj alone.
        /// </summary>
        public TNumber FromPolar(TNumber value) {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                if (value.obj is TDouble)
                    return ((TComplex)(TDouble)obj).pol2xy((TComplex)(TDouble)value.obj);
                if (value.obj is TFraction)
                    return ((TComplex)(TDouble)obj).pol2xy((TComplex)(TFraction)value.obj);
                if (value.obj is TComplex)
                    return ((TComplex)(TDouble)obj).pol2xy((TComplex)value.obj);
            }
            if (obj is TFraction) {
                if (value.obj is TDouble)
                    return ((TComplex)(TFraction)obj).pol2xy((TComplex)(TDouble)value.obj);
                if (value.obj is TFraction)
                    return ((TComplex)(TFraction)obj).pol2xy((TComplex)(TFraction)value.obj);
                if (value.obj is TComplex)
                    return ((TComplex)(TFraction)obj).pol2xy((TComplex)value.obj);
            }
            if (obj is TComplex) {
                if (value.obj is TDouble)
                    return ((TComplex)obj).pol2xy((TComplex)(TDouble)value.obj);
                if (value.obj is TFraction)
                    return ((TComplex)obj).pol2xy((TComplex)(TFraction)value.obj);
                if (value.obj is TComplex)
                    return ((TComplex)obj).pol2xy((TComplex)value.obj);
            }
            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber Sin()>
        /// <summary>
        /// A TDouble is converted to a TFraction before the call, so every real goes through the
        /// fraction routine. TInfinity, TComplex and TSystem use their own Sin, and matrices are
        /// not accepted.
        /// </summary>
        public TNumber Sin() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return ((TFraction)w).Sin();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return w.Sin();
            }

            if (obj is TInfinity) {
                TInfinity w = (TInfinity)obj;
                return w.Sin();
            }
            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.Sin();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.Sin();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber Cos()>
        /// <summary>
        /// Dispatches like Sin: reals through TFraction, and the other accepted types through their
        /// own Cos.
        /// </summary>
        public TNumber Cos() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return ((TFraction)w).Cos();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return w.Cos();
            }

            if (obj is TInfinity) {
                TInfinity w = (TInfinity)obj;
                return w.Cos();
            }
            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.Cos();
            }


            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.Cos();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber Tan()>
        /// <summary>
        /// Dispatches like Sin and Cos; how singular inputs are handled is decided by each type's
        /// Tan.
        /// </summary>
        public TNumber Tan() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return ((TFraction)w).Tan();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return w.Tan();
            }

            if (obj is TInfinity) {
                TInfinity w = (TInfinity)obj;
                return w.Tan();
            }

            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.Tan();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.Tan();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber Cot()>
        /// <summary>
        /// Dispatches like Tan, calling each type's Cot.
        /// </summary>
        public TNumber Cot() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return ((TFraction)w).Cot();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return w.Cot();
            }

            if (obj is TInfinity) {
                TInfinity w = (TInfinity)obj;
                return w.Cot();
            }
            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.Cot();
            }


            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.Cot();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber ASin()>
        /// <summary>
        /// Reals are widened to TComplex, so the complex ASin computes the result. There is no
        /// TInfinity branch here, unlike ATan and ACot.
        /// </summary>
        public TNumber ASin() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TComplex w = (TDouble)obj;
                return w.ASin();
            }
            if (obj is TFraction) {
                TComplex w = (TFraction)obj;
                return w.ASin();
            }

            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.ASin();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.ASin();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber ACos()>
        /// <summary>
        /// Uses the same widening as ASin; the result comes from the complex or system ACos.
        /// </summary>
        public TNumber ACos() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TComplex w = (TDouble)obj;
                return w.ACos();
            }
            if (obj is TFraction) {
                TComplex w = (TFraction)obj;
                return w.ACos();
            }


            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.ACos();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.ACos();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber ATan()>
        /// <summary>
        /// Unlike ASin and ACos, there is a TInfinity branch, which uses TInfinity's own ATan.
        /// </summary>
        public TNumber ATan() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TComplex w = (TDouble)obj;
                return w.ATan();
            }
            if (obj is TFraction) {
                TComplex w = (TFraction)obj;
                return w.ATan();
            }

            if (obj is TInfinity) {
                TInfinity w = (TInfinity)obj;
                return w.ATan();
            }

            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.ATan();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.ATan();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber ACot()>
        /// <summary>
        /// Dispatches like ATan, including the TInfinity branch.
        /// </summary>
        public TNumber ACot() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TComplex w = (TDouble)obj;
                return w.ACot();
            }
            if (obj is TFraction) {
                TComplex w = (TFraction)obj;
                return w.ACot();
            }

            if (obj is TInfinity) {
                TInfinity w = (TInfinity)obj;
                return w.ACot();
            }
            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.ACot();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.ACot();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber ASec()>
        /// <summary>
        /// Computed as ACos(1 / w), so an input of 2 gives ACos(1/2). The constant 1 is cast to w's
        /// type so that the division stays within that type.
        /// </summary>
        public TNumber ASec() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TComplex w = (TDouble)obj;
                return ((TComplex)1 / w).ACos();
            }
            if (obj is TFraction) {
                TComplex w = (TFraction)obj;
                return ((TComplex)1 / w).ACos();
            }

            if (obj is TInfinity) {
                TInfinity w = (TInfinity)obj;
                return ((TInfinity)1 / w).ACos();
            }
            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return ((TComplex)1 / w).ACos();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return ((TSystem)1 / w).ACos();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber ACosec()>
        /// <summary>
        /// Computed as ASin(1 / w) with the same per-type reciprocal; an input of 2 gives
        /// ASin(1/2).
        /// </summary>
        public TNumber ACosec() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TComplex w = (TDouble)obj;
                return ((TComplex)1 / w).ASin();
            }
            if (obj is TFraction) {
                TComplex w = (TFraction)obj;
                return ((TComplex)1 / w).ASin();
            }


            if (obj is TInfinity) {
                TInfinity w = (TInfinity)obj;
                return ((TInfinity)1 / w).ASin();
            }

            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return ((TComplex)1 / w).ASin();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return ((TSystem)1 / w).ASin();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber ASinH()>
        /// <summary>
        /// A TDouble becomes the complex value w + 0i. A TFraction is first wrapped in a TInfinity,
        /// which then serves as the real part. There is no branch for TInfinity values themselves.
        /// </summary>
        public TNumber ASinH() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return new TComplex(w, 0).ASinH();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return new TComplex(new TInfinity(w), 0).ASinH();
            }

            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.ASinH();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.ASinH();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber ACosH()>
        /// <summary>
        /// Builds w + 0i in the same way as ASinH before calling the complex ACosH.
        /// </summary>
        public TNumber ACosH() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return new TComplex(w, 0).ACosH();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return new TComplex(new TInfinity(w), 0).ACosH();
            }


            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.ACosH();
            }
            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.ACosH();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber ATanH()>
        /// <summary>
        /// Builds w + 0i in the same way as ASinH before calling the complex ATanH.
        /// </summary>
        public TNumber ATanH() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return new TComplex(w, 0).ATanH();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return new TComplex(new TInfinity(w), 0).ATanH();
            }

            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.ATanH();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.ATanH();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber ACotH()>
        /// <summary>
        /// Builds w + 0i in the same way as ASinH before calling the complex ACotH.
        /// </summary>
        public TNumber ACotH() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return new TComplex(w, 0).ACotH();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return new TComplex(new TInfinity(w), 0).ACotH();
            }


            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.ACotH();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.ACotH();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber SinH()>
        /// <summary>
        /// A real is converted to TComplex and passed to a new TComplex before SinH is called on
        /// it; complex values and systems use their own SinH.
        /// </summary>
        public TNumber SinH() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return new TComplex((TComplex)w).SinH();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return new TComplex((TComplex)w).SinH();
            }


            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.SinH();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.SinH();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber CosH()>
        /// <summary>
        /// Follows the same path as SinH, ending in each type's CosH.
        /// </summary>
        public TNumber CosH() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return new TComplex((TComplex)w).CosH();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return new TComplex((TComplex)w).CosH();
            }


            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.CosH();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.CosH();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber TanH()>
        /// <summary>
        /// Follows the same path as SinH, ending in each type's TanH.
        /// </summary>
        public TNumber TanH() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return new TComplex((TComplex)w).TanH();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return new TComplex((TComplex)w).TanH();
            }


            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.TanH();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.TanH();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber CotH()>
        /// <summary>
        /// Follows the same path as SinH, ending in each type's CotH.
        /// </summary>
        public TNumber CotH() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return new TComplex((TComplex)w).CotH();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return new TComplex((TComplex)w).CotH();
            }

            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return w.CotH();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.CotH();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber Abs()>
        /// <summary>
        /// A real is taken as w + 0i, so the complex routine computes the absolute value, and its
        /// result is cast back to a TNumber.
        /// </summary>
        public TNumber Abs() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return (TNumber)new TComplex(w, 0).Abs();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return (TNumber)new TComplex(new TInfinity(w), 0).Abs();
            }

            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return (TNumber)w.Abs();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.Abs();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber Arg()>
        /// <summary>
        /// A real is taken as w + 0i, and its argument is whatever the complex Arg returns for that
        /// value.
        /// </summary>
        public TNumber Arg() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return (TNumber)new TComplex(w, 0).Arg();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return (TNumber)new TComplex(new TInfinity(w), 0).Arg();
            }

            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return (TNumber)w.Arg();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.Arg();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber Ln()>
        /// <summary>
        /// Reals go through the complex logarithm of w + 0i. Unlike Abs and Arg, TInfinity has its
        /// own branch here.
        /// </summary>
        public TNumber Ln() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return (TNumber)new TComplex(w, 0).Ln();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return (TNumber)new TComplex(new TInfinity(w), 0).Ln();
            }
            if (obj is TInfinity) {
                TInfinity w = (TInfinity)obj;
                return w.Ln();
            }

            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return (TNumber)w.Ln();
            }

            if (obj is TSystem) {
                TSystem w = (TSystem)obj;
                return w.Ln();
            }
            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber Log()>
        /// <summary>
        /// Logarithm of obj to the given Base, with both operands checked for units. Like ==, the
        /// lower-ranked side is cast up in the order TDouble, TFraction, TInfinity, TComplex,
        /// TSystem. A real value with a complex base uses TComplex.Log, and any pair with a TSystem
        /// uses TSystem.Log.
        /// </summary>
        public TNumber Log(BaseEntry Base) {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj, Base });
            if (obj is TDouble) {
                if (Base is TDouble)
                    return (TNumber)((TComplex)(TDouble)obj).Log(((TComplex)(TDouble)Base));
                if (Base is TFraction)
                    return (TNumber)((TComplex)(TDouble)obj).Log(((TComplex)(TFraction)Base));
                // A real value with an infinity base is computed in TInfinity.
                if (Base is TInfinity)
                    return ((TInfinity)(TDouble)obj).Log((TInfinity)Base);
                if (Base is TComplex)
                    return (TNumber)((TComplex)(TDouble)obj).Log((TComplex)Base);
                if (Base is TSystem)
                    return ((TSystem)(TDouble)obj).Log((TSystem)Base);
            }
            if (obj is TFraction) {
                if (Base is TDouble)
                    return (TNumber)new TComplex((TComplex)(TFraction)obj).Log(((TComplex)(TDouble)Base));
                if (Base is TFraction)
                    return (TNumber)new TComplex((TComplex)(TFraction)obj).Log(((TComplex)(TFraction)Base));
                if (Base is TInfinity)
                    return new TInfinity((TFraction)obj).Log((TInfinity)Base);
                if (Base is TComplex)
                    return (TNumber)new TComplex((TComplex)(TFraction)obj).Log((TComplex)Base);
                if (Base is TSystem)
                    return new TSystem((TFraction)obj).Log((TSystem)Base);
            }

            if (obj is TInfinity) {
                if (Base is TDouble)
                    return new TInfinity((TInfinity)obj).Log((TInfinity)(TDouble)Base);
                if (Base is TFraction)
                    return new TInfinity((TInfinity)obj).Log((TInfinity)(TFraction)Base);
                if (Base is TInfinity)
                    return new TInfinity((TInfinity)obj).Log((TInfinity)Base);
                // Infinity against a complex base converts the infinity to TComplex.
                if (Base is TComplex)
                    return (TNumber)((TComplex)(TInfinity)obj).Log((TComplex)Base);
                if (Base is TSystem)
                    return new TSystem((TInfinity)obj).Log((TSystem)Base);
            }

            if (obj is TComplex) {
                if (Base is TDouble)
                    return (TNumber)new TComplex((TComplex)obj).Log(((TComplex)(TDouble)Base));
                if (Base is TFraction)
                    return (TNumber)new TComplex((TComplex)obj).Log(((TComplex)(TFraction)Base));
                if (Base is TInfinity)
                    return (TNumber)new TComplex((TComplex)obj).Log((TComplex)(TInfinity)Base);
                if (Base is TComplex)
                    return (TNumber)new TComplex((TComplex)obj).Log((TComplex)Base);
                if (Base is TSystem)
                    return new TSystem((TComplex)obj).Log((TSystem)Base);
            }

            if (obj is TSystem) {
                if (Base is TDouble)
                    return ((TSystem)obj).Log((TSystem)(TDouble)Base);
                if (Base is TFraction)
                    return ((TSystem)obj).Log((TSystem)(TFraction)Base);
                if (Base is TInfinity)
                    return ((TSystem)obj).Log((TSystem)(TInfinity)Base);
                if (Base is TComplex)
                    return ((TSystem)obj).Log((TSystem)(TComplex)Base);
                if (Base is TSystem)
                    return ((TSystem)obj).Log((TSystem)Base);
            }

            // Matrices and any pair not listed end here.
            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber Max()>
        /// <summary>
        /// Scalars are their own maximum, and this same instance is returned rather than a new
        /// TNumber. There is no TInfinity branch. No units check is made.
        /// </summary>
        public TNumber Max() {
            if (obj is TDouble)
                return this;
            if (obj is TFraction)
                return this;
            if (obj is TComplex)
                return this;
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.Max();
            }
            if(obj is TSystem) {
                TSystem S = (TSystem)obj;
                return (TNumber)S.Max();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber Min()>
        /// <summary>
        /// Mirrors Max: scalars return this same instance, and matrices and systems delegate.
        /// </summary>
        public TNumber Min() {
            if (obj is TDouble)
                return this;
            if (obj is TFraction)
                return this;
            if (obj is TComplex)
                return this;
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.Min();
            }
            if (obj is TSystem) {
                TSystem S = (TSystem)obj;
                return (TNumber)S.Min();
            }
            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber Re()>
        /// <summary>
        /// A real is taken as w + 0i and its Re part is returned. Matrices and systems delegate to
        /// their own Re.
        /// </summary>
        public TNumber Re() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return (TNumber)new TComplex(w, 0).Re;
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return (TNumber)new TComplex(new TInfinity(w), 0).Re;
            }

            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return (TNumber)w.Re;
            }

            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.Re();
            }

            if (obj is TSystem) {
                TSystem S = (TSystem)obj;
                return S.Re();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion
        #region <public TNumber Im()>
        /// <summary>
        /// For a real, the imaginary part of w + 0i is returned, which is zero.
        /// </summary>
        public TNumber Im() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return (TNumber)new TComplex(w, 0).Im;
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return (TNumber)new TComplex(new TInfinity(w), 0).Im;
            }

            if (obj is TComplex) {
                TComplex w = (TComplex)obj;
                return (TNumber)w.Im;
            }

            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.Im();
            }

            if (obj is TSystem) {
                TSystem S = (TSystem)obj;
                return S.Im();
            }

            throw new EvaluationException(Errors.WrongArguments);
        }
        #endregion

        #region <public TNumber Sign()>
        /// <summary>
        /// No units check is made here. A fraction is converted to a double and its sign is taken
        /// as a TDouble, while complex values are refused with ArgumentMustBeRealNumber.
        /// </summary>
        public TNumber Sign() {
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return (TNumber)w.Sign();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return (TNumber)new TDouble(w.ToDouble()).Sign();
            }

            if (obj is TInfinity) {
                TInfinity w = (TInfinity)obj;
                return w.Sign();
            }

            if (obj is TSystem) {
                TSystem S = (TSystem)obj;
                return S.Sign();
            }

            throw new EvaluationException(Errors.ArgumentMustBeRealNumber);
        }
        #endregion

        #region <public TNumber Identity()>
        /// <summary>
        /// Only a unit-free TDouble is accepted; what its value means is decided by
        /// TDouble.Identity.
        /// </summary>
        public TNumber Identity() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return (TNumber)w.Identity();
            }

            throw new EvaluationException(Errors.ArgumentMustBeRealNumber);
        }
        #endregion

        #region <public TNumber Matrix()>
        /// <summary>
        /// Both obj and value must be unit-free TDouble values.
        /// </summary>
        public TNumber Matrix(TNumber value) {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj, value.obj });
            if (obj is TDouble && value.obj is TDouble) {
                TDouble w = (TDouble)obj;
                return (TNumber)w.Matrix((TDouble)value.obj);
            }

            throw new EvaluationException(Errors.ArgumentMustBeRealNumber);
        }
        #endregion

        #region <public TNumber Factorial()>
        /// <summary>
        /// Perform factorial of number
        /// </summary>
        /// <returns>new TNumber</returns>
        public TNumber Factorial() {
            // Fractions, complex values and matrices have no branch here and end at
            // FactorialNotDefined.
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return (TNumber)w.Factorial();
            }
            if (obj is TInfinity) {
                TInfinity w = (TInfinity)obj;
                return w.Factorial();
            }
            if (obj is TSystem) {
                TSystem S = (TSystem)obj;
                return S.Factorial();
            }
            throw new EvaluationException(Errors.FactorialNotDefined);
        }
        #endregion

        #region <public TNumber Transpose()>
        /// <summary>
        /// No units check is made; matrices and systems each transpose themselves.
        /// </summary>
        public TNumber Transpose() {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.Transpose();
            }
            if (obj is TSystem) {
                TSystem S = (TSystem)obj;
                return S.Transpose();
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Trace()>
        /// <summary>
        /// Delegates to the matrix or system; other types throw ArgumentMustBeMatrixOrVector.
        /// </summary>
        public TNumber Trace() {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.Trace();
            }
            if (obj is TSystem) {
                TSystem S = (TSystem)obj;
                return S.Trace();
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Rank()>
        /// <summary>
        /// Delegates to the matrix or system; other types throw ArgumentMustBeMatrixOrVector.
        /// </summary>
        public TNumber Rank() {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.Rank();
            }
            if (obj is TSystem) {
                TSystem S = (TSystem)obj;
                return S.Rank();
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Determinant()>
        /// <summary>
        /// Delegates to the matrix or system; whether the input must be square is checked there.
        /// </summary>
        public TNumber Determinant() {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.Determinant();
            }
            if (obj is TSystem) {
                TSystem S = (TSystem)obj;
                return S.Determinant();
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Row()>
        /// <summary>
        /// The index is passed on unchanged, unlike RSort, CSort and Submatrix, which subtract 1
        /// here.
        /// </summary>
        public TNumber Row(int value) {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.Row(value);
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Col()>
        /// <summary>
        /// As with Row, the column index is passed through without any shift.
        /// </summary>
        public TNumber Col(int value) {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.Col(value);
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Rows()>
        /// <summary>
        /// The row count comes from the first dimension of unit, so a 3x2 matrix gives 3. The int
        /// becomes a TNumber through the double conversion.
        /// </summary>
        public TNumber Rows() {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.unit.GetLength(0);
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Cols()>
        /// <summary>
        /// The column count comes from the second dimension of unit, so a 3x2 matrix gives 2.
        /// </summary>
        public TNumber Cols() {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.unit.GetLength(1);
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Length()>
        /// <summary>
        /// Delegates to TMatrix.Length; only matrices are accepted.
        /// </summary>
        public TNumber Length() {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.Length();
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Element()>
        /// <summary>
        /// Both indices are passed to El without shifting, for both matrices and systems.
        /// </summary>
        public TNumber Element(int row, int col) {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return m.El(row, col);
            }
            if (obj is TSystem) {
                TSystem S = (TSystem)obj;
                return S.El(row, col);
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }

        public TNumber Element(int row) {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                // The one-index form is allowed only on single-column vectors. The column is fixed
                // at 1, in the same numbering that El receives from the two-index form.
                if (m.unit.GetLength(1) != 1) throw new EvaluationException(Errors.ArgumentMustBeVector);
                return m.El(row, 1);
            }
            if (obj is TSystem) {
                TSystem S = (TSystem)obj;
                // The system branch applies no column-count check before fixing the column at 1.
                return S.El(row, 1);
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Minor()>

        /// <summary>
        /// Indices are passed on unchanged to TMatrix.VMinor.
        /// </summary>
        public TNumber VMinor(int row, int col) {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.VMinor(row,col);
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }

        /// <summary>
        /// Indices are passed on unchanged to TMatrix.Minor.
        /// </summary>
        public TNumber Minor(int row, int col) {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return m.Minor(row, col);
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Cofactor()>
        /// <summary>
        /// The cofactor is computed by TMatrix.Alg with the indices unchanged.
        /// </summary>
        public TNumber Cofactor(int row, int col) {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return m.Alg(row, col);
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Diag()>
        /// <summary>
        /// Only matrices are accepted; the shape rules are left to TMatrix.Diag.
        /// </summary>
        public TNumber Diag() {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.Diag();
            }
            throw new EvaluationException(Errors.ArgumentMustBeVector);
        }
        #endregion

        #region <public TNumber PolyRoots()>
        /// <summary>
        /// Delegates to TMatrix.PolyRoots, which is separate from the closed-form
        /// PolyRootsByRadicals above.
        /// </summary>
        public TNumber PolyRoots() {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.PolyRoots();
            }
            throw new EvaluationException(Errors.ArgumentMustBeVector);
        }
        #endregion

        #region <public TMatrix Stack()>
        /// <param name="value">It has to be columns matrix</param>
        /// <returns>new TMatrix</returns>
        public TMatrix Stack(TNumber[] value) {
            // For a matrix, every value must also be a matrix with the same column count, and k
            // adds up the row counts. A 2x3 matrix stacked with a 1x3 and a 4x3 gives k = 7, which
            // is passed to StackRows.
            if (obj is TMatrix) {
                TMatrix middle = (TMatrix)obj;
                TMatrix[] other =new TMatrix[value.Length];
                int k = middle.unit.GetLength(0);
                for (int i = 0; i < value.Length; i++) {
                    if (!(value[i].obj is TMatrix))
                        throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
                    other[i] = (TMatrix)value[i].obj;
                    if (middle.unit.GetLength(1) != other[i].unit.GetLength(1))
                        throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
                    k += other[i].unit.GetLength(0);
                }
                return (TMatrix)middle.StackRows(other, k);
            }
            // A scalar builds a column vector of itself followed by each value, all converted to
            // TComplex: 1 stacked with 2 and 3 gives the 3x1 column [1, 2, 3]. Matrix or system
            // values are refused.
            if (!(obj is TSystem)) {
                TMatrix m = new TMatrix(new TNumber[value.Length + 1, 1]);
                m.unit[0, 0] = (TNumber)(TComplex)this;
                for (int i = 0; i < value.Length; i++) {
                    if (value[i].obj is TSystem || value[i].obj is TMatrix)
                        throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
                    m.unit[i + 1, 0] = (TNumber)(TComplex)value[i];
                }
                return m;
            }
            // A TSystem receiver ends here.
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TMatrix Augment()>
        /// <param name="value">It has to be row matrix</param>
        public TMatrix Augment(TNumber[] value) {
            // The column-wise counterpart of Stack: row counts must match, and k adds up the
            // column counts. A 2x2 with a 2x3 gives k = 5 for StackColumns.
            if (obj is TMatrix) {
                TMatrix middle = (TMatrix)obj;
                TMatrix[] other = new TMatrix[value.Length];
                int k = middle.unit.GetLength(1);
                for (int i = 0; i < value.Length; i++) {
                    if (!(value[i].obj is TMatrix))
                        throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
                    other[i] = (TMatrix)value[i].obj;
                    if (middle.unit.GetLength(0) != other[i].unit.GetLength(0))
                        throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
                    k += other[i].unit.GetLength(1);
                }
                return (TMatrix)middle.StackColumns(other, k);
            }
            // A scalar forms a 1 x (n + 1) row of TComplex values, itself first.
            if (!(obj is TSystem)) {
                TMatrix m = new TMatrix(new TNumber[1, value.Length + 1]);
                m.unit[0, 0] = (TNumber)(TComplex)this;
                for (int i = 0; i < value.Length; i++) {
                    if (value[i].obj is TSystem || value[i].obj is TMatrix)
                        throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
                    m.unit[0, i + 1] = (TNumber)(TComplex)value[i];
                }
                return m;
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Submatrix()>
        /// <summary>
        /// The bounds arrive 1-based and are shifted to 0-based: (1, 2, 1, 3) becomes (0, 1, 0, 2).
        /// Whether the end bounds are inclusive is decided by TMatrix.Submatrix.
        /// </summary>
        public TNumber Submatrix(int startRow, int endRow, int startCol, int endCol) {
            if (obj is TMatrix) {
                TMatrix m = (TMatrix)obj;
                return (TNumber)m.Submatrix(startRow - 1, endRow - 1, startCol - 1, endCol - 1);
            }
            throw new EvaluationException(Errors.ArgumentMustBeMatrixOrVector);
        }
        #endregion

        #region <public TNumber Mod()>
        /// <summary>
        /// Accepts only real operands. Every branch converts any fraction to a double, so the
        /// remainder is always computed by TDouble.Mod. No units check is made.
        /// </summary>
        public TNumber Mod(TNumber value) {
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                if (value.obj is TDouble)
                    return w.Mod((TDouble)value.obj);
                if (value.obj is TFraction)
                    return w.Mod(new TDouble(new TFraction((TFraction)value.obj).ToDouble()));
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                if (value.obj is TDouble)
                    return new TDouble(w.ToDouble()).Mod((TDouble)value.obj);
                if (value.obj is TFraction)
                    return new TDouble(w.ToDouble()).Mod(new TDouble(new TFraction((TFraction)value.obj).ToDouble()));
            }
            throw new EvaluationException(Errors.ArgumentMustBeRealNumber);
        }
        #endregion

        #region <public TNumber Random()>
        /// <summary>
        /// Only a unit-free TDouble is accepted; the generation itself is done by TDouble.Random.
        /// </summary>
        public TNumber Random() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TDouble w = (TDouble)obj;
                return (TNumber)w.Random();
            }

            throw new EvaluationException(Errors.ArgumentMustBeRealNumber);
        }
        #endregion

        #region <public TNumber Trunc()>
        /// <summary>
        /// A TDouble is converted to a TFraction first, so both accepted types are truncated by the
        /// fraction routine.
        /// </summary>
        public TNumber Trunc() {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj });
            if (obj is TDouble) {
                TFraction w = new TFraction((TDouble)obj);
                return (TNumber)w.Trunc();
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                return (TNumber)w.Trunc();
            }
            throw new EvaluationException(Errors.ArgumentMustBeRealNumber);
        }
        #endregion

        #region <public TNumber Round()>
        /// <summary>
        /// The value is turned into a TFraction and the rounding argument into a TDouble, with a
        /// fraction argument passed as its double value. What that argument controls is set by
        /// TFraction.Round.
        /// </summary>
        public TNumber Round(TNumber value) {
            BaseEntry.FireExceptionIfUnits(new BaseEntry[] { obj, value.obj });
            if (obj is TDouble) {
                TFraction w = new TFraction((TDouble)obj);
                if (value.obj is TDouble)
                    return (TNumber)w.Round((TDouble)value.obj);
                if (value.obj is TFraction)
                    return (TNumber)w.Round(new TDouble(new TFraction((TFraction)value.obj).ToDouble()));
            }
            if (obj is TFraction) {
                TFraction w = (TFraction)obj;
                if (value.obj is TDouble)
                    return (TNumber)w.Round((TDouble)value.obj);
                if (value.obj is TFraction)
                    return (TNumber)w.Round(new TDouble(new TFraction((TFraction)value.obj).ToDouble()));
            }
            throw new EvaluationException(Errors.ArgumentMustBeRealNumber);
        }
        #endregion

        #region <public TNumber Numden()>
        /// <summary>
        /// Returns a 2x1 column [numerator, denominator]: 3/4 gives [3, 4], and a TDouble or
        /// TComplex gives [value, 1].
        /// </summary>
        public TNumber Numden() {
            // The column is created before the type tests, and each branch fills its two rows.
            TMatrix m = new TMatrix(new TNumber[2, 1]);
            if (obj is TFraction) {
                m.unit[0, 0] = (TNumber)((TFraction)obj).num;
                m.unit[1, 0] = (TNumber)((TFraction)obj).denominator;
            }
            else if (obj is TDouble) {
                m.unit[0, 0] = (TNumber)(TDouble)obj;
                m.unit[1, 0] = (TNumber)1d;
            }
            else if (obj is TComplex) {
                m.unit[0, 0] = (TNumber)(TComplex)obj;
                m.unit[1, 0] = (TNumber)1d;
            }
            else if (obj is TMatrix || obj is TSystem)
                throw new EvaluationException(Errors.WrongArguments);
            return (TNumber)m;
        }
        #endregion
    }
    #endregion
}
