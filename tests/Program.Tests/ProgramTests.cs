using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalviMex.Control;
using TalviMex.Handheld;
using TalviMex.Manager;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
	/// <summary>
	/// The main window driven as a user drives it: its menus, the dialogs they open (answered from
	/// a timer while they are shown modally) and the key panels.
	/// </summary>
	public class ProgramTests
	{
		static readonly string folder = AppDomain.CurrentDomain.BaseDirectory;

		/// <summary>
		/// Runs act on the next modal form (dialog or message box) once it is shown; returns what
		/// start returned, after the form is closed.
		/// </summary>
		static T Answer<T>(Func<T> start, Action<Form> act)
		{
			Timer timer = new Timer { Interval = 200 };
			timer.Tick += delegate
			{
				Form modal = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !f.IsDisposed);
				if (modal == null)
					return;
				timer.Stop();
				act(modal);
			};
			timer.Start();
			try { return start(); }
			finally { timer.Dispose(); }
		}

		static void Answer(Action start, Action<Form> act)
		{
			Answer<object>(() => { start(); return null; }, act);
		}

		static object Field(object owner, string name)
		{
			return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
		}

		/// <summary>
		/// The soft-key menu item of a dialog: 0 the first (OK, Insert, Open), 1 the second (Cancel).
		/// </summary>
		static void Press(Form dialog, int item)
		{
			dialog.Menu.MenuItems[item].PerformClick();
		}

		static MenuItem Item(Form1 form, int top, string text)
		{
			return form.Menu.MenuItems[top].MenuItems.Cast<MenuItem>().First(i => i.Text == text);
		}

		static Form1 Start(params string[] args)
		{
			Form1 form = new Form1(args);
			form.Show();
			return form;
		}

		/// <summary>
		/// The worksheet that the main window holds.
		/// </summary>
		static Worksheet Page(Form1 form)
		{
			return form.Controls.OfType<Worksheet>().Single();
		}

		static string Typed(Form1 form)
		{
			return string.Join("|", Page(form).Regions.Select(r => r.ToString()));
		}

		[Fact]
		public void StartsWithNoArgumentAndOpensTheWorksheetGiven()
		{
			using (Form1 form = Start())
			{
				Assert.Equal("File", form.Menu.MenuItems[0].Text);
				Assert.Equal(DockStyle.Fill, Page(form).Dock);
				Assert.Equal(3, form.Controls.OfType<TabsControl>().Count());
				Assert.Contains(GlobalParams.StringsGUI[75], form.Menu.MenuItems[1].MenuItems.Cast<MenuItem>().Select(i => i.Text));
			}
			string example = Path.Combine(folder, "examples", "definitions.sm");
			using (Form1 form = Start(example))
			{
				Assert.Equal(Path.GetFullPath(example), Page(form).FileName);
				Assert.Equal(2, Page(form).Regions.Count);
				Assert.Equal("Definitions", Page(form).MetaData["ENG"].Title);
			}
		}

		[Fact]
		public void AMissingFileGivenAsArgumentIsReported()
		{
			string message = null;
			using (Form1 form = Answer(() => Start(Path.Combine(folder, "missing.sm")), box => { message = box.Text; box.Close(); }))
			{
				Assert.Empty(Page(form).Regions);
				Assert.Equal(string.Empty, Page(form).FileName);
			}
			Assert.Equal(GlobalParams.Info.Title, message);
		}

		[Fact]
		public void KeyPanelsTypeFlickAndSwitchLatinGreek()
		{
			using (Form1 form = Start())
			{
				TabsControl[] panels = form.Controls.OfType<TabsControl>().ToArray();
				BmpButton[] digits = panels[0].Controls.OfType<BmpButton>().ToArray();
				MethodInfo down = typeof(BmpButton).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
				MethodInfo up = typeof(BmpButton).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic);
				Action<BmpButton, int> tap = (key, y) =>
				{
					down.Invoke(key, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
					up.Invoke(key, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, y, 0) });
				};
				BmpButton seven = digits.First(b => b.TText[0] == "7");
				BmpButton one = digits.First(b => b.TText[0] == "1");
				tap(seven, 5);
				tap(one, -20);
				Assert.Contains("7!", Typed(form));

				// The letters panel: the title-bar toggle switches the keys to Greek.
				TabsControl letters = panels.First(p => p.tt.EndsWith("sym.txt"));
				MethodInfo panelDown = typeof(TabsControl).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
				panelDown.Invoke(letters, new object[] { new MouseEventArgs(MouseButtons.Left, 1, letters.Width - 30, 5, 0) });
				Assert.True(letters.rasklad);
				Assert.Equal("α", letters.Controls.OfType<BmpButton>().First().TText[0]);

				// The matrix key of the functions panel opens InsertMatrix.
				BmpButton mat = panels[1].Controls.OfType<BmpButton>().First(b => b.TText[0] == Function.Mat);
				Answer(() => tap(mat, 5), dialog => Press(dialog, 0));
				Assert.Contains(Function.Mat + "(3", Typed(form));
				// The tooltip timers are static and bound to the first panel's form, which closes here.
				TabsControl.timerErrorHide.Enabled = TabsControl.timerErrorShow.Enabled = false;
			}
		}

		[Fact]
		public void InsertDialogsSendTheirResultToTheWorksheetAndCancelSendsNothing()
		{
			using (Form1 form = Start())
			{
				Answer(() => Item(form, 1, GlobalParams.StringsGUI[88]).PerformClick(), dialog => Press(dialog, 0));
				Answer(() => Item(form, 1, GlobalParams.StringsGUI[188]).PerformClick(), dialog => Press(dialog, 0));
				Answer(() => Item(form, 1, GlobalParams.StringsGUI[127]).PerformClick(), dialog => Press(dialog, 0));
				Answer(() => Item(form, 1, GlobalParams.StringsGUI[249]).PerformClick(), dialog =>
				{
					VariousList units = (VariousList)Field(dialog, "lbUnits");
					units.SelectedIndex = 0;
					Press(dialog, 0);
				});
				string typed = Typed(form);
				Assert.Contains("(", typed);
				Assert.Contains(Function.Mat, typed);
				Assert.True(typed.Length > 10, typed);

				foreach (int caption in new[] { 88, 188, 127, 249 })
					Answer(() => Item(form, 1, GlobalParams.StringsGUI[caption]).PerformClick(), dialog => Press(dialog, 1));
				Assert.Equal(typed, Typed(form));
			}
		}

		[Fact]
		public void FunctionsInsertsAnOperatorAConstantABooleanOperatorAndThePagesFunction()
		{
			using (Form1 form = Start())
			{
				Worksheet page = form.Controls.OfType<Worksheet>().Single();
				page.Insert("f(x):=x^2");
				page.Insert("ENTER");
				foreach (var pick in new[] { Tuple.Create(1, "+"), Tuple.Create(2, "π"), Tuple.Create(4, "≤"), Tuple.Create(7, "f") })
					Answer(() => Item(form, 1, GlobalParams.StringsGUI[88]).PerformClick(), dialog =>
					{
						((VariousList)Field(dialog, "listBox2")).SelectedIndex = pick.Item1;
						VariousList list = (VariousList)Field(dialog, "listBoxFunctions");
						list.SelectedIndex = Array.FindIndex(list.Items.ToArray(), item => item.Text == pick.Item2);
						Press(dialog, 0);
					});
				Assert.Equal(new[] { "f(x):=x^2", "+π≤f(" }, page.Regions.Select(r => r.ToString()));
			}
		}

		[Fact]
		public void ATapOnTheBottomBandOfInsertMatrixAddsARow()
		{
			using (Form1 form = Start())
			{
				Answer(() => Item(form, 1, GlobalParams.StringsGUI[127]).PerformClick(), dialog =>
				{
					typeof(Form).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { new MouseEventArgs(MouseButtons.Left, 1, dialog.ClientSize.Width / 2, dialog.ClientSize.Height - 5, 0) });
					Press(dialog, 0);
				});
				Assert.Equal(Function.Mat + "(4" + GlobalParams.ArgumentsSeparator + "3)", form.Controls.OfType<Worksheet>().Single().Regions[0].ToString());
			}
		}

		[Fact]
		public void InsertMatrixTooNarrowForThePreviewShowsAPlaceholderWithACellForEachPlace()
		{
			using (Form1 form = Start())
			{
				Term[] preview = null;
				Answer(() => Item(form, 1, GlobalParams.StringsGUI[127]).PerformClick(), dialog =>
				{
					// A narrow dialog and counts of a hundred leave no room for the real preview.
					dialog.Width = 120;
					MethodInfo keyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
					for (int i = 3; i < 100; i++)
						foreach (Keys key in new[] { Keys.Down, Keys.Right })
							keyDown.Invoke(dialog, new object[] { new KeyEventArgs(key) });
					dialog.Refresh();
					preview = ((MathControl)Field(dialog, "math")).Terms;
					Press(dialog, 1);
				});
				// The placeholder's terms: its cells, its row count, its column count, and mat.
				Assert.Equal(Function.Mat, preview[preview.Length - 1].Text);
				Assert.Contains("…", preview.Select(t => t.Text));
				Assert.Equal(int.Parse(preview[preview.Length - 3].Text) * int.Parse(preview[preview.Length - 2].Text), preview.Length - 3);
			}
		}

		[Fact]
		public void SaveNewReopenFromRecentFilesAndPropertiesComeBack()
		{
			string file = Path.Combine(Path.GetTempPath(), "program-tests.sm");
			File.Delete(file);
			using (Form1 form = Start())
			{
				Page(form).Insert("1");
				Answer(() => Item(form, 0, GlobalParams.StringsGUI[217]).PerformClick(), dialog =>
				{
					((TextBox)Field(dialog, "tbTitle")).Text = "Sums";
					Press(dialog, 0);
				});
				form.SaveFile(file);
				Assert.True(File.Exists(file));

				Item(form, 0, GlobalParams.StringsGUI[301]).PerformClick();
				Assert.Empty(Page(form).Regions);

				Item(form, 0, GlobalParams.StringsGUI[304]).MenuItems.Cast<RecentToolStripItem>().Single().PerformClick();
				Assert.Equal(file, Page(form).FileName);
				Assert.Single(Page(form).Regions);
				Assert.Equal("Sums", Page(form).MetaData["ENG"].Title);

				// Cancel in the properties leaves them as they are.
				Answer(() => Item(form, 0, GlobalParams.StringsGUI[217]).PerformClick(), dialog =>
				{
					((TextBox)Field(dialog, "tbTitle")).Text = "Other";
					Press(dialog, 1);
				});
				Assert.Equal("Sums", Page(form).MetaData["ENG"].Title);
			}
		}

		[Fact]
		public void ExamplesOpenTheChosenOneAndCancelOpensNothing()
		{
			using (Form1 form = Start())
			{
				Answer(() => Item(form, 0, GlobalParams.StringsGUI[219]).PerformClick(), dialog => Press(dialog, 1));
				Assert.Equal(string.Empty, Page(form).FileName);
				Answer(() => Item(form, 0, GlobalParams.StringsGUI[219]).PerformClick(), dialog =>
				{
					((VariousList)Field(dialog, "lbExamples")).SelectedIndex = 1;
					Press(dialog, 0);
				});
				Assert.Equal("functions.sm", Path.GetFileName(Page(form).FileName));
			}
		}

		[Fact]
		public void MathBookGoesToALinkedPageBackAndHome()
		{
			using (Form1 form = Start())
				Answer(() => Item(form, 5, GlobalParams.StringsGUI[141]).PerformClick(), book =>
				{
					Worksheet page = book.Controls.OfType<Worksheet>().Single();
					Assert.Equal("index.sm", page.Title);
					Assert.Equal(GlobalParams.StringsMathBookContent[0], page.Regions[0].ToString());
					page.GetType().GetMethod("OpenLink", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { "help.sm" });
					Assert.Equal("help.sm", page.Title);
					book.Menu.MenuItems[2].PerformClick();
					Assert.Equal("index.sm", page.Title);
					page.GetType().GetMethod("OpenLink", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { "help.sm" });
					book.Menu.MenuItems[1].PerformClick();
					Assert.Equal("index.sm", page.Title);
					Press(book, 0);
				});
		}

		[Fact]
		public void APluginSwitchedOffStopsServingTheWorksheet()
		{
			using (Form1 form = Start())
			{
				string text = GlobalParams.StringsGUI[75];
				Func<bool> offered = () => form.Menu.MenuItems[1].MenuItems.Cast<MenuItem>().Any(i => i.Text == text);
				Action<string> toggle = button => Answer(() => Item(form, 4, GlobalParams.StringsGUI[225]).PerformClick(), dialog =>
				{
					VariousList list = (VariousList)Field(dialog, "lbPluginsList");
					list.SelectedIndex = GlobalParams.Plugins.FindIndex(p => p.Plugin is IPluginCustomRegion);
					((MenuItem)Field(dialog, button)).PerformClick();
					Press(dialog, 1);
				});
				toggle("btnStop");
				Assert.False(offered());
				toggle("btnStart");
				Assert.True(offered());
			}
		}

		[Fact]
		public void AboutListsTheProgramAndItsLibrariesAndDonationShowsItsAccounts()
		{
			string current = Environment.CurrentDirectory;
			Environment.CurrentDirectory = folder;
			try
			{
				using (Form1 form = Start())
				{
					string[] libraries = null;
					Answer(() => Item(form, 5, GlobalParams.StringsGUI[512]).PerformClick(), dialog =>
					{
						var items = ((VariousList)Field(dialog, "listLibrary")).Items;
						libraries = Enumerable.Range(0, items.Count).Select(i => items[i].Text).ToArray();
						Press(dialog, 0);
					});
					Assert.Equal(new[] { "SyLib.dll", "NuLib.dll", "FileDialog.dll", "canvas.dll", "ioman.dll" }, libraries.Select(l => l.Split(',')[0]));
					string[] donation = null;
					Answer(() => Item(form, 5, GlobalParams.StringsGUI[103]).PerformClick(), dialog =>
					{
						donation = new[] { dialog.Text, ((TextBox)Field(dialog, "textBox3")).Text };
						Press(dialog, 0);
					});
					Assert.Equal(new[] { GlobalParams.StringsGUI[103], "Z:Z000000000000\t\tU:U000000000000\t\tR:R000000000000\t\tE:E000000000000" }, donation);
				}
			}
			finally
			{
				Environment.CurrentDirectory = current;
			}
		}
	}
}
