/*
 * Starts the app with a PeEditor form as its main window.
 */
using System;
using System.Windows.Forms;

namespace Personality_Builder_X64
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Blocks here until that form closes, then Main returns.
            Application.Run(new PeEditor());
        }
    }
}
