using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.CSharp;
using TalviMex.Manager;
using Xunit;

namespace Manager.Tests
{
	public class ParsingTests
	{
		static string Postfix(string text) { return string.Join(" ", Converter.ToTerms(text).Select(t => t.Text + (t.ChildCount > 0 ? "[" + t.ChildCount + "]" : ""))); }

		[Fact]
		public void ExpressionParsesIntoPostfixTermsAndBack()
		{
			Assert.Equal("1 2 3 *[2] +[2]", Postfix("1+2*3"));
			Assert.Equal("1 2 +[2] ([1] 3 *[2]", Postfix("(1+2)*3"));
			Assert.Equal("y x atan2[2] 1 +[2]", Postfix("atan2(y,x)+1"));
			Assert.Equal("1 2 3 4 2 2 mat[6]", Postfix("mat(1,2,3,4,2,2)"));
			foreach (string text in new[] { "1+2*3", "(1+2)*3", "atan2(y,x)+1", "mat(1,2,3,4,2,2)", "-x+2^3" })
				Assert.Equal(text, Converter.ToString(Converter.ToTerms(text)));
		}

		[Fact]
		public void OperatorsOfOneRankGroupFromTheLeftAndUnaryMinusBindsTighter()
		{
			Assert.Equal("a b -[2] c -[2]", Postfix("a-b-c"));
			Assert.Equal("x -[1] 1 +[2]", Postfix("-x+1"));
			Assert.Equal("x 3 ←[2]", Postfix("x←3"));
			Assert.Equal("t f[1] 2 t *[2] :[2]", Postfix("f(t):2*t"));
			Assert.Equal("a b +[2] c ≤[2]", Postfix("a+b≤c"));
		}

		[Fact]
		public void EmptyTextAndPlaceholdersBecomeEmptyOperands()
		{
			Assert.Equal("#", Postfix(""));
			Assert.Equal("# # mat[2]", Postfix("mat(#,#)"));
		}

		[Fact]
		public void StandardSeparatorsAreSwappedOutsideQuotesOnly()
		{
			Assert.Equal("1,5;\"a,b\"", Converter.CorrectExpressionString("1.5,\"a,b\"", '.', ',', ',', ';'));
		}
	}

	public class DataTests
	{
		[Fact]
		public void TextCompressesAndComesBack()
		{
			string text = string.Concat(Enumerable.Repeat("x:=3\0y:=x+1 plot(sin(x)) ", 20));
			MemoryStream packed = DataCompression.Compress(new MemoryStream(Encoding.UTF8.GetBytes(text)));
			Assert.True(packed.Length < text.Length / 2);
			packed.Position = 0;
			Assert.Equal(text, Encoding.UTF8.GetString(DataCompression.Decompress(packed).ToArray()));
		}

		[Fact]
		public void DefinitionIsAddedToStoreFoundAndReplaced()
		{
			Store store = new Store();
			store.AddDefinition("x", Converter.ToTerms("3"), null);
			store.AddDefinition("f", Converter.ToTerms("y+1"), Converter.ToTerms("y"));
			store.AddDefinition("x", Converter.ToTerms("4"), null);
			int index;
			Assert.True(store.Contains(new Term("x", TermType.Operand, 0), out index));
			Assert.Equal("4", store[index].Answer[0].Text);
			Assert.True(store.Contains(new Term("f", TermType.Function, 1), out index));
			Assert.False(store.Contains(new Term("f", TermType.Operand, 0), out index));
			Assert.Equal(2, store.Count);
		}
	}

	public class PluginTests
	{
		const string Source = @"
using System; using TalviMex.Manager;
[assembly: System.Runtime.InteropServices.Guid(""6d1f3a2e-0c55-4c44-9d44-1a2b3c4d5e6f"")]
[assembly: System.Reflection.AssemblyTitle(""Probe plug-in"")]
public class ProbePlugin : IPlugin {
	public AssemblyInfo[] Dependences { get { return new AssemblyInfo[] { GlobalParams.Info }; } }
	public void Initialize() { }
	public void Dispose() { }
}";

