namespace TalviMex.Manager
{
    /// <summary>
    /// The angles' type in trigonometric calculation
    /// </summary>
    public enum AnglesType : int
    {
		/// <summary>
		/// Radians
		/// </summary>
		Rad,

		/// <summary>
		/// Degrees
		/// </summary>
		Deg
    }
}
