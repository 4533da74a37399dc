/*
 * Shows a small modal dialog asking for a signature. It returns the typed text, or an empty string
 * when the dialog closes in any way other than OK.
 */
using System;
using System.Windows.Forms;

namespace WFEngine
{
    internal partial class WFInputSignatureForm : Form
    {
        public WFInputSignatureForm()
        {
            InitializeComponent();
        }

        public static string GetInputSignature()
        {
            using (WFInputSignatureForm sigForm = new WFInputSignatureForm())
            {
                sigForm.Focus();
                if (sigForm.ShowDialog() == DialogResult.OK)
                {
                    return (sigForm.textBox1.Text);
                }
                else
                {
                    return (string.Empty);
                }
            }
        }

        /// <summary>
        /// OK is enabled only for two or more characters, so a single character cannot be
        /// confirmed.
        /// </summary>
        private void TextBox1_TextChanged(object sender, EventArgs e)
        {
            okButton.Enabled = (textBox1.Text.Length > 1);
        }
    }
}
