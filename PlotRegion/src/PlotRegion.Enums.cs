/*
 * Declares the plot kinds, mouse interaction modes and drawing styles that plot regions use.
 */
using TalviMex.Manager;
using System.Windows.Forms;

namespace TalviMex.Control
{
    public enum PlotType
    {
        Plot2D = 0,
        Plot3D = 1
    }
    public enum MouseEventType
    {
        Rotate = 0,
        Scroll = 1,
        Scale = 2
    }
    public enum RenderType
    {
        Points,
        Lines
    }
}
