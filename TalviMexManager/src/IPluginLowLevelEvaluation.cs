namespace TalviMex.Manager
{
    /// <summary>
    /// Plugin interface: run function pre-evaluation - BEGIN and END and
    /// evaluation of parts of expressions - ExpressionEvaluation core function
    /// </summary>
    public interface IPluginLowLevelEvaluation : IPluginHandleEvaluation
    {
        /// <summary>
        /// Expression evaluation standart processing
        /// </summary>
        /// <param name="root">term to evaluate</param>
        /// <param name="args">arguments of function</param>
        /// <param name="store">local store definitinos</param>
        /// <param name="result">result</param>
        /// <returns>true - handled, false - delegate</returns>
        bool ExpressionEvaluation(Term root, Term[][] args, ref Store store, ref Term[] result);
    }
}
