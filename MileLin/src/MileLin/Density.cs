/*
 * A tool window for setting the density of the selected bodies. It opens showing the first
 * selected body's density, capped at 100. On OK it writes the value to every selected body and
 * marks the assembly unsaved.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Sets the density (g/cm^3) of the selected bodies, used for their mass.
    /// </summary>
    public class Density : Form
    {
        RenderC R;
        NumericUpDown Valore;

        public Density(RenderC R_)
        {
            R = R_;
            FormUtility.Strumento(this, "Set Density", 230, 75);
            Label L = new Label() { Text = "Density (g/cm^3)", Location = new Point(5, 12), AutoSize = true };
            Valore = new NumericUpDown() { Location = new Point(120, 10), Width = 100, DecimalPlaces = 3, Minimum = 0, Maximum = 100, Increment = 0.1m };
            // Capped at Maximum because a NumericUpDown throws ArgumentOutOfRangeException when
            // Value is set above it.
            if (R.SelectedModelsPlus.Count > 0) Valore.Value = (decimal)Math.Min(100, R.SelectedModelsPlus[0].M.Density);
            Button OkB = new Button() { Text = "OK", Location = new Point(145, 42) };
            OkB.Click += delegate
            {
                foreach (ModelloBlyR MR in R.SelectedModelsPlus) MR.M.Density = (double)Valore.Value;
                if (R.Assy != null) R.Assy.saved = false;
                Close();
            };
            Controls.AddRange(new Control[] { L, Valore, OkB });
        }
    }
}
