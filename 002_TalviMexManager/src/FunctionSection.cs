using System;

namespace TalviMex.Manager
{
	/// <summary>
	/// Determines function's sections
	/// </summary>
	[Flags]
	public enum FunctionSection
	{
		/// <summary>
		/// Unknown
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Matrices and vectors
		/// </summary>
		MatricesAndVectors = 1,
		/// <summary>
		/// Complex numbers
		/// </summary>
		ComplexNumbers = 2,
		/// <summary>
		/// Trigonometric
		/// </summary>
		Trigonometric = 4,
		/// <summary>
		/// Hyperbolic
		/// </summary>
		Hyperbolic = 8,
		/// <summary>
		/// Programming
		/// </summary>
		Programming = 16,
		/// <summary>
		/// Strings
		/// </summary>
		Strings = 32,
		/// <summary>
		/// Files
		/// </summary>
		Files = 64,
		/// <summary>
		/// Sections of the handheld function list (006 Functions)
		/// </summary>
		Operators = 128, Constants = 256, Functions = 512, BooleanExpressions = 1024, Vectors = 2048, MatrixAlgebra = 4096, UserDefined = 8192,
	}
}
