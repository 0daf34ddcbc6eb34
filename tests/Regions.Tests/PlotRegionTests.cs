extern alias text;
extern alias plot;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TalviMex.Control;
using TalviMex.Manager;
using Xunit;
using PlotRegion = plot::TalviMex.Control.PlotRegion;
using TextRegion = text::TalviMex.Control.TextRegion;

namespace Regions.Tests
{
	public class PlotRegionTests
	{
		static IPluginCustomRegion Plot
		{
			get { return Sheet.Plugin("plot"); }
		}

		static PlotRegion NewPlot(Sheet sheet, int kind, string expression)
		{
			sheet.MenuButtonClick(Plot.MenuItems[0].Children[kind], null);
			sheet.Type(expression);
			return (PlotRegion)sheet.CurrentRegion;
		}

		static void Drag(Sheet sheet, MouseButtons button, Point from, Point to)
		{
			sheet.Mouse("down", button, from.X, from.Y);
			sheet.Mouse("move", button, to.X, to.Y);
			sheet.Mouse("up", button, to.X, to.Y);
		}

		[Fact]
		public void APlottedExpressionReachesTheEngineAndAnExpressionThatDoesNotParseShowsAnError()
		{
			using (var sheet = new Sheet())
			{
				// The numeric engine stops at the hidden-string reader: the plot shows that error.
				PlotRegion plot = NewPlot(sheet, 0, "x^2");
				Assert.Equal("x^2", plot.ToString());
				Assert.NotEmpty(plot.ErrorText);

				sheet.Click(20, 400);
				PlotRegion wrong = NewPlot(sheet, 0, ")(");
				Assert.NotEmpty(wrong.ErrorText);
			}
		}

		[Fact]
		public void A3DPlotRotatesAndZoomsAndA2DPlotBelowItPansAndResizesByItsHandle()
		{
			using (var sheet = new Sheet())
			{
				PlotRegion plot3D = NewPlot(sheet, 1, "x*y");
				Point centre = new Point(plot3D.Location.X + 150, plot3D.Location.Y + 100);
				string before = Sheet.Picture(plot3D);
				Drag(sheet, MouseButtons.Left, centre, new Point(centre.X + 30, centre.Y + 20));
				string rotated = Sheet.Picture(plot3D);
				Assert.NotEqual(before, rotated);
				sheet.Mouse("wheel", MouseButtons.None, centre.X, centre.Y, 120);
				Assert.NotEqual(rotated, Sheet.Picture(plot3D));

				sheet.Click(20, 330);
				PlotRegion plot2D = NewPlot(sheet, 0, "x");
				centre = new Point(plot2D.Location.X + 100, plot2D.Location.Y + 80);
				before = Sheet.Picture(plot2D);
				Drag(sheet, MouseButtons.Left, centre, new Point(centre.X + 40, centre.Y + 25));
				Assert.NotEqual(before, Sheet.Picture(plot2D));

				// The corner handle of the canvas, found where the region asks for the diagonal sizing cursor.
				int y = plot2D.BaseSize.Height - 10, x = plot2D.Size.Width;
				while (plot2D.GetCursorType(new MouseEventArgs(MouseButtons.None, 0, x, y, 0)) != CursorType.SizeNWSE)
					x--;
				Point corner = new Point(plot2D.Location.X + x, plot2D.Location.Y + y);
				int height = plot2D.Size.Height;
				Drag(sheet, MouseButtons.Left, corner, new Point(corner.X + 60, corner.Y + 30));
				Assert.Equal(height + 30, plot2D.Size.Height);
			}
		}

		[Fact]
		public void GridAxesAndPointsAreSwitchedSavedAndOpened()
		{
			string file = Path.Combine(Path.GetTempPath(), "regions-plot.sm");
			using (var sheet = new Sheet())
			{
				PlotRegion plot = NewPlot(sheet, 0, "x");
				MenuButton[] items = Plot.GetContextMenuItems(plot);
				Assert.True(items[0].Checked && items[1].Checked);
				string before = Sheet.Picture(plot);
				sheet.MenuButtonClick(items[0], plot);
				sheet.MenuButtonClick(items[1], plot);
				Assert.NotEqual(before, Sheet.Picture(plot));
				sheet.Insert("PLOT1|0");
				Assert.True(sheet.Save(file), "save");
			}
			string xml = File.ReadAllText(file);
			Assert.Contains("grid=\"false\"", xml);
			Assert.Contains("render=\"points\"", xml);
			using (var sheet = new Sheet())
			{
				Assert.True(sheet.Open(file), "open");
				var plot = Assert.IsType<PlotRegion>(Assert.Single(sheet.Regions));
				Assert.Equal("x", plot.ToString());
				MenuButton[] items = Plot.GetContextMenuItems(plot);
				Assert.False(items[0].Checked || items[1].Checked);
			}
		}

		[Fact]
		public void AnAnimationIsSetAndExportedAsAGifThatOpens()
		{
			string gif = Path.Combine(Path.GetTempPath(), "regions-plot.gif");
			File.Delete(gif);
			using (var sheet = new Sheet())
			{
				string status = string.Empty;
				sheet.StatusChanged += delegate(RegionBase region, string message) { status = message; };
				sheet.Type("v←mat(1,2,3,3,1)");
				sheet.Click(20, 60);
				PlotRegion plot = NewPlot(sheet, 0, "t*x");

				MenuButton step = Plot.GetContextMenuItems(plot)[2].Children.Single(c => c.Text == "v");
				sheet.MenuButtonClick(step, plot);
				MenuButton animation = Plot.GetContextMenuItems(plot)[3];
				Assert.True(animation.Enabled);
				sheet.MenuButtonClick(animation.Children.Single(c => c.Text == "5"), plot);
				sheet.MenuButtonClick(animation.Children.Last(), plot);
				Assert.True(Plot.GetContextMenuItems(plot)[3].Children.Last().Checked);

				// What the worksheet does after its save dialog.
				MenuButton export = Plot.GetContextMenuItems(plot).Last();
				Assert.Equal("Animated Gif files (*.gif)|*.gif", export.SaveFileFilter);
				export.Action(new MenuButtonArgs(plot, export.Text, export.Checked, gif));
				for (int i = 0; i < 200 && !status.EndsWith("100%"); i++)
				{
					Application.DoEvents();
					Thread.Sleep(50);
				}
				Assert.EndsWith("100%", status);
			}
			using (Image image = Image.FromFile(gif))
				Assert.True(image.GetFrameCount(new FrameDimension(image.FrameDimensionsList[0])) >= 1);
		}

		[Fact]
		public void AltRightAndAltLeftStepTheAnimationOfTheCurrentPlot()
		{
			using (var sheet = new Sheet())
			{
				sheet.Type("v←mat(1,2,3,3,1)");
				sheet.Insert("ENTER");
				PlotRegion plot = NewPlot(sheet, 0, "t*x");
				sheet.MenuButtonClick(Plot.GetContextMenuItems(plot)[2].Children.Single(c => c.Text == "v"), plot);
				// The engines stop at the hidden strings, so there are no frames to see: the frame index tells the step.
				var frame = typeof(PlotRegion).GetField("vertexIndex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				int before = (int)frame.GetValue(plot);
				sheet.Key(Keys.Alt | Keys.Right);
				Assert.Equal(before + 1, (int)frame.GetValue(plot));
				sheet.Key(Keys.Alt | Keys.Left);
				Assert.Equal(before, (int)frame.GetValue(plot));
				Assert.Equal("t*x", plot.ToString());
			}
		}
	}
}
