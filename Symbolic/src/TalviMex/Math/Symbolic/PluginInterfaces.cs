using System;
using TalviMex.Manager;

namespace TalviMex.Math.Symbolic
{
    /// <summary>
    /// Kind of brackets that wrap MItem.
    /// </summary>
    public enum MItemBrackets
    {
        /// <summary>
        /// None of brackets wraps MItem.
        /// </summary>
        None,
        /// <summary>
        /// MItem has invisible (that can be skipped) brackets.
        /// </summary>
        Invisible,
        /// <summary>
        /// MItem has visible (that cannot be skipped) brackets.
        /// </summary>
        Visible
    }

    public interface IPluginMathSymbolicEvaluation : IPlugin, IPluginHandleEvaluation, IDisposable
    {
        /// <summary>
        ///   Symbolically evaluates incoming value. You must check incoming value by self, 
        ///   and if in some case it is not suitable for representation in particular
        ///   symbolic support, you must not return true, because Manager is expecting
        ///   consistent behavior.
        /// </summary>
        /// <param name="value">Value that must be symbolically evaluated.</param>
        /// <param name="result">Receiver of symbolically evaluated value.</param>        
        bool SymbolicEvaluation(MItem value, ref MItem result);
    }
}
