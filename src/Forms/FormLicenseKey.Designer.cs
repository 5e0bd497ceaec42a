using System.Drawing;
using System.Windows.Forms;

namespace ECMCommander.Forms
{
	partial class FormLicenseKey
	{
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            panelMain = new Panel();
            txtIXLicenseKey = new TextBox();
            txtAMLicenseKey = new TextBox();
            lblCaption2 = new Label();
            lblCaption1 = new Label();
            panelButtons = new Panel();
            cmdCancel = new Button();
            cmdOK = new Button();
            panelMain.SuspendLayout();
            panelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // panelMain
            // 
            panelMain.BackColor = Color.NavajoWhite;
            panelMain.BorderStyle = BorderStyle.FixedSingle;
            panelMain.Controls.Add(txtIXLicenseKey);
            panelMain.Controls.Add(txtAMLicenseKey);
            panelMain.Controls.Add(lblCaption2);
            panelMain.Controls.Add(lblCaption1);
            panelMain.Dock = DockStyle.Fill;
            panelMain.Location = new Point(5, 5);
            panelMain.Name = "panelMain";
            panelMain.Size = new Size(403, 229);
            panelMain.TabIndex = 0;
            // 
            // txtIXLicenseKey
            // 
            txtIXLicenseKey.Location = new Point(28, 102);
            txtIXLicenseKey.Name = "txtIXLicenseKey";
            txtIXLicenseKey.Size = new Size(341, 20);
            txtIXLicenseKey.TabIndex = 3;
            // 
            // txtAMLicenseKey
            // 
            txtAMLicenseKey.Location = new Point(28, 35);
            txtAMLicenseKey.Name = "txtAMLicenseKey";
            txtAMLicenseKey.Size = new Size(341, 20);
            txtAMLicenseKey.TabIndex = 2;
            // 
            // lblCaption2
            // 
            lblCaption2.AutoSize = true;
            lblCaption2.Location = new Point(15, 84);
            lblCaption2.Name = "lblCaption2";
            lblCaption2.Size = new Size(140, 13);
            lblCaption2.TabIndex = 1;
            lblCaption2.Text = "IndexServer-Lizenzschlüssel";
            // 
            // lblCaption1
            // 
            lblCaption1.AutoSize = true;
            lblCaption1.Location = new Point(15, 16);
            lblCaption1.Name = "lblCaption1";
            lblCaption1.Size = new Size(160, 13);
            lblCaption1.TabIndex = 0;
            lblCaption1.Text = "AccessManager-Lizenzschlüssel";
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(cmdCancel);
            panelButtons.Controls.Add(cmdOK);
            panelButtons.Dock = DockStyle.Right;
            panelButtons.Location = new Point(408, 5);
            panelButtons.Name = "panelButtons";
            panelButtons.Size = new Size(128, 229);
            panelButtons.TabIndex = 1;
            // 
            // cmdCancel
            // 
            cmdCancel.DialogResult = DialogResult.Cancel;
            cmdCancel.Location = new Point(6, 30);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new Size(119, 27);
            cmdCancel.TabIndex = 2;
            cmdCancel.Text = "&Abbrechen";
            cmdCancel.UseVisualStyleBackColor = true;
            // 
            // cmdOK
            // 
            cmdOK.DialogResult = DialogResult.OK;
            cmdOK.Location = new Point(6, 0);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new Size(119, 27);
            cmdOK.TabIndex = 0;
            cmdOK.Text = "&OK";
            cmdOK.UseVisualStyleBackColor = true;
            // 
            // FormLicenseKey
            // 
            AcceptButton = cmdOK;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cmdCancel;
            ClientSize = new Size(541, 239);
            Controls.Add(panelMain);
            Controls.Add(panelButtons);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormLicenseKey";
            Padding = new Padding(5);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Lizenzschlüssel aktualisieren";
            panelMain.ResumeLayout(false);
            panelMain.PerformLayout();
            panelButtons.ResumeLayout(false);
            ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.TextBox txtIXLicenseKey;
		private System.Windows.Forms.TextBox txtAMLicenseKey;
		private System.Windows.Forms.Label lblCaption2;
		private System.Windows.Forms.Label lblCaption1;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOK;
	}
}
