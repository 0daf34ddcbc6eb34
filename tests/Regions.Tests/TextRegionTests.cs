extern alias text;
extern alias plot;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TalviMex.Control;
using TalviMex.Manager;
using Xunit;
using TextRegion = text::TalviMex.Control.TextRegion;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Regions.Tests
{
	/// <summary>
	/// A worksheet on a shown form, with the plug-ins loaded by the Manager's own loader; the mouse and
	/// drop handlers are protected, so this subclass hands them on.
	/// </summary>
	public class Sheet : Worksheet
	{
		static Sheet()
		{
			GlobalParams.LoadAvailableLanguages();
			GlobalParams.SetLanguage("eng");
			GlobalParams.InitUnits();
			GlobalParams.Plugins.Clear();
			foreach (Type type in new[] { typeof(TextRegion), typeof(plot::TalviMex.Control.PlotRegion), typeof(TalviMexFileType.TalviMexFileType) })
				GlobalParams.Plugins.AddRange(PluginsManager.LoadOne(type.Assembly.Location));
		}

		public readonly Form Form = new Form();

		public Sheet()
		{
			Form.Size = new Size(700, 500);
			Dock = DockStyle.Fill;
			Form.Controls.Add(this);
			Form.Show();
			Application.DoEvents();
		}

		public static IPluginCustomRegion Plugin(string tag)
		{
			return (IPluginCustomRegion)Worksheet.CustomRegionPlugins.First(p => Worksheet.AssemblyFileName(p) == tag).Plugin;
		}

		public void Mouse(string what, MouseButtons button, int x, int y, int delta = 0)
		{
			var e = new MouseEventArgs(button, 1, x, y, delta);
			if (what == "down") OnMouseDown(e);
			else if (what == "move") OnMouseMove(e);
			else if (what == "up") OnMouseUp(e);
			else OnMouseWheel(e);
		}

		public void Key(Keys keys)
		{
			OnKeyDown(new KeyEventArgs(keys));
			OnKeyUp(new KeyEventArgs(Keys.None));
		}

		public void Click(int x, int y)
		{
			Mouse("down", MouseButtons.Left, x, y);
			Mouse("up", MouseButtons.Left, x, y);
		}

		public void Type(string value)
		{
			foreach (char c in value)
				Insert(c.ToString());
		}

		public static string Picture(RegionBase region)
		{
			using (Bitmap bmp = region.DrawToBitmap())
			{
				BitmapData data = bmp.LockBits(new Rectangle(Point.Empty, bmp.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				byte[] bytes = new byte[data.Stride * data.Height];
				System.Runtime.InteropServices.Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
				bmp.UnlockBits(data);
				return Convert.ToBase64String(System.Security.Cryptography.MD5.Create().ComputeHash(bytes));
			}
		}

		public void Drop(string file)
		{
			var data = new DataObject(DataFormats.FileDrop, new[] { file });
			Point screen = PointToScreen(new Point(300, 200));
			OnDragDrop(new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Copy, DragDropEffects.Copy));
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			Form.Dispose();
		}
	}

	public class TextRegionTests
	{
		static TextRegion NewText(Sheet sheet, string value)
		{
			sheet.MenuButtonClick(Sheet.Plugin("text").MenuItems[0], null);
			sheet.Type(value);
			return (TextRegion)sheet.CurrentRegion;
		}

		[Fact]
		public void TextIsTypedAWordIsSelectedByDoubleClickFormattedCopiedAndPastedAtTheCaret()
		{
			using (var sheet = new Sheet())
			{
				TextRegion text = NewText(sheet, "Hello world");
				Assert.Equal("Hello world", text.Text);

				int x = text.Location.X + text.Size.Width - 12, y = text.Location.Y + 8;
				sheet.Click(x, y);
				sheet.Click(x, y);
				Assert.Equal(RegionSelectionStatus.Text, text.GetSelectionStatus());
				Assert.True(sheet.Copy());
				Assert.Equal("world", Clipboard.GetText());

				string plain = Sheet.Picture(text);
				text.Bold = text.Italic = text.Underline = true;
				text.FontName = "DejaVu Serif";
				Assert.NotEqual(plain, Sheet.Picture(text));

				sheet.Insert("HOME");
				Assert.True(sheet.Paste());
				Assert.Equal("worldHello world", text.Text);

				// Cut a word dragged over (the edge before character k lies k widths in).
				sheet.Mouse("down", MouseButtons.Left, text.Location.X + 11 * (text.Size.Width - 8) / 16, y);
				sheet.Mouse("move", MouseButtons.Left, text.Location.X + text.Size.Width - 4, y);
				sheet.Mouse("up", MouseButtons.Left, text.Location.X + text.Size.Width - 4, y);
				sheet.Key(Keys.Control | Keys.X);
				Assert.Equal("world", Clipboard.GetText());
				Assert.Equal("worldHello ", text.Text);
				Assert.Same(text, sheet.CurrentRegion);
			}
		}

		[Fact]
		public void AWordSelectedByTheMouseIsDeletedOrBackspacedAndNothingBesideIt()
		{
			using (var sheet = new Sheet())
			{
				TextRegion text = NewText(sheet, "Hello big world");
				// A monospaced font: the edge before character k lies k widths into the region.
				Func<int, int> edge = k => text.Location.X + k * (text.Size.Width - 8) / 15;
				int y = text.Location.Y + 8;
				sheet.Mouse("down", MouseButtons.Left, edge(6), y);
				sheet.Mouse("move", MouseButtons.Left, edge(9), y);
				sheet.Mouse("up", MouseButtons.Left, edge(9), y);
				sheet.Key(Keys.Delete);
				Assert.Equal("Hello world", text.Text);

				// From the end of the first word back to its start, the caret ending at 0.
				sheet.Mouse("down", MouseButtons.Left, edge(5), y);
				sheet.Mouse("move", MouseButtons.Left, edge(0) + 1, y);
				sheet.Mouse("up", MouseButtons.Left, edge(0) + 1, y);
				sheet.Key(Keys.Back);
				Assert.Equal("world", text.Text);
			}
		}

		[Fact]
		public void TypingIsUndoneAndRedone()
		{
			using (var sheet = new Sheet())
			{
				TextRegion text = NewText(sheet, "ab");
				sheet.Undo();
				Assert.Equal("a", text.Text);
				sheet.Redo();
				Assert.Equal("ab", text.Text);
			}
		}

		[Fact]
		public void ADroppedTxtFileBecomesATextRegion()
		{
			string file = Path.Combine(Path.GetTempPath(), "regions-drop.txt");
			File.WriteAllText(file, "first line\r\nsecond line");
			using (var sheet = new Sheet())
			{
				sheet.Drop(file);
				var text = Assert.IsType<TextRegion>(Assert.Single(sheet.Regions));
				Assert.Equal("first line\rsecond line", text.Text);
			}
		}

		[Fact]
		public void SavedTextOpensWithItsFormatAndItsSecondLanguageShowsInTheTooltip()
		{
			string file = Path.Combine(Path.GetTempPath(), "regions-text.sm");
			string[,] languages = GlobalParams.AvailableLanguages;
			try
			{
				GlobalParams.AvailableLanguages = new string[,] { { "ENG", "English" }, { "DEU", "Deutsch" } };
				using (var sheet = new Sheet())
				{
					TextRegion text = NewText(sheet, "Good morning");
					text.Italic = true;
					Assert.True(sheet.Save(file), "save");
				}
				// A second language's text, as a translator's file holds it.
				File.WriteAllText(file, File.ReadAllText(file).Replace("</text>", "</text><text lang=\"deu\"><p italic=\"true\">Guten Morgen</p></text>"));
				using (var sheet = new Sheet())
				{
					Assert.True(sheet.Open(file), "open");
					var text = Assert.IsType<TextRegion>(Assert.Single(sheet.Regions));
					Assert.Equal("Good morning", text.Text);
					Assert.True(text.Italic);
					text.Focused = false;
					Bitmap tooltip;
					Assert.True(text.TryGetTooltip(out tooltip));
					Assert.True(tooltip.Width > 50);
				}
			}
			finally
			{
				GlobalParams.AvailableLanguages = languages;
			}
		}

		[Fact]
		public void WhereTheMouseRestsOnTheTextTheWorksheetShowsTheTooltipUntilAKeyIsPressed()
		{
			string file = Path.Combine(Path.GetTempPath(), "regions-tooltip.sm");
			string[,] languages = GlobalParams.AvailableLanguages;
			try
			{
				GlobalParams.AvailableLanguages = new string[,] { { "ENG", "English" }, { "DEU", "Deutsch" } };
				using (var sheet = new Sheet())
				{
					NewText(sheet, "Good morning");
					Assert.True(sheet.Save(file), "save");
				}
				File.WriteAllText(file, File.ReadAllText(file).Replace("</text>", "</text><text lang=\"deu\"><p>Guten Morgen</p></text>"));
				using (var sheet = new Sheet())
				{
					Assert.True(sheet.Open(file), "open");
					RegionBase text = sheet.Regions[0];
					Point mouse = new Point(text.Location.X + 10, text.Location.Y + 5);
					// A row of the tooltip's background below the mouse, on the worksheet as it paints itself.
					Func<bool> shown = delegate
					{
						using (Bitmap bmp = new Bitmap(sheet.Width, sheet.Height))
						{
							sheet.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
							return Enumerable.Range(0, bmp.Width).Any(x => bmp.GetPixel(x, mouse.Y + sheet.Cursor.Size.Height + 1).ToArgb() == SystemColors.Info.ToArgb());
						}
					};
					for (int i = 0; i < 100 && !shown(); i++)
					{
						// The pointer itself rests there, so that the display's own mouse events agree; again
						// each second, in case another test's window came over it in the meantime.
						if (i % 20 == 0)
						{
							sheet.Form.Activate();
							Cursor.Position = sheet.PointToScreen(mouse);
							sheet.Mouse("move", MouseButtons.None, mouse.X, mouse.Y);
						}
						Application.DoEvents();
						System.Threading.Thread.Sleep(50);
					}
					Assert.True(shown());
					sheet.Key(Keys.ShiftKey | Keys.Shift);
					Assert.False(shown());
				}
			}
			finally
			{
				GlobalParams.AvailableLanguages = languages;
			}
		}
	}
}
