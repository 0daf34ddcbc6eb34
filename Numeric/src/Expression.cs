/*
 * Evaluates an expression that is already in postfix order (an array of Term objects) into a
 * single TNumber by running an operand stack over it. Calculate walks the terms once, first
 * offering each term to any enabled numeric-evaluation plugin and otherwise pushing a constant,
 * applying an operator through PerformOperator or applying a function through PerformFunction. All
 * three work in place on one shared TNumber array and its current height, with each term's result
 * written into the lowest slot of the arguments it used. The ThrowException helpers turn unknown
 * names and empty placeholders into exceptions whose inner message is the index of the failing
 * term.
 */
using TalviMex.Manager;
using System;
using System.Collections.Generic;

namespace TalviMex.Math.Numeric
{
    /// <summary>
    /// Has only static members; the stack array and its height are passed between them by reference
    /// rather than kept in fields, so each Calculate call works on its own state.
    /// </summary>
    public class Expression
    {
        #region Methods

        /// <summary>
        /// Throws for an unrecognised operator or arity; the inner exception's message is the index
        /// of the term in the postfix array, so callers can locate the failing term.
        /// </summary>
        static void ThrowException(Term term, int count)
        {
            throw new VariableNotDefinedException(term.Text, new Exception(count.ToString()));
        }

        /// <summary>
        /// Same as ThrowException but typed to return TNumber, so it can stand on the right of a
        /// stack assignment; it never actually returns.
        /// </summary>
        static TNumber ThrowException_Object(Term term, int count)
        {
            throw new VariableNotDefinedException(term.Text, new Exception(count.ToString()));
        }

        /// <summary>
        /// Never returns; the TNumber return type only lets callers write the call as a stack
        /// assignment. A term whose text is the empty-operand placeholder gets EmptyElements; any
        /// other unknown function gets FunctionNotDefined with a readable signature.
        /// </summary>
        static TNumber ThrowException_Expression(Term term, int count)
        {
            if (term.Text == Symbols.EmptyOperand)
                throw new EvaluationException(Errors.EmptyElements, new Exception(count.ToString()));

            // Builds one placeholder per child, joined by the argument separator; for a term with
            // three children this gives placeholder, separator, placeholder, separator,
            // placeholder, which is then wrapped in the visible brackets after the name.
            var args = Symbols.EmptyOperand;
            for (int i = 1; i < term.ChildCount; i++)
                args += GlobalParams.ArgumentsSeparator + Symbols.EmptyOperand;
            throw new EvaluationException(Errors.FunctionNotDefined, new Exception(count.ToString()),
                term.Text + Brackets.LeftVisible + args + Brackets.RightVisible + " " + EvaluationException.GetErrorText(Errors.FunctionNotDefined));
        }

