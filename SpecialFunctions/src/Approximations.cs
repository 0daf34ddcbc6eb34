/*
 * Evaluates and rewrites expressions held as postfix Term arrays, in which operands come before
 * their operator and a matrix ends with its row count, its column count and a Mat function term.
 * P2F is the shared point evaluator: integration and root finding call it once per sample, putting
 * a number in place of the variable in a new copy of the terms. GetJacobMatrix, Subs and the array
 * helpers work on symbolic MItem trees and plain double arrays. The loop helpers evaluate against
 * a Store passed by reference, so definitions they add stay visible to later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TalviMex.Manager;
using TalviMex.Math;
using TalviMex.Math.Numeric;
using TalviMex.Math.Symbolic;
using Converter = TalviMex.Math.Symbolic.Converter;

namespace SpecialFunctions
{
	public class Approximations
	{
		/// <summary>
		/// Copies the terms, replacing each term whose Text and Type match equ with a numeric
		/// operand holding par, then evaluates the copy. The input array is left untouched, so one
		/// expression can be sampled at many points.
		/// </summary>
		private static TNumber P2F(Term[] value, Term equ, double par, Store store)
		{
			Term[] terms = new Term[value.Length];
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i].Text == equ.Text && value[i].Type == equ.Type)
				{
					terms[i] = new Term(MathMethods.LongNumber(par), TermType.Operand, 0);
				}
				else
				{
					terms[i] = new Term(value[i]);
				}
			}
			return TalviMex.Math.Numeric.Expression.Calculate(terms, store);
		}

		/// <summary>
		/// Evaluates item and reads the first n entries of the first column of the resulting matrix
		/// as doubles. The result must be a TMatrix with at least n rows, or the cast or the index
		/// fails.
		/// </summary>
		internal static double[] ToDoubleArray(MItem item, int n, Store store)
		{
			TNumber tNumber = TalviMex.Math.Numeric.Expression.Calculate(item.ToTerms(), store);
			double[] d = new double[n];
			for (int i = 0; i < n; i++)
			{
				d[i] = ((TMatrix)(tNumber.obj)).unit[i, 0].obj.ToDouble();
			}
			return d;
		}

		/// <summary>
		/// Subtracts element by element; the length comes from from, so to must be at least as
		/// long.
		/// </summary>
		internal static double[] SubstructDoubleArray(double[] from, double[] to)
		{
			double[] d = new double[from.Length];
			for (int i = 0; i < from.Length; i++)
			{
				d[i] = from[i] - to[i];
			}
			return d;
		}

		/// <summary>
		/// Replaces, in place throughout the tree, every subtree equal to some from[i] with the
		/// number to[i], and returns the possibly new root. If several entries match, the highest
		/// index wins because the search runs backwards.
		/// </summary>
		internal static MItem Subs(MItem item, MItem[] from, double[] to)
		{
			MItem newItem, plainItem;
			bool neg, inv;
			for (int i = from.Length - 1; i >= 0; i--)
			{
				// For a negated or inverted item, the comparison uses the item from
				// GetItemWithOptions. The sign and the reciprocal are then reapplied to the
				// replacement, so -x with x→3 becomes -3 and 1/x becomes 1/3.
				neg = item.Negative;
				inv = item.Inverse;
				if (neg || inv)
				{
					plainItem = item.GetItemWithOptions(neg, inv);
				}
				else
				{
					plainItem = item;
				}
				if (plainItem.MathEqual(from[i]))
				{
					newItem = new MItem(MathMethods.LongNumberSystem(to[i]));
					if (neg)
					{
						newItem = -newItem;
					}
					if (inv)
					{
						newItem = 1.0 / newItem;
					}
					return newItem;
				}
			}
			for (int i = item.Items.Length - 1; i >= 0; i--)
			{
				item.Items[i] = Subs(item.Items[i], from, to);
			}
			return item;
		}

		/// <summary>
		/// Builds the square Jacobian J[i,j] = d equation_i / d variable_j. args[0] holds one
		/// equation or a column vector of them, and args[1] holds one variable or a column vector
		/// of the same length. singleEqu reports which form was given.
		/// </summary>
		internal static MMatrix GetJacobMatrix(Term[][] args, out MMatrix equations, out MItem[] variables, out bool singleEqu, ref Store store)
		{
			args[0] = Decision.SymbolicCalculation(args[0], ref store);
			args[1] = Decision.Preprocessing(args[1], ref store);
			Term[][] equa;
			int sum = 0;
			// A matrix ends with rows, columns, Mat; only one column is accepted, and the row
			// count sets the system size.
			if (String.Equals(args[0][args[0].Length - 1].Text, Functions.Mat))
			{
				if (Convert.ToInt32(args[0][args[0].Length - 2].Text) != 1)
				{
					throw new EvaluationException(Errors.ArgumentDoesNotMatchToExpectedKind);
				}
				equa = TalviMex.Manager.Expression.Split(args[0], args[0].Length - 1);
				sum = Convert.ToInt32(args[0][args[0].Length - 3].Text);
				singleEqu = false;
			}
			else
			{
				equa = new Term[][] { args[0] };
				sum = 1;
				singleEqu = true;
			}
			// Each equation is scanned from the right, and the first ≡ found becomes a binary
			// minus, so lhs ≡ rhs turns into lhs − rhs, whose zero is the solution. Inequality
			// operators met before it are rejected.
			for (int i = equa.Length - 1; i >= 0; i--)
			{
				for (int j = equa[i].Length - 1; j >= 0; j--)
				{
					if (equa[i][j].Type == TermType.Operator)
					{
						string text = equa[i][j].Text;
						if (text == "≡")
						{
							equa[i][j] = new Term("-", TermType.Operator, 2);
							break;
						}
						if (text == "<" || text == ">" || text == "≤" || text == "≥" || text == "≠")
						{
							throw new EvaluationException(Errors.InequalitiesNotSupported);
						}
					}
				}
			}
			Term[][] varj;
			if (String.Equals(args[1][args[1].Length - 1].Text, Functions.Mat))
			{
				if (Convert.ToInt32(args[1][args[1].Length - 2].Text) != 1)
				{
					throw new EvaluationException(Errors.ArgumentDoesNotMatchToExpectedKind);
				}
				// There must be exactly as many variables as equations, which keeps the Jacobian
				// square.
				if (Convert.ToInt32(args[1][args[1].Length - 3].Text) != sum)
				{
					throw new EvaluationException(Errors.ArgumentDoesNotMatchToExpectedKind);
				}
				varj = TalviMex.Manager.Expression.Split(args[1], args[1].Length - 1);
			}
			else
			{
				varj = new Term[][] { args[1] };
			}
			variables = new MItem[sum];
			equations = new MMatrix(false, false, sum, 1);
			MMatrix JMatrix = new MMatrix(false, false, sum, sum);
			for (int n = sum - 1; n >= 0; n--)
			{
				equations[n, 0] = Converter.ToMItem(equa[n]);
				variables[n] = Converter.ToMItem(varj[n]);
			}
			for (int n1 = 0; n1 < sum; n1++)
			{
				for (int n2 = 0; n2 < sum; n2++)
				{
					JMatrix[n1, n2] = TalviMex.Math.Symbolic.Expression.DifferentiateEx(new MItem(equations[n1]), variables[n2], store);
				}
			}
			return JMatrix;
		}

		/// <summary>
		/// Computes a composite Simpson integral over GlobalParams.IntegralAccuracy panels. The
		/// variable must be a single non-numeric term.
		/// </summary>
		internal static TNumber NumericIntegration(Term[] expression, Term[] variable, Term[] bottomLimit, Term[] topLimit, Store store)
		{
			if (variable.Length > 1 || MathMethods.IsNumber(variable[0].Text))
			{
				throw new EvaluationException(Errors.VariableOfIntegrationNotSpecified);
			}
			double bottom = 0, top = 0;
			int i, j, l;
			try
			{
				bool flag = false;
				// The cast to TInfinity fails for any finite top limit, and the empty catch then
				// falls through to ordinary limits.
				try
				{
					if (((TInfinity)TalviMex.Math.Numeric.Expression.Calculate(topLimit, store)).Kind == InfType.infPos)
					{
						bottom = TalviMex.Math.Numeric.Expression.Calculate(bottomLimit, store).obj.ToDouble();
						// For an integral from 0 to +∞, the code integrates f(x) + f(1/x)/x² over
						// [0,1] instead. The new postfix array holds the original terms, then a
						// copy with each variable written as 1 x /, then x 2 ^ / +. Its size is
						// len + (len + 2·occurrences) + 5. The lower limit 1e-14 keeps 1/x finite.
						if (bottom == 0)
						{
							int num = 0;
							for (i = 0; i < expression.Length; i++)
							{
								if (expression[i].Text == variable[0].Text)
								{
									num++;
								}
							}
							num = 2 * (expression.Length + num) + 5;
							Term[] e = new Term[num];
							i = 0;
							l = expression.Length;
							for (; i < l; i++)
							{
								e[i] = new Term(expression[i]);
							}
							i = expression.Length;
							j = 0;
							l = e.Length - 5;
							while (i < l)
							{
								if (expression[j].Text == variable[0].Text && expression[j].Type == variable[0].Type && expression[j].ChildCount == variable[0].ChildCount)
								{
									e[i++] = new Term("1", TermType.Operand, 0);
									e[i++] = new Term(expression[j]);
									e[i++] = new Term("/", TermType.Operator, 2);
								}
								else
								{
									e[i++] = new Term(expression[j]);
								}
								j++;
							}
							e[e.Length - 5] = new Term(variable[0]);
							e[e.Length - 4] = new Term("2", TermType.Operand, 0);
							e[e.Length - 3] = new Term("^", TermType.Operator, 2);
							e[e.Length - 2] = new Term("/", TermType.Operator, 2);
							e[e.Length - 1] = new Term("+", TermType.Operator, 2);
							expression = e;
							bottom = 1e-14;
							top = 1;
							flag = true;
						}
					}
				}
				catch
				{
				}
				if (!flag)
				{
					bottom = TalviMex.Math.Numeric.Expression.Calculate(bottomLimit, store).obj.ToDouble();
					top = TalviMex.Math.Numeric.Expression.Calculate(topLimit, store).obj.ToDouble();
				}
				// NaN limits become CanNotCalculate through the generic catch, while
				// EvaluationExceptions pass through unchanged.
				if (Double.IsNaN(bottom) || Double.IsNaN(top))
				{
					throw new Exception();
				}
			}
			catch (EvaluationException)
			{
				throw;
			}
			catch
			{
				throw new EvaluationException(Errors.CanNotCalculate);
			}
			bool neg = false;

			// Reversed limits are swapped and the result negated, because the integral from b to a
			// is the negative of the integral from a to b.
			if (top < bottom)
			{
				double temp = top;
				top = bottom;
				bottom = temp;
				neg = true;
			}

			double n = GlobalParams.IntegralAccuracy;

			// sum collects f at the n−1 inner panel edges and sum2 at the n midpoints x0 + i·h.
			// The formula h/3·((f(a)+f(b))/2 + sum + 2·sum2) equals h/6·(f(a)+f(b)+2·sum+4·sum2).
			// Example: x² on [0,1] with n=1 gives 1/3·(0.5+0+2·0.25) = 1/3, which is exact.
			double h = (top - bottom) / n;
			double x0 = bottom - h / 2;
			TNumber sum, sum2;
			sum = 0;
			i = 1;
			for (; i < n; i++)
			{
				sum += P2F(expression, variable[0], bottom + i * h, store);
			}
			sum2 = 0;
			i = 1;
			for (; i <= n; i++)
			{
				sum2 += P2F(expression, variable[0], x0 + i * h, store);
			}
			return (neg ? -1 : 1) * (h / 3 * ((P2F(expression, variable[0], bottom, store) + P2F(expression, variable[0], top, store)) / 2 + sum + 2 * sum2));
		}

		/// <summary>
		/// Searches for real roots between GlobalParams.SolveFromPoint and SolveToPoint.
		/// </summary>
		internal static TNumber NumericSolve(Term[] expression, Term[] variable, Store store)
		{
			int from = GlobalParams.SolveFromPoint;
			int to = GlobalParams.SolveToPoint;
			return NumericSolve(expression, variable, from, to, store);
		}

		internal static TNumber NumericSolve(Term[] expression, Term[] variable, Term[] leftLimit, Term[] rightLimit, Store store)
		{
			double left = TalviMex.Math.Numeric.Expression.Calculate(leftLimit, store).obj.ToDouble();
			double right = TalviMex.Math.Numeric.Expression.Calculate(rightLimit, store).obj.ToDouble();
			return NumericSolve(expression, variable, left, right, store);
		}

		/// <summary>
		/// Samples f at steps of (b−a)/200 starting at a and refines each sign change between
		/// neighbouring samples with the secant method. One root is returned as a number, several
		/// as a column matrix in the order found. Example: x²−2 on [0,2] changes sign between 1.41
		/// and 1.42 and converges to about 1.41421.
		/// </summary>
		private static TNumber NumericSolve(Term[] expression, Term[] variable, double a, double b, Store store)
		{
			if (variable.Length > 1 || MathMethods.IsNumber(variable[0].Text))
			{
				throw new EvaluationException(Errors.ArgumentDoesNotMatchToExpectedKind);
			}
			// When a equals b, n is NaN, no samples are taken and NoRealRoots follows.
			double d = 200 / (b - a);
			double n = (b - a) * d;
			int i, j, k;
			bool neg = false, prevNeg = false;
			bool foundedRoot = false;
			Term var = variable[0];
			List<double> roots = new List<double>();
			double test;
			bool prevGood = false;
			// Only the last term, the top-level operator, is checked. An inequality there is
			// rejected, and a trailing ≡ is turned into minus in a copy, so the caller's array
			// stays unchanged.
			string lastT = expression[expression.Length - 1].Text;
			if ((lastT == "<") || (lastT == ">") || (lastT == "≤") || (lastT == "≥") || (lastT == "≠"))
			{
				throw new EvaluationException(Errors.InequalitiesNotSupported);
			}
			Term[] equation = expression;
			if (lastT == "≡")
			{
				equation = new Term[expression.Length];
				i = 0;
				for (; i < equation.Length; i++)
				{
					equation[i] = new Term(expression[i]);
				}
				equation[equation.Length - 1].Text = "-";
			}

			// A secant step smaller than 10^−DecimalPlaces ends the refinement.
			double precision = Math.Pow(10, -GlobalParams.DecimalPlaces);

			i = 0;
			for (; i < n; i++)
			{
				try
				{
					double x = Math.Round(a + i / d, 14);
					test = P2F(equation, var, x, store).obj.ToDouble();
					// neg is true for non-negative values, so a sign change means neg differs from
					// prevNeg.
					neg = test >= 0;
					if (!prevGood)
					{
						// An exact zero is recorded directly. prevGood then skips the checks at
						// the next sample, so the same crossing does not start a second search.
						if (test == 0)
						{
							roots.Add(x);
							prevGood = true;
							continue;
						}
						if (i > 0)
						{
							if (neg && !prevNeg || !neg && prevNeg != false)
							{
								double x2 = x;
								double x1 = x2 - 1 / d;
								double temp = 0;
								// Runs up to 100 secant steps from the previous sample x1, keeping
								// the current sample x2 fixed: x1 −= (x2−x1)·f(x1)/(f(x2)−f(x1)).
								for (j = 0; j < 100; j++)
								{
									temp = x1;
									test = P2F(equation, var, x1, store).obj.ToDouble();
									x1 -= (x2 - x1) * test / (P2F(equation, var, x2, store).obj.ToDouble() - test);
									if (Double.IsNaN(x1) || Math.Abs(x1 - temp) < precision)
									{
										break;
									}
								}
								// A NaN result, or an x1 that ends exactly on the previous sample,
								// is discarded. Duplicates and candidates outside [a,b] are
								// dropped below.
								if (Double.IsNaN(x1) || x1 == x2 - 1 / d)
								{
									prevNeg = neg;
									continue;
								}
								foundedRoot = true;
								j = 0;
								k = roots.Count;
								for (; j < k; j++)
								{
									if (roots[j] == x1)
									{
										foundedRoot = false;
										break;
									}
								}
								if (foundedRoot && x1 >= a && x1 <= b)
								{
									roots.Add(x1);
								}
							}
						}
					}
					prevGood = false;
					prevNeg = neg;
				}
				catch (Exception exc)
				{
					// A point where evaluation throws is skipped and keeps the sign state, so gaps
					// in the domain do not stop the scan. Exceptions that carry an InnerException
					// are rethrown.
					if (exc.InnerException != null)
					{
						throw exc;
					}
					prevNeg = neg;
				}
			}
			if (roots.Count == 0)
			{
				throw new EvaluationException(Errors.NoRealRoots);
			}
			if (roots.Count == 1)
			{
				return roots[0];
			}
			TNumber[,] rootsM = new TNumber[roots.Count, 1];
			i = 0; k = roots.Count;
			for (; i < k; i++)
			{
				rootsM[i, 0] = roots[i];
			}
			return new TMatrix(rootsM);
		}

		/// <summary>
		/// Expands a sum (when sum is true) or a product over an integer range into one postfix
		/// array. The body is repeated for each value with the variable replaced by that integer,
		/// and an operator follows every copy except the first. Example: body k from 1 to 3 as a
		/// sum gives 1 2 + 3 +.
		/// </summary>
		internal static Term[] SymbolIteration(Term[] expression, Term[] variable, Term[] bottomLimit, Term[] topLimit, bool sum, Store store)
		{
			if (variable.Length != 1 || Char.IsNumber(variable[0].Text[0]) || variable[0].Text[0] == GlobalParams.DecimalSymbol)
			{
				throw new EvaluationException(Errors.ArgumentDoesNotMatchToExpectedKind);
			}
			double bottom = TalviMex.Math.Numeric.Expression.Calculate(bottomLimit, store).obj.ToDouble();
			double top = TalviMex.Math.Numeric.Expression.Calculate(topLimit, store).obj.ToDouble();
			if ((top != (int)top) || (bottom != (int)bottom))
			{
				throw new EvaluationException(Errors.LimitsMustBeInteger);
			}
			double t;
			if (top < bottom)
			{
				t = bottom;
				bottom = top;
				top = t;
			}
			// Trailing bracket terms are counted and left out of every copy.
			int n = 0, k = expression.Length - 1; 
			while (expression[k].Type == TermType.Bracket)
			{
				k--;
				n++;
			}

			// Each of the top−bottom+1 copies takes len−n terms plus one operator, minus one
			// because the first copy has none. Terms other than the variable, and the operator
			// term itself, are placed by reference.
			Term[] res = new Term[(int)(top - bottom + 1) * (expression.Length - n + 1) - 1];
			Term operIt = new Term(sum ? "+" : "*", TermType.Operator, 2);
			int i = 0, j = 0;
			int local = (int)bottom;
			while (i < Math.Abs(top - bottom) + 1)
			{
				for (k = 0; k < expression.Length - n; k++)
				{
					if (variable[0].Text == expression[k].Text && variable[0].Type == expression[k].Type && variable[0].ChildCount == expression[k].ChildCount)
					{
						res[j++] = new Term(local.ToString(), TermType.Operand, 0);
					}
					else
					{
						res[j++] = expression[k];
					}
				}
				if (i > 0)
				{
					res[j++] = operIt;
				}
				i = i + 1;
				local = local + 1;
			}
			return res;
		}

		/// <summary>
		/// Returns the chosen branch unevaluated: a condition of 0 picks falseResult, 1 picks
		/// trueResult, and any other value throws.
		/// </summary>
		internal static Term[] IfFunction(Term[] condition, Term[] trueResult, Term[] falseResult, Store store)
		{
			TNumber b = TalviMex.Math.Numeric.Expression.Calculate(condition, store);
			if (b == 0d)
			{
				return falseResult;
			}
			if (b == 1d)
			{
				return trueResult;
			}
			throw new EvaluationException(Errors.ArgumentDoesNotMatchToExpectedKind);
		}

		/// <summary>
		/// Computes Gamma through its logarithm. If Re x &lt; 12, the argument is shifted up by 12
		/// − trunc(Re x) into [12,13), where Stirling's series ln√(2π) + (z−½)ln z − z + 1/(12z) is
		/// used. The loop then subtracts ln x, ln(x+1), … while below 12, applying Γ(x) =
		/// Γ(x+k)/(x…(x+k−1)). For 3.5 that is nine terms, matching a shift of 9.
		/// </summary>
		internal static TNumber GammaFunction(Term[] value, Store store)
		{
			TNumber xl = TalviMex.Math.Numeric.Expression.Calculate(value, store);
			if (!(xl.Re() > 0))
			{
				throw new EvaluationException(Errors.RealPartMustBeMoreThanZero);
			}
			TNumber shifted = (xl.Re() < 12) ? (xl + (12 - xl.Re().Trunc())) : xl;
			TNumber xe = Math.Log(Math.Pow(2 * Math.PI, 0.5)) + (shifted - 0.5) * shifted.Ln() - shifted + 1 / (12 * shifted);
			for (; xl.Re() < 12; xl += 1)
			{
				xe -= xl.Ln();
			}
			return new TDouble(Math.E).Pow(xe.obj);
		}

		/// <summary>
		/// Emits count values starting at left, then count, 1 and Mat with count+2 children, which
		/// forms a column vector. The step is ±1 toward right, or next − left when next is given.
		/// Example: 1, 2, next 1.5 gives step 0.5, count 3, and the values 1, 1.5, 2.
		/// </summary>
		internal static Term[] Range(Term[] left, Term[] right, Term[] next, Store store)
		{
			TNumber cl = TalviMex.Math.Numeric.Expression.Calculate(left, store), cr = TalviMex.Math.Numeric.Expression.Calculate(right, store);
			if (Double.IsNaN(cl.obj.ToDouble()) || Double.IsNaN(cr.obj.ToDouble()))
			{
				throw new EvaluationException(Errors.LimitsMustBeReal);
			}
			TNumber cd = next == null ? (cl < cr ? 1 : -1) : TalviMex.Math.Numeric.Expression.Calculate(next, store) - cl;
			// The step must point from left toward right, unless both limits are equal.
			if ((!(0 < cd) || !(cl < cr)) && (!(0 > cd) || !(cl > cr)) && !(cl == cr))
			{
				throw new EvaluationException(Errors.ArgumentDoesNotMatchToExpectedKind);
			}
			int count = (int)(Math.Abs(((cr - cl) / cd).obj.ToDouble())) + 1;
			List<Term> terms = new List<Term>();
			int i = 0;
			for (; i < count; i++)
			{
				terms.AddRange(cl.obj.ToTerms());
				cl += cd;
			}
			terms.AddRange
				(
				new Term[]
				{
					new Term(count.ToString(),
						TermType.Operand,
						0),
					new Term("1",
						TermType.Operand,
						0),
					new Term(Functions.Mat,
						TermType.Function,
						count + 2)
				}
				);
			return terms.ToArray();
		}

		/// <summary>
		/// Differentiates args[0] with respect to a non-numeric operand or an El element, args[2]
		/// times when that argument is given. A count of 0 returns the expression's terms without
		/// differentiating.
		/// </summary>
		internal static Term[] Differentiate(Term[][] args, Store store)
		{
			MItem varr = Converter.ToMItem(args[1]);
			if (varr.Type != TermType.Operand || MathMethods.IsNumber(varr.Text))
			{
				if (varr.Type != TermType.Function || varr.Text != Functions.El || varr.Items.Length != 2 || varr[0].Type != TermType.Operand || MathMethods.IsNumber(varr[0].Text))
				{
					throw new EvaluationException(Errors.ArgumentDoesNotMatchToExpectedKind);
				}
			}
			int countDiff = 1;
			if (args.Length == 3)
			{
				double countTemp = TalviMex.Math.Numeric.Expression.Calculate(args[2], store).obj.ToDouble();
				if (countTemp < 0 || countTemp != (int)countTemp)
				{
					throw new EvaluationException(Errors.ArgumentMustBePositiveInteger);
				}
				countDiff = (int)countTemp;
			}

			MItem item = Converter.ToMItem(args[0]);
			while (countDiff-- > 0)
			{
				item = TalviMex.Math.Symbolic.Expression.DifferentiateEx(item, varr, store);
			}
			return item.ToTerms();
		}

		/// <summary>
		/// Defines c0 as each value of c1 in turn and runs body c2 after each definition. c1 is a
		/// single value or a Mat vector, and the last definition stays in the store afterwards.
		/// </summary>
		internal static void ForIteration(Term[] c0, Term[] c1, Term[] c2, ref Store store)
		{
			if (c0.Length > 1)
			{
				throw new EvaluationException(Errors.ArgumentDoesNotMatchToExpectedKind);
			}
			Term[][] range;
			int i, length;
			if (c1[c1.Length - 1].Type != TermType.Function || c1[c1.Length - 1].Text != Functions.Mat)
			{
				range = new Term[][] { c1 };
				length = range.Length;
			}
			else
			{
				range = TalviMex.Manager.Expression.Split(c1, c1.Length - 1);
				// The two dimension operands come last in the split, so they are excluded from the
				// values.
				length = range.Length - 2;
			}

			for (i = 0; i < length; i++)
			{
				store.AddDefinition(c0[0].Text, range[i], null);
				Decision.Preprocessing(c2, ref store);
			}

		}

		/// <summary>
		/// Runs a loop with initialisation c0, condition c1, step c2 and body c3. c0 is edited in
		/// place: its first term, the variable, becomes 0 and its last operator becomes +, so it
		/// evaluates to the start value, which is then stored under the variable name.
		/// </summary>
		internal static void ForIteration(Term[] c0, Term[] c1, Term[] c2, Term[] c3, ref Store store)
		{

			Term varr = new Term(c0[0]);
			try
			{
				c0[0] = new Term("0", TermType.Operand, 0);
				c0[c0.Length - 1] = new Term("+", TermType.Operator, 2);
				TNumber temp = Decision.NumericCalculation(c0, ref store);
				store.AddDefinition(varr.Text, temp.obj.ToTerms(), null);
			}
			catch
			{
				throw new EvaluationException(Errors.LimitsMustBeInteger);
			}

			// Repeats while the condition is exactly 1, running the body before the step, with no
			// limit on the number of passes.
			for (; ; )
			{
				bool doit = false;
				try
				{
					doit = (Decision.NumericCalculation(c1, ref store) == 1);
				}
				catch
				{
					// When numeric evaluation throws, the condition counts as true only if it
					// reduces symbolically to the single operand 1.
					Term[] cond = Decision.SymbolicCalculation(c1, ref store);
					doit = (cond.Length == 1 && cond[0].Type == TermType.Operand && cond[0].Text == "1");
				}
				if (!doit)
				{
					break;
				}
				Decision.Preprocessing(c3, ref store);
				Decision.Preprocessing(c2, ref store);
			}
		}

		/// <summary>
		/// Runs c1 while c0 evaluates to 1, using the same numeric-then-symbolic test as the
		/// four-part ForIteration.
		/// </summary>
		internal static void WhileIteration(Term[] c0, Term[] c1, ref Store store)
		{
			for (; ; )
			{
				bool doit = false;
				try
				{
					doit = (Decision.NumericCalculation(c0, ref store) == 1);
				}
				catch
				{
					Term[] cond = Decision.SymbolicCalculation(c0, ref store);
					doit = (cond.Length == 1 && cond[0].Type == TermType.Operand && cond[0].Text == "1");
				}
				if (!doit)
				{
					break;
				}
				Decision.Preprocessing(c1, ref store);
			}
		}
	}
}
