/*
 * Builds a fixed-size About dialog in code with the product name, the version, a description and
 * two clickable links.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ECMCommander.UI;

namespace ECMCommander.Forms
{
    public class FormAbout : XtraForm
    {
        private const string WebSite  = "https://www.vendor.example";
        private const string SalesMail = "sales@vendor.example";

        public FormAbout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OK is both the accept and the cancel button, so Enter and Escape both close the dialog
        /// with OK.
        /// </summary>
        private void InitializeComponent()
        {
            Text            = "About ECMCommander";
            StartPosition   = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox     = false;
            MinimizeBox     = false;
            ClientSize      = new Size(560, 410);

            var lblTitle = new LabelControl
            {
                Text     = "ECMCommander",
                Location = new Point(24, 22)
            };
            lblTitle.Appearance.Font = new Font("Segoe UI", 20f, FontStyle.Bold);

            var lblVersion = new LabelControl
            {
                Text     = "Version " + Program.GetDisplayVersion(),
                Location = new Point(27, 64)
            };
            lblVersion.Appearance.Font = new Font("Segoe UI", 9f);

            var lnkWebsite = new HyperlinkLabelControl
            {
                Text     = "www.vendor.example",
                Location = new Point(27, 92),
                Cursor   = Cursors.Hand
            };
            lnkWebsite.Click += (a, b) => OpenUrl(WebSite);

            var memo = new MemoEdit
            {
                Location = new Point(24, 126),
                Size     = new Size(512, 210),
                ReadOnly = true,
                TabStop  = false,
                Text     =
                    "18 year old multi ECM client of the next level, for high level users." + Environment.NewLine + Environment.NewLine +
                    "Powered by heads of AI/Programming of ALREVEL, Alsalia, Selnelix, Commander Claude & Captain Codex." + Environment.NewLine + Environment.NewLine +
                    "Get your supported license and source code through support contract of " +
                        "ECMCommander by contacting " + SalesMail + "." + Environment.NewLine + Environment.NewLine +
                    "Icons: provided by SvgRepo.com under CC0, CC and MIT licenses." + Environment.NewLine +
                    "Additional icons from the DevExpress toolkit."
            };
            memo.Properties.BorderStyle   = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            memo.Properties.ScrollBars    = ScrollBars.None;
            memo.BackColor                = BackColor; // NoBorder ohne sichtbarer Kontrast -> wirkt wie Label

            var lnkSales = new HyperlinkLabelControl
            {
                Text     = SalesMail,
                Location = new Point(27, 350),
                Cursor   = Cursors.Hand
            };
            lnkSales.Click += (a, b) => OpenUrl("mailto:" + SalesMail);

            var btnOk = new SimpleButton
            {
                Text         = "OK",
                Location     = new Point(446, 362),
                Size         = new Size(90, 28),
                DialogResult = DialogResult.OK
            };

            AcceptButton = btnOk;
            CancelButton = btnOk;

            Controls.Add(lblTitle);
            Controls.Add(lblVersion);
            Controls.Add(lnkWebsite);
            Controls.Add(memo);
            Controls.Add(lnkSales);
            Controls.Add(btnOk);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Keys the screenshot helper handles go no further.
            if (ScreenshotHelper.HandleCmdKey(this, keyData))
                return true;
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private static void OpenUrl(string url)
        {
            try
            {
                // Failures to launch the link are silently ignored.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch { }
        }
    }
}
