/*
 * Stand-in for Gif.Components.AnimatedGifEncoder of NGif (an outside library, not served here). It offers only
 * the members the plot plug-in calls (Start, SetFrameRate, SetRepeat, AddFrame, Finish) and hands the encoding
 * to SixLabors.ImageSharp. Frames are collected in memory and the file is written by Finish.
 */
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;

namespace Gif.Components
{
    public class AnimatedGifEncoder
    {
        private string fileName;
        private int delay;       // frame delay in hundredths of a second
        private int repeat = -1; // NGif: -1 = no loop block (play once), 0 = loop forever, n = n loops
        private Image<Rgba32> gif;

        public bool Start(string file)
        {
            fileName = file;
            gif = null;
            return !string.IsNullOrEmpty(file);
        }

        public void SetFrameRate(float fps)
        {
            if (fps != 0f)
                delay = (int)System.Math.Round(100f / fps);
        }

        public void SetRepeat(int iter)
        {
            if (iter >= 0)
                repeat = iter;
        }

        public bool AddFrame(System.Drawing.Image im)
        {
            if (im == null || fileName == null)
                return false;
            Image<Rgba32> frame;
            using (var ms = new MemoryStream())
            {
                im.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;
                frame = Image.Load<Rgba32>(ms);
            }
            frame.Frames.RootFrame.Metadata.GetGifMetadata().FrameDelay = delay;
            if (gif == null)
                gif = frame;
            else
            {
                gif.Frames.AddFrame(frame.Frames.RootFrame);
                frame.Dispose();
            }
            return true;
        }

        public bool Finish()
        {
            if (gif == null)
                return false;
            // ImageSharp writes no loop block for a repeat count of 1, which is NGif's -1.
            gif.Metadata.GetGifMetadata().RepeatCount = (ushort)(repeat < 0 ? 1 : repeat);
            gif.SaveAsGif(fileName);
            gif.Dispose();
            gif = null;
            return true;
        }
    }
}