        /// <summary>
        /// Operands are the top ChildCount stack entries, with the last pushed at stack[length -
        /// 1]; the result overwrites the lowest operand slot. The height itself is not changed
        /// here, because Calculate lowers it by ChildCount - 1 after each term.
        /// </summary>
        static void PerformOperator(Term term, ref int count, ref TNumber[] stack, ref int length)
        {
            // Arity decides which table applies: one child means a prefix or postfix unary form,
            // two children means a binary form, and anything else is rejected.
            switch (term.ChildCount)
            {
                case 1:

                    switch (term.Text)
                    {
                        case Operators.Composition:

                            // The one-child form of this operator returns its operand unchanged.
                            stack[length - 1] = stack[length - 1];
                            break;

                        case Operators.Substraction:

                            // Negation is done as zero minus the value so it goes through the same
                            // TNumber subtraction as the binary case.
                            stack[length - 1] = (TNumber)0.0 - stack[length - 1];
                            break;

                        case Operators.PlusMinus:

                            // Result is a system holding the operand's entries followed by their
                            // negations: 3 gives {3, -3}, and a system {a, b} gives {a, b, -a,
                            // -b}. The count starts at one for the non-system case, where the
                            // value is wrapped in a new TSystem.
                            int count_plus_minus = 1;

                            TSystem obj_plus_minus;

                            if (stack[length - 1].obj is TSystem)
                            {
                                obj_plus_minus = (TSystem)stack[length - 1].obj;

                                count_plus_minus = obj_plus_minus.matrix.Length;
                            }
                            else
                            {
                                obj_plus_minus = new TSystem((TInfinity)stack[length - 1]);
                            }

                            // Twice the entry count: the first half keeps the originals and the
                            // second half holds their negations.
                            TNumber[] entries_plus_minus = new TNumber[count_plus_minus * 2];

                            for (int i = 0; i < count_plus_minus; i++)
                            {
                                entries_plus_minus[i] = obj_plus_minus.matrix[i];
                            }

                            for (int i = count_plus_minus, j = 0; i < count_plus_minus * 2; i++, j++)
                            {
                                entries_plus_minus[i] = (TNumber)0.0 - obj_plus_minus.matrix[j];
                            }

                            // The built system replaces the single operand in place; the stack
                            // height stays the same.
                            stack[length - 1] = new TSystem(entries_plus_minus);

                            break;

                        // Mirror of the plus-minus case with the halves swapped: 3 gives {-3, 3},
                        // and {a, b} gives {-a, -b, a, b}.
                        case Operators.MinusPlus:

                            int count_minus_plus = 1;

                            TSystem obj_minus_plus;

                            if (stack[length - 1].obj is TSystem)
                            {
                                obj_minus_plus = (TSystem)stack[length - 1].obj;

                                count_minus_plus = obj_minus_plus.matrix.Length;
                            }
                            else
                            {
                                obj_minus_plus = new TSystem((TInfinity)stack[length - 1]);
                            }

                            TNumber[] entries_minus_plus = new TNumber[count_minus_plus * 2];

                            for (int i = 0; i < count_minus_plus; i++)
                            {
                                entries_minus_plus[i] = (TNumber)0.0 - obj_minus_plus.matrix[i];
                            }

                            for (int i = count_minus_plus, j = 0; i < count_minus_plus * 2; i++, j++)
                            {
                                entries_minus_plus[i] = obj_minus_plus.matrix[j];
                            }

                            stack[length - 1] = new TSystem(entries_minus_plus);

                            break;

                        case Operators.BooleanNot:

                            // Any value equal to zero yields 1 and every other value yields 0; the
                            // int results convert to TNumber implicitly.
                            stack[length - 1] = (stack[length - 1] == (TNumber)0.0) ? 1 : 0;

                            break;

                        case Functions.Factorial:

                            stack[length - 1] = stack[length - 1].Factorial();
                            break;

                        default:

                            ThrowException(term, count);
                            break;
                    }

                    break;

                case 2:

                    switch (term.Text)
                    {
                        case Operators.Composition:

                            // The two-child form of this operator adds its operands; the left
                            // operand sits one slot below the right one.
                            stack[length - 2] = stack[length - 2] + stack[length - 1];
                            break;

                        case Operators.Substraction:

                            stack[length - 2] = stack[length - 2] - stack[length - 1];
                            break;

                        case Operators.Multiplication:

                            stack[length - 2] = stack[length - 2] * stack[length - 1];
                            break;

                        case Operators.Division:

                            stack[length - 2] = stack[length - 2] / stack[length - 1];
                            break;

                        // The right operand is expanded into {r, -r} (or the doubled form of a
                        // system) and then added to the left operand, so 5 with 2 adds 5 to the
                        // system {2, -2}; how that addition spreads over the entries is up to
                        // TNumber's addition.
                        case Operators.PlusMinus:

                            int count_plus_minus = 1;

                            TSystem obj_plus_minus;

                            if (stack[length - 1].obj is TSystem)
                            {
                                obj_plus_minus = (TSystem)stack[length - 1].obj;

                                count_plus_minus = obj_plus_minus.matrix.Length;
                            }
                            else
                            {
                                obj_plus_minus = new TSystem((TInfinity)stack[length - 1]);
                            }

                            TNumber[] entries_plus_minus = new TNumber[count_plus_minus * 2];

                            for (int i = 0; i < count_plus_minus; i++)
                            {
                                entries_plus_minus[i] = obj_plus_minus.matrix[i];
                            }

                            for (int i = count_plus_minus, j = 0; i < count_plus_minus * 2; i++, j++)
                            {
                                entries_plus_minus[i] = (TNumber)0.0 - obj_plus_minus.matrix[j];
                            }

                            stack[length - 2] = stack[length - 2] + new TSystem(entries_plus_minus);

                            break;

                        // Same as the binary plus-minus case but the expanded right operand is
                        // {-r, r}.
                        case Operators.MinusPlus:

                            int count_minus_plus = 1;

                            TSystem obj_minus_plus;

                            if (stack[length - 1].obj is TSystem)
                            {
                                obj_minus_plus = (TSystem)stack[length - 1].obj;

                                count_minus_plus = obj_minus_plus.matrix.Length;
                            }
                            else
                            {
                                obj_minus_plus = new TSystem((TInfinity)stack[length - 1]);
                            }

                            TNumber[] entries_minus_plus = new TNumber[count_minus_plus * 2];

                            for (int i = 0; i < count_minus_plus; i++)
                            {
                                entries_minus_plus[i] = (TNumber)0.0 - obj_minus_plus.matrix[i];
                            }

                            for (int i = count_minus_plus, j = 0; i < count_minus_plus * 2; i++, j++)
                            {
                                entries_minus_plus[i] = obj_minus_plus.matrix[j];
                            }

                            stack[length - 2] = stack[length - 2] + new TSystem(entries_minus_plus);

                            break;

                        case Operators.BooleanEqual:

                            // All comparison and logical operators push 1 for true and 0 for
                            // false, so their results can feed later arithmetic or further boolean
                            // operators.
                            stack[length - 2] = ((stack[length - 2] == stack[length - 1]) ? 1 : 0);
                            break;

                        case Operators.BooleanNotEqual:

                            stack[length - 2] = ((stack[length - 2] != stack[length - 1]) ? 1 : 0);
                            break;

                        case Operators.BooleanMore:

                            stack[length - 2] = ((stack[length - 2] > stack[length - 1]) ? 1 : 0);
                            break;

                        case Operators.BooleanLess:

                            stack[length - 2] = ((stack[length - 2] < stack[length - 1]) ? 1 : 0);
                            break;

                        case Operators.BooleanMoreOrEqual:

                            // Greater-or-equal is computed as "not less than": 0 when left <
                            // right, otherwise 1. For values where neither < nor > holds, both
                            // this and less-or-equal yield 1.
                            stack[length - 2] = ((stack[length - 2] < stack[length - 1]) ? 0 : 1);
                            break;

                        case Operators.BooleanLessOrEqual:

                            // Less-or-equal is computed as "not greater than": 0 when left >
                            // right, otherwise 1.
                            stack[length - 2] = ((stack[length - 2] > stack[length - 1]) ? 0 : 1);
                            break;

                        case Operators.BooleanAnd:

                            // Operands are treated as true when they differ from zero; 2 and -1
                            // both count as true here.
                            stack[length - 2] = (((stack[length - 2] != 0) && (stack[length - 1] != 0)) ? 1 : 0);
                            break;

                        case Operators.BooleanOr:

                            stack[length - 2] = (((stack[length - 2] != 0) || (stack[length - 1] != 0)) ? 1 : 0);
                            break;

                        case Operators.BooleanXor:

                            // Exclusive or is spelled out as exactly one operand being zero: 0 and
                            // 5 gives 1, 5 and 7 gives 0, 0 and 0 gives 0.
                            stack[length - 2] = ((((stack[length - 2] == 0) && (stack[length - 1] != 0)) ||
                                ((stack[length - 2] != 0) && (stack[length - 1] == 0))) ? 1 : 0);
                            break;

                        case Operators.VectorMultiplication:

                            stack[length - 2] = stack[length - 2].VMultiplication(stack[length - 1]);
                            break;

                        case Operators.Exponentiation:

                            stack[length - 2] = stack[length - 2].Power(stack[length - 1]);
                            break;

                        // The label is the equality operator text written twice, a compile-time
                        // constant; a term with that text is reported as EmptyOperators rather
                        // than as an unknown operator.
                        case Operators.BooleanEqual + Operators.BooleanEqual:

                            throw new EvaluationException(Errors.EmptyOperators, new Exception(count.ToString()));

                        // Any other two-child operator text falls through to
                        // VariableNotDefinedException.
                        default:

                            ThrowException(term, count);
                            break;
                    }

                    break;

                default:

                    ThrowException(term, count);
                    break;
            }
        }

