/*
 * A small tool window sets transparency and, optionally, an RGB colour on every face in the
 * renderer's SelectedFacesPlus list. The trackbar starts from the first selected face's
 * Translucency, clamped to 0..100. Each scroll, or each colour confirmed in the dialog, runs
 * Applica, which writes to the faces, marks a loaded assembly unsaved and renders again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Colour and transparency of the selected faces (of faces, bodies or components).
    /// </summary>
    public class AlphaForm : Form
    {
        RenderC R;
        TrackBar Alpha;
        Button ColorB;
        /// <summary>
        /// Stays null until a colour is confirmed; while null, Applica changes only translucency.
        /// </summary>
        float[] colore;

        public AlphaForm(RenderC R_)
        {
            R = R_;
            FormUtility.Strumento(this, "Color and Transparency", 260, 100);
            Label L = new Label() { Text = "Opacity", Location = new Point(5, 10), AutoSize = true };
            Alpha = new TrackBar() { Location = new Point(60, 5), Width = 190, Minimum = 0, Maximum = 100, TickFrequency = 10, Value = 100 };
            if (R.SelectedFacesPlus.Count > 0)
                Alpha.Value = (int)Math.Max(0, Math.Min(100, R.SelectedFacesPlus[0].Translucency * 100));
            Alpha.Scroll += delegate { Applica(); };
            ColorB = new Button() { Text = "Color...", Location = new Point(5, 60), Width = 90 };
            ColorB.Click += new EventHandler(ColorB_Click);
            Button CloseB = new Button() { Text = "Close", Location = new Point(175, 60) };
            CloseB.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { L, Alpha, ColorB, CloseB });
        }

        void ColorB_Click(object sender, EventArgs e)
        {
            ColorDialog CD = new ColorDialog();
            if (CD.ShowDialog(this) != DialogResult.OK) return;
            // Dialog components 0..255 are scaled to 0..1, so 128 becomes about 0.502.
            colore = new float[] { CD.Color.R / 255f, CD.Color.G / 255f, CD.Color.B / 255f };
            ColorB.BackColor = CD.Color;
            Applica();
        }

        void Applica()
        {
            float a = Alpha.Value / 100f;
            foreach (FacciaBlyR FR in R.SelectedFacesPlus)
            {
                // The Translucency setter moves the face between the opaque and translucent lists.
                FR.Translucency = a;
                if (colore != null)
                {
                    for (int i = 0; i < 3; i++) FR.color[i] = colore[i];
                    // The Contains check stops a face from being added again when Applica runs
                    // repeatedly.
                    if (!FR.F.C.render_each2.Contains(FR)) FR.F.C.render_each2.Add(FR);
                }
            }
            if (R.Assy != null)
            {
                R.Assy.RootCompo.Ftrans = null;
                R.Assy.saved = false;
            }
            R.Render();
        }
    }
}
