using System;
using System.Windows.Forms;

namespace SquadManagerRemoteViewer
{
    static class Program
    {
        /// <summary>
        /// The main entry point of the RemoteViewer.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new RemoteViewerMain());
        }
    }
}
