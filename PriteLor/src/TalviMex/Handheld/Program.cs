/*
 * Starts the program: a Form1 built from the command-line arguments is run as the main window, and
 * Application.Run returns only when that window closes.
 */
using System;
using System.Windows.Forms;

using TalviMex.Manager;
using TalviMex.Math;
using TalviMex.Math.Numeric;
using TalviMex.Control;

namespace TalviMex.Handheld
{
    static class Program
    {
        /// <summary>
        /// The entry thread is marked multithreaded-apartment, as the Compact Framework entry point
        /// expects.
        /// </summary>
        [MTAThread]
        static void Main(string[] args)
        {
            Application.Run(new Form1(args));
        }
    }
}
