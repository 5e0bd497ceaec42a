namespace ECMCommander.Forms
{
    partial class FormCheckPermissions
    {
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl lblPrompt;
        private DevExpress.XtraEditors.MemoEdit memUsers;
        private DevExpress.XtraEditors.SimpleButton cmdCheck;
        private DevExpress.XtraGrid.GridControl gridResults;
        private DevExpress.XtraGrid.Views.Grid.GridView gvResults;
        private DevExpress.XtraEditors.LabelControl lblStatus;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblPrompt = new DevExpress.XtraEditors.LabelControl();
            this.memUsers = new DevExpress.XtraEditors.MemoEdit();
            this.cmdCheck = new DevExpress.XtraEditors.SimpleButton();
            this.gridResults = new DevExpress.XtraGrid.GridControl();
            this.gvResults = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.lblStatus = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.memUsers.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridResults)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvResults)).BeginInit();
            this.SuspendLayout();
            // 
            // lblPrompt
            // 
            this.lblPrompt.Location = new System.Drawing.Point(12, 12);
            this.lblPrompt.Name = "lblPrompt";
            this.lblPrompt.Size = new System.Drawing.Size(280, 13);
            this.lblPrompt.TabIndex = 0;
            this.lblPrompt.Text = "Benutzer / Gruppen (eine pro Zeile oder Komma-getrennt):";
            // 
            // memUsers
            // 
            this.memUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.memUsers.Location = new System.Drawing.Point(12, 31);
            this.memUsers.Name = "memUsers";
            this.memUsers.Size = new System.Drawing.Size(500, 70);
            this.memUsers.TabIndex = 1;
            // 
            // cmdCheck
            // 
            this.cmdCheck.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCheck.Location = new System.Drawing.Point(524, 31);
            this.cmdCheck.Name = "cmdCheck";
            this.cmdCheck.Size = new System.Drawing.Size(104, 28);
            this.cmdCheck.TabIndex = 2;
            this.cmdCheck.Text = "Prüfen";
            this.cmdCheck.Click += new System.EventHandler(this.cmdCheck_Click);
            // 
            // gridResults
            // 
            this.gridResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gridResults.Location = new System.Drawing.Point(12, 112);
            this.gridResults.MainView = this.gvResults;
            this.gridResults.Name = "gridResults";
            this.gridResults.Size = new System.Drawing.Size(616, 320);
            this.gridResults.TabIndex = 3;
            this.gridResults.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvResults});
            // 
            // gvResults
            // 
            this.gvResults.GridControl = this.gridResults;
            this.gvResults.Name = "gvResults";
            this.gvResults.OptionsBehavior.Editable = false;
            this.gvResults.OptionsCustomization.AllowGroup = false;
            this.gvResults.OptionsView.ShowGroupPanel = false;
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblStatus.Location = new System.Drawing.Point(0, 451);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Padding = new System.Windows.Forms.Padding(12, 6, 12, 6);
            this.lblStatus.Size = new System.Drawing.Size(640, 25);
            this.lblStatus.TabIndex = 4;
            this.lblStatus.Text = "Kein Knoten ausgewählt";
            // 
            // FormCheckPermissions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 476);
            this.Controls.Add(this.gridResults);
            this.Controls.Add(this.cmdCheck);
            this.Controls.Add(this.memUsers);
            this.Controls.Add(this.lblPrompt);
            this.Controls.Add(this.lblStatus);
            this.MinimizeBox = false;
            this.Name = "FormCheckPermissions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Berechtigungen prüfen";
            ((System.ComponentModel.ISupportInitialize)(this.memUsers.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridResults)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvResults)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
