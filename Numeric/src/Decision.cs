using System.Collections.Generic;
using TalviMex.Manager;
using TalviMex.Math.Numeric;
using TalviMex.Math.Symbolic;

namespace TalviMex.Math
{
    /// <summary>
    /// The door through which the worksheet and the plug-ins evaluate. Each method takes the postfix
    /// terms of one expression (root last) and the Store of the definitions above it. A definition
    /// "name ← answer" or "name(variables) ← answer" is put into the store, and its answer is what
    /// gets evaluated. NumericCalculation returns the value as a TNumber (Numeric.Expression.Calculate);
    /// SymbolicCalculation returns the simplified expression as postfix terms (Symbolic.Expression.SimplifyEx).
    /// Both first hand the functions that low-level plug-ins handle to them.
    /// </summary>
    public static class Decision
    {
        /// <summary>
        /// Stores a definition and returns its answer; otherwise returns the terms with every defined
        /// variable and user function replaced by its definition from the store.
        /// </summary>
        public static Term[] Preprocessing(Term[] value, ref Store store)
        {
            Term root = value[value.Length - 1];
            if (root.Type == TermType.Operator && root.ChildCount == 2 && (root.Text == Operators.Definition || root.Text == Operators.DefinitionOld))
            {
                Term[][] parts = TalviMex.Manager.Expression.Split(value, value.Length - 1);
                Term[][] arguments;
                Term[] variables;
                if (TalviMex.Manager.Expression.CheckDefinition(parts[0], out arguments, out variables) != variables.Length)
                    throw new EvaluationException(Errors.WrongArguments);
                Term[] answer = variables.Length == 0 ? Preprocessing(parts[1], ref store) : parts[1];
                store.AddDefinition(parts[0][parts[0].Length - 1].Text, answer, variables.Length == 0 ? null : variables);
                return answer;
            }
            List<Term> result = new List<Term>(value.Length);
            foreach (Term term in value)
            {
                int index;
                if ((term.Type == TermType.Operand || term.Type == TermType.Function) && store.Contains(term, out index) && !store[index].IsTerminator)
                {
                    Definition definition = store[index];
                    if (!definition.IsFunction)
                    {
                        result.AddRange(definition.Answer);
                        continue;
                    }
                    // A user function: its variables in the answer take the argument terms before it.
                    result.Add(term);
                    Term[][] args = TalviMex.Manager.Expression.Split(result.ToArray(), result.Count - 1);
                    int length = 1;
                    foreach (Term[] arg in args)
                        length += arg.Length;
                    result.RemoveRange(result.Count - length, length);
                    List<Term> body = new List<Term>();
                    foreach (Term t in definition.Answer)
                    {
                        int v = System.Array.FindIndex(definition.Variables, x => x.Text == t.Text && t.Type == TermType.Operand);
                        if (v < 0)
                            body.Add(new Term(t));
                        else
                            body.AddRange(args[v]);
                    }
                    result.AddRange(Preprocessing(body.ToArray(), ref store));
                    continue;
                }
                result.Add(new Term(term));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Asks the enabled IPluginLowLevelEvaluation plug-ins for each function term, from the root down,
        /// with its argument terms unevaluated and the store; a handled function and its arguments give
        /// way to the result terms.
        /// </summary>
        private static Term[] LowLevelEvaluation(Term[] value, ref Store store)
        {
            List<Term> terms = new List<Term>(value);
            for (int i = terms.Count - 1; i >= 0; i--)
                foreach (PluginInfo info in GlobalParams.Plugins)
                {
                    IPluginLowLevelEvaluation plugin = info.Plugin as IPluginLowLevelEvaluation;
                    if (!info.Enabled || plugin == null || terms[i].Type != TermType.Function)
                        continue;
                    Term[] result = null;
                    Term[][] args = TalviMex.Manager.Expression.Split(terms.ToArray(), i);
                    if (!plugin.ExpressionEvaluation(terms[i], args, ref store, ref result))
                        continue;
                    int length = 1;
                    foreach (Term[] arg in args)
                        length += arg.Length;
                    i -= length - 1;
                    terms.RemoveRange(i, length);
                    terms.InsertRange(i, result);
                    store.AddDependence(info.Info);
                    break;
                }
            return terms.ToArray();
        }

        /// <summary>
        /// Evaluates numerically: takes postfix terms and the store, returns the value (a TMatrix,
        /// TSystem, ... wrapped in the TNumber).
        /// </summary>
        public static TNumber NumericCalculation(Term[] value, ref Store store)
        {
            Term[] terms = Preprocessing(LowLevelEvaluation(value, ref store), ref store);
            store.FractionsTypeNumeric = GlobalParams.FractionsTypeNumeric;
            return TalviMex.Math.Numeric.Expression.Calculate(terms, store);
        }

        /// <summary>
        /// Evaluates symbolically: takes postfix terms and the store, returns the simplified
        /// expression as postfix terms.
        /// </summary>
        public static Term[] SymbolicCalculation(Term[] value, ref Store store)
        {
            Term[] terms = Preprocessing(LowLevelEvaluation(value, ref store), ref store);
            MItem item = TalviMex.Math.Symbolic.Converter.ToMItem(terms);
            return TalviMex.Math.Symbolic.Expression.SimplifyEx(item, store).ToTerms();
        }
    }
}
