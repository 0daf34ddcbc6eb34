/*
 * The main window. Start-up loads the languages, the units and the plug-ins into GlobalParams
 * (the plug-ins are disposed when the window closes) and sets the naming of the function names
 * that the language file selects. The active worksheet fills the window and the key panels float
 * over it. The menus run the file commands, the insert dialogs, evaluation, the key panels, full
 * screen, the plug-in list and the help screens; every text they give goes to the worksheet's
 * Insert. The arguments are worksheet files to open.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

using TalviMex.Manager;
using TalviMex.Control;

namespace TalviMex.Handheld
{
	public class Form1 : Form
	{
		private Worksheet page;
		private string[] files;
		private List<TabsControl> panels = new List<TabsControl>();
		private List<string> recent = new List<string>();
		private MainMenu mainMenu = new MainMenu();
		private MenuItem menuRecent, menuInsert, menuFullScreen;
		private int insertItems;

		public Form1(string[] args)
		{
			GlobalParams.LoadAvailableLanguages();
			GlobalParams.SetLanguage(CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName);
			GlobalParams.InitUnits();
			GlobalParams.LoadPlugins(GlobalParams.ApplicationPath);
			// The naming of function names that the language file selects.
			GlobalParams.NamingType = GlobalParams.CurrentNamingType;
			files = args;

			ClientSize = new System.Drawing.Size(240, 268);
			Icon = Utility.GetIcon("app");

			MenuItem file = Add(mainMenu.MenuItems, 300, null);
			Add(file.MenuItems, 301, delegate { SetPage(new Worksheet()); });
			Add(file.MenuItems, 164, delegate { string name = TalviMex.Dialogs.FileDialog.Open(this, Filter(FileBehavior.Open)); if (name != null) OpenFile(name); });
			Add(file.MenuItems, 302, delegate { SaveFile(page.FileName); });
			Add(file.MenuItems, 303, delegate { SaveFile(null); });
			menuRecent = Add(file.MenuItems, 304, null);
			Add(file.MenuItems, 217, delegate { FileProperties dialog = new FileProperties(); dialog.currentFile = page; Show(dialog); });
			Add(file.MenuItems, 219, delegate { Examples dialog = new Examples(); if (Show(dialog) == DialogResult.OK && dialog.FileToOpen != string.Empty) OpenFile(dialog.FileToOpen); });
			Add(file.MenuItems, 305, delegate { Close(); });

			menuInsert = Add(mainMenu.MenuItems, 74, null);
			Add(menuInsert.MenuItems, 88, delegate { Functions dialog = new Functions(); dialog.currentFile = page; if (Show(dialog) == DialogResult.OK) page.Insert(dialog.GetSelectedFunction); });
			Add(menuInsert.MenuItems, 188, delegate { InsertOperators dialog = new InsertOperators(); if (Show(dialog) == DialogResult.OK) page.Insert(dialog.GetOperator); });
			Add(menuInsert.MenuItems, 127, delegate { InsertMatrixDialog(); });
			Add(menuInsert.MenuItems, 249, delegate { InsertUnit dialog = new InsertUnit(); if (Show(dialog) == DialogResult.OK) page.Insert(dialog.GetUnit); });
			insertItems = menuInsert.MenuItems.Count;

			Add(mainMenu.MenuItems, 312, delegate { page.Evaluate(); });

			MenuItem view = Add(mainMenu.MenuItems, 306, null);
			MenuItem keyPanels = Add(view.MenuItems, 307, null);
			string folder = GlobalParams.ApplicationPath + GlobalParams.pth + "panel";
			if (Directory.Exists(folder))
			{
				string[] names = Directory.GetFiles(folder, "*.txt");
				Array.Sort(names);
				foreach (string name in names)
					if (!Path.GetFileName(name).StartsWith("_"))
					{
						TabsControl panel = new TabsControl(Path.GetFileName(name));
						panel.Location = panel.pnt[0];
						panel.Visible = panels.Count == 0;
						panel.InsertHandler += new EventHandler(panel_InsertHandler);
						panels.Add(panel);
						Controls.Add(panel);
						MenuItem item = new MenuItem(panel.Text);
						item.Click += delegate { panel.Show(); panel.BringToFront(); };
						keyPanels.MenuItems.Add(item);
					}
			}
			menuFullScreen = Add(view.MenuItems, 308, delegate { menuFullScreen.Checked = !menuFullScreen.Checked; Utility.SetFullScreen(menuFullScreen.Checked); });
			Add(view.MenuItems, 309, delegate { Utility.Minimize(); });

			MenuItem tools = Add(mainMenu.MenuItems, 310, null);
			Add(tools.MenuItems, 225, delegate { Show(new PluginsDialog()); BuildInsertMenu(); });

			MenuItem help = Add(mainMenu.MenuItems, 311, null);
			Add(help.MenuItems, 141, delegate { Show(new MathBook()); });
			Add(help.MenuItems, 512, delegate { Show(new About()); });
			Add(help.MenuItems, 103, delegate { Show(new Donation()); });
			Menu = mainMenu;

			SetPage(new Worksheet());
		}

		private static MenuItem Add(System.Windows.Forms.Menu.MenuItemCollection items, int text, EventHandler click)
		{
			MenuItem item = new MenuItem(GlobalParams.StringsGUI[text]);
			if (click != null)
				item.Click += click;
			items.Add(item);
			return item;
		}

		private DialogResult Show(Form dialog)
		{
			return dialog.ShowDialog(this);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			foreach (string name in files)
				OpenFile(name);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			GlobalParams.DisposePlugins();
		}

		private void SetPage(Worksheet value)
		{
			if (page != null)
			{
				Controls.Remove(page);
				page.Dispose();
			}
			page = value;
			page.Dock = DockStyle.Fill;
			Controls.Add(page);
			page.SendToBack();
			page.Focus();
			BuildInsertMenu();
			UpdateTitle();
		}

		/// <summary>
		/// The insert menu: the four dialogs, then the insert items of the enabled region plug-ins.
		/// </summary>
		private void BuildInsertMenu()
		{
			while (menuInsert.MenuItems.Count > insertItems)
				menuInsert.MenuItems.RemoveAt(insertItems);
			MenuItem[] items = page.GetInsertMenuItems();
			if (items.Length > 0)
				menuInsert.MenuItems.Add("-");
			menuInsert.MenuItems.AddRange(items);
		}

		private void UpdateTitle()
		{
			Text = (string.IsNullOrEmpty(page.Title) ? string.Empty : page.Title + " - ") + GlobalParams.Info.Title;
		}

		/// <summary>
		/// "Description (*.ext)|*.ext" for each file type that an enabled plug-in can open or save.
		/// </summary>
		private static string Filter(FileBehavior behavior)
		{
			List<string> filter = new List<string>();
			foreach (PluginInfo info in GlobalParams.Plugins)
				if (info.Enabled && info.Plugin is IPluginHandleFileTypes)
					foreach (FileType type in ((IPluginHandleFileTypes)info.Plugin).FileTypesHandled)
						if ((type.Behavior & behavior) != 0)
						{
							string masks = "*" + string.Join(";*", type.Extensions);
							filter.Add(type.Description + " (" + masks + ")|" + masks);
						}
			return string.Join("|", filter.ToArray());
		}

		public void OpenFile(string fileName)
		{
			bool opened = false;
			try
			{
				opened = page.Open(fileName);
			}
			catch (IOException)
			{
			}
			if (!opened)
			{
				MessageBox.Show(this, EvaluationException.GetErrorText(File.Exists(fileName) ? Errors.FileHasWrongFormat : Errors.CanNotFindFile) + "\n" + fileName, GlobalParams.Info.Title);
				return;
			}
			AddRecent(page.FileName);
			BuildInsertMenu();
			UpdateTitle();
		}

		/// <summary>
		/// Saves under the name, or asks for one (Save as) when it is null or empty.
		/// </summary>
		public void SaveFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				fileName = TalviMex.Dialogs.FileDialog.Save(this, Filter(FileBehavior.Save), page.FileName);
			if (fileName == null)
				return;
			if (!page.Save(fileName))
			{
				MessageBox.Show(this, EvaluationException.GetErrorText(Errors.XMCDFileCanNotBeFullySaved) + "\n" + fileName, GlobalParams.Info.Title);
				return;
			}
			AddRecent(page.FileName);
			UpdateTitle();
		}

		/// <summary>
		/// The file goes to the top of Recent files (five at most).
		/// </summary>
		private void AddRecent(string fileName)
		{
			recent.Remove(fileName);
			recent.Insert(0, fileName);
			if (recent.Count > 5)
				recent.RemoveAt(5);
			menuRecent.MenuItems.Clear();
			foreach (string name in recent)
			{
				RecentToolStripItem item = new RecentToolStripItem(name);
				item.Click += delegate(object sender, EventArgs e) { OpenFile(((RecentToolStripItem)sender).RecentPage.FullName); };
				menuRecent.MenuItems.Add(item);
			}
		}

		private void InsertMatrixDialog()
		{
			InsertMatrix dialog = new InsertMatrix();
			if (Show(dialog) == DialogResult.OK)
				page.Insert(dialog.SelectedMatrix);
		}

		private void panel_InsertHandler(object sender, EventArgs e)
		{
			string text = ((InsertArgs)e).Text;
			if (text == "INSERTMATRIX")
				InsertMatrixDialog();
			else
				page.Insert(text);
		}
	}
}
