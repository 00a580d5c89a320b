/*
 * Checks TorveNex licensing on a ticket that is never activated: the ticket's own answers, and how
 * RegisterDialog, LicensePanel and the ShowDaysRemaining notice show that refused state. NewTicket
 * builds every ticket from the same arguments and varies only the trial flag and the feature name,
 * so any difference between assertions comes from those two values. The UI tests read controls by
 * their field names through Field, so renaming a control field in a form breaks the matching
 * assertion.
 */
using System;
using System.Windows.Forms;
using TorveNex;
using Xunit;

namespace Tests
{
    public class LicenseTests
    {
        /// <summary>
        /// Only the feature name and the trial flag vary, so a trial ticket and a non-trial ticket
        /// differ in nothing else.
        /// </summary>
        static ExcelLicense.Ticket NewTicket(bool trial, string feature)
        {
            return new ExcelLicense.Ticket("Free trial", "GBSTrial1", "1.0", "999", "GalbeRa.data", feature, trial, "seed");
        }

        /// <summary>
        /// Casts whatever Ui.Get returns for the given name to T; a wrong type argument throws
        /// InvalidCastException instead of failing an assertion.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)Ui.Get(o, name);
        }

        [Fact]
        public void TicketIsRefusedByTheRuntime()
        {
            ExcelLicense.Ticket ticket = NewTicket(true, "");
            // Validate reports failure, and afterwards the ticket reads as not valid with zero
            // days; the following calls check that every query falls back to the same message or
            // to an empty string.
            Assert.False(ticket.Validate());
            Assert.False(ticket.Valid);
            Assert.Equal("Ticket not activated", ticket.Message);
            Assert.Equal(0, ticket.DaysRemaining);
            Assert.False(ticket.Initialize());
            Assert.Equal("Ticket not activated", ticket.GetRequestNumber());
            Assert.Equal("", ticket.GetActivationCode());
            Assert.Equal("", ticket.GetSerialNumber());
            Assert.Equal("", ticket.RemoteRelease());
            // Only the ending of the folder path is checked, so the test holds wherever that
            // folder is rooted.
            Assert.EndsWith("Tickets", ExcelLicense.SharedTicketFolder());

            // QuickValidate must not change the outcome: the second Validate is refused with the
            // same message.
            ticket.QuickValidate = true;
            Assert.False(ticket.Validate());
            Assert.Equal("Ticket not activated", ticket.Message);
        }

        [Fact]
        public void RegisterDialogShowsTheRefusedState()
        {
            Ui.Run(() =>
            {
                using (RegisterDialog dialog = new RegisterDialog())
                {
                    dialog.Ticket = NewTicket(false, "Pro");
                    dialog.Ticket.Validate();
                    // The ticket was validated after it was first assigned, so assigning it to
                    // itself hands the now-refused ticket to the setter again before the labels
                    // are read.
                    dialog.Ticket = dialog.Ticket;
                    Assert.Equal("License management: Free trial", dialog.Text);
                    Assert.Equal("Status: Ticket not activated", Field<Label>(dialog, "labelStandardStatus").Text);
                    // With a non-trial ticket, Restore and Reset are enabled while Release and
                    // Initialize stay off.
                    Assert.True(Field<Button>(dialog, "buttonRestore").Enabled);
                    Assert.True(Field<Button>(dialog, "buttonReset").Enabled);
                    Assert.False(Field<Button>(dialog, "buttonRelease").Enabled);
                    Assert.False(Field<Button>(dialog, "buttonInitialize").Enabled);
                    Assert.Contains("GBSTrial1.Ticket", Field<TextBox>(dialog, "textBoxDetails").Text);
                    Assert.False(Field<GroupBox>(dialog, "groupBoxFeatures").Enabled);
                    // The Pro feature group is disabled and its status line asks for a password,
                    // which matches the feature name "Pro" given to NewTicket.
                    Assert.Equal("Status: Pro features disabled, use password to enable", Field<Label>(dialog, "labelProStatus").Text);

                    // A trial ticket with no feature disables Restore and empties the Pro status
                    // line. The group's Visible is read only after Show because a WinForms control
                    // reports Visible as false while its form is not shown.
                    dialog.Ticket = NewTicket(true, "");
                    Assert.False(Field<Button>(dialog, "buttonRestore").Enabled);
                    Assert.Equal("", Field<Label>(dialog, "labelProStatus").Text);
                    dialog.Show();
                    Assert.False(Field<GroupBox>(dialog, "groupBoxFeatures").Visible);
                }
            });
        }

        [Fact]
        public void LicensePanelShowsTheRefusedState()
        {
            Ui.Run(() =>
            {
                using (LicensePanel panel = new LicensePanel())
                {
                    ExcelLicense.Ticket ticket = NewTicket(false, "");
                    ticket.Validate();
                    panel.Ticket = ticket;
                    // The group box takes the ticket's first constructor argument as its caption.
                    Assert.Equal("Free trial", Field<GroupBox>(panel, "groupBoxMain").Text);
                    Assert.Equal("Status: Ticket not activated", Field<Label>(panel, "labelStandardStatus").Text);
                    Assert.True(Field<Button>(panel, "buttonRestore").Enabled);
                    Assert.False(Field<Button>(panel, "buttonRelease").Enabled);

                    // A trial ticket disables Restore but keeps Reset enabled.
                    panel.Ticket = NewTicket(true, "");
                    Assert.False(Field<Button>(panel, "buttonRestore").Enabled);
                    Assert.True(Field<Button>(panel, "buttonReset").Enabled);
                }
            });
        }

        [Fact]
        public void TrialNoticeCountsDaysAndClosesItself()
        {
            Ui.Run(() =>
            {
                // One day uses the singular form; this notice is built without a message.
                Assert.Equal("1 day remaining", Field<Label>(new ShowDaysRemaining("X", 1), "labelDaysRemaining").Text);
                ShowDaysRemaining notice = new ShowDaysRemaining("X", 7, "Output images will be watermarked");
                Assert.Equal("7 days remaining", Field<Label>(notice, "labelDaysRemaining").Text);
                Assert.Equal("Output images will be watermarked", Field<TextBox>(notice, "textBoxMessage").Text);
                // Application.Run returns only when the notice closes, so the elapsed time,
                // expected between 4 and 9 seconds, measures how long it stays open before closing
                // itself, and IsDisposed shows that it was closed rather than hidden.
                DateTime start = DateTime.Now;
                Application.Run(notice);
                Assert.InRange((DateTime.Now - start).TotalSeconds, 4, 9);
                Assert.True(notice.IsDisposed);
            });
        }
    }
}
