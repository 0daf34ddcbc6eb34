using System;

using TalviMex.Manager;
using TalviMex.Math.Numeric;

namespace SpecialFunctions
{
	/// <summary>
	/// The plug-in: Numeric.Expression.Calculate asks it first for every term, and it hands the
	/// functions of Approximations (integral, root, sum, product, if, gamma, range, diff, for, while)
	/// to them. Calculate has evaluated the arguments already, so each one goes back as its terms.
	/// </summary>
	public class Implementer : IPluginMathNumericEvaluation
	{
		AssemblyInfo[] dependences = new AssemblyInfo[0];
		TermInfo[] termsHandled;

		AssemblyInfo[] IPlugin.Dependences
		{
			get { return dependences; }
		}

		void IPlugin.Initialize()
		{
		}

		TermInfo[] IPluginHandleEvaluation.TermsHandled
		{
			get
			{
				if (termsHandled == null)
				{
					string[] d = GlobalParams.StringsFunctionsDescription;
					termsHandled = new TermInfo[] {
						new TermInfo(Functions.Integral, TermType.Function, d[63], FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.Expression), new ArgumentInfo(ArgumentSections.Variable), new ArgumentInfo(ArgumentSections.RealNumber), new ArgumentInfo(ArgumentSections.RealNumber)),
						new TermInfo(Functions.Solve, TermType.Function, d[47], FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.Expression), new ArgumentInfo(ArgumentSections.Variable)),
						new TermInfo(Functions.Sum, TermType.Function, d[21], FunctionSections.Common, true, new ArgumentInfo(ArgumentSections.Expression), new ArgumentInfo(ArgumentSections.Variable), new ArgumentInfo(ArgumentSections.RealNumber), new ArgumentInfo(ArgumentSections.RealNumber)),
						new TermInfo(Functions.Prod, TermType.Function, d[22], FunctionSections.Common, true, new ArgumentInfo(ArgumentSections.Expression), new ArgumentInfo(ArgumentSections.Variable), new ArgumentInfo(ArgumentSections.RealNumber), new ArgumentInfo(ArgumentSections.RealNumber)),
						new TermInfo(Functions.If, TermType.Function, string.Empty, FunctionSections.Programming, true, new ArgumentInfo(ArgumentSections.Condition), new ArgumentInfo(ArgumentSections.Expression), new ArgumentInfo(ArgumentSections.Expression)),
						new TermInfo(Functions.Gamma, TermType.Function, d[10], FunctionSections.ComplexNumbers, true, new ArgumentInfo(ArgumentSections.ComplexNumber)),
						new TermInfo(Functions.Range, TermType.Function, string.Empty, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.RealNumber), new ArgumentInfo(ArgumentSections.RealNumber)),
						new TermInfo(Functions.Diff, TermType.Function, d[56], FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.Expression), new ArgumentInfo(ArgumentSections.Variable)),
						new TermInfo(Functions.For, TermType.Function, string.Empty, FunctionSections.Programming, true, new ArgumentInfo(ArgumentSections.Variable), new ArgumentInfo(ArgumentSections.Matrix), new ArgumentInfo(ArgumentSections.Action)),
						new TermInfo(Functions.While, TermType.Function, string.Empty, FunctionSections.Programming, true, new ArgumentInfo(ArgumentSections.Condition), new ArgumentInfo(ArgumentSections.Action))
					};
				}
				return termsHandled;
			}
		}

		public bool NumericEvaluation(Term value, TNumber[] args, ref TNumber result)
		{
			if (value.Type != TermType.Function)
				return false;
			Store store = new Store();
			Term[][] a = new Term[args.Length][];
			string name = value.Text;
			int n = args.Length;
			bool handled = (name == Functions.Int || name == Functions.Integral || name == Functions.Sum || name == Functions.Prod || name == Functions.Product) && n == 4
				|| (name == Functions.Solve && (n == 2 || n == 4)) || (name == Functions.If && n == 3) || (name == Functions.Gamma && n == 1)
				|| (name == Functions.Range && (n == 2 || n == 3)) || (name == Functions.Diff && (n == 2 || n == 3))
				|| (name == Functions.For && (n == 3 || n == 4)) || (name == Functions.While && n == 2);
			if (!handled)
				return false;
			for (int i = 0; i < n; i++)
				a[i] = args[i].obj.ToTerms();
			if (name == Functions.Int || name == Functions.Integral)
				result = Approximations.NumericIntegration(a[0], a[1], a[2], a[3], store);
			else if (name == Functions.Solve)
				result = n == 2 ? Approximations.NumericSolve(a[0], a[1], store) : Approximations.NumericSolve(a[0], a[1], a[2], a[3], store);
			else if (name == Functions.Sum || name == Functions.Prod || name == Functions.Product)
				result = TalviMex.Math.Numeric.Expression.Calculate(Approximations.SymbolIteration(a[0], a[1], a[2], a[3], name == Functions.Sum, store), store);
			else if (name == Functions.If)
				result = TalviMex.Math.Numeric.Expression.Calculate(Approximations.IfFunction(a[0], a[1], a[2], store), store);
			else if (name == Functions.Gamma)
				result = Approximations.GammaFunction(a[0], store);
			else if (name == Functions.Range)
				result = TalviMex.Math.Numeric.Expression.Calculate(Approximations.Range(a[0], a[1], n == 3 ? a[2] : null, store), store);
			else if (name == Functions.Diff)
				result = TalviMex.Math.Numeric.Expression.Calculate(Approximations.Differentiate(a, store), store);
			else
			{
				if (name == Functions.While)
					Approximations.WhileIteration(a[0], a[1], ref store);
				else if (n == 3)
					Approximations.ForIteration(a[0], a[1], a[2], ref store);
				else
					Approximations.ForIteration(a[0], a[1], a[2], a[3], ref store);
				result = args[n - 1];
			}
			return true;
		}

		public void Dispose()
		{
		}
	}
}
