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
		/// Operators (handheld function list)
		/// </summary>
		Operators = 128,
		/// <summary>
		/// Constants (handheld function list)
		/// </summary>
		Constants = 256,
		/// <summary>
		/// Functions (handheld function list)
		/// </summary>
		Functions = 512,
		/// <summary>
		/// Boolean expressions (handheld function list)
		/// </summary>
		BooleanExpressions = 1024,
		/// <summary>
		/// Vectors (handheld function list)
		/// </summary>
		Vectors = 2048,
		/// <summary>
		/// Matrix algebra (handheld function list)
		/// </summary>
		MatrixAlgebra = 4096,
		/// <summary>
		/// User-defined (handheld function list)
		/// </summary>
		UserDefined = 8192,
	}
}