		[Fact]
		public void PluginsAreLoadedFromThePluginsFolder()
		{
			string root = Path.Combine(Path.GetTempPath(), "mgr" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(root + GlobalParams.PluginsFolder);
			CompilerParameters options = new CompilerParameters(new[] { "System.dll", typeof(IPlugin).Assembly.Location }, Path.Combine(root + GlobalParams.PluginsFolder, "Probe.dll"));
			CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(options, Source);
			Assert.False(compiled.Errors.HasErrors);

			var plugins = PluginsManager.Load(root);
			PluginInfo info = Assert.Single(plugins);
			Assert.True(info.Enabled);
			Assert.Equal("Probe plug-in", info.Info.Title);
			Assert.Equal(new Guid("6d1f3a2e-0c55-4c44-9d44-1a2b3c4d5e6f"), info.Info.PublicGuid);
		}

		[Fact]
		public void PluginNeedingAPluginOfAnotherFileInTheFolderLoadsWithNoWarning()
		{
			string root = Path.Combine(Path.GetTempPath(), "mgr" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(root + GlobalParams.PluginsFolder);
			foreach (string[] plugin in new[] {
				new[] { "Base", "1b2c3d4e-0000-4c44-9d44-1a2b3c4d5e6f", "new AssemblyInfo[0]" },
				new[] { "User", "2b2c3d4e-0000-4c44-9d44-1a2b3c4d5e6f", "new AssemblyInfo[] { new AssemblyInfo(\"Base\", new Version(1, 0), new Guid(\"1b2c3d4e-0000-4c44-9d44-1a2b3c4d5e6f\")) }" } })
			{
				CompilerParameters options = new CompilerParameters(new[] { "System.dll", typeof(IPlugin).Assembly.Location }, Path.Combine(root + GlobalParams.PluginsFolder, plugin[0] + ".dll"));
				string source = Source.Replace("6d1f3a2e-0c55-4c44-9d44-1a2b3c4d5e6f", plugin[1]).Replace("Probe plug-in\")]", plugin[0] + "\")][assembly: System.Reflection.AssemblyVersion(\"1.0\")]")
					.Replace("new AssemblyInfo[] { GlobalParams.Info }", plugin[2]);
				Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(options, source).Errors.HasErrors);
			}

			// A warning is a modal Yes/No box; a timer of its message loop notes and answers it.
			bool warned = false;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToArray())
					if (form.Modal)
					{
						warned = true;
						form.DialogResult = System.Windows.Forms.DialogResult.No;
					}
			};
			timer.Start();
			try
			{
				var plugins = PluginsManager.Load(root);
				Assert.Equal(new[] { "Base", "User" }, plugins.Select(p => p.Info.Title).OrderBy(t => t));
				Assert.False(warned);
				Assert.All(plugins, p => Assert.True(p.Enabled));
			}
			finally
			{
				timer.Dispose();
			}
		}

		[Fact]
		public void MissingPluginsFolderGivesNoPlugins()
		{
			Assert.Empty(PluginsManager.Load(Path.Combine(Path.GetTempPath(), "none" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar));
		}
	}
}

namespace Manager.Tests
{
	public class LanguageTests
	{
		[Fact]
		public void LanguagesLoadAndOneIsChosenByCodeOrFallsBackToEnglish()
		{
			GlobalParams.LoadAvailableLanguages();
			Assert.Equal("ENG", GlobalParams.AvailableLanguages[0, 0]);
			GlobalParams.SetLanguage("xyz");
			Assert.Equal("ENG", GlobalParams.CurLang3Letter);
			GlobalParams.SetLanguage("eng");
			Assert.Equal("English", GlobalParams.CurLangFull);
			Assert.Equal("Division by zero.", EvaluationException.GetErrorText(Errors.DivisionByZero));
		}

		[Fact]
		public void UnitsLoadAndAreLookedUp()
		{
			GlobalParams.LoadAvailableLanguages();
			GlobalParams.SetLanguage("eng");
			GlobalParams.InitUnits();
			UnitDefinition km;
			Assert.True(UnitDefinition.IsUnitPreserved(new Term("'km", TermType.Operand, 0), out km));
			Assert.Equal(UnitSections.Length, km.Type);
			Assert.Equal("1000 'm *", string.Join(" ", km.Relation.Select(t => t.Text)));
			Assert.False(UnitDefinition.IsUnitPreserved(new Term("'zz", TermType.Operand, 0), out km));
		}
	}
}