        /// <summary>
        /// Functions are matched by their text and, for most of them, by their child count; the
        /// first argument always sits at stack[length - ChildCount] and receives the result.
        /// Branches are checked in order, so a name that appears at several arities (El, Xy2pol) is
        /// resolved by which count block it reaches first.
        /// </summary>
        static void PerformFunction(Term term, ref int count, ref TNumber[] stack, ref int length)
        {
            if (term.Text == Functions.Stack)
            {
                // Stack and Augment take any number of arguments: the first stays as the receiver
                // and the remaining ChildCount - 1 entries are copied bottom to top into the
                // array.
                TNumber[] arguments = new TNumber[term.ChildCount - 1];

                int num_arguments = term.ChildCount - 1;

                int k = 0;

                while (num_arguments > 0)
                {
                    // With ChildCount 3, num_arguments runs 2 then 1, so arguments[0] =
                    // stack[length - 2] and arguments[1] = stack[length - 1], keeping their source
                    // order.
                    arguments[k] = stack[length - num_arguments];

                    num_arguments--;

                    k++;
                }

                // The receiver slot length - ChildCount is the slot Calculate will treat as the
                // new top after lowering the height.
                stack[length - term.ChildCount] = stack[length - term.ChildCount].Stack(arguments);
            }

            else if (term.Text == Functions.Augment)
            {
                TNumber[] arguments = new TNumber[term.ChildCount - 1];

                int num_arguments = term.ChildCount - 1;

                int k = 0;

                while (num_arguments > 0)
                {
                    arguments[k] = stack[length - num_arguments];

                    num_arguments--;

                    k++;
                }

                // Same gathering as for Stack; only the TNumber method called differs.
                stack[length - term.ChildCount] = stack[length - term.ChildCount].Augment(arguments);
            }

            else if (term.ChildCount == 1)
            {
                // One-argument functions replace the top entry in place.
                if (term.Text == Functions.Ln)
                {
                    stack[length - 1] = stack[length - 1].Ln();
                }
                else if (term.Text == Functions.Sh)
                {
                    stack[length - 1] = stack[length - 1].SinH();
                }
                else if (term.Text == Functions.Ch)
                {
                    stack[length - 1] = stack[length - 1].CosH();
                }
                else if (term.Text == Functions.Th)
                {
                    stack[length - 1] = stack[length - 1].TanH();
                }
                else if (term.Text == Functions.Cth)
                {
                    stack[length - 1] = stack[length - 1].CotH();
                }
                else if (term.Text == Functions.Sech)
                {
                    // Hyperbolic secant and cosecant have no dedicated method and are computed as
                    // reciprocals of CosH and SinH; the same pattern is used for Sec, Cosec and
                    // Invert.
                    stack[length - 1] = 1.0 / stack[length - 1].CosH();
                }
                else if (term.Text == Functions.CosecH)
                {
                    stack[length - 1] = 1.0 / stack[length - 1].SinH();
                }
                else if (term.Text == Functions.Arsh)
                {
                    stack[length - 1] = stack[length - 1].ASinH();
                }
                else if (term.Text == Functions.Arch)
                {
                    stack[length - 1] = stack[length - 1].ACosH();
                }
                else if (term.Text == Functions.Arth)
                {
                    stack[length - 1] = stack[length - 1].ATanH();
                }
                else if (term.Text == Functions.Arcth)
                {
                    stack[length - 1] = stack[length - 1].ACotH();
                }
                else if (term.Text == Functions.Arcsin)
                {
                    stack[length - 1] = stack[length - 1].ASin();
                }
                else if (term.Text == Functions.Arccos)
                {
                    stack[length - 1] = stack[length - 1].ACos();
                }
                else if (term.Text == Functions.Arctg)
                {
                    stack[length - 1] = stack[length - 1].ATan();
                }
                else if (term.Text == Functions.Arcctg)
                {
                    stack[length - 1] = stack[length - 1].ACot();
                }
                else if (term.Text == Functions.Arcsec)
                {
                    stack[length - 1] = stack[length - 1].ASec();
                }
                else if (term.Text == Functions.Arccosec)
                {
                    stack[length - 1] = stack[length - 1].ACosec();
                }
                else if (term.Text == Functions.Sin)
                {
                    stack[length - 1] = stack[length - 1].Sin();
                }
                else if (term.Text == Functions.Cos)
                {
                    stack[length - 1] = stack[length - 1].Cos();
                }
                else if (term.Text == Functions.Tg)
                {
                    stack[length - 1] = stack[length - 1].Tan();
                }
                else if (term.Text == Functions.Ctg)
                {
                    stack[length - 1] = stack[length - 1].Cot();
                }
                else if (term.Text == Functions.Sec)
                {
                    stack[length - 1] = 1.0 / stack[length - 1].Cos();
                }
                else if (term.Text == Functions.Cosec)
                {
                    stack[length - 1] = 1.0 / stack[length - 1].Sin();
                }

                else if (term.Text == Functions.Lg)
                {
                    // Base-10 logarithm reuses the general Log with a TDouble base of 10.
                    stack[length - 1] = stack[length - 1].Log(new TDouble(10.0));
                }
                else if (term.Text == Functions.Sqrt)
                {
                    // Square root is raised to the exact fraction 1/2 instead of 0.5, so the
                    // exponent is a TFraction rather than a TDouble.
                    stack[length - 1] = stack[length - 1].Power(new TFraction(1.0, 2.0));
                }
                else if (term.Text == Functions.Tr)
                {
                    stack[length - 1] = stack[length - 1].Trace();
                }
                else if (term.Text == Functions.Abs)
                {
                    stack[length - 1] = stack[length - 1].Abs();
                }
                else if (term.Text == Functions.Sign)
                {
                    stack[length - 1] = stack[length - 1].Sign();
                }
                else if (term.Text == Functions.Det)
                {
                    stack[length - 1] = stack[length - 1].Determinant();
                }
                else if (term.Text == Functions.Rank)
                {
                    stack[length - 1] = stack[length - 1].Rank();
                }
                else if (term.Text == Functions.Invert)
                {
                    stack[length - 1] = 1.0 / stack[length - 1];
                }
                else if (term.Text == Functions.Transpose)
                {
                    stack[length - 1] = stack[length - 1].Transpose();
                }
                else if (term.Text == Functions.Arg)
                {
                    stack[length - 1] = stack[length - 1].Arg();
                }
                else if (term.Text == Functions.Rows)
                {
                    stack[length - 1] = stack[length - 1].Rows();
                }
                else if (term.Text == Functions.Cols)
                {
                    stack[length - 1] = stack[length - 1].Cols();
                }
                else if (term.Text == Functions.Re)
                {
                    stack[length - 1] = stack[length - 1].Re();
                }
                else if (term.Text == Functions.Im)
                {
                    stack[length - 1] = stack[length - 1].Im();
                }
                else if (term.Text == Functions.Identity)
                {
                    stack[length - 1] = stack[length - 1].Identity();
                }
                else if (term.Text == Functions.Length)
                {
                    stack[length - 1] = stack[length - 1].Length();
                }
                else if (term.Text == Functions.Trunc)
                {
                    stack[length - 1] = stack[length - 1].Trunc();
                }
                else if (term.Text == Functions.Random)
                {
                    stack[length - 1] = stack[length - 1].Random();
                }
                else if (term.Text == Functions.Xy2pol)
                {
                    stack[length - 1] = stack[length - 1].ToPolar();
                }
                else if (term.Text == Functions.Polyroots)
                {
                    stack[length - 1] = stack[length - 1].PolyRoots();
                }
                else if (term.Text == (Functions.Polyroots
                    + ',' + Symbols.EmptyOperand))
                {
                    // The term text here is the function name followed by a comma and the
                    // empty-operand placeholder, matched as a distinct one-child name rather than
                    // as a two-argument call; it selects PolyRootsByRadicals instead of PolyRoots.
                    stack[length - 1] = stack[length - 1].PolyRootsByRadicals();
                }
                else if (term.Text == Functions.Exp)
                {
                    // e to the power x is computed by raising a TDouble of Math.E to the
                    // argument's inner object, not through a dedicated exponential method.
                    stack[length - 1] = new TDouble(System.Math.E).Pow(stack[length - 1].obj);
                }
                else if (term.Text == Functions.Max)
                {
                    stack[length - 1] = stack[length - 1].Max();
                }
                else if (term.Text == Functions.Min)
                {
                    stack[length - 1] = stack[length - 1].Min();
                }
                else if (term.Text == Functions.Numden)
                {
                    stack[length - 1] = stack[length - 1].Numden();
                }
                else if (term.Text == Functions.Diag)
                {
                    stack[length - 1] = stack[length - 1].Diag();
                }
                else if (term.Text == Functions.NormI)
                {
                    stack[length - 1] = stack[length - 1].NormI();
                }
                else if (term.Text == Functions.Norm1)
                {
                    stack[length - 1] = stack[length - 1].Norm1();
                }
                else if (term.Text == Functions.NormE)
                {
                    stack[length - 1] = stack[length - 1].NormE();
                }
                else if (term.Text == Functions.Sort)
                {
                    stack[length - 1] = stack[length - 1].Sort();
                }
                else if (term.Text == Functions.Reverse)
                {
                    stack[length - 1] = stack[length - 1].Reverse();
                }

                else stack[length - 1] = ThrowException_Expression(term, count);
            }

            else if (term.ChildCount == 2)
            {
                if (term.Text == Functions.Log)
                {
                    // For two-argument functions the left argument is at length - 2 and receives
                    // the result; for Log the top entry is passed by its inner object.
                    stack[length - 2] = stack[length - 2].Log(stack[length - 1].obj);
                }
                else if (term.Text == Functions.Perc)
                {
                    // Percentage: the left value times the right value over 100, so 200 and 15
                    // give 30.
                    stack[length - 2] = stack[length - 2] * stack[length - 1] / 100.0;
                }
                else if (term.Text == Functions.Nthroot)
                {
                    // The n-th root is a power with exponent 1/n: 8 and 3 give 8 raised to 1/3.
                    stack[length - 2] = stack[length - 2].Power(1.0 / stack[length - 1]);
                }
                else if (term.Text == Functions.El)
                {
                    // Index arguments are converted with Convert.ToInt32 on their double value,
                    // which rounds to the nearest integer and sends exact halves to the even
                    // neighbour (2.5 becomes 2).
                    stack[length - 2] = stack[length - 2].Element(Convert.ToInt32(stack[length - 1].obj.ToDouble()));
                }
                else if (term.Text == Functions.Row)
                {
                    stack[length - 2] = stack[length - 2].Row(Convert.ToInt32(stack[length - 1].obj.ToDouble()));
                }
                else if (term.Text == Functions.Col)
                {
                    stack[length - 2] = stack[length - 2].Col(Convert.ToInt32(stack[length - 1].obj.ToDouble()));
                }
                else if (term.Text == Functions.Matrix)
                {
                    stack[length - 2] = stack[length - 2].Matrix(stack[length - 1]);
                }
                else if (term.Text == Functions.Xy2pol)
                {
                    stack[length - 2] = stack[length - 2].ToPolar(stack[length - 1]);
                }
                else if (term.Text == Functions.Pol2xy)
                {
                    stack[length - 2] = stack[length - 2].FromPolar(stack[length - 1]);
                }
                else if (term.Text == Functions.Mod)
                {
                    stack[length - 2] = stack[length - 2].Mod(stack[length - 1]);
                }
                else if (term.Text == Functions.Round)
                {
                    stack[length - 2] = stack[length - 2].Round(stack[length - 1]);
                }
                else if (term.Text == Functions.RSort)
                {
                    stack[length - 2] = stack[length - 2].RSort(stack[length - 1]);
                }
                else if (term.Text == Functions.CSort)
                {
                    stack[length - 2] = stack[length - 2].CSort(stack[length - 1]);
                }
                else if (term.Text == Functions.FFT
                    + ',' + Symbols.EmptyOperand)
                {
                    // Like the radical roots case, the term text is the name plus a comma and the
                    // empty-operand placeholder, here with two children.
                    stack[length - 2] = stack[length - 2].FFT(stack[length - 1]);
                }

                else stack[length - 2] = ThrowException_Expression(term, count);
            }

            else if (term.Text == Functions.Vminor)
                stack[length - 3] = stack[length - 3].VMinor(Convert.ToInt32(stack[length - 2].obj.ToDouble()),
                    Convert.ToInt32(stack[length - 1].obj.ToDouble()));

            else if (term.Text == Functions.Minor)
                stack[length - 3] = stack[length - 3].Minor(Convert.ToInt32(stack[length - 2].obj.ToDouble()),
                    Convert.ToInt32(stack[length - 1].obj.ToDouble()));

            else if (term.Text == Functions.Alg)
                stack[length - 3] = stack[length - 3].Cofactor(Convert.ToInt32(stack[length - 2].obj.ToDouble()),
                    Convert.ToInt32(stack[length - 1].obj.ToDouble()));

            else if (term.Text == Functions.El)
                stack[length - 3] = stack[length - 3].Element(Convert.ToInt32(stack[length - 2].obj.ToDouble()),
                    Convert.ToInt32(stack[length - 1].obj.ToDouble()));

            else if ((term.Text == Functions.Submatrix)
                && (term.ChildCount == 5))
                stack[length - 5] = stack[length - 5].Submatrix(Convert.ToInt32(stack[length - 4].obj.ToDouble()),
                    Convert.ToInt32(stack[length - 3].obj.ToDouble()),
                    Convert.ToInt32(stack[length - 2].obj.ToDouble()),
                    Convert.ToInt32(stack[length - 1].obj.ToDouble()));

        else if ((term.Text == Functions.Mat)
          && (term.ChildCount > 2)
              && (term.ChildCount == Convert.ToInt32(stack[length - 2].obj.ToDouble()
                  * stack[length - 1].obj.ToDouble()) + 2))
        {
            // Mat: the last two entries give the row count n and column count m, and the branch is
            // entered only when ChildCount equals n * m + 2, so 2 by 3 needs eight children.
            // Otherwise it falls through to the later branches and, if none match, to
            // FunctionNotDefined.
            int n = Convert.ToInt32(stack[length - 2].obj.ToDouble());
            int m = Convert.ToInt32(stack[length - 1].obj.ToDouble());

            // Element values are the n * m entries that sit below n and m on the stack.
            TNumber[,] matrix_submatrix = new TNumber[n, m];

            for (int j = 0; j < m; j++)
            {
                for (int i = 0; i < n; i++)
                {
                    // Entries are read row by row: element (i, j) comes from offset i * m + j
                    // above the base slot length - (n * m + 2). For n = 2, m = 3, element (1, 0)
                    // is the fourth entry.
                    int _k = i * m + j + length - (n * m + 2);

                    matrix_submatrix[i, j] = stack[_k];
                }
            }

            // stack[length] is the free slot just above the current top; it is always inside the
            // array because the height before any term never exceeds that term's index.
            stack[length] = new TMatrix(matrix_submatrix);

            // The finished matrix is copied into the lowest argument slot, where Calculate expects
            // the function's result.
            stack[length - (n * m + 2)] = stack[length];
        }
        else if ((term.Text == Functions.Sys)
          && (term.ChildCount > 2)
              && (term.ChildCount == Convert.ToInt32(stack[length - 2].obj.ToDouble()) + 2))
        {
            // Sys: the branch is entered when ChildCount is n + 2 with n taken from the second
            // entry from the top. When n times the top entry equals 1 nothing is written, and the
            // single element already in slot length - 3 stays as the result.
            if ((stack[length - 1].obj.ToDouble() * stack[length - 2].obj.ToDouble()) != 1)
            {
                // First pass counts the flattened size: each entry that is a TSystem contributes
                // all its entries and any other value contributes one, so {a, {b, c}} gives 3.
                int n = Convert.ToInt32(stack[length - 2].obj.ToDouble());

                int num = 0;

                int j = 0;

                for (int i = 0; i < n; i++)
                {
                    if (stack[i + length - (n + 2)].obj is TSystem)
                    {
                        TSystem _system = ((TSystem)stack[i + length - (n + 2)].obj);

                        for (int k = 0; k < _system.matrix.Length; k++) num++;
                    }
                    else num++;
                }

                TSystem system = new TSystem(new TNumber[num]);

                // Second pass copies in the same order, splicing nested systems in place; j is the
                // shared write cursor across both kinds of entry.
                for (int i = 0; i < n; i++)
                {
                    if (stack[i + length - (n + 2)].obj is TSystem)
                    {
                        TSystem _system = ((TSystem)stack[i + length - (n + 2)].obj);

                        for (int k = 0; k < _system.matrix.Length; k++) system.matrix[j++] = _system.matrix[k];
                    }
                    else system.matrix[j++] = stack[i + length - (n + 2)];
                }

                // As with Mat, the scratch slot above the top holds the result before it is moved
                // to the lowest argument slot length - (n + 2).
                stack[length] = system;

                stack[length - (n + 2)] = stack[length];
            }
        }
        else if (term.Text == Functions.Linterp)
            stack[length - 3] = stack[length - 3].Linterp(stack[length - 2].obj, stack[length - 1].obj);

        else if (term.Text == Functions.Cinterp)
            stack[length - 3] = stack[length - 3].Cinterp(stack[length - 2].obj, stack[length - 1].obj);

        else if (term.Text == Functions.Ainterp)
            stack[length - 3] = stack[length - 3].Ainterp(stack[length - 2].obj, stack[length - 1].obj);

        else stack[length - term.ChildCount] = ThrowException_Expression(term, count);
        }

