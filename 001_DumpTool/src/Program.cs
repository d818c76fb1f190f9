using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[assembly: InternalsVisibleTo("ElveRo.Tests")]

namespace DumpTool
{
    internal static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for common dialogs such as
        /// OpenFileDialog and FolderBrowserDialog.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
