/*
 * Tests the customer-data and signature dialogs by arming a WinForms timer before the engine call
 * that opens them. The timer ticks inside the modal message loop; on each tick it reads and edits
 * the first visible form's controls, presses a button and closes the form. Each test owns a
 * TestProject that is disposed afterwards. The function that OnDialog returns is called after the
 * engine call returns. It checks that the expected form appeared and rethrows any failure caught
 * inside the loop.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace WFEngine.Tests
{
    /// <summary>
    /// Drives the engine's modal dialogs from a timer that ticks inside their message loop. Needs
    /// a display, e.g. under xvfb-run.
    /// </summary>
    public class DialogTests : IDisposable
    {
        private readonly TestProject t = new TestProject();

        public void Dispose()
        {
            t.Dispose();
        }

        /// <summary>
        /// Runs act on the first shown form and closes it. The function returned tells whether
        /// that form had this name, and rethrows what act threw, which would else block the loop.
        /// </summary>
        private static Func<bool> OnDialog(string formName, Action<Form> act)
        {
            bool shown = false;
            Exception error = null;
            // The timer is started before the blocking call and polls every 100 ms; its ticks run
            // only while a message loop pumps, here the dialog's own loop.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Visible)
                    {
                        // Stopping at once makes act run a single time even if the form stays open
                        // for a later tick.
                        timer.Stop();
                        shown = form.Name == formName;
                        try
                        {
                            act(form);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                        // The form is closed even if act threw or pressed no button, so the modal
                        // engine call can return.
                        form.Close();
                        return;
                    }
                }
            };
            timer.Start();
            return () =>
            {
                // Stopping here also covers a dialog that never showed, so the timer cannot fire
                // into a later test; shown then stays false.
                timer.Stop();
                if (error != null)
                {
                    throw error;
                }
                return shown;
            };
        }

        private static Control Find(Form form, string name)
        {
            // Searches only the form's direct children and takes the first match; an unknown name
            // throws IndexOutOfRangeException.
            return form.Controls.Find(name, false)[0];
        }

        [Fact]
        public void ChangeCustomerDataWritesTheDialogFieldsOnOk()
        {
            string id = t.New("2024", "AB", "111");
            t.Engine.SetCustomerName(id, "Old");
            bool okWithEmptySsn = true;
            string layout = null;
            Func<bool> shown = OnDialog("WFCustomerDataEntryForm", form =>
            {
                Control name = Find(form, "companyNameTextBox");
                Control ssn = Find(form, "companySSNTextBox");
                // Title, labels, prefilled values and the vertical order of the fields are joined
                // into one string, so a single assertion checks the layout.
                layout = form.Text + "|" + Find(form, "label1").Text + "|" + name.Text + "|" + Find(form, "label2").Text + "|" + ssn.Text
                    + "|" + (name.Top < ssn.Top) + "|" + (ssn.Bottom < Find(form, "okButton").Top);
                // The OK button's state is read while the SSN is empty, before the fields are
                // refilled and OK is pressed.
                ssn.Text = string.Empty;
                okWithEmptySsn = Find(form, "okButton").Enabled;
                ssn.Text = "222";
                name.Text = "New";
                ((Button)Find(form, "okButton")).PerformClick();
            });

            t.Engine.ChangeCustomerData(id);

            Assert.True(shown());
            Assert.Equal(string.Empty, t.Engine.GetAndResetExceptionMessage());
            Assert.Equal("Customer data|Company name:|Old|SSN:|111|True|True", layout);
            Assert.False(okWithEmptySsn);
            Assert.Equal("New", t.Engine.GetCustomerName(id));
            Assert.Equal("222", t.Engine.GetCustomerSSN(id));
        }

        [Fact]
        public void ChangeCustomerDataKeepsTheDataOnCancel()
        {
            string id = t.New("2024", "AB", "111");
            t.Engine.SetCustomerName(id, "Old");
            Func<bool> shown = OnDialog("WFCustomerDataEntryForm", form =>
            {
                Find(form, "companyNameTextBox").Text = "New";
                Find(form, "companySSNTextBox").Text = "222";
                ((Button)Find(form, "cancelButton")).PerformClick();
            });

            t.Engine.ChangeCustomerData(id);

            Assert.True(shown());
            Assert.Equal("Old", t.Engine.GetCustomerName(id));
            Assert.Equal("111", t.Engine.GetCustomerSSN(id));
        }

        [Fact]
        public void AnEmptySignatureIsAskedForInTheSignatureDialog()
        {
            bool okWithOneCharacter = true;
            Func<bool> shown = OnDialog("WFInputSignatureForm", form =>
            {
                // One character must leave OK disabled; with two characters the click goes through
                // and becomes the project's signature.
                Find(form, "textBox1").Text = "Z";
                okWithOneCharacter = Find(form, "okButton").Enabled;
                Find(form, "textBox1").Text = "ZQ";
                ((Button)Find(form, "okButton")).PerformClick();
            });

            // An empty signature makes NewProject ask for one through the dialog, which is why the
            // timer is armed before this call.
            string id = t.New("2024", string.Empty);

            Assert.True(shown());
            Assert.False(okWithOneCharacter);
            Assert.Equal("ZQ", t.Engine.GetUserSignature(id));
            // Setting a status stamps the panel with the signature entered in the dialog.
            t.Engine.BrowserClick(id + " E1 STATUS S1", "1");
            Assert.Equal("ZQ", TestProject.Panel(t.Xml(id), "Check papers").GetAttribute("sign"));

            // With a non-empty signature no dialog should appear, so the returned function must
            // report false.
            shown = OnDialog("WFInputSignatureForm", form => { });
            t.New("2024", "AB");
            Assert.False(shown());
        }
    }
}
