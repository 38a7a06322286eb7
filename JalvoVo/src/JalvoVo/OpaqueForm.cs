/*
 * Shows a borderless, always-on-top picture panel next to a control. UpdateInfo sets the label and
 * image and moves the form to the owner's top-right corner. FadeIn raises the opacity in steps of
 * 0.2 and FadeOut lowers it before hiding. Both fades block the calling thread for 20 ms per step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalvoVo
{
    /// <summary>
    /// Picture tooltip of the BOM: UpdateInfo loads the part picture and its label next to the
    /// clicked grid, FadeIn shows it, FadeOut hides it.
    /// </summary>
    public class OpaqueForm : Form
    {
        PictureBox picture = new PictureBox();
        Label info = new Label();

        public OpaqueForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            picture.Dock = DockStyle.Fill;
            info.Dock = DockStyle.Bottom;
            info.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(picture);
            Controls.Add(info);
            ClientSize = new Size(200, 220);
        }

        public void UpdateInfo(string label, string picturePath, Control owner)
        {
            info.Text = label;
            // The previous image is disposed before the next file is loaded, so each call releases
            // the bitmap it replaces.
            if (picture.Image != null) picture.Image.Dispose();
            picture.Image = Image.FromFile(picturePath);
            Location = owner.PointToScreen(new Point(owner.Width, 0));
        }

        public void FadeIn()
        {
            for (Opacity = 0; Opacity < 1; Opacity += 0.2)
            {
                Show();
                Refresh();
                System.Threading.Thread.Sleep(20);
            }
            // The loop stops below 1, so full opacity is set here.
            Opacity = 1;
        }

        public void FadeOut(Control owner)
        {
            // A form that is already hidden returns at once, without taking focus back to the
            // owner.
            if (!Visible) return;
            for (; Opacity > 0; Opacity -= 0.2)
            {
                Refresh();
                System.Threading.Thread.Sleep(20);
            }
            Hide();
            owner.Focus();
        }
    }
}
