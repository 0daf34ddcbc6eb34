namespace TalviMex.Math.Symbolic {
    /// <summary>
    /// Direction in which a BasicRules rule is applied: Decompose uses it from replacement to pattern,
    /// Compose from pattern to replacement, Both in either pass.
    /// </summary>
    public enum RuleKind {
        Both,
        Decompose,
        Compose
    }
}
