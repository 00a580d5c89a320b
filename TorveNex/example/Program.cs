/*
 * Example host for TorveNex: builds and validates a ticket as FenneRo does, shows it in a
 * LicensePanel and opens the trial notice with its days remaining and message.
 */
using System;
using System.Windows.Forms;
using TorveNex;

namespace TorveNexExample
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            ExcelLicense.Vendor = "20100202";
            ExcelLicense.Product = "6";
            ExcelLicense.Ticket ticket = new ExcelLicense.Ticket("Free trial", "GBSTrial1", "1.0", "999", "GalbeRa.data", "", true, "");
            ticket.Validate();

            Form form = new Form();
            form.Text = "TorveNex example";
            LicensePanel panel = new LicensePanel();
            form.ClientSize = panel.Size;
            panel.Dock = DockStyle.Fill;
            panel.Ticket = ticket;
            form.Controls.Add(panel);
            form.Shown += delegate { new ShowDaysRemaining("TorveNex example", ticket.DaysRemaining, ticket.Message).Show(form); };
            Application.Run(form);
        }
    }
}
