using System;
using System.IO;
using System.Linq;
using TalviMex.Manager;
using TalviMex.Math;
using TalviMex.Math.Numeric;
using TalviMex.Math.Symbolic;
using Xunit;

namespace Engines.Tests
{
	static class Setup
	{
		static Setup()
		{
			GlobalParams.LoadAvailableLanguages();
			GlobalParams.SetLanguage("eng");
			GlobalParams.InitUnits();
		}

		public static void Run() { }

		public static Term[] Parse(string text) { Run(); return TalviMex.Manager.Converter.ToTerms(text); }

		public static MItem Item(string text) { Run(); return TalviMex.Math.Symbolic.Converter.ToMItem(text); }

		/// <summary>Loads the installed SpecialFunctions plug-in from bin/plugins as the only plug-in.</summary>
		public static void LoadSpecialFunctions()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "bin", "plugins", "SpecialFunctions.dll")))
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			string file = Path.Combine(dir, "bin", "plugins", "SpecialFunctions.dll");
			System.Reflection.Assembly.LoadFrom(file).GetTypes(); // a failure here would otherwise wait in a message box
			GlobalParams.Plugins = PluginsManager.LoadOne(file).ToList();
		}

		/// <summary>The job runs until the hidden-string reader, which finds no resource to read.</summary>
		public static void StopsAtHiddenString(Action job)
		{
			Exception e = Record.Exception(job);
			Assert.NotNull(e);
			if (e is TypeInitializationException)
			{
				Assert.Equal(typeof(TalviMex.Math.Symbolic.Constants).FullName, ((TypeInitializationException)e).TypeName);
				e = e.InnerException;
			}
			Assert.IsType<ArgumentNullException>(e);
			Assert.Contains("StringLookup.GetString", e.StackTrace);
		}
	}

	public class EvaluationJobs
	{
		[Fact]
		public void NumericEvaluationOfAnExpressionStopsAtTheHiddenStringReader()
		{
			Term[] terms = Setup.Parse("2+3");
			Store store = new Store();
			Setup.StopsAtHiddenString(() => Decision.NumericCalculation(terms, ref store));
		}

		[Fact]
		public void DefinitionGoesIntoTheStoreThenItsValueStopsAtTheHiddenStringReader()
		{
			Term[] terms = Setup.Parse("x←5");
			Store store = new Store();
			Setup.StopsAtHiddenString(() => Decision.NumericCalculation(terms, ref store));
			Assert.Equal(1, store.Count);
			Assert.Equal("x", store[0].Name);
			Assert.False(store[0].IsFunction);
			Assert.Equal("5", string.Join(" ", store[0].Answer.Select(t => t.Text)));
			// Later expressions see the definitions made before them, functions with their arguments put in.
			Decision.Preprocessing(Setup.Parse("f(t)←t^2"), ref store);
			Assert.Equal("5 2 ^ 1 +", string.Join(" ", Decision.Preprocessing(Setup.Parse("f(x)+1"), ref store).Select(t => t.Text)));
		}

		[Fact]
		public void SymbolicEvaluationAndDifferentiationStopAtTheHiddenStringReader()
		{
			Term[] terms = Setup.Parse("x+x");
			Store store = new Store();
			Setup.StopsAtHiddenString(() => Decision.SymbolicCalculation(terms, ref store));
			Setup.StopsAtHiddenString(() => TalviMex.Math.Symbolic.Expression.DifferentiateEx(Setup.Item("x^2"), Setup.Item("x"), store));
		}

		[Fact]
		public void SpecialFunctionsPluginLoadsFromPluginsFolderAndGammaStopsAtItsArgument()
		{
			Setup.LoadSpecialFunctions();
			PluginInfo info = Assert.Single(GlobalParams.Plugins);
			Assert.True(info.Enabled);
			IPluginMathNumericEvaluation plugin = Assert.IsAssignableFrom<IPluginMathNumericEvaluation>(info.Plugin);
			Assert.Contains(Functions.Gamma, plugin.TermsHandled.Select(t => t.Text));
			Assert.Contains(Functions.Sum, plugin.TermsHandled.Select(t => t.Text));
			Term[] terms = Setup.Parse("gamma(5)");
			Setup.StopsAtHiddenString(() => TalviMex.Math.Numeric.Expression.Calculate(terms, new Store()));
		}

		[Fact]
		public void ForReachesTheSpecialFunctionsPluginUnevaluatedAndRunsInTheCallersStore()
		{
			Setup.LoadSpecialFunctions();
			Store store = new Store();
			Decision.Preprocessing(Setup.Parse("s←0"), ref store);
			Term[] terms = Setup.Parse("for(i,mat(1,2,2,1),s←s+i)");
			// The loop variable i is defined by the plug-in, not evaluated before it; the value read after is s.
			Setup.StopsAtHiddenString(() => Decision.NumericCalculation(terms, ref store));
			Assert.Equal("0 1 + 2 +", string.Join(" ", store[0].Answer.Select(t => t.Text)));
		}
	}

	public class WithoutHiddenStrings
	{
		[Fact]
		public void ExpressionParsesIntoMItemAndPrintsBack()
		{
			foreach (string text in new[] { "sin(x)+f(a,b)", "a*b^2-c/d", "-(a+b)/(c-d)^2", "mat(1,2,3,4,2,2)" })
			{
				MItem item = Setup.Item(text);
				Assert.True(item == Setup.Item(item.ToString()), text);
				Assert.True(item == TalviMex.Math.Symbolic.Converter.ToMItem(Setup.Parse(text)), text);
			}
			Assert.Equal("sin(x)+f(a,b)", Setup.Item("sin(x)+f(a,b)").ToString());
			Assert.Equal("5/2*x", Setup.Item("2.5*x").ToString());
			Assert.Equal("a*b^2-c/d", Setup.Item("a*b^2-c/d").ToString());
			Assert.Equal("a b +", string.Join(" ", Setup.Item("a+b").ToTerms().Select(t => t.Text)));
		}

		[Fact]
		public void MItemComparesAndFindsItsVariables()
		{
			Assert.True(Setup.Item("a+b").MathEqual(Setup.Item("b+a")));
			Assert.False(Setup.Item("a^b").MathEqual(Setup.Item("b^a")));
			Assert.False(Setup.Item("f(x,y)").MathEqual(Setup.Item("f(y,x)")));
			Assert.True(Setup.Item("2*x").ContainsVariable());
			Assert.False(Setup.Item("2*3").ContainsVariable());
			var variables = new System.Collections.Generic.List<MItem>();
			Setup.Item("x*y+3").GetVariablesList(ref variables);
			Assert.Equal(new[] { "x", "y" }, variables.Select(v => v.Text).OrderBy(t => t));
			Assert.True(Setup.Item("3").IsDouble());
			Assert.Equal(-3.0, new MItem("-3").ToDouble());
		}

		[Fact]
		public void MatrixItemsTransposeAndRejectMismatchedShapes()
		{
			MMatrix m = Assert.IsType<MMatrix>(Setup.Item("mat(1,2,3,4,5,6,2,3)"));
			Assert.Equal(2, m.Rows);
			Assert.Equal(3, m.Cols);
			Assert.Equal("4", m[1, 0].Text);
			MMatrix t = m.Transpose();
			Assert.Equal("mat(1,4,2,5,3,6,3,2)", t.ToString());
			MMatrix square = (MMatrix)Setup.Item("mat(1,2,3,4,2,2)");
			Assert.Equal(Errors.DimensionsDifferent, Assert.Throws<EvaluationException>(() => m + square).ErrorId);
			// A 2x3 and a 3x2 matrix have as many elements, but not the same shape.
			MMatrix tall = (MMatrix)Setup.Item("mat(1,2,3,4,5,6,3,2)");
			Assert.Equal(Errors.DimensionsDifferent, Assert.Throws<EvaluationException>(() => m + tall).ErrorId);
			Assert.Equal(Errors.CrossProductCanNotBeCalculated, Assert.Throws<EvaluationException>(() => square.VMultiplication(square)).ErrorId);
			Assert.Equal(Errors.MatrixMustBeSquare, Assert.Throws<EvaluationException>(() => m.Trace()).ErrorId);
			Setup.StopsAtHiddenString(() => { var sum = square + square; });
		}

		[Fact]
		public void NumericEvaluationRejectsUndefinedNamesAndEmptyPlaceholdersBeforeAnyValue()
		{
			var e = Assert.Throws<VariableNotDefinedException>(() => TalviMex.Math.Numeric.Expression.Calculate(Setup.Parse("y+1"), new Store()));
			Assert.Equal("y", e.Variable);
			Assert.Equal(Errors.NotDefined, e.ErrorId);
			Assert.Equal(Errors.EmptyElements, Assert.Throws<EvaluationException>(() => TalviMex.Math.Numeric.Expression.Calculate(Setup.Parse(""), new Store())).ErrorId);
		}
	}
}
