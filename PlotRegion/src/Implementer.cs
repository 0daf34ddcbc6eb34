/*
 * Registers a plug-in that inserts 2D and 3D plot regions and builds their context menus.
 * Initialize fills the dependency and menu arrays that the interface properties return. It also
 * hooks the shared animation timer, which advances a static step counter. The context menu is
 * rebuilt from the region's current state on every request, and its handlers write back to that
 * same region, often followed by a request to re-evaluate it. GIF export renders every frame on
 * the calling thread, then hands the bitmaps to a nested encoder that runs on a background thread
 * and reports progress through an event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalviMex.Manager;
using System.IO;
using System.Reflection;
using System.Threading;
using Gif.Components;
using System.Collections.Generic;

namespace TalviMex.Control
{
    public class Implementer : IPluginCustomRegion, IPlugin, IDisposable
    {
        #region Fields
        /// <summary>
        /// These are filled only by Initialize, so the interface properties return null until it
        /// has run.
        /// </summary>
        AssemblyInfo[] dependences;
        MenuButton[] menuItems;
        DragAndDropFileType[] dragAndDropFileTypes;
        #endregion
        MenuButton[] IPluginCustomRegion.MenuItems
        {
            get { return this.menuItems; }
        }

        DragAndDropFileType[] IPluginCustomRegion.DragAndDropFileTypes
        {
            get { return this.dragAndDropFileTypes; }
        }

        bool IPluginCustomRegion.IsCurrentClipboardSupported
        {
            get
            {
                // Pasting is reported as supported only when the clipboard holds Unicode text.
                IDataObject iData = Clipboard.GetDataObject();
                return iData.GetDataPresent(DataFormats.UnicodeText);
            }
        }

        RegionBase IPluginCustomRegion.CreateNew()
        {
            return new PlotRegion();
        }

        private void ExportToGif(MenuButtonArgs args)
        {

            // The cast assumes the menu was opened on a PlotRegion; any other region type throws
            // InvalidCastException here.
            var plotRegion = (PlotRegion)args.CurrentRegion;
            var gif = new GifCreator();
            gif.fileName = args.DialogPath;
            gif.repeat = plotRegion.Repeat;
            // A Repeat of -1 (the mode the first play-mode menu item sets) or no recorded frames
            // in either array produces a single still image, and repeat is forced to -1 for it.
            if (plotRegion.Repeat == -1 || (plotRegion.vertexes2D.Length == 0 && plotRegion.vertexes3D.Length == 0))
            {
                gif.images = new Image[1];
                gif.images[0] = plotRegion.DrawToBitmap();
                gif.repeat = -1;
            }
            else
            {
                if (plotRegion.PType == PlotType.Plot2D)
                {
                    // Each frame is loaded into the renderer, refreshed, actualized and then
                    // captured. All capturing happens here, before the thread starts, so the
                    // worker only encodes finished bitmaps.
                    gif.images = new Image[plotRegion.vertexes2D.Length];
                    for (int i = 0; i < plotRegion.vertexes2D.Length; i++)
                    {
                        plotRegion.ren.v2d = plotRegion.vertexes2D[i];
                        plotRegion.ren.Refresh();
                        plotRegion.ren.Actualize();
                        gif.images[i] = plotRegion.DrawToBitmap();
                    }
                    // Restores the frame at vertexIndex so the region shows the same frame it
                    // showed before the export (the first one while vertexIndex is -1).
                    plotRegion.ren.v2d = plotRegion.vertexes2D[System.Math.Max(plotRegion.vertexIndex, 0)];
                    plotRegion.ren.Refresh();
                    plotRegion.ren.Actualize();
                }
                else if (plotRegion.PType == PlotType.Plot3D)
                {
                    gif.images = new Image[plotRegion.vertexes3D.Length];
                    for (int i = 0; i < plotRegion.vertexes3D.Length; i++)
                    {
                        plotRegion.ren.v3d = plotRegion.vertexes3D[i];
                        plotRegion.ren.Refresh();
                        plotRegion.ren.Actualize();
                        gif.images[i] = plotRegion.DrawToBitmap();
                    }
                    plotRegion.ren.v3d = plotRegion.vertexes3D[System.Math.Max(plotRegion.vertexIndex, 0)];
                    plotRegion.ren.Refresh();
                    plotRegion.ren.Actualize();
                }
            }
            // The handler is subscribed before the thread starts so no progress report is missed.
            // It is invoked on the worker thread.
            gif.OnStatusChanged += plotRegion.gifCreator_onStatusChanged;
            gif.frameRate = plotRegion.frameRate;
            var t = new Thread(new ThreadStart(gif.Create));
            // A background thread does not keep the process alive if the application exits during
            // an export.
            t.IsBackground = true;
            t.Start();
        }

               
        MenuButton[] IPluginCustomRegion.GetContextMenuItems(RegionBase region)
        {
            // The menu is rebuilt on every request, so its check and enable states always reflect
            // the region's values at that moment.
            var changeGrid = new MenuButton(GlobalParams.StringsGUI[156], ChangeGrid);
            var changeAxes = new MenuButton(GlobalParams.StringsGUI[530], ChangeAxes);
            var animateByVariable = new MenuButton(GlobalParams.StringsGUI[525]);
            var animation = new MenuButton(GlobalParams.StringsGUI[526]);
            var separator = new MenuButton("-");
            var exportToGif = new MenuButton(GlobalParams.StringsGUI[76] + "...", ExportToGif);
            changeGrid.Checked = ((PlotRegion)region).DrawGrid;
            changeAxes.Checked = ((PlotRegion)region).DrawAxes;
            exportToGif.SaveFileFilter = "Animated Gif files (*.gif)|*.gif";
            // The handler parses the item's text back with Convert.ToInt32, so each label must
            // stay the plain number. All rates are disabled while Repeat is -1.
            foreach (var item in new int[] { 1, 2, 5, 10, 20, 25, 50 })
            {
                string str = item.ToString();
                var setFrameRate = new MenuButton(str, delegate(MenuButtonArgs args) { ((PlotRegion)region).frameRate = Convert.ToInt32(args.MenuItemText); });
                if (item == ((PlotRegion)region).frameRate) setFrameRate.Checked = true;
                if (((PlotRegion)region).Repeat == -1) setFrameRate.Enabled = false;
                animation.AppendChild(setFrameRate);
            }

            var nextStepChange = new MenuButton(GlobalParams.StringsGUI[534], delegate(MenuButtonArgs args){
                ((PlotRegion)region).ShowNextStep(true);
            });
            var oldStepChange = new MenuButton(GlobalParams.StringsGUI[535], delegate(MenuButtonArgs args){
                ((PlotRegion)region).ShowNextStep(false);
            });
            // Each play-mode item calls SubscribeAnimator before setting Repeat to -1, 1 or 0, and
            // the check marks below compare against those same values.
            var animaTypeStopped = new MenuButton(GlobalParams.StringsGUI[533], delegate(MenuButtonArgs args){
                 ((PlotRegion)region).SubscribeAnimator();
                ((PlotRegion)region).Repeat = -1;
            });
            var animaTypePlayOnce = new MenuButton(GlobalParams.StringsGUI[531], delegate(MenuButtonArgs args){
                ((PlotRegion)region).SubscribeAnimator();
                ((PlotRegion)region).Repeat = 1;
            });
            var animaTypeLoop= new MenuButton(GlobalParams.StringsGUI[532], delegate(MenuButtonArgs args){
                ((PlotRegion)region).SubscribeAnimator();
                ((PlotRegion)region).Repeat = 0;
            });

            // Alt+Right shows the next frame and Alt+Left the previous one, as PlotRegion.OnKeyDown
            // does while the region has the focus.
            nextStepChange.ShortcutKey = Keys.Right | Keys.Alt;
            oldStepChange.ShortcutKey = Keys.Left | Keys.Alt;
            animaTypeStopped.Checked = ((PlotRegion)region).Repeat == -1;
            animaTypePlayOnce.Checked = ((PlotRegion)region).Repeat == 1;
            animaTypeLoop.Checked = ((PlotRegion)region).Repeat == 0;
            animation.AppendChild(new MenuButton("-"));
            animation.AppendChild(nextStepChange);
            animation.AppendChild(oldStepChange);
            animation.AppendChild(new MenuButton("-"));
            animation.AppendChild(animaTypeStopped);
            animation.AppendChild(animaTypePlayOnce);
            animation.AppendChild(animaTypeLoop);

            // The whole animation submenu is disabled while no step is selected, whether
            // currentStep is null or empty.
            if (String.IsNullOrEmpty(((PlotRegion)region).currentStep)) animation.Enabled = false;


            // When no steps are listed, a null currentStep gets an item that requests evaluation,
            // while any other value gets a disabled placeholder.
            if (((PlotRegion)region).possibleSteps.Count == 0)
            {
                if (((PlotRegion)region).currentStep == null)
                {
                    animateByVariable.AppendChild(GlobalParams.StringsGUI[527], delegate(MenuButtonArgs args)
                    {
                        ((RegionEvaluable)region).RequestForEvaluation(CalculateType.Run, (RegionEvaluable)region, true);
                    });
                }
                else
                {
                    MenuButton emptyText = new MenuButton(GlobalParams.StringsGUI[528]);
                    emptyText.Enabled = false;
                    animateByVariable.AppendChild(emptyText);
                }
            }
            else if (!String.IsNullOrEmpty(((PlotRegion)region).currentStep))
            {
                // When steps exist and one is selected, this item clears the selection and
                // re-evaluates, and a separator follows it.
                animateByVariable.AppendChild(new MenuButton(GlobalParams.StringsGUI[90], delegate(MenuButtonArgs args)
                {
                    ((PlotRegion)region).currentStep = string.Empty;
                    ((RegionEvaluable)region).RequestForEvaluation(CalculateType.Run, (RegionEvaluable)region, true);                    
                }));
                animateByVariable.AppendChild(new MenuButton("-"));
            }

            foreach (string item in ((PlotRegion)region).possibleSteps)
            {
                // Clicking the checked step clears currentStep, and clicking any other step
                // selects it. In both cases the check flips and the region is re-evaluated.
                var btn = new MenuButton(item, delegate(MenuButtonArgs args)
                {
                    ((PlotRegion)region).currentStep = args.MenuItemChecked ? string.Empty : args.MenuItemText;
                    args.MenuItemChecked = !args.MenuItemChecked;
                    ((RegionEvaluable)region).RequestForEvaluation(CalculateType.Run, (RegionEvaluable)region, true);
                });                
                if (item == ((PlotRegion)region).currentStep) btn.Checked = true;
                animateByVariable.AppendChild(btn);
          }

            // The order in this array sets the order of the items on screen.
            return new MenuButton[]
            {
                changeGrid,
                changeAxes,
                animateByVariable,
                animation,
                separator,
                exportToGif
                
            };
        }

        AssemblyInfo[] IPlugin.Dependences
        {
            get { return this.dependences; }
        }

        private void Insert2D(MenuButtonArgs args)
        {
            PlotRegion region = new PlotRegion();

            // A desktop PC gets 350 and other platforms 220. The height is two-thirds of the width, for
            // example 220 / 1.5 = 146.67, truncated to 146, and both sides are then scaled by
            // ScreenFactorAccept.
            int defaultSize = 350;
            if (GlobalParams.Platform != PlatformType.PC)
                defaultSize = 220;
            
            region.Size = new Size(GlobalParams.ScreenFactorAccept(defaultSize), GlobalParams.ScreenFactorAccept((int)(defaultSize / 1.5)));
            // The command carries the plot type as its integer, so this sends "PLOT3|0". Reset and
            // the canvas refresh run after it.
            region.OnCommandSend("PLOT3|" + (int)PlotType.Plot2D);            
            region.Reset(false);
            region.RefreshCanvas();
            // Assigning CurrentRegion is the only way the new region is returned to the caller.
            args.CurrentRegion = region;
        }

        private void Insert3D(MenuButtonArgs args)
        {
            PlotRegion region = new PlotRegion();

            int defaultSize = 350;
            if (GlobalParams.Platform != PlatformType.PC)
                defaultSize = 220;
            
            region.Size = new Size(GlobalParams.ScreenFactorAccept(defaultSize),GlobalParams.ScreenFactorAccept((int)(defaultSize / 1.5)));            
            // Identical to Insert2D except that the command sent is "PLOT3|1".
            region.OnCommandSend("PLOT3|" + (int)PlotType.Plot3D);            
            region.Reset(false);
            region.RefreshCanvas();
            args.CurrentRegion = region;
        }

        /// <summary>
        /// Negating the item's checked state makes the grid the opposite of what the menu showed
        /// when it was clicked.
        /// </summary>
        private void ChangeGrid(MenuButtonArgs args)
        {
            ((PlotRegion)args.CurrentRegion).DrawGrid = !args.MenuItemChecked;          
        }

        private void ChangeAxes(MenuButtonArgs args)
        {
            ((PlotRegion)args.CurrentRegion).DrawAxes = !args.MenuItemChecked; 
        }

        void IPlugin.Initialize()
        {

            // Declares the host application this plug-in depends on, by name, version and
            // identifier.
            this.dependences = new AssemblyInfo[]
            { new AssemblyInfo("TalviMex Studio", new Version(0, 90), new Guid("a37cba83-b69c-4c71-9992-55ff666763bd"))
            };

            MenuButton regionsMenu = new MenuButton(GlobalParams.StringsGUI[151]);
            MenuButton insert2D = new MenuButton(GlobalParams.StringsGUI[152], Insert2D);
            MenuButton insert3D = new MenuButton(GlobalParams.StringsGUI[153], Insert3D);
            insert2D.Behavior = MenuButtonBehavior.Simple;
            insert2D.Icon = GlobalParams.GetImageFromResources(Assembly.GetExecutingAssembly(),
                "PlotRegion.Resources.oscilloscope.png");
            // Only the 2D item gets an icon and a displayed shortcut text, and no key is bound to
            // it here.
            insert2D.ShortcutKeyDisplayString = "@";
            insert3D.Behavior = MenuButtonBehavior.Simple;            
            regionsMenu.AppendChild(insert2D);
            regionsMenu.AppendChild(insert3D);

            menuItems = new MenuButton[]
            {
                regionsMenu
            };

            // The array is empty rather than null, so the plug-in accepts no dropped files.
            dragAndDropFileTypes = new DragAndDropFileType[0];

            // The static timer is shared by all plot regions. animaStep counts from 0 up to 1000 /
            // Interval - 1 and then wraps; for example, an Interval of 40 gives 1000 / 40 - 1 =
            // 24, so 25 steps, which is about one second per cycle.
            PlotRegion.animaTimer.Tick += (sender, e) =>
            {
                if (PlotRegion.animaStep >= 1000 / PlotRegion.animaTimer.Interval - 1) PlotRegion.animaStep = 0;
                else PlotRegion.animaStep++;
            };
        }

        void IDisposable.Dispose()
        {
        }



        /// <summary>
        /// Holds the frames and settings that ExportToGif fills in, then encodes them when Create
        /// runs on the worker thread.
        /// </summary>
        class GifCreator
        {
            public Image[] images;
            public float frameRate;
            public int repeat;
            private StatusEventHandler statusChanged;
            public string fileName;
            /// <summary>
            /// Explicit accessors keep the combined delegate in statusChanged, so Create can invoke
            /// it directly after a null check.
            /// </summary>
            public event StatusEventHandler OnStatusChanged
            {
                add
                {
                    this.statusChanged = (StatusEventHandler)Delegate.Combine(this.statusChanged, value);
                }
                remove
                {
                    this.statusChanged = (StatusEventHandler)Delegate.Remove(this.statusChanged, value);
                }
            }
            

            public void Create()
            {
                try
                {
                    AnimatedGifEncoder gif = new AnimatedGifEncoder();
                    gif.Start(this.fileName);
                    gif.SetFrameRate(frameRate);
                    gif.SetRepeat(repeat);
                    // Progress is reported after each frame as i * 100 / Length using integer
                    // division; with 4 frames it reports 0, 25, 50 and 75 percent.
                    for (int i = 0; i < images.Length; i++)
                    {
                        gif.AddFrame(images[i]);
                        if (this.statusChanged != null)
                        {
                            this.statusChanged(null, GlobalParams.StringsGUI[76] + ": " + (i * 100 / images.Length) + "%");
                        }
                    }
                    gif.Finish();
                }
                catch(Exception e)
                {
                    // Any exception from the encoder is reported as a status message through the
                    // same event instead of escaping the worker thread.
                    if (this.statusChanged != null)
                    {
                        this.statusChanged(null, GlobalParams.StringsGUI[76] + e.Message);
                    }
                    return;
                }
                // This final 100% report runs after the success path only; the failure path returns above.
                if (this.statusChanged != null)
                {
                    this.statusChanged(null, GlobalParams.StringsGUI[76] + ": 100%");
                }
            }
        }
    }
}
