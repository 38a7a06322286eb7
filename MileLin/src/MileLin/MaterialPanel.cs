using System;
using System.Drawing;
using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Lighting material (shine and highlights) of the selected colours; the colour itself is kept.
    /// </summary>
    public class MaterialPanel : Form
    {
        RenderC R;
        TrackBar Lucentezza, Riflesso;

        public MaterialPanel(RenderC R_)
        {
            R = R_;
            FormUtility.Strumento(this, "Material", 270, 130);
            Label L1 = new Label() { Text = "Shininess", Location = new Point(5, 12), AutoSize = true };
            Lucentezza = new TrackBar() { Location = new Point(75, 5), Width = 190, Minimum = 0, Maximum = 128, TickFrequency = 16, Value = 20 };
            Label L2 = new Label() { Text = "Specular", Location = new Point(5, 57), AutoSize = true };
            Riflesso = new TrackBar() { Location = new Point(75, 50), Width = 190, Minimum = 0, Maximum = 100, TickFrequency = 10, Value = 80 };
            Button ApplyB = new Button() { Text = "Apply", Location = new Point(105, 98) };
            Button CloseB = new Button() { Text = "Close", Location = new Point(185, 98) };
            ApplyB.Click += new EventHandler(ApplyB_Click);
            CloseB.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { L1, Lucentezza, L2, Riflesso, ApplyB, CloseB });
        }

        void ApplyB_Click(object sender, EventArgs e)
        {
            // Maps the 0–100 slider to 0–1, so 80 gives a grey highlight of 0.8 with alpha 1.
            float s = Riflesso.Value / 100f;
            foreach (ColoreBly C in R.SelectedColors)
            {
                float[] colore = new float[] { C.r__, C.g__, C.b__, C.a__ };
                // Both colour slots start from the current colour, as separate arrays so they
                // never share one instance; shininess goes through unscaled.
                C.Materiale = new MaterialeBly(colore, (float[])colore.Clone(), new float[] { 0, 0, 0, 1 }, new float[] { s, s, s, 1 }, Lucentezza.Value);
            }
            // Marks the assembly unsaved so the material change is kept, and only when one is
            // loaded.
            if (R.Assy != null) R.Assy.saved = false;
            R.Render();
        }
    }
}
