/*
 * Starts the program: it sets up WinForms rendering and hooks both error handlers before
 * Options.initialize runs, then passes the command-line arguments to the main window and runs its
 * message loop.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Squad_Manager.Technical;
using Squad_Manager.UI;

namespace Squad_Manager
{
    static class Program
    {
        /// <summary> Start of Squad Manager: error handlers, options, main window. </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // CatchException sends exceptions from window message handling to the ThreadException
            // handler; WinForms requires this call before any window is created.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += new ThreadExceptionEventHandler(ErrorHandling.unhandledThreadExceptionHandler);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(ErrorHandling.unhandledExceptionHandler);

            Options.initialize();
            Application.Run(new Form1(args));
        }
    }
}
