/*
 * Shows the index server's current sessions in a read-only grid. The constructor fetches the list
 * right away, and the Refresh button repeats the same fetch. Each fetch builds a new DataTable
 * whose column names match the grid columns' DataPropertyName values. It then binds that table
 * through the BindingSource and writes the row count to the status bar.
 */
using System;
using System.Data;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using ECMCommander.Localization;

using EloixClient.IndexServer;

using Belveza.Runtime.Wrappers.ELOIndexServerBS;

namespace ECMCommander.Forms
{
	// Lists the active index server sessions.
	public class FormConnectionList : XtraForm
	{
	    #region PRIVATE MEMBERS	
		private ToolStrip toolStrip1;
		private ToolStripButton tbtnRefresh;
		private Panel panelMain;
		private DataGridView dgvConnectionList;
		private DataGridViewTextBoxColumn chNumber;
		private DataGridViewTextBoxColumn chTimeout;
		private DataGridViewTextBoxColumn chSystem;
		private DataGridViewTextBoxColumn chUser;
	    private ELOIXWrapper m_ixWrapper = null;
		#endregion

        #region CTOR
        public FormConnectionList( ELOIXWrapper ixWrapper )
		{
			// Required for Windows form designer support.
			InitializeComponent();

			// Configures language 
			Translator.Translate(this);

            // Must be assigned before refreshList runs, because refreshList queries the server
            // through this wrapper.
            m_ixWrapper = ixWrapper;

            refreshList();
		}
		#endregion

		#region PROTECTED OVERRIDES
		protected override void OnClosing( System.ComponentModel.CancelEventArgs e )
		{
			base.OnClosing( e );
		}
		#endregion


		#region PRIVATE METHODS
        private void refreshList()
        {
            SessionInfoParams sessionInfoParam = new SessionInfoParams ();
            // The params object keeps its defaults, and nothing here catches errors, so an
            // exception from this call reaches the constructor or the click handler.
            EloixClient.IndexServer.SessionInfo [] sessions = m_ixWrapper.IndexServer.getSessionInfos(sessionInfoParam);
            DataTable connectionTable = new DataTable();
            // The grid has AutoGenerateColumns off, so these names must equal the columns'
            // DataPropertyName values or that column stays empty.
            connectionTable.Columns.Add("Number", typeof(int));
            connectionTable.Columns.Add("Timeout", typeof(int));
            connectionTable.Columns.Add("System", typeof(string));
            connectionTable.Columns.Add("User", typeof(string));

            for (int i = 0; i < sessions.Length; i++)
            {
                DataRow row = connectionTable.NewRow();
                // This is the 1-based position in the returned array, not a server value: the
                // third session shows 3.
                row["Number"] = i + 1;
                row["Timeout"] = sessions [i].validSeconds;
                row["System"] = sessions [i].clientComputer;
                // Name and id are combined into one cell, for example user "admin" with id 0 shows
                // as "admin (0)".
                row["User"] = sessions [i].userName + " (" + sessions [i].userId.ToString() + ")";

                connectionTable.Rows.Add(row);
            }
            // Binding a fresh table replaces all rows from the previous refresh instead of merging
            // them.
            bsConnectionList.DataSource = connectionTable;
            
            sbLblStatus.Text = string.Format("{0} aktive Verbindungen.", connectionTable.Rows.Count );
        }

		private void tbtnRefresh_Click(object sender, EventArgs e)
		{
            refreshList();
		}
		#endregion
        private System.Windows.Forms.StatusStrip sbMain;
        private System.ComponentModel.IContainer components = null;
	    private System.Windows.Forms.BindingSource bsConnectionList;
	    private System.Windows.Forms.ToolStripStatusLabel sbLblStatus;

        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

