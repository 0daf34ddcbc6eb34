using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TalviMex.Control;
using TalviMex.Manager;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
	/// <summary>
	/// The worksheet driven as the program drives it: text and commands through Insert, the region
	/// plug-ins and file types of the installed program (bin/plugins) loaded into GlobalParams.
	/// </summary>
	public class WorksheetTests
	{
		static WorksheetTests()
		{
			GlobalParams.LoadAvailableLanguages();
			GlobalParams.SetLanguage("eng");
			GlobalParams.InitUnits();
			string root = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "TalviMex.slnx")))
				root = Path.GetDirectoryName(root);
			GlobalParams.Plugins = PluginsManager.Load(Path.Combine(root, "bin") + Path.DirectorySeparatorChar);
		}

		static Worksheet Type(params string[] lines)
		{
			Worksheet sheet = new Worksheet();
			foreach (string line in lines)
			{
				foreach (char c in line)
					sheet.Insert(c.ToString());
				sheet.Insert("ENTER");
			}
			return sheet;
		}

		/// <summary>
		/// The worksheet's own mouse handler ("Down", "Move", "Up") with the left button at a point of the page.
		/// </summary>
		static void Mouse(Worksheet sheet, string what, int x, int y)
		{
			typeof(Worksheet).GetMethod("OnMouse" + what, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.Invoke(sheet, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
		}

		static string Postfix(RegionBase region)
		{
			return string.Join(" ", ((RegionEvaluable)region).Terms.Select(t => t.Text));
		}

		[Fact]
		public void TypedMathIsParsedDrawnAndEvaluatedTopToBottom()
		{
			Worksheet sheet = Type("x:=3", "f(t):=t^2", "x+1=");
			Assert.Equal(3, sheet.Regions.Count);
			Assert.Equal("x 3 ←", Postfix(sheet.Regions[0]));
			Assert.Equal("x 1 + # =", Postfix(sheet.Regions[2]));
			Assert.True(sheet.Regions[1].Location.Y >= sheet.Regions[0].Location.Y + sheet.Regions[0].Size.Height);
			// Decision stores the definitions; then the engines stop at the hidden-string reader: the error shows on the region asking for a value.
			Assert.Equal("x", ((RegionEvaluable)sheet.Regions[0]).Values.Single().Name);
			Assert.True(((RegionEvaluable)sheet.Regions[1]).Values.Single().IsFunction);
			Assert.Empty(((RegionEvaluable)sheet.Regions[1]).ErrorText ?? "");
			Assert.NotEmpty(((RegionEvaluable)sheet.Regions[2]).ErrorText);
			using (System.Drawing.Bitmap bmp = sheet.Regions[2].DrawToBitmap())
				Assert.True(bmp.Width > 20);
		}

		[Fact]
		public void MoveAndDeleteAreUndoneAndRedone()
		{
			Worksheet sheet = Type("1+2", "a");
			RegionBase first = sheet.Regions[0];
			System.Drawing.Point start = first.Location;
			Mouse(sheet, "Down", start.X + 2, start.Y + 2);
			Mouse(sheet, "Move", start.X + 47, start.Y + 20);
			Mouse(sheet, "Up", start.X + 47, start.Y + 20);
			sheet.Undo();
			Assert.Equal(start, first.Location);
			sheet.Redo();
			Assert.Equal(new System.Drawing.Point(start.X + 45, start.Y + 18), first.Location);
			sheet.CurrentRegion = first;
			sheet.Delete();
			Assert.DoesNotContain(first, sheet.Regions);
			sheet.Undo();
			Assert.Contains(first, sheet.Regions);
			sheet.Redo();
			Assert.DoesNotContain(first, sheet.Regions);
			Assert.Equal("a", sheet.Regions.Single().ToString());
		}

		[Fact]
		public void RegionIsCopiedAndPastedAtTheCaret()
		{
			Worksheet sheet = Type("y:=2");
			sheet.CurrentRegion = sheet.Regions[0];
			Assert.True(sheet.Copy());
			Mouse(sheet, "Down", 90, 90);
			Assert.True(sheet.Paste());
			Assert.Equal(2, sheet.Regions.Count);
			Assert.Equal("y 2 ←", Postfix(sheet.Regions[1]));
			Assert.Equal(new System.Drawing.Point(90, 90), sheet.Regions[1].Location);
		}

		[Fact]
		public void RegionPluginMenuItemPlacesItsRegionAtTheCaret()
		{
			Worksheet sheet = new Worksheet();
			Mouse(sheet, "Down", 18, 27);
			sheet.GetInsertMenuItems().Single(m => m.Text == GlobalParams.StringsGUI[75]).PerformClick();
			foreach (char c in "hello")
				sheet.Insert(c.ToString());
			RegionBase text = sheet.Regions.Single();
			Assert.Equal("TextRegion", text.GetType().Name);
			Assert.Equal("hello", text.ToString());
			Assert.Equal(new System.Drawing.Point(18, 27), text.Location);
		}

		[Fact]
		public void PageIsSavedAndOpenedThroughTheFileTypePlugin()
		{
			Worksheet sheet = Type("z:=5", "z*2=");
			sheet.MetaData.Add("ENG", new WorksheetInfo("Page", "", "", "", "", ""));
			string file = Path.Combine(Path.GetTempPath(), "core_" + Guid.NewGuid().ToString("N") + ".sm");
			try
			{
				Assert.True(sheet.Save(file));
				Worksheet opened = new Worksheet();
				Assert.True(opened.Open(file));
				Assert.Equal(sheet.Regions.Select(Postfix), opened.Regions.Select(Postfix));
				Assert.Equal(sheet.Regions.Select(r => r.Location), opened.Regions.Select(r => r.Location));
				Assert.Equal("Page", opened.MetaData["ENG"].Title);
				Assert.Equal(Path.GetFileName(file), opened.title[0]);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void UnfinishedExpressionComesBackFromUndoAndTheFileWithItsError()
		{
			Worksheet sheet = Type("1+)", "x+1");
			sheet.Undo();
			Assert.Equal("x+", sheet.Regions[1].ToString());
			Assert.NotEmpty(((RegionEvaluable)sheet.Regions[1]).ErrorText);
			string file = Path.Combine(Path.GetTempPath(), "core_" + Guid.NewGuid().ToString("N") + ".sm");
			try
			{
				Assert.True(sheet.Save(file));
				Worksheet opened = new Worksheet();
				Assert.True(opened.Open(file));
				Assert.Equal(new[] { "1+)", "x+" }, opened.Regions.Select(r => r.ToString()));
				Assert.All(opened.Regions, r => Assert.NotEmpty(((RegionEvaluable)r).ErrorText));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void CollapsedAreaHidesItsRegionsAndNestedAreas()
		{
			Worksheet sheet = new Worksheet();
			AreaRegion outer = new AreaRegion { Top = true, Collapsed = true };
			RegionBase[] page = { outer, new AreaRegion { Top = true }, new MathRegion(), new AreaRegion(), new AreaRegion(), new MathRegion() };
			int y = 10;
			foreach (RegionBase region in page)
			{
				region.Location = new System.Drawing.Point(10, y += 30);
				sheet.InsertRegion(region);
			}
			var visible = typeof(RegionBase).GetField("Visible", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			Assert.Equal(new[] { true, false, false, false, false, true }, page.Select(r => (bool)visible.GetValue(r)).ToArray());
		}

		[Fact]
		public void MistakesTheWorksheetChecks()
		{
			Worksheet sheet = Type("1+)");
			RegionEvaluable bad = (RegionEvaluable)sheet.Regions.Single();
			Assert.NotEmpty(bad.ErrorText);
			Assert.Empty(bad.Values);

			Clipboard.Clear();
			Assert.False(sheet.Paste());
			Assert.Single(sheet.Regions);
		}
	}
}
