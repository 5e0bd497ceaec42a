/*
 * Dialog for editing two license key strings; each property reads and writes its text box
 * directly, so callers set them, show the form, and read them back after OK.
 */
using System;
using System.Windows.Forms;
using ECMCommander.Localization;
namespace ECMCommander.Forms
{
	public partial class FormLicenseKey : Form
	{
		public FormLicenseKey()
		{
			InitializeComponent();
			Translator.Translate(this);
		}

		public String AMLicenseKey
		{
			get { return txtAMLicenseKey.Text; }
			set { txtAMLicenseKey.Text = value; }
		}

		public String IXLicenseKey
		{
			get { return txtIXLicenseKey.Text; }
			set { txtIXLicenseKey.Text = value; }
		}
	}
}