	    private void InitializeComponent()
	    {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormConnectionList));
            this.bsConnectionList = new System.Windows.Forms.BindingSource(this.components);
            this.sbMain = new System.Windows.Forms.StatusStrip();
            this.sbLblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.panelMain = new System.Windows.Forms.Panel();
            this.dgvConnectionList = new System.Windows.Forms.DataGridView();
            this.chNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.chTimeout = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.chSystem = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.chUser = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tbtnRefresh = new System.Windows.Forms.ToolStripButton();
            ((System.ComponentModel.ISupportInitialize)(this.bsConnectionList)).BeginInit();
            this.sbMain.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvConnectionList)).BeginInit();
            this.SuspendLayout();
            // 
            // sbMain
            // 
            this.sbMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.sbLblStatus});
            this.sbMain.Location = new System.Drawing.Point(0, 372);
            this.sbMain.Name = "sbMain";
            this.sbMain.Size = new System.Drawing.Size(627, 22);
            this.sbMain.TabIndex = 1;
            this.sbMain.Text = "Idle";
            // 
            // sbLblStatus
            // 
            this.sbLblStatus.Name = "sbLblStatus";
            this.sbLblStatus.Size = new System.Drawing.Size(25, 17);
            this.sbLblStatus.Text = "Idle";
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tbtnRefresh});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(627, 25);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.dgvConnectionList);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMain.Location = new System.Drawing.Point(0, 25);
            this.panelMain.Name = "panelMain";
            this.panelMain.Padding = new System.Windows.Forms.Padding(3);
            this.panelMain.Size = new System.Drawing.Size(627, 347);
            this.panelMain.TabIndex = 3;
            // 
            // dgvConnectionList
            // 
            this.dgvConnectionList.AllowUserToAddRows = false;
            this.dgvConnectionList.AllowUserToDeleteRows = false;
            this.dgvConnectionList.AutoGenerateColumns = false;
            this.dgvConnectionList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvConnectionList.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.chNumber,
            this.chTimeout,
            this.chSystem,
            this.chUser});
            this.dgvConnectionList.DataSource = this.bsConnectionList;
            this.dgvConnectionList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvConnectionList.Location = new System.Drawing.Point(3, 3);
            this.dgvConnectionList.Name = "dgvConnectionList";
            this.dgvConnectionList.ReadOnly = true;
            this.dgvConnectionList.RowHeadersWidth = 25;
            this.dgvConnectionList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvConnectionList.Size = new System.Drawing.Size(621, 341);
            this.dgvConnectionList.TabIndex = 1;
            // 
            // chNumber
            // 
            this.chNumber.DataPropertyName = "Number";
            this.chNumber.HeaderText = "Nr.";
            this.chNumber.Name = "chNumber";
            this.chNumber.ReadOnly = true;
            this.chNumber.Width = 40;
            // 
            // chTimeout
            // 
            this.chTimeout.DataPropertyName = "Timeout";
            this.chTimeout.HeaderText = "Timeout";
            this.chTimeout.Name = "chTimeout";
            this.chTimeout.ReadOnly = true;
            this.chTimeout.Width = 80;
            // 
            // chSystem
            // 
            this.chSystem.DataPropertyName = "System";
            this.chSystem.HeaderText = "System";
            this.chSystem.Name = "chSystem";
            this.chSystem.ReadOnly = true;
            this.chSystem.Width = 230;
            // 
            // chUser
            // 
            this.chUser.DataPropertyName = "User";
            this.chUser.HeaderText = "Anwender";
            this.chUser.Name = "chUser";
            this.chUser.ReadOnly = true;
            this.chUser.Width = 150;
            // 
            // tbtnRefresh
            // 
            this.tbtnRefresh.Image = ((System.Drawing.Image)(resources.GetObject("tbtnRefresh.Image")));
            this.tbtnRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tbtnRefresh.Name = "tbtnRefresh";
            this.tbtnRefresh.Size = new System.Drawing.Size(88, 22);
            this.tbtnRefresh.Text = "Aktualisieren";
            this.tbtnRefresh.Click += new System.EventHandler(this.tbtnRefresh_Click);
            // 
            // FormConnectionList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(627, 394);
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.sbMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormConnectionList";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AM-Verbindungsliste";
            ((System.ComponentModel.ISupportInitialize)(this.bsConnectionList)).EndInit();
            this.sbMain.ResumeLayout(false);
            this.sbMain.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panelMain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvConnectionList)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

	    }
	}
}
