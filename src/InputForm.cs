/*
 * A fixed-size dialog that collects one unlock key for FormMain. Its OK button carries
 * DialogResult.OK and is the AcceptButton, so pressing Enter also triggers it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Syncfusion.Licensing
{
	public class InputForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Label lbl;
		private System.Windows.Forms.TextBox txtKey;
		private System.ComponentModel.Container components = null;

		public InputForm()
		{
			InitializeComponent();		
		}
		#region "Members"
		
		/// <summary>
		/// Returns the raw text box contents; btnAdd_Click trims it and ignores an empty result.
		/// </summary>
		public string Key
		{
			get
			{ 
				return txtKey.Text;
			}
		}
		#endregion
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnOk = new System.Windows.Forms.Button();
            this.lbl = new System.Windows.Forms.Label();
            this.txtKey = new System.Windows.Forms.TextBox();
            this.SuspendLayout();

            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOk.Location = new System.Drawing.Point(320, 72);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(88, 32);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "&OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);

            this.lbl.Location = new System.Drawing.Point(16, 8);
            this.lbl.Name = "lbl";
            this.lbl.Size = new System.Drawing.Size(392, 24);
            this.lbl.TabIndex = 2;
            this.lbl.Text = "Please enter key information";

            this.txtKey.Location = new System.Drawing.Point(16, 40);
            this.txtKey.Name = "txtKey";
            this.txtKey.Size = new System.Drawing.Size(392, 20);
            this.txtKey.TabIndex = 0;
            this.txtKey.Text = "";

            this.AcceptButton = this.btnOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(418, 112);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.lbl);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "InputForm";
            this.Text = "InputForm";
            this.ResumeLayout(false);

        }
        #endregion

		private void btnOk_Click(object sender, System.EventArgs e)
		{
            // An empty box shows a prompt instead of setting the result; the caller also returns
            // on an empty trimmed key.
            if(string.IsNullOrEmpty(txtKey.Text))
                MessageBox.Show("Please enter the valid Syncfusion unlock key", "Syncfusion License Manager");
            else
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
		}
	}
}
