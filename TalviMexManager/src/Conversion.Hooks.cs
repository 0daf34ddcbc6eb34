#region Using directives

using System;

#endregion

namespace TalviMex.Manager
{
	/// <summary>
	/// Factory hooks of <see cref="Conversion{T}"/>: each converter creates its own elements.
	/// </summary>
	public abstract partial class Conversion<T>
	{
		/// <summary>
		/// Creates an operand element.
		/// </summary>
		protected abstract T CreateOperand(ref string value);
		/// <summary>
		/// Creates an operator element with <paramref name="child"/> arguments.
		/// </summary>
		protected abstract T CreateOperator(ref string value, int child);
		/// <summary>
		/// Creates a function element.
		/// </summary>
		protected abstract T CreateFunction(ref string value);
		/// <summary>
		/// Creates a bracket element.
		/// </summary>
		protected abstract T CreateBracket(ref string value);
		/// <summary>
		/// Moves an element popped from the operator stack into the result.
		/// </summary>
		protected abstract void PushFromStack(T last);
		/// <summary>
		/// Called before <paramref name="last"/> leaves the operator stack; <paramref name="prev"/> is the new top.
		/// </summary>
		/// <returns>The priority of <paramref name="prev"/>.</returns>
		protected abstract int PushFromStack(T last, T prev);
	}
}
