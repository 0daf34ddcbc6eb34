/*
 * Declares the plugin contract for evaluating a term numerically over TNumber arguments, plus the
 * InfType enum with values infNeg, val and infPos.
 */
using System;

using TalviMex.Manager;

namespace TalviMex.Math.Numeric
{
    // esternalizzazione chiamate valutazione da plugin implementante
    public interface IPluginMathNumericEvaluation : IPlugin, IPluginHandleEvaluation, IDisposable
    {
        bool NumericEvaluation(Term value, TNumber[] args, ref TNumber result);
    }

    public enum InfType
    {
        infNeg = 0,
        val = 1,
        infPos = 2
    }
}
