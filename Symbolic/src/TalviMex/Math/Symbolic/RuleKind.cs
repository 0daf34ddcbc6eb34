namespace TalviMex.Math.Symbolic {
    /// <summary>
    /// Direction in which a BasicRules rule is applied: Decompose uses it replacement to pattern,
    /// Compose pattern to replacement, Both in either pass.
    /// </summary>
    public enum RuleKind {
        Both,
        Decompose,
        Compose
    }
}