        #endregion "Methods"

        #region IPluginMathNumericEvaluation

        /// <summary>
        /// Cache of the loaded plugins that implement IPluginMathNumericEvaluation; filled on first
        /// access and then reused by every Calculate call.
        /// </summary>
        private static List<PluginInfo> evaluationPlugins;
        private static List<PluginInfo> EvaluationPlugins
        {
            get
            {
                // Built only once, so plugins added to GlobalParams.Plugins after the first
                // evaluation do not appear here; the Enabled flag, by contrast, is checked on
                // every term.
                if (evaluationPlugins == null)
                {
                    evaluationPlugins = new List<PluginInfo>(GlobalParams.Plugins.Count);
                    foreach (PluginInfo info in GlobalParams.Plugins)
                        if (info.Plugin is IPluginMathNumericEvaluation)
                            evaluationPlugins.Add(info);
                }
                return evaluationPlugins;
            }
        }

        #endregion

        /// <summary>
        /// Evaluates postfix terms in one pass and returns the single remaining stack entry. Trace
        /// for 2 3 +: 2 goes to slot 0 and the height becomes 1, 3 goes to slot 1 and the height
        /// becomes 2, then the two-child + writes 5 into slot 0 and the height drops to 1.
        /// </summary>
        public static TNumber Calculate(Term[] value, ActionContext store)
        {
            if (GlobalParams.Debug)
                GlobalParams.AppendToLog("src value " + Converter.ToStringStandard(value), "Expression.Calculate");

            // One slot per term suffices because each term adds at most one entry to the stack.
            TNumber[] stack = new TNumber[value.Length];

            string obj_value;

            // After each term the height is lowered by ChildCount - 1: an operand with no children
            // raises it by one, and a term with k children removes k entries and leaves one
            // result. A continue inside the body still runs this update.
            for (int count = 0, length = 0; count < value.Length; length -= value[count].ChildCount - 1, count++)
            {
                // Plugins get first chance at every term, including operands and built-in
                // operators, so an enabled plugin can override the built-in behaviour.
                bool performed = false;
                #region IPluginMathNumericEvaluation
                foreach (var info in EvaluationPlugins)
                {
                    // Disabled plugins stay in the cached list and are skipped here.
                    if (!info.Enabled) continue;
                    var plugin = ((IPluginMathNumericEvaluation)info.Plugin);
                    TNumber result = null;
                    // The plugin receives a copy of the term's arguments in stack order, with the
                    // bottom one first; for a term with no children the array is empty.
                    var args = new TNumber[value[count].ChildCount];
                    for (int i = 0, n = args.Length; i < n; i++)
                        args[i] = stack[length - n + i];
                    if (plugin.NumericEvaluation(value[count], args, ref result))
                    {
                        // An accepted result goes into the same slot a built-in operation would
                        // use, so the height update in the loop header stays correct.
                        stack[length - value[count].ChildCount] = result;
                        // Records that this evaluation depended on the plugin; the first plugin
                        // that handles the term wins and the rest are not asked.
                        store.AddDependence(info.Info);
                        performed = true;
                        break;
                    }
                }
                #endregion
                // The built-in evaluation runs only when no plugin returned true for the term.
                if (!performed)
                {
                switch (value[count].Type)
                {
                    #region A term

                    case TermType.Operand:

                        // A leading minus on the operand text marks a signed constant; only the
                        // first character is tested.
                        bool term_minus = (value[count].Text[0] == Operators.Substraction[0]);

                        // TrimStart removes every leading minus, so any number of them gives the
                        // same value as one.
                        obj_value = value[count].Text.
                            TrimStart('-');

                        // Infinity gets its sign from the leading minus and skips parsing.
                        if (obj_value == Symbols.Infinity)
                        {
                            stack[length] = new TInfinity(term_minus ? InfType.infNeg : InfType.infPos);

                            // Continue skips the per-term debug log but still runs the loop's
                            // height update.
                            continue;
                        }
                        else
                        {
                            #region Const

                            // Named constants are swapped for their stored value text, which then
                            // falls past the non-number check and is parsed like any other
                            // literal, sign included.
                            if (obj_value == Functions.Pi)
                            {
                                obj_value = Functions.PiValue;
                            }

                            else if (obj_value == Functions.Eu)
                            {
                                obj_value = Functions.EuValue;
                            }

                            #endregion

                            #region A double

                            else if (!MathMethods.IsNumber(obj_value))
                            {
                                // The empty-operand placeholder reported as a missing element
                                // rather than as an unknown name.
                                if (obj_value == Symbols.EmptyOperand)
                                    throw new EvaluationException(Errors.EmptyElements, new Exception(count.ToString()));

                                // Texts of two characters or more that are wrapped in single
                                // quotes, or that begin with a double quote, are kept as string
                                // values inside a TDouble.
                                if (obj_value.Length >= 2)
                                {
                                    if ((obj_value.StartsWith("'") && obj_value.EndsWith("'"))
                                        || (obj_value.StartsWith("\"")))
                                    {
                                        stack[length] = new TDouble(obj_value);

                                        continue;
                                    }
                                }

                                // Any other non-numeric text is reported as a variable that is not
                                // defined.
                                stack[length] = ThrowException_Object(value[count], count);

                                continue;
                            }

                            #endregion

                            #region A complex

                            if (obj_value == Functions.I)
                            {
                                stack[length] = new TComplex(0.0, (term_minus ? -1.0 : 1.0));
                            }

                            #endregion

                            #region A number

                            else
                            {
                                // The configured decimal symbol is replaced by the standard one
                                // and parsed with the invariant culture, so the result does not
                                // depend on the current thread culture.
                                double value_double = double.Parse(obj_value.Replace(
                                    GlobalParams.DecimalSymbol, GlobalParams.DecimalSymbolStandard),
                                        System.Globalization.CultureInfo.InvariantCulture);

                                // Unless the context asks for decimal output, the literal is
                                // turned into a fraction: SimplifyDecimal writes the numerator and
                                // denominator straight into the new TFraction's fields.
                                if (store.FractionsTypeNumeric != FractionsType.Decimal)
                                {
                                    var tfrac = new TFraction();

                                    TFraction.SimplifyDecimal(term_minus ? -value_double : value_double, out tfrac.num, out tfrac.denominator);

                                    stack[length] = tfrac;
                                }
                                else
                                {
                                    // In decimal mode the parsed double is pushed unchanged apart
                                    // from the sign.
                                    stack[length] = new TDouble(term_minus ? -value_double : value_double);
                                }
                            }

                            #endregion
                        }

                        break;

                    #endregion

                    #region Math operator

                    case TermType.Operator:

                        // The stack array and height are passed by reference, but the operator
                        // methods only overwrite entries; the height is changed by the loop
                        // header.
                        PerformOperator(value[count], ref count, ref stack, ref length);

                        break;

                    #endregion

                    #region Math function

                    case TermType.Function:

                        // Functions follow the same contract as operators: the result goes to the
                        // lowest argument slot.
                        PerformFunction(value[count], ref count, ref stack, ref length);

                        break;

                        #endregion
                }

                // Logs the slot that now holds this term's result, which is length - ChildCount
                // because the height has not yet been updated.
                if (GlobalParams.Debug)
                    GlobalParams.AppendToLog("term " + value[count] + " value " + stack[length - value[count].ChildCount].obj, "Expression.Calculate");
                }
            }

            // With an empty term array the stack has no slot 0, so indexing it here (or at the
            // return) throws IndexOutOfRangeException.
            if (GlobalParams.Debug)
                GlobalParams.AppendToLog("result value " + stack[0].obj, "Expression.Calculate");

            // Slot 0 is the bottom of the stack; for a well-formed postfix expression it holds the
            // only remaining value.
            return stack[0];
        }

    }
}
