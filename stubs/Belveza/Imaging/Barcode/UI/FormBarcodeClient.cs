// Stand-in for the maker's Belveza.Imaging.Barcode.UI.FormBarcodeClient: the window of a barcode
// split run. When shown it runs the split of its BarcodeSplitOptions and lists each step.
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Belveza.Imaging.Barcode.UI
{
    public class FormBarcodeClient : Form
    {
        private readonly ListBox m_log;
        private readonly Button m_close;

        public FormBarcodeClient()
        {
            Text = "Barcode-Erkennung";
            Width = 640;
            Height = 420;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            m_log = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true };
            m_close = new Button { Text = "Schließen", Dock = DockStyle.Bottom, Enabled = false, DialogResult = DialogResult.OK };
            Controls.Add(m_log);
            Controls.Add(m_close);
            AcceptButton = m_close;
        }

        public BarcodeSplitOptions BarcodeSplitOptions { get; set; } = new BarcodeSplitOptions();

        protected override async void OnShown(EventArgs e)
        {
            base.OnShown(e);
            var splitter = new BarcodeSplitter(BarcodeSplitOptions);
            splitter.Progress += text => BeginInvoke(new Action(() => m_log.SelectedIndex = m_log.Items.Add(text)));
            m_log.Items.Add("Profil: " + BarcodeSplitOptions.ProfileName);
            await Task.Run(() => splitter.Run());
            m_close.Enabled = true;
        }
    }
}
