/*
 * Dialog that collects the users for a password bulk reset plus two option flags. The "..." button
 * opens FormUserTree seeded with the IDs already chosen. When the user confirms that picker, its
 * ResultList replaces the selection and the read-only box is refilled with the user names. After
 * ShowDialog the caller reads SelectionList, StoreKeyFiles and TrackPasswords. OK and Cancel close
 * the form through their DialogResult settings.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace ECMCommander.Forms
{
    public class FormBulkReset : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Panel panelButtons;
        private Button cmdCancel;
        private Button cmdOK;
        private CheckBox chkTrackPasswords;
        private TextBox txtSelectedUsers;
        private Button cmdSelect;
        private Label lblCaption1;



        /// <summary>
        /// Stays null until the picker has been confirmed once, so callers of SelectionList must
        /// handle null.
        /// </summary>
        private ELOUserInfoList m_selectionList = null;

        private CheckBox chkStoreKeyFiles;
        private System.ComponentModel.IContainer components = null;

        public FormBulkReset()
        {

            InitializeComponent();
            Localization.Translator.Translate(this);
            // The select handler is attached here because InitializeComponent wires no events.
            cmdSelect.Click += cmdSelect_Click;
        }

        private void cmdSelect_Click(object sender, EventArgs e)
        {
            // Empty array when nothing is chosen yet, so the picker opens with no users
            // preselected.
            int[] l_existingSelection = new int[0];
            if (m_selectionList != null) l_existingSelection = m_selectionList.GetUserIDList();

            FormUserTree l_frm = new FormUserTree(l_existingSelection);
            // On Cancel the previous selection and the text box stay unchanged.
            if (l_frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                m_selectionList = l_frm.ResultList;
                renderSelectionList();
            }
        }

        private void renderSelectionList()
        {
            string[] l_arrUsers = new string[m_selectionList.Count];
            for (int i = 0; i < l_arrUsers.Length; i++) l_arrUsers[i] = m_selectionList[i].UserName;
            // For users userA and userB the box shows "userA; userB".
            txtSelectedUsers.Text = string.Join("; ", l_arrUsers);
        }

        public ELOUserInfoList SelectionList
        {
            get { return m_selectionList; }
        }

        public bool StoreKeyFiles
        {
            get { return chkStoreKeyFiles.Checked; }
            set { chkStoreKeyFiles.Checked = value; }
        }

        public bool TrackPasswords
        {
            get { return chkTrackPasswords.Checked; }
            set { chkTrackPasswords.Checked = value; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// chkTrackPasswords starts checked and chkStoreKeyFiles unchecked. AcceptButton and
        /// CancelButton map Enter and Esc to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelMain = new System.Windows.Forms.Panel();
            this.cmdSelect = new System.Windows.Forms.Button();
            this.lblCaption1 = new System.Windows.Forms.Label();
            this.chkStoreKeyFiles = new System.Windows.Forms.CheckBox();
            this.chkTrackPasswords = new System.Windows.Forms.CheckBox();
            this.txtSelectedUsers = new System.Windows.Forms.TextBox();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.panelMain.SuspendLayout();
            this.panelButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.panelMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelMain.Controls.Add(this.cmdSelect);
            this.panelMain.Controls.Add(this.lblCaption1);
            this.panelMain.Controls.Add(this.chkStoreKeyFiles);
            this.panelMain.Controls.Add(this.chkTrackPasswords);
            this.panelMain.Controls.Add(this.txtSelectedUsers);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(4, 4);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(401, 290);
            this.panelMain.TabIndex = 0;
            // 
            // cmdSelect
            // 
            this.cmdSelect.Location = new System.Drawing.Point(364, 35);
            this.cmdSelect.Name = "cmdSelect";
            this.cmdSelect.Size = new System.Drawing.Size(26, 24);
            this.cmdSelect.TabIndex = 4;
            this.cmdSelect.Text = "...";
            this.cmdSelect.UseVisualStyleBackColor = true;
            // 
            // lblCaption1
            // 
            this.lblCaption1.AutoSize = true;
            this.lblCaption1.Location = new System.Drawing.Point(15, 11);
            this.lblCaption1.Name = "lblCaption1";
            this.lblCaption1.Size = new System.Drawing.Size(192, 13);
            this.lblCaption1.TabIndex = 3;
            this.lblCaption1.Text = "Selected users for password bulk reset:";
            // 
            // chkStoreKeyFiles
            // 
            this.chkStoreKeyFiles.Location = new System.Drawing.Point(14, 237);
            this.chkStoreKeyFiles.Name = "chkStoreKeyFiles";
            this.chkStoreKeyFiles.Size = new System.Drawing.Size(366, 22);
            this.chkStoreKeyFiles.TabIndex = 2;
            this.chkStoreKeyFiles.Text = "Store user Pre-Shared key files within repository (requires Richt-Client)";
            this.chkStoreKeyFiles.UseVisualStyleBackColor = true;
            // 
            // chkTrackPasswords
            // 
            this.chkTrackPasswords.AutoSize = true;
            this.chkTrackPasswords.Checked = true;
            this.chkTrackPasswords.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkTrackPasswords.Location = new System.Drawing.Point(14, 214);
            this.chkTrackPasswords.Name = "chkTrackPasswords";
            this.chkTrackPasswords.Size = new System.Drawing.Size(200, 17);
            this.chkTrackPasswords.TabIndex = 1;
            this.chkTrackPasswords.Text = "Export user passwords to external file";
            this.chkTrackPasswords.UseVisualStyleBackColor = true;
            // 
            // txtSelectedUsers
            // 
            this.txtSelectedUsers.BackColor = System.Drawing.Color.White;
            this.txtSelectedUsers.Location = new System.Drawing.Point(14, 35);
            this.txtSelectedUsers.Multiline = true;
            this.txtSelectedUsers.Name = "txtSelectedUsers";
            this.txtSelectedUsers.ReadOnly = true;
            this.txtSelectedUsers.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSelectedUsers.Size = new System.Drawing.Size(344, 147);
            this.txtSelectedUsers.TabIndex = 0;
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.cmdCancel);
            this.panelButtons.Controls.Add(this.cmdOK);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelButtons.Location = new System.Drawing.Point(405, 4);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(134, 290);
            this.panelButtons.TabIndex = 1;
            // 
            // cmdCancel
            // 
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(9, 32);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(120, 26);
            this.cmdCancel.TabIndex = 1;
            this.cmdCancel.Text = "&Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // cmdOK
            // 
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(10, 0);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(120, 26);
            this.cmdOK.TabIndex = 0;
            this.cmdOK.Text = "&OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            // 
            // FormBulkReset
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(543, 298);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.panelButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormBulkReset";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Bulk user password reset ...";
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.panelButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

}
}
