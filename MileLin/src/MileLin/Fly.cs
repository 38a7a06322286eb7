using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Panel of the move handle: shows the handle position, which part of the handle is in use
    /// (translate or rotate, axis X, Y or Z) and moves the selected components by a typed amount
    /// (mm, or degrees when rotating).
    /// </summary>
    public class Fly : Form
    {
        Handles H;
        /// <summary>
        /// Picker window that drives the handle; while set the panel stays open on empty clicks.
        /// </summary>
        public Form AS;
        /// <summary>
        /// Object the panel was last updated for.
        /// </summary>
        public BlyDisplayO LastSel;
        /// <summary>
        /// Movement not yet recorded as an undo step; a drag's mouse up records it and resets it.
        /// </summary>
        public double delta;
        public RadioButton TranslateRadioButton, RotateRadioButton, radioButton3, radioButton4, radioButton5;
        TextBox XT, YT, ZT, DeltaT;

        public Fly(Handles H_)
        {
            H = H_;
            FormUtility.Strumento(this, "Move", 220, 150);
            GroupBox tipo = new GroupBox() { Location = new Point(5, 0), Size = new Size(100, 60) };
            TranslateRadioButton = new RadioButton() { Text = "Translate", Location = new Point(5, 14), AutoSize = true, Checked = true };
            RotateRadioButton = new RadioButton() { Text = "Rotate", Location = new Point(5, 36), AutoSize = true };
            tipo.Controls.AddRange(new Control[] { TranslateRadioButton, RotateRadioButton });
            GroupBox asse = new GroupBox() { Location = new Point(110, 0), Size = new Size(105, 60) };
            radioButton3 = new RadioButton() { Text = "X", Location = new Point(5, 24), Size = new Size(32, 20), Checked = true };
            radioButton4 = new RadioButton() { Text = "Y", Location = new Point(38, 24), Size = new Size(32, 20) };
            radioButton5 = new RadioButton() { Text = "Z", Location = new Point(71, 24), Size = new Size(32, 20) };
            asse.Controls.AddRange(new Control[] { radioButton3, radioButton4, radioButton5 });
            XT = new TextBox() { Location = new Point(5, 65), Width = 68, ReadOnly = true };
            YT = new TextBox() { Location = new Point(76, 65), Width = 68, ReadOnly = true };
            ZT = new TextBox() { Location = new Point(147, 65), Width = 68, ReadOnly = true };
            DeltaT = new TextBox() { Location = new Point(5, 95), Width = 139, Text = "0" };
            Button ApplyB = new Button() { Text = "Apply", Location = new Point(147, 93), Width = 68 };
            ApplyB.Click += new EventHandler(ApplyB_Click);
            Controls.AddRange(new Control[] { tipo, asse, XT, YT, ZT, DeltaT, ApplyB });
        }

        /// <summary>
        /// Shows the translation part of the handle matrix.
        /// </summary>
        public void UpdateXYZ(double[] Mat)
        {
            if (Mat == null) return;
            XT.Text = Math.Round(Mat[12], 3).ToString(CultureInfo.InvariantCulture);
            YT.Text = Math.Round(Mat[13], 3).ToString(CultureInfo.InvariantCulture);
            ZT.Text = Math.Round(Mat[14], 3).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Marks the handle part picked: odd indices are the arrows, even ones (from 2) the arcs.
        /// </summary>
        public void SelectIndex(int index)
        {
            if (index <= 0) return;
            TranslateRadioButton.Checked = index % 2 == 1;
            RotateRadioButton.Checked = index % 2 == 0;
            int asse = index % 2 == 1 ? (index - 1) / 2 : (index - 2) / 2;
            (asse == 0 ? radioButton3 : asse == 1 ? radioButton4 : radioButton5).Checked = true;
        }

        public void Fly_UpdateCheckboxes(object sender, EventArgs e)
        {
            LastSel = H.R.LastSelectedObject;
            if (LastSel is ComponenteBlyR) Text = "Move " + ((ComponenteBlyR)LastSel).C.instanceName;
            UpdateXYZ(H.TotMat != null ? H.TotMat : H.HandlesMat);
        }

        /// <summary>
        /// Moves the selected components along, or turns them about, the chosen handle axis, the
        /// same way a drag of the handle does.
        /// </summary>
        void ApplyB_Click(object sender, EventArgs e)
        {
            double valore;
            if (!double.TryParse(DeltaT.Text.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out valore)) return;
            if (H.HandlesMat == null) return;
            int asse = radioButton3.Checked ? 0 : radioButton4.Checked ? 1 : 2;
            double[] M = H.TotMat;
            double[] mv;
            if (TranslateRadioButton.Checked)
                mv = H.TranslateHandle(valore, asse);
            else
            {
                double ang = valore * Math.PI / 180;
                mv = H.RotateHandle(ref ang, asse);
            }
            double[] M_ = H.TotMat;
            foreach (ComponenteBlyR C in H.R.SelectedComponents)
                C.Transform(M, M_, mv, TransformMode.Undefined, H.PreMat);
            // Recorded as a drag's mouse up records it, so Undo takes the move back.
            H.R.Assy.AddAction(H.R, TipoAnimazione.Move, H.R.zoom, H.R.proj, H.R.SelectedComponents, null, -1, 10);
            H.R.Assy.UM.SalvaConfigurazione(H.R.Assy);
            UpdateXYZ(M_);
            if (H.AfterDeltaChange != null) H.AfterDeltaChange();
            H.R.Render();
        }
    }
}
