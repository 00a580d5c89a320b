/*
 * Runs a MainForm built from the command-line arguments as the main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace FenneRo
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new App.Dialogs.MainForm(args));
        }
    }
}
