// Stand-in for the maker's Belveza.Imaging.Barcode.UI.FormBarcodeProfileEditor: edits a barcode
// profile (its name and split settings) and saves it on OK in the default profile folder.
using System;
using System.Windows.Forms;

namespace Belveza.Imaging.Barcode.UI
{
    public class FormBarcodeProfileEditor : Form
    {
        private readonly TextBox m_name;
        private readonly PropertyGrid m_grid;
        private BarcodeSplitOptions m_options = new BarcodeSplitOptions();

        public FormBarcodeProfileEditor()
        {
            Text = "Barcode-Profil";
            var top = new Panel { Dock = DockStyle.Top, Height = 32 };
            top.Controls.Add(new Label { Text = "Profilname:", Left = 6, Top = 8, AutoSize = true });
            m_name = new TextBox { Left = 90, Top = 5, Width = 360, Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
            top.Controls.Add(m_name);
            m_grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, SelectedObject = m_options };

            Controls.Add(m_grid);
            Controls.Add(top);
            // Saving sets the dialog result itself, after the name has been checked.
            Belveza.Forms.DialogLayout.Setup(this, 480, 460, "Speichern", DialogResult.None).Click += (s, e) => Save();
        }

        /// <summary>The name the profile is saved under.</summary>
        public string ProfileName
        {
            get { return m_name.Text.Trim(); }
            set { m_name.Text = value; }
        }

        /// <summary>Shows the saved profile of that name, or the default settings for a new one.</summary>
        public void LoadProfile(string profileName)
        {
            m_options = BarcodeReader.LoadProfile(null, profileName) ?? new BarcodeSplitOptions { ProfileName = profileName };
            m_grid.SelectedObject = m_options;
            ProfileName = profileName;
        }

        /// <summary>The saved profile of that name; false when there is none.</summary>
        public static bool TryLoadSplitOptions(string profileName, out BarcodeSplitOptions options)
        {
            options = BarcodeReader.LoadProfile(null, profileName);
            return options != null;
        }

        private void Save()
        {
            if (ProfileName.Length == 0 || ProfileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
            {
                MessageBox.Show(this, "Bitte einen gültigen Profilnamen eingeben.", Text);
                return;
            }
            m_options.ProfileName = ProfileName;
            BarcodeReader.SaveProfile(null, m_options);
            DialogResult = DialogResult.OK;
        }
    }
}
