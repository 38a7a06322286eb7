using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Panel of the live section: the slider moves the cutting plane along its normal, the boxes
    /// choose what is drawn, and the section curves can be saved into a .bly file.
    /// </summary>
    public class SectionForm : Form
    {
        LiveSectioning LS;
        public TrackBar LiveSectionLevel;
        Label PointLabel;

        public SectionForm(LiveSectioning LS_)
        {
            LS = LS_;
            FormUtility.Strumento(this, "Live Section", 260, 150);
            LiveSectionLevel = new TrackBar() { Location = new Point(5, 5), Width = 250, Minimum = 0, Maximum = 100, TickStyle = TickStyle.None };
            LiveSectionLevel.Scroll += new EventHandler(LiveSectionLevel_Scroll);
            PointLabel = new Label() { Location = new Point(5, 50), AutoSize = true };
            CheckBox Assy = new CheckBox() { Text = "Assembly", Location = new Point(5, 75), AutoSize = true, Checked = LS.ShowAssy };
            CheckBox Cap = new CheckBox() { Text = "Cap", Location = new Point(95, 75), AutoSize = true, Checked = LS.ShowCap };
            CheckBox Curve = new CheckBox() { Text = "Curves", Location = new Point(160, 75), AutoSize = true, Checked = LS.ShowCurve };
            Assy.CheckedChanged += delegate { LS.ShowAssy = Assy.Checked; LS.R.Render(); };
            Cap.CheckedChanged += delegate { LS.ShowCap = Cap.Checked; LS.R.Render(); };
            Curve.CheckedChanged += delegate { LS.ShowCurve = Curve.Checked; LS.R.Render(); };
            Button ExportB = new Button() { Text = "Save Section...", Location = new Point(5, 110), Width = 120 };
            ExportB.Click += new EventHandler(ExportB_Click);
            Controls.AddRange(new Control[] { LiveSectionLevel, PointLabel, Assy, Cap, Curve, ExportB });
            // The plane follows the slider from the first update on.
            LS.Tr = LiveSectionLevel;
            FormClosed += new FormClosedEventHandler(SectionForm_FormClosed);
        }

        /// <summary>
        /// Shows the point the cutting plane goes through.
        /// </summary>
        public void SetPoint(double[] O)
        {
            PointLabel.Text = string.Format(CultureInfo.InvariantCulture, "X {0:0.###}   Y {1:0.###}   Z {2:0.###}", O[0], O[1], O[2]);
        }

        void LiveSectionLevel_Scroll(object sender, EventArgs e)
        {
            LS.UpdateLiveSectionPlane(LiveSectionLevel.Value, false);
            LS.R.Render();
        }

        void ExportB_Click(object sender, EventArgs e)
        {
            SaveFileDialog SD = new SaveFileDialog() { Filter = "Bly3D Files|*.bly", OverwritePrompt = false };
            if (SD.ShowDialog(this) != DialogResult.OK) return;
            // Curves are added to an existing file, or to a new one.
            LS.ExportSection(SD.FileName, new float[] { 1, 0, 0, 1 });
        }

        void SectionForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (LS.R.LS == LS) LS.R.ShowHideLS(false);
        }
    }
}
