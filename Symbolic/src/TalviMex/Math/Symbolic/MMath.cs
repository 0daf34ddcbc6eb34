/*
 * Symbolic rewriting helpers for expression trees made of MItem nodes. Factor expands a two-term
 * sum or difference of equal numeric powers into a product of factors, and Factorization cancels
 * opposite terms in a sum and pulls out bases the terms share. NumberSimplifier and PowerSimp each
 * rewrite one product: the first folds its numeric factors into one reduced fraction, and the
 * second merges and cancels repeated bases by adding or subtracting their exponents.
 * FractionReduction is the numeric step behind NumberSimplifier, and CommonFactor is the base and
 * exponent test behind Factorization. Every method is static and keeps no state between calls.
 */
using TalviMex.Manager;
using System.Collections.Generic;
namespace TalviMex.Math.Symbolic
{
	/// <summary>
	/// Holds only static methods. Sign and reciprocal are kept as the Negative and Inverse flags of
	/// each node, so the methods flip these flags rather than building negation or division nodes.
	/// </summary>
	internal class MMath
	{
		/// <summary>
		/// Factors c1 + c2 only when both are powers with equal exponents (compared with ==) whose
		/// value is numeric and at least 2. Every other input comes back as a plain two-term
		/// composition.
		/// </summary>
		public static MItem Factor(MItem c1, MItem c2)
		{
			if (c1.Text == Operators.Exponentiation && c2.Text == Operators.Exponentiation && c1[1] == c2[1])
			{
				if (c1[1].IsDouble() && c1[1].GetItemWithOptions(true, false).ToDouble() >= 2.0)
				{
					// Both terms negative: factor the positive sum, then negate the whole result,
					// so the cases below only see at most one negative term.
					if (c1.Negative && c2.Negative)
						return -Factor(-c1, -c2);
					MItem first;
					MItem second;
					bool isDifference;
					// When exactly one term is negative, the positive term's base goes into first
					// and the negative term's base into second, so every later formula reads as
					// first^n - second^n.
					if (!c1.Negative && c2.Negative)
					{
						first = new MItem(c1[0]);
						second = new MItem(c2[0]);
						isDifference = true;
					}
					else
					{
						if (c1.Negative && !c2.Negative)
						{
							second = new MItem(c1[0]);
							first = new MItem(c2[0]);
							isDifference = true;
						}
						else
						{
							first = new MItem(c1[0]);
							second = new MItem(c2[0]);
							isDifference = false;
						}
					}
					int power = (int)c1[1].ToDouble();
					// Even powers of a difference are tried first. For power 4, half is 2 and a^4
					// - b^4 becomes (a^2 - b^2)(a^2 + b^2). Power 6 also lands here, not in the
					// cube branch.
					if (power % 2 == 0 && isDifference)
					{
						int half = power / 2;
						first ^= half;
						second ^= half;
						return (first - second) * (first + second);
					}
					// Sum or difference of cubes of first^(n/3) and second^(n/3). For example, a^6
					// + b^6 gives (a^2 + b^2)(a^4 - a^2 b^2 + b^4).
					if (power % 3 == 0)
					{
						int third = power / 3;
						first ^= third;
						second ^= third;
						if (isDifference)
						{
							return (first - second) * ((first ^ 2.0) + first * second + (second ^ 2.0));
						}
						return (first + second) * ((first ^ 2.0) - first * second + (second ^ 2.0));
					}
					else
					{
						// For odd n, a^n ± b^n equals (a ± b) times a sum of n terms first^(n-i) *
						// second^(i-1).
						if (power % 2 != 0)
						{
							MItem sum = MItem.Create(new MItem[0], Operators.Composition, TermType.Operator, TermOrigin.UserDefined, false, false);
							bool negative = isDifference;
							for (int i = 1; i < power + 1; i++)
							{
								MItem[] term = new MItem[1];
								// C# gives ^ lower precedence than -, so this is second raised to
								// (i - 1), not second^i minus one.
								term[0] = (first ^ (power - i)) * (second ^ i - Constants.One);
								sum.Items = MItem.ItemsAddRange(sum.Items, term);
								// For a sum, the signs of the terms alternate and start positive.
								// For power 5 that gives a^4 - a^3 b + a^2 b^2 - a b^3 + b^4. For
								// a difference, every term stays positive.
								if (!isDifference)
								{
									sum[i - 1].Negative = negative;
									negative = !negative;
								}
							}
							return ((isDifference ? (first - second) : (first + second)) * sum);
						}
						// An even power that is not a multiple of 3, in a sum such as a^4 + b^4,
						// has no rule here and is returned unfactored.
						return MItem.Create(
							new[]
							{
								c1,
								c2
							}, Operators.Composition, TermType.Operator, TermOrigin.UserDefined, false, false);
					}
				}
			}
			return MItem.Create(
				new[]
				{
					c1,
					c2
				}, Operators.Composition, TermType.Operator, TermOrigin.UserDefined, false, false);
		}
		/// <summary>
		/// Tests whether |a|, as given by GetItemWithOptions, divides the terms of value. It starts
		/// at the second term. A product term passes if any one of its factors divided by the
		/// divisor gives One. Any other term must itself give One. The divisor is written through
		/// ref before the loop runs, whatever the outcome.
		/// </summary>
		private static bool IsCommonDivisor(MItem a, MItem value, ref MItem divisor)
		{
			if (a == 0.0)
			{
				return false;
			}
			divisor = a.GetItemWithOptions(true, false);
			for (int i = 1; i < value.Items.Length; i++)
			{
				if (value.Items[i].Text == Operators.Multiplication)
				{
					bool found = false;
					for (int j = 0; j < value.Items[i].Items.Length; j++)
					{
						if (value.Items[i].Items[j].GetItemWithOptions(true, false) / divisor == Constants.One)
						{
							found = true;
						}
					}
					if (!found)
					{
						return false;
					}
				}
				else
				{
					if (value.Items[i].GetItemWithOptions(true, false) / divisor != Constants.One)
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Only a multiplication node is rewritten. Numeric factors above and below the line are
		/// multiplied into two doubles and reduced, and the node is rebuilt as the reduced numbers
		/// followed by the symbolic factors. For example, 6·x / 4 becomes 3, an inverted 2, and x.
		/// </summary>
		public static MItem NumberSimplifier(MItem item)
		{
			if (item.Type == TermType.Operator && item.Text == Operators.Multiplication)
			{
				List<MItem> numeratorList = item.GetNumeratorList();
				List<MItem> denumeratorList = item.GetDenumeratorList();
				double numerator = 1.0;
				double denominator = 1.0;
				// The loop walks backwards so that RemoveAt does not shift entries the loop has
				// not yet visited.
				int index = numeratorList.Count - 1;
				while (index >= 0)
				{
					if (numeratorList[index].IsDouble())
					{
						numerator *= numeratorList[index].ToDouble();
						numeratorList.RemoveAt(index);
					}
					index--;
				}
				index = denumeratorList.Count - 1;
				while (index >= 0)
				{
					if (denumeratorList[index].IsDouble())
					{
						denominator *= denumeratorList[index].ToDouble();
						denumeratorList.RemoveAt(index);
					}
					index--;
				}
				MMath.FractionReduction(ref numerator, ref denominator);
				MItem result;
				if (numeratorList.Count > 0 || denumeratorList.Count > 0)
				{
					// The list is presized to exactly the number of entries that will be written.
					// A numerator or denominator equal to 1 takes no slot.
					List<MItem> factors = new List<MItem>(new MItem[
						((numerator == 1.0) ? 0 : 1) +
						((denominator == 1.0) ? 0 : 1) +
						numeratorList.Count + denumeratorList.Count]);
					int position = 0;
					if (numerator != 1.0)
					{
						factors[position++] = new MItem(MathMethods.LongNumberSystem(numerator));
					}
					if (denominator != 1.0)
					{
						MItem denominatorItem = new MItem(MathMethods.LongNumberSystem(denominator));
						denominatorItem.Inverse = !denominatorItem.Inverse;
						factors[position++] = denominatorItem;
					}
					index = 0;
					while (index < numeratorList.Count)
					{
						factors[position++] = numeratorList[index];
						index++;
					}
					index = 0;
					while (index < denumeratorList.Count)
					{
						// The Inverse flag of each denominator factor is flipped as it is placed,
						// the same treatment the numeric denominator gets above.
						denumeratorList[index].Inverse = !denumeratorList[index].Inverse;
						factors[position++] = denumeratorList[index];
						index++;
					}
					// A single surviving factor is returned on its own instead of wrapped in a
					// one-item product.
					if (factors.Count == 1)
					{
						result = factors[0];
					}
					else
					{
						result = new MItem(factors.ToArray(), Operators.Multiplication, TermType.Operator, TermOrigin.UserDefined, false, false);
					}
				}
				else
				{
					// Only numbers were present, so the result is a single number or a number
					// times an inverted number.
					if (denominator == 1.0)
					{
						result = new MItem(MathMethods.LongNumberSystem(numerator));
					}
					else
					{
						MItem numeratorItem = new MItem(MathMethods.LongNumberSystem(numerator));
						MItem denominatorItem = new MItem(MathMethods.LongNumberSystem(denominator));
						denominatorItem.Inverse = !denominatorItem.Inverse;
						result = new MItem(
							new[]
						{
							numeratorItem,
							denominatorItem
						}, Operators.Multiplication, TermType.Operator, TermOrigin.UserDefined, false, false);
					}
				}
				// The sign of the original product is carried over by toggling, so a sign the
				// rebuilt result already has is kept.
				if (item.Negative)
				{
					result.Negative = !result.Negative;
				}
				return result;
			}
			return item;
		}
		/// <summary>
		/// Treats a non-power as its own base raised to One. When both bases are equal, it returns
		/// the operand with the smaller numeric exponent (c1 on a tie), or c1 if either exponent is
		/// not numeric. For x^3 and x^2 it returns x^2. It returns null when the bases differ.
		/// </summary>
		private static MItem CommonFactor(MItem c1, MItem c2)
		{
			MItem base1;
			MItem exponent1;
			if (c1.Text == Operators.Exponentiation)
			{
				base1 = c1[0];
				exponent1 = c1[1];
			}
			else
			{
				base1 = c1;
				exponent1 = Constants.One;
			}
			MItem base2;
			MItem exponent2;
			if (c2.Text == Operators.Exponentiation)
			{
				base2 = c2[0];
				exponent2 = c2[1];
			}
			else
			{
				base2 = c2;
				exponent2 = Constants.One;
			}
			if (base1 == base2)
			{
				if (exponent1.IsDouble() && exponent2.IsDouble())
				{
					if (exponent1.ToDouble() <= exponent2.ToDouble())
					{
						return c1;
					}
					return c2;
				}
				else
				{
					return c1;
				}
			}
			return null;
		}
		/// <summary>
		/// Only a composition (sum) is processed. Terms that are negatives of each other are
		/// removed first, then factors shared by every remaining term are pulled out in front, and
		/// the product is passed to Expression.Simplify.
		/// </summary>
		public static MItem Factorization(MItem value)
		{
			if (value.Text == Operators.Composition)
			{
				bool[] cancelled = new bool[value.Items.Length];
				int balance = 0;
				for (int i = 0; i < value.Items.Length; i++)
				{
					for (int j = 0; j < value.Items.Length; j++)
					{
						if (i != j)
						{
							if (!cancelled[i] && !cancelled[j])
							{
								// Each term can cancel at most one partner, because both flags are
								// set as soon as a pair matches.
								if (value[i].MathEqual(-value[j]))
								{
									cancelled[i] = (cancelled[j] = true);
								}
							}
						}
					}
					// Counts positive terms minus negative terms over all the original terms,
					// including those cancelled.
					balance += ((!value[i].Negative) ? 1 : -1);
				}
				// If most terms are negative, the outer sign of the sum is flipped here and each
				// kept term's sign is flipped below. For example, -a - b + c is stored as -(a + b
				// - c).
				MItem result = MItem.Create(new MItem[0], Operators.Composition, TermType.Operator, TermOrigin.UserDefined, (balance >= 0) ? value.Negative : !value.Negative, value.Inverse);
				int k = 0;
				int kept = 0;
				while (k < value.Items.Length)
				{
					if (!cancelled[k])
					{
						MItem[] term = new MItem[1];
						term[0] = new MItem(value[k]);
						result.Items = MItem.ItemsAddRange(result.Items, term);
						result[kept].Negative = ((balance >= 0) ? result[kept].Negative : (!result[kept].Negative));
						kept++;
					}
					k++;
				}
				// If every term cancelled, the result is zero. A single survivor is unwrapped, and
				// the outer sign is folded into it.
				if (result.Items.Length == 0)
				{
					result = 0.0;
				}
				else
				{
					if (result.Items.Length == 1)
					{
						result = new MItem(result[0].Items, result[0].Text, result[0].Type, result[0].Origin, result.Negative ? (!result[0].Negative) : result[0].Negative, result[0].Inverse);
					}
					else
					{
						// The candidate common factors start as the factors of the first term, or
						// as the term itself if it is not a product.
						List<MItem> common = new List<MItem>();
						if (result[0].Text == Operators.Multiplication)
						{
							for (int l = 0; l < result[0].Items.Length; l++)
							{
								common.Add(result[0][l].GetItemWithOptions(true, false));
							}
						}
						else
						{
							common.Add(result[0].GetItemWithOptions(true, false));
						}
						for (int m = 1; m < result.Items.Length; m++)
						{
							List<MItem> next = new List<MItem>();
							if (result[m].Text == Operators.Multiplication)
							{
								for (int n = 0; n < common.Count; n++)
								{
									for (int o = 0; o < result[m].Items.Length; o++)
									{
										// Each candidate is paired with every factor of this term,
										// and the lower power of each matching base is kept.
										// Candidates with no match drop out.
										MItem shared = MMath.CommonFactor(result[m][o].GetItemWithOptions(true, false), common[n]);
										if (shared != null)
										{
											next.Add(shared);
										}
									}
								}
							}
							else
							{
								for (int q = 0; q < common.Count; q++)
								{
									MItem shared = MMath.CommonFactor(result[m].GetItemWithOptions(true, false), common[q]);
									if (shared != null)
									{
										next.Add(shared);
									}
								}
							}
							// Once no candidate survives, the remaining terms cannot change that,
							// so the scan stops early.
							common = next;
							if (common.Count == 0)
							{
								break;
							}
						}
						if (common.Count > 0)
						{
							MItem factor = common[0];
							for (int t = 1; t < common.Count; t++)
							{
								factor *= common[t];
							}
							// Divides the common factors out of each term. For x^2·y + x^3, common
							// is [x^2]. The first term loses x^2 and unwraps to y, and the second
							// becomes x^3 / x^2.
							for (int u = 0; u < result.Items.Length; u++)
							{
								for (int v = 0; v < common.Count; v++)
								{
									if (result[u].Text == Operators.Multiplication)
									{
										for (int w = 0; w < result[u].Items.Length; w++)
										{
											if (result[u][w].GetItemWithOptions(true, false) == common[v])
											{
												result[u].Items = MItem.ItemsRemoveAt(result[u].Items, w);
											}
											else
											{
												if (MMath.CommonFactor(result[u][w].GetItemWithOptions(true, false), common[v]) != null)
												{
													result[u][w] /= common[v];
												}
											}
										}
										// A product left with no factors becomes One. A product
										// left with one factor is unwrapped, keeping the product's
										// sign.
										if (result[u].Items.Length == 0)
										{
											result[u] = Constants.One;
										}
										else
										{
											if (result[u].Items.Length == 1)
											{
												bool negative = result[u].Negative;
												result[u] = result[u][0];
												result[u].Negative = negative;
											}
										}
									}
									else
									{
										if (result[u].GetItemWithOptions(true, false) == common[v])
										{
											// A term equal to a common factor becomes ±1 according
											// to its sign, so it still counts in the sum.
											result[u] = result[u].Negative ? -1 : 1;
										}
										else
										{
											if (MMath.CommonFactor(result[u].GetItemWithOptions(true, false), common[v]) != null)
											{
												result[u] /= common[v];
											}
										}
									}
								}
							}
							// A fresh Store is passed to Simplify for the final product of the
							// common factor and the reduced sum.
							result = Expression.Simplify(factor * result, new Store());
						}
					}
				}
				return result;
			}
			return value;
		}
		/// <summary>
		/// Gathers repeated bases in a multiplication node and cancels them. Four parallel lists
		/// are kept, with every index holding one factor. Numerator bases and exponents go in one
		/// pair, denominator ones in the other, and the unused slot gets a 1 placeholder.
		/// </summary>
		public static MItem PowerSimp(MItem item)
		{
			if (item.Text != Operators.Multiplication)
			{
				return item;
			}
			List<MItem> exponents = new List<MItem>();
			List<MItem> bases = new List<MItem>();
			List<MItem> inverseExponents = new List<MItem>();
			List<MItem> inverseBases = new List<MItem>();
			for (int i = 0; i < item.Items.Length; i++)
			{
				if (!item[i].Inverse)
				{
					if (item[i].Text == Operators.Exponentiation)
					{
						// A non-inverted power of an inverted base belongs in the denominator. An
						// inverted power of an inverted base (below) belongs back in the
						// numerator.
						if (item[i][0].Inverse)
						{
							inverseBases.Add(item[i][0].GetItemWithOptions(false, true));
							inverseExponents.Add(item[i][1]);
							bases.Add(1.0);
							exponents.Add(1.0);
						}
						else
						{
							bases.Add(item[i][0]);
							exponents.Add(item[i][1]);
							inverseBases.Add(1.0);
							inverseExponents.Add(1.0);
						}
					}
					else
					{
						bases.Add(item[i].GetItemWithOptions(false, true));
						exponents.Add(1.0);
						inverseBases.Add(1.0);
						inverseExponents.Add(1.0);
					}
				}
				if (item[i].Inverse)
				{
					if (item[i].Text == Operators.Exponentiation)
					{
						if (item[i][0].Inverse)
						{
							bases.Add(item[i][0].GetItemWithOptions(false, true));
							exponents.Add(item[i][1]);
							inverseBases.Add(Constants.One);
							inverseExponents.Add(Constants.One);
						}
						else
						{
							inverseBases.Add(item[i][0]);
							inverseExponents.Add(item[i][1]);
							bases.Add(Constants.One);
							exponents.Add(Constants.One);
						}
					}
					else
					{
						inverseBases.Add(item[i].GetItemWithOptions(false, true));
						inverseExponents.Add(Constants.One);
						bases.Add(Constants.One);
						exponents.Add(Constants.One);
					}
				}
			}
			// Equal bases within the same side are merged by adding their exponents, and the
			// absorbed slot is reset to a 1 placeholder.
			for (int j = 0; j < bases.Count; j++)
			{
				for (int k = 0; k < bases.Count; k++)
				{
					if (j != k)
					{
						if (bases[j].MathEqual(bases[k]))
						{
							exponents[j] = exponents[j] + exponents[k];
							exponents[k] = Constants.One;
							bases[k] = Constants.One;
						}
					}
					if (j != k)
					{
						if (inverseBases[j].MathEqual(inverseBases[k]))
						{
							inverseExponents[j] = inverseExponents[j] + inverseExponents[k];
							inverseExponents[k] = Constants.One;
							inverseBases[k] = Constants.One;
						}
					}
				}
			}
			// A base found on both sides keeps only a numerator entry with the difference of the
			// exponents. For x^2 · y · (1/x), x ends up with exponent 1.
			for (int l = 0; l < bases.Count; l++)
			{
				for (int m = 0; m < inverseBases.Count; m++)
				{
					if (!bases[l].FactorEqual(1.0))
					{
						if (!inverseBases[m].FactorEqual(1.0))
						{
							if (bases[l].FactorEqual(inverseBases[m]))
							{
								exponents[l] = exponents[l] - inverseExponents[m];
								inverseExponents[m] = Constants.One;
								inverseBases[m] = Constants.One;
							}
						}
					}
				}
			}
			MItem numerator;
			MItem denominator;
			// A single-factor product builds both sides directly as powers and skips the
			// placeholder filtering below.
			if (bases.Count == 1)
			{
				numerator = bases[0] ^ exponents[0];
				denominator = MItem.Create(inverseBases[0] ^ inverseExponents[0]);
				denominator.Inverse = !denominator.Inverse;
			}
			else
			{
				numerator = new MItem(new MItem[0], Operators.Multiplication, TermType.Operator, TermOrigin.UserDefined, false, false);
				denominator = new MItem(new MItem[0], Operators.Multiplication, TermType.Operator, TermOrigin.UserDefined, false, false);
				// 1 placeholders and zero exponents are skipped. So x · (1/x) ends with both sides
				// empty and gives 1.
				for (int n = 0; n < bases.Count; n++)
				{
					if (!bases[n].FactorEqual(1.0))
					{
						if (!exponents[n].FactorEqual(0.0))
						{
							MItem[] factor = new MItem[1];
							factor[0] = bases[n] ^ exponents[n];
							numerator.Items = MItem.ItemsAddRange(numerator.Items, factor);
						}
					}
					if (!inverseBases[n].FactorEqual(1.0))
					{
						if (!inverseExponents[n].FactorEqual(0.0))
						{
							MItem[] factor = new MItem[1];
							factor[0] = inverseBases[n] ^ inverseExponents[n];
							denominator.Items = MItem.ItemsAddRange(denominator.Items, factor);
						}
					}
				}
			}
			MItem result;
			if (numerator.Items.Length == 0 && denominator.Items.Length == 0)
			{
				result = 1.0;
			}
			else
			{
				if (denominator.Items.Length == 0)
				{
					result = ((numerator.Items.Length == 1) ? numerator[0] : numerator);
				}
				else
				{
					if (numerator.Items.Length == 0)
					{
						if (denominator.Items.Length == 1)
						{
							denominator[0].Inverse = true;
							result = denominator[0];
						}
						else
						{
							denominator.Inverse = true;
							result = denominator;
						}
					}
					else
					{
						// Both sides are present, so the denominator factors are appended to the
						// numerator marked as Inverse, giving one flat product.
						for (int d = 0; d < denominator.Items.Length; d++)
						{
							denominator[d].Inverse = true;
							MItem[] factor = new MItem[1];
							factor[0] = denominator[d];
							numerator.Items = MItem.ItemsAddRange(numerator.Items, factor);
						}
						result = numerator;
					}
				}
			}
			// The original node's reciprocal and sign flags are applied by toggling them on the
			// rebuilt result.
			result.Inverse = (item.Inverse ? (!result.Inverse) : result.Inverse);
			result.Negative = (item.Negative ? (!result.Negative) : result.Negative);
			return result;
		}
		/// <summary>
		/// Reduces num/den in place by their greatest common divisor. It throws EvaluationException
		/// when den is zero, sets den to 1 when num is zero, and always leaves den non-negative.
		/// </summary>
		public static void FractionReduction(ref double num, ref double den)
		{
			if (den == 0.0)
			{
				throw new EvaluationException(Errors.DivisionByZero);
			}
			if (num == 0.0)
			{
				den = 1.0;
				return;
			}
			// Any sign is moved onto the numerator before the GCD is computed.
			if (den < 0.0)
			{
				num = -num;
				den = -den;
			}
			// Euclid's algorithm on the absolute values, using %=. The loop ends with one value at
			// zero, so a + b is the GCD. For 6 / -4: the sign move gives -6/4, then a=6, b=4
			// becomes a=2, then b=0, the GCD is 2, and the result is -3/2.
			if (den != 1.0 && num != 1.0)
			{
				double a = System.Math.Abs(num);
				double b = System.Math.Abs(den);
				while (a != 0.0 && b != 0.0)
				{
					if (a > b)
					{
						a %= b;
					}
					else
					{
						b %= a;
					}
				}
				num /= a + b;
				den /= a + b;
			}
		}
	}
}
