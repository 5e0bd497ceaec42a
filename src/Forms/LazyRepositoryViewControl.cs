/*
 * Puts off creating a repository view until this placeholder is first created while visible or
 * becomes visible. It then swaps the loading label for a control found by type name in the
 * assembly that contains FormCommander, and passes the connection profile to that control's
 * constructor. Loading runs at most once, and if it fails the exception text appears in a
 * read-only memo instead.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using ECMCommander.Configuration;

namespace ECMCommander.Forms
{
	internal class LazyRepositoryViewControl : XtraUserControl
	{
		private readonly string m_controlTypeName;
		private readonly ConnectionProfile m_profile;
		private bool m_loaded;

		public LazyRepositoryViewControl(string controlTypeName, ConnectionProfile profile)
		{
			m_controlTypeName = controlTypeName;
			m_profile = profile;
			this.Dock = DockStyle.Fill;
			this.Controls.Add(new LabelControl { Text = "Repository wird geladen...", Dock = DockStyle.Top, Padding = new Padding(8) });
			this.VisibleChanged += LazyRepositoryViewControl_VisibleChanged;
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			if (this.Visible) EnsureLoaded();
		}

		private void LazyRepositoryViewControl_VisibleChanged(object sender, EventArgs e)
		{
			if (this.Visible) EnsureLoaded();
		}

		private void EnsureLoaded()
		{
			if (m_loaded) return;
			// The flag is set before the attempt, so a failed load is never retried and the two
			// triggers cannot load twice.
			m_loaded = true;
			try
			{
				Controls.Clear();
				Type controlType = typeof(FormCommander).Assembly.GetType(m_controlTypeName, true);
				Control control = (Control)Activator.CreateInstance(controlType, new object[] { m_profile });
				control.Dock = DockStyle.Fill;
				Controls.Add(control);
			}
			catch (Exception ex)
			{
				Controls.Clear();
				Controls.Add(new MemoEdit { Dock = DockStyle.Fill, ReadOnly = true, Text = "Repository konnte nicht geladen werden:\r\n" + ex });
			}
		}
	}
}
