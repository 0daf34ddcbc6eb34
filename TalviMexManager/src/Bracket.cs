namespace TalviMex.Manager
{
    /// <summary>
    /// This struct represents bracket symbols
    /// </summary>
    public struct Bracket
    {
        /// <summary>
        /// Gets left visible bracket
        /// </summary>
        public const string LeftVisible = "(";

        /// <summary>
        /// Gets right visible bracket
        /// </summary>
        public const string RightVisible = ")";

        /// <summary>
        /// Gets left invisible bracket
        /// </summary>
        public const string LeftInvisible = "{";

        /// <summary>
        /// Gets right invisible bracket
        /// </summary>
        public const string RightInvisible = "}";
    }
}
