/*
 * A dialog that edits the connection profile collection of Program.ProfileManager directly. A list
 * box shows the profiles and a PropertyGrid edits the selected one in place, so changes take
 * effect without any OK step. New and Delete change the collection and then rebuild the list
 * through refreshList. Every selection change ends in updateSelection, which binds the grid and
 * enables Delete only while a profile is selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using ECMCommander.Configuration;
using ECMCommander.Localization;

namespace ECMCommander.Forms
{
	/// <summary>
	/// Manages the saved connection profiles (Program.ProfileManager): the list on the left,
	/// the properties of the selected profile on the right. "Neu" creates a profile, "Löschen" removes
	/// the selected one after confirmation. The caller saves after closing.
	/// </summary>
	public class FormProfileManager : XtraForm
	{
		private ListBox lstProfiles;
		private PropertyGrid propProfile;
		private Button cmdNew;
		private Button cmdDelete;
		private Button cmdClose;

		public FormProfileManager()
		{
			InitializeComponent();
			Translator.Translate(this);
			this.Text = Translator.T(this.Text);
			refreshList(null);
		}

		private ConnectionProfileCollection Profiles
		{
			get { return Program.ProfileManager.Profiles; }
		}

		/// <summary>The profile selected in the list; null without a selection.</summary>
		public ConnectionProfile SelectedProfile
		{
			get { return lstProfiles.SelectedItem as ConnectionProfile; }
		}

		/// <summary>
		/// Rebuilds the list from the collection. It selects the given profile, or otherwise the
		/// first one; with an empty collection nothing is selected. updateSelection is called
		/// directly so the grid and Delete button also match when no selection event fires, as when
		/// the list stays empty.
		/// </summary>
		private void refreshList(ConnectionProfile select)
		{
			lstProfiles.BeginUpdate();
			lstProfiles.Items.Clear();
			foreach (ConnectionProfile profile in Profiles)
				lstProfiles.Items.Add(profile);
			lstProfiles.EndUpdate();
			if (select != null)
				lstProfiles.SelectedItem = select;
			else if (lstProfiles.Items.Count > 0)
				lstProfiles.SelectedIndex = 0;
			updateSelection();
		}

		private void updateSelection()
		{
			propProfile.SelectedObject = SelectedProfile;
			cmdDelete.Enabled = SelectedProfile != null;
		}

		/// <summary>Creates a new ELO profile and selects it for editing.</summary>
		public ConnectionProfile AddProfile()
		{
			// The URL is only a prefix, to be completed in the grid.
			ConnectionProfile profile = new ConnectionProfile { ProfileName = Translator.T("Neues Profil"), Type = "ELO", IndexServerURL = "http://" };
			Profiles.Add(profile);
			refreshList(profile);
			return profile;
		}

		/// <summary>Removes the profile from the list.</summary>
		public void RemoveProfile(ConnectionProfile profile)
		{
			Profiles.Remove(profile);
			refreshList(null);
		}

		private void cmdNew_Click(object sender, EventArgs e)
		{
			AddProfile();
			propProfile.Focus();
		}

		private void cmdDelete_Click(object sender, EventArgs e)
		{
			ConnectionProfile profile = SelectedProfile;
			if (profile == null)
				return;
			// The profile's string form is shown in the confirmation text; only Yes removes it.
			if (XtraMessageBox.Show(this, string.Format(Translator.T("Profil '{0}' löschen?"), profile), Translator.T("Verbindungsprofile"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				RemoveProfile(profile);
		}

		private void propProfile_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			// Name or URL may have changed: redraw the list text.
			int index = lstProfiles.SelectedIndex;
			// Assigning the same item back makes the list re-read its display text; -1 means
			// nothing is selected.
			if (index >= 0)
				lstProfiles.Items[index] = lstProfiles.Items[index];
		}

		private void InitializeComponent()
		{
			this.lstProfiles = new ListBox();
			this.propProfile = new PropertyGrid();
			this.cmdNew = new Button();
			this.cmdDelete = new Button();
			this.cmdClose = new Button();
			Panel panelButtons = new Panel();
			SplitContainer split = new SplitContainer();
			this.SuspendLayout();
			this.ClientSize = new Size(680, 460);

			this.lstProfiles.Dock = DockStyle.Fill;
			this.lstProfiles.IntegralHeight = false;
			this.lstProfiles.Name = "lstProfiles";
			this.lstProfiles.SelectedIndexChanged += (s, e) => updateSelection();

			this.propProfile.Dock = DockStyle.Fill;
			this.propProfile.Name = "propProfile";
			this.propProfile.ToolbarVisible = false;
			this.propProfile.PropertyValueChanged += propProfile_PropertyValueChanged;

			split.Size = new Size(680, 419);
			split.SplitterDistance = 220;
			split.Dock = DockStyle.Fill;
			split.Panel1.Controls.Add(this.lstProfiles);
			split.Panel2.Controls.Add(this.propProfile);

			this.cmdNew.Name = "cmdNew";
			this.cmdNew.Text = "Neu";
			this.cmdNew.Location = new Point(8, 8);
			this.cmdNew.Size = new Size(94, 25);
			this.cmdNew.Click += cmdNew_Click;

			this.cmdDelete.Name = "cmdDelete";
			this.cmdDelete.Text = "Löschen";
			this.cmdDelete.Location = new Point(108, 8);
			this.cmdDelete.Size = new Size(94, 25);
			this.cmdDelete.Click += cmdDelete_Click;

			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Text = "Schließen";
			this.cmdClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.cmdClose.Location = new Point(578, 8);
			this.cmdClose.Size = new Size(94, 25);
			this.cmdClose.DialogResult = DialogResult.OK;

			panelButtons.Size = new Size(680, 41);
			panelButtons.Dock = DockStyle.Bottom;
			panelButtons.Controls.Add(this.cmdNew);
			panelButtons.Controls.Add(this.cmdDelete);
			panelButtons.Controls.Add(this.cmdClose);

			this.AcceptButton = this.cmdClose;
			this.CancelButton = this.cmdClose;
			this.Controls.Add(split);
			this.Controls.Add(panelButtons);
			this.MinimizeBox = false;
			this.Name = "FormProfileManager";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Verbindungsprofile";
			this.ResumeLayout(false);
		}
	}
}
