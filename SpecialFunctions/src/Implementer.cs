using System;
using System.Linq;

using TalviMex.Manager;
using TalviMex.Math.Numeric;
using TalviMex.Math.Symbolic;

namespace SpecialFunctions
{
	/// <summary>
	/// The plug-in: Decision asks it first for every function term, with the argument terms unevaluated
	/// and the caller's store, and it hands the functions of Approximations (integral, root, sum, product,
	/// if, range, diff, for, while) to them. Numeric.Expression.Calculate asks it for the terms that reach
	/// it (gamma, which is only numeric; functions put in from definitions or by plots) with the arguments
	/// evaluated already, so each one goes back as its terms.
	/// </summary>
	public class Implementer : IPluginMathNumericEvaluation, IPluginLowLevelEvaluation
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

		public bool ExpressionEvaluation(Term root, Term[][] a, ref Store store, ref Term[] result)
		{
			string name = root.Text;
			int n = a.Length;
			bool handled = (name == Functions.Int || name == Functions.Integral || name == Functions.Sum || name == Functions.Prod || name == Functions.Product) && n == 4
				|| (name == Functions.Solve && (n == 2 || n == 4)) || (name == Functions.If && n == 3)
				|| (name == Functions.Range && (n == 2 || n == 3)) || (name == Functions.Diff && (n == 2 || n == 3))
				|| (name == Functions.For && (n == 3 || n == 4)) || (name == Functions.While && n == 2);
			if (root.Type != TermType.Function || !handled)
				return false;
			if (name == Functions.Int || name == Functions.Integral)
				result = Approximations.NumericIntegration(a[0], a[1], a[2], a[3], store).obj.ToTerms();
			else if (name == Functions.Solve && a[0][a[0].Length - 1].Text == Functions.Mat)
				result = NewtonSolve(a, ref store);
			else if (name == Functions.Solve)
				result = (n == 2 ? Approximations.NumericSolve(a[0], a[1], store) : Approximations.NumericSolve(a[0], a[1], a[2], a[3], store)).obj.ToTerms();
			else if (name == Functions.Sum || name == Functions.Prod || name == Functions.Product)
				result = Approximations.SymbolIteration(a[0], a[1], a[2], a[3], name == Functions.Sum, store);
			else if (name == Functions.If)
				result = Approximations.IfFunction(a[0], a[1], a[2], store);
			else if (name == Functions.Range)
				result = Approximations.Range(a[0], a[1], n == 3 ? a[2] : null, store);
			else if (name == Functions.Diff)
				result = Approximations.Differentiate(a, store);
			else
			{
				Term[] last = a[n - 1];
				if (name == Functions.While)
					Approximations.WhileIteration(a[0], a[1], ref store);
				else if (n == 3)
					Approximations.ForIteration(a[0], a[1], a[2], ref store);
				else
					Approximations.ForIteration(a[0], a[1], a[2], a[3], ref store);
				// The value is the last argument's; a definition there is not made again: its name is read.
				string op = last[last.Length - 1].Text;
				result = op == Operators.Definition || op == Operators.DefinitionOld ? TalviMex.Manager.Expression.Split(last, last.Length - 1)[0] : last;
			}
			return true;
		}

		/// <summary>
		/// Solves a vector of equations for a vector of variables by Newton steps x - J(x)^-1 F(x) from
		/// 1 each, until every step is below the decimal places shown.
		/// </summary>
		static Term[] NewtonSolve(Term[][] a, ref Store store)
		{
			MMatrix equations;
			MItem[] variables;
			bool singleEqu;
			MItem step = Approximations.GetJacobMatrix(a, out equations, out variables, out singleEqu, ref store).GetInverse() * equations;
			double precision = Math.Pow(10, -GlobalParams.DecimalPlaces);
			double[] x = new double[variables.Length], d;
			for (int i = 0; i < x.Length; i++)
				x[i] = 1;
			int k = 0;
			do
			{
				d = Approximations.ToDoubleArray(Approximations.Subs(new MItem(step), variables, x), x.Length, store);
				x = Approximations.SubstructDoubleArray(x, d);
			}
			while (++k < 100 && d.Any(v => Math.Abs(v) >= precision));
			TNumber[,] roots = new TNumber[x.Length, 1];
			for (int i = 0; i < x.Length; i++)
				roots[i, 0] = x[i];
			return new TMatrix(roots).ToTerms();
		}

		public void Dispose()
		{
		}
	}
}
