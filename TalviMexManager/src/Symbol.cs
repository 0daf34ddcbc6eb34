namespace TalviMex.Manager
{
    /// <summary>
    /// This struct represents native symbol names
    /// </summary>
    public struct Symbol
    {
        /// <summary>
        /// The empty operand
        /// </summary>
        public const string EmptyOperand = "#";

        /// <summary>
        /// The infinity
        /// </summary>
        public const string Infinity = "∞";
    }
}
