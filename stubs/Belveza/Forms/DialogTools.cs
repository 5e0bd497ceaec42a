// Stand-in for the maker's Belveza.Forms.DialogTools: small message dialogs (alert, info,
// question). With htmlText the text may hold <a href="..."> links, which the dialog shows as
// clickable links; other tags are dropped.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Belveza.Forms
{
    public static class DialogTools
    {
        public static void ShowAlertBox(string message, string caption = null, bool htmlText = false)
        {
            Show(message, caption ?? "Hinweis", htmlText, SystemIcons.Warning, MessageBoxButtons.OK);
        }

        public static void ShowInfoBox(string message, string caption = null, bool htmlText = false)
        {
            Show(message, caption ?? "Information", htmlText, SystemIcons.Information, MessageBoxButtons.OK);
        }

        /// <summary>True when the user answers Yes.</summary>
        public static bool ShowQuestionBox(string message, string caption = null, bool htmlText = false)
        {
            return Show(message, caption ?? "Frage", htmlText, SystemIcons.Question, MessageBoxButtons.YesNo) == DialogResult.Yes;
        }

        private static DialogResult Show(string message, string caption, bool htmlText, Icon icon, MessageBoxButtons buttons)
        {
            using (var form = new Form())
            {
                form.Text = caption;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterParent;
                form.AutoSize = true;
                form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                form.Padding = new Padding(12);

                var layout = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, RowCount = 2 };
                layout.Controls.Add(new PictureBox { Image = icon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize }, 0, 0);
                layout.Controls.Add(CreateText(message ?? string.Empty, htmlText), 1, 0);

                var buttonPanel = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill };
                if (buttons == MessageBoxButtons.YesNo)
                {
                    buttonPanel.Controls.Add(new Button { Text = "Nein", DialogResult = DialogResult.No });
                    buttonPanel.Controls.Add(new Button { Text = "Ja", DialogResult = DialogResult.Yes });
                    form.AcceptButton = (IButtonControl)buttonPanel.Controls[1];
                    form.CancelButton = (IButtonControl)buttonPanel.Controls[0];
                }
                else
                {
                    buttonPanel.Controls.Add(new Button { Text = "OK", DialogResult = DialogResult.OK });
                    form.AcceptButton = form.CancelButton = (IButtonControl)buttonPanel.Controls[0];
                }
                layout.Controls.Add(buttonPanel, 1, 1);
                form.Controls.Add(layout);
                return form.ShowDialog(Form.ActiveForm);
            }
        }

        private static Control CreateText(string message, bool htmlText)
        {
            var label = new LinkLabel { AutoSize = true, MaximumSize = new Size(480, 0), Margin = new Padding(8, 4, 8, 12) };
            if (!htmlText)
            {
                label.Text = message;
                label.LinkArea = new LinkArea(0, 0);
                return label;
            }

            // Each <a href="url">text</a> becomes a link over its text; every other tag is dropped.
            string text = string.Empty;
            int pos = 0;
            var links = new System.Collections.Generic.List<Tuple<int, int, string>>();
            foreach (Match m in Regex.Matches(message, "<a\\s+href=\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                text += StripTags(message.Substring(pos, m.Index - pos));
                string linkText = StripTags(m.Groups[2].Value);
                links.Add(Tuple.Create(text.Length, linkText.Length, m.Groups[1].Value));
                text += linkText;
                pos = m.Index + m.Length;
            }
            text += StripTags(message.Substring(pos));
            label.Text = text;
            label.LinkArea = new LinkArea(0, 0);
            foreach (var link in links)
                label.Links.Add(link.Item1, link.Item2, link.Item3);
            label.LinkClicked += (s, e) => Process.Start(new ProcessStartInfo((string)e.Link.LinkData) { UseShellExecute = true });
            return label;
        }

        private static string StripTags(string html)
        {
            return System.Net.WebUtility.HtmlDecode(Regex.Replace(html.Replace("<br>", "\r\n").Replace("<br/>", "\r\n"), "<[^>]+>", string.Empty));
        }
    }
}
