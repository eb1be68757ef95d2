using System;
using System.Windows.Forms;

namespace Wellara.FeedViewer
{
    static class Program
    {
        /// <summary>
        /// The program's entry point: the gadget window, handed the command-line feed links.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var main = new Main.Main();
            main.Args = args;
            Application.Run(main);
        }
    }
}
