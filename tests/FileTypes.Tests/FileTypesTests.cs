using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using TalviMex.Control;
using TalviMex.Manager;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FileTypes.Tests
{
	/// <summary>
	/// The file-type plug-ins TalviMexFileType (.sm, .smz) and HTMLFileType (.html), loaded by the Manager and driven
	/// through the worksheet's own Open and Save.
	/// </summary>
	public class FileTypesTests
	{
		static readonly string dir = Path.Combine(Path.GetTempPath(), "filetypes" + Guid.NewGuid().ToString("N"));

		static FileTypesTests()
		{
			GlobalParams.LoadAvailableLanguages();
			GlobalParams.SetLanguage("ENG");
			GlobalParams.InitUnits();
			foreach (string name in new[] { "TalviMexFileType", "HTMLFileType", "TextRegion", "PlotRegion" })
				GlobalParams.Plugins.AddRange(PluginsManager.LoadOne(GlobalParams.ApplicationPath + name + ".dll"));
			GlobalParams.IsAutoReCalc = false;
			Directory.CreateDirectory(dir);
		}

		static string Text(RegionBase region)
		{
			RegionEvaluable math = region as RegionEvaluable;
			if (math != null)
				return string.Join(" ", math.Terms.Select(t => t.Text));
			AreaRegion area = region as AreaRegion;
			if (area != null)
				return area.Label + "|" + area.Top + area.Single + area.Collapsed + area.Evaluable + area.Password;
			return region.ToString();
		}

		static string Describe(Worksheet ws)
		{
			return string.Join("\n", ws.Regions.Select(r => r.GetType().Name + " " + r.Location + " " + r.TextColor.ToArgb().ToString("X") +
				" " + r.FontHeight + " " + r.Border + " " + Text(r)));
		}

		static MathRegion Math(string text, int x, int y)
		{
			MathRegion region = new MathRegion();
			region.Terms = Converter.ToTerms(text);
			region.Location = new Point(x, y);
			return region;
		}

		static RegionBase NewRegion(string plugin)
		{
			foreach (PluginInfo info in GlobalParams.Plugins)
				if (Path.GetFileNameWithoutExtension(info.Location) == plugin)
					return ((IPluginCustomRegion)info.Plugin).CreateNew();
			throw new InvalidOperationException(plugin + " is not loaded");
		}

		static AreaRegion Area(string label, bool top, int y)
		{
			AreaRegion area = new AreaRegion();
			area.Label = label;
			area.Top = top;
			area.Location = new Point(0, y);
			return area;
		}

		/// <summary>
		/// Math regions (one with a result, one with a contract and no result, one in a colour with a
		/// zero channel), a text and a plot region, a collapsed area holding a nested one, a protected area,
		/// per-language metadata and page settings.
		/// </summary>
		static Worksheet Sample()
		{
			Worksheet ws = new Worksheet();
			ws.InsertRegion(Math("x←3", 20, 20));
			MathRegion result = Math("2*x", 20, 50);
			result.Terms = result.Terms.Concat(new[] { new Term("6", TermType.Operand, 0), new Term("=", TermType.Operator, 2) }).ToArray();
			result.Border = true;
			ws.InsertRegion(result);
			MathRegion contract = Math("v", 100, 50);
			contract.Terms = contract.Terms.Concat(new[] { new Term("'m", TermType.Operand, 0), new Term("@", TermType.Operator, 2) }).ToArray();
			ws.InsertRegion(contract);
			RegionBase text = NewRegion("TextRegion");
			text.GetType().GetProperty("Text").SetValue(text, "Hello <b>\rworld");
			text.GetType().GetProperty("Bold").SetValue(text, true);
			text.Location = new Point(150, 20);
			ws.InsertRegion(text);
			RegionEvaluable plot = (RegionEvaluable)NewRegion("PlotRegion");
			plot.Terms = Converter.ToTerms("sin(x)");
			plot.Location = new Point(300, 20);
			ws.InsertRegion(plot);
			Color[] colors = GlobalParams.ControlColors;
			GlobalParams.ControlColors = new Color[] { Color.FromArgb(0, 128, 0), colors[1], colors[2], colors[3], colors[4] };
			AreaRegion outer = Area("outer", true, 100);
			outer.Collapsed = true;
			ws.InsertRegion(outer);
			ws.InsertRegion(Math("y←x+1", 20, 130));
			AreaRegion inner = Area("inner", true, 160);
			inner.Evaluable = false;
			ws.InsertRegion(inner);
			ws.InsertRegion(Math("z←2", 20, 190));
			ws.InsertRegion(Area("", false, 220));
			ws.InsertRegion(Area("", false, 250));
			GlobalParams.ControlColors = colors;
			AreaRegion secret = Area("secret", true, 280);
			secret.Password = "pw123";
			ws.InsertRegion(secret);
			ws.InsertRegion(Math("s←7", 20, 310));
			ws.InsertRegion(Area("", false, 340));
			ws.pageState = WorksheetEditStatus.NotEditable;
			ws.Shortcut = "F5";
			WorksheetInfo info1 = new WorksheetInfo();
			info1.Title = "Test page";
			info1.Author = "Me";
			info1.Keywords = "k1 k2";
			ws.MetaData["ENG"] = info1;
			return ws;
		}

		static Worksheet SaveAndOpen(string fileName)
		{
			Worksheet ws = Sample();
			string file = Path.Combine(dir, fileName);
			Assert.True(ws.Save(file));
			Worksheet back = new Worksheet();
			Assert.True(back.Open(file));
			Assert.Equal(Describe(ws), Describe(back));
			Assert.Equal(WorksheetEditStatus.NotEditable, back.pageState);
			Assert.Equal("F5", back.Shortcut);
			Assert.Equal("Test page|Me|k1 k2", string.Join("|", back.MetaData["ENG"].Title, back.MetaData["ENG"].Author, back.MetaData["ENG"].Keywords));
			return back;
		}

		[Fact]
		public void WorksheetSavedAsSmOpensWithEveryRegionAreaSettingAndMetadata()
		{
			Worksheet back = SaveAndOpen("page.sm");
			Assert.Equal(14, back.Regions.Count);
			Assert.Equal("v 'm @", Text(back.Regions[2]));
			Assert.Equal("secret|TrueFalseFalseTruepw123", Text(back.Regions[11]));
			Assert.StartsWith("<?xml", File.ReadAllText(Path.Combine(dir, "page.sm")));
		}

		[Fact]
		public void WorksheetSavedAsSmzIsTheSameXmlCompressed()
		{
			SaveAndOpen("page.smz");
			using (FileStream stream = File.OpenRead(Path.Combine(dir, "page.smz")))
				Assert.Contains("<regions>", Encoding.UTF8.GetString(DataCompression.Decompress(stream).ToArray()));
		}

		[Fact]
		public void PageSavedAsHtmlHasStyledTextSpansAndPngImagesInAFolderNamedAfterThePage()
		{
			Assert.True(Sample().Save(Path.Combine(dir, "page.html")));
			string html = File.ReadAllText(Path.Combine(dir, "page.html"));
			Assert.Contains("color: #000000; background-color: #FFFFFF; font-weight: bold;\">Hello &lt;b&gt; <BR>world</span>", html);
			Assert.Contains("<img src=\"page/page_0.png\" />", html);
			Assert.EndsWith("</body></html>", html.TrimEnd());
			string[] images = Directory.GetFiles(Path.Combine(dir, "page"), "*.png");
			Assert.Equal(html.Split(new[] { "<img " }, StringSplitOptions.None).Length - 1, images.Length);
			using (Image image = Image.FromFile(images[0]))
				Assert.True(image.Width > 0);
		}

		[Fact]
		public void FileNeedingAMissingPlugInWarnsAndNoLeavesTheWorksheetAsItWas()
		{
			string file = Path.Combine(dir, "needs.sm");
			File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><regions><settings><dependences>" +
				"<assembly name=\"Other plug-in\" version=\"1.0\" guid=\"11111111-2222-3333-4444-555555555555\"/></dependences></settings>" +
				"<region left=\"20\" top=\"20\" width=\"30\" height=\"20\" font-size=\"10.5\"><canvas><input><e type=\"operand\">q</e></input></canvas></region></regions>");
			Worksheet ws = new Worksheet();
			ws.InsertRegion(Math("a←1", 20, 20));
			string shown = null;
			// The warning is a modal Yes/No box; answer it from a timer of its message loop.
			DialogResult answer = DialogResult.No;
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
					if (form.Modal)
					{
						System.Reflection.FieldInfo text = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
						shown = text == null ? form.Text : (string)text.GetValue(form);
						form.DialogResult = answer;
					}
			};
			timer.Start();
			try
			{
				Assert.False(ws.Open(file));
				Assert.Contains("Other plug-in 1.0 (11111111-2222-3333-4444-555555555555)", shown);
				Assert.Equal("a 1 ←", Text(ws.Regions.Single()));
				answer = DialogResult.Yes;
				Assert.True(ws.Open(file));
				Assert.Equal("q", Text(ws.Regions.Single()));
			}
			finally
			{
				timer.Dispose();
			}
		}

		[Fact]
		public void FileThatIsNoWorksheetGivesAnErrorAndLeavesTheWorksheetAsItWas()
		{
			Worksheet ws = new Worksheet();
			ws.InsertRegion(Math("a←1", 20, 20));
			string bad = Path.Combine(dir, "bad.sm");
			File.WriteAllText(bad, "this is not a worksheet");
			string status = null;
			ws.StatusChanged += delegate(RegionBase sender, string message) { status = message; };
			Assert.False(ws.Open(bad));
			Assert.False(string.IsNullOrEmpty(status));
			string other = Path.Combine(dir, "notes.txt");
			File.WriteAllText(other, "plain");
			Assert.False(ws.Open(other));
			Assert.Equal("a 1 ←", Text(ws.Regions.Single()));
		}
	}
}
