using System;
using System.Windows.Forms;

namespace WFEngine
{
    /// <summary>
    /// Modal dialog that edits the company name and SSN of a WFCustomerData. ClientId is neither
    /// shown nor changed.
    /// </summary>
    internal class WFCustomerDataEntryForm : Form
    {
        public WFCustomerDataEntryForm()
        {
            InitializeComponent();
        }

        #region Force dialog UI to set the correct company data
        /// <summary>
        /// Show a dialog, the dialog modify the input 
        /// </summary>
        /// @param customerData object reference to wfCustomerData for storing client data in memory.
        public static bool ShowDlg(WFCustomerData customerData)
        {
            // Show a dialog, that forces the user to specify a orgnumber and SSN number. Those
            // two fields alone are the unique key for identifying each user.

            using (WFCustomerDataEntryForm dlg = new WFCustomerDataEntryForm())
            {
                dlg.companyNameTextBox.Text = customerData.CompanyName;
                dlg.companySSNTextBox.Text = customerData.SSN;
                dlg.Focus();
                // customerData is written only when the dialog closes with OK. Cancel or closing the
                // window leaves it as it was and returns false.
                if( dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    customerData.CompanyName = dlg.companyNameTextBox.Text;
                    customerData.SSN = dlg.companySSNTextBox.Text;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Executes when the window has finished rendering
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WFCustomerDataEntryForm_Shown(Object sender, EventArgs e)
        {
            // Needed for an empty SSN. Setting Text to an empty string on an empty box raises no
            // TextChanged, so without this the OK button would start enabled.
            SetOkButtonEnabled();
        }

        private void SetOkButtonEnabled()
        {
            // Only the SSN decides. An empty company name still allows OK, and a whitespace-only
            // SSN counts as filled.
            okButton.Enabled = (companySSNTextBox.Text.Length > 0);
        }

        /// <summary>
        /// Executes when the user modifies the text in a company text box.
        /// Updates the enabled state of the Ok button.
        /// </summary>
        /// <param name="sender">Sender of the event. Often the component that the event is connected to</param>
        /// <param name="e">Additional event information.</param>
        private void CompanySSNTextBox_TextChanged(object sender, EventArgs e)
        {
            // The company name box is wired to this handler too, but the check reads only the SSN
            // box.
            SetOkButtonEnabled();
        }
        #endregion

        #region WFCustomerDataEntryForm Contructors and destructors
        /// @public
        /// @reference #Component:Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region WFCustomerDataEntryForm Windows Form Designer generated code

        /// <summary>
        /// Sets up all components for the customer data form
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WFCustomerDataEntryForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.companyNameTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.companySSNTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // companyNameTextBox
            // 
            resources.ApplyResources(this.companyNameTextBox, "companyNameTextBox");
            this.companyNameTextBox.Name = "companyNameTextBox";
            this.companyNameTextBox.TextChanged += new System.EventHandler(this.CompanySSNTextBox_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // companySSNTextBox
            // 
            resources.ApplyResources(this.companySSNTextBox, "companySSNTextBox");
            this.companySSNTextBox.Name = "companySSNTextBox";
            this.companySSNTextBox.TextChanged += new System.EventHandler(this.CompanySSNTextBox_TextChanged);
            // 
            // WFCustomerDataEntryForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.companySSNTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.companyNameTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WFCustomerDataEntryForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.WFCustomerDataEntryForm_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox companyNameTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox companySSNTextBox;

        #endregion
    }
}
