using System.Drawing;
using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Read-only text window for the information about the selected objects.
    /// </summary>
    public class InfoWindow : Form
    {
        TextBox Info;

        public InfoWindow()
        {
            Text = "Information";
            ClientSize = new Size(420, 480);
            ShowInTaskbar = false;
            Info = new TextBox() { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9f) };
            Controls.Add(Info);
        }

        public void Append(string S)
        {
            // Collapse CRLF to LF first so existing pairs don't become CR CR LF, then expand every
            // LF to the CRLF the multiline TextBox needs.
            Info.AppendText(S.Replace("\r\n", "\n").Replace("\n", "\r\n"));
        }
    }
}
