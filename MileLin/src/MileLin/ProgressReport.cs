using System;
using System.Drawing;
using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Progress window of the readers: file reading (progressBar5), parts (progressBar1), the
    /// models of a part (ModelloProg), the faces of a model (FacceModelloProg) and all faces
    /// (progressBar4). Readers on other threads update it through Invoke with the delegates;
    /// Abort sets abort, which the readers check.
    /// </summary>
    public class ProgressReport : Form
    {
        public delegate void SetMyBar(ProgressBar bar, int value, int maximum);
        public delegate void ProgresMyBar(ProgressBar bar);
        public delegate void CloseForm();

        /// <summary>Sets a bar's value, and its maximum when that is above 0.</summary>
        public SetMyBar SetMyBarD;
        /// <summary>Steps a bar by one.</summary>
        public ProgresMyBar ProgresMyBarD;
        public CloseForm CloseDelegate;

        /// <summary>Close the window when the reading is over.</summary>
        public bool CloseAfterProcess = true;
        public bool abort;

        public ProgressBar progressBar1, progressBar4, progressBar5, ModelloProg, FacceModelloProg;
        public Label label1, label2, label3, label4, label5;
        public Button AbortB;

        public ProgressReport()
        {
            SuspendLayout();
            label5 = AddLabel("Reading file", 12);
            progressBar5 = AddBar(28);
            label1 = AddLabel("Parts", 60);
            progressBar1 = AddBar(76);
            label2 = AddLabel("Models of the part", 108);
            ModelloProg = AddBar(124);
            label3 = AddLabel("Faces of the model", 156);
            FacceModelloProg = AddBar(172);
            label4 = AddLabel("All faces", 204);
            progressBar4 = AddBar(220);
            AbortB = new Button();
            AbortB.Text = "Abort";
            AbortB.Location = new Point(246, 256);
            AbortB.Size = new Size(101, 30);
            AbortB.Click += new EventHandler(AbortB_Click);
            Controls.Add(AbortB);
            ClientSize = new Size(360, 296);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Bly 3D";
            ResumeLayout(false);

            SetMyBarD = new SetMyBar(SetMyBarM);
            ProgresMyBarD = new ProgresMyBar(ProgresMyBarM);
            CloseDelegate = new CloseForm(Close);
        }

        private Label AddLabel(string text, int y)
        {
            Label l = new Label();
            l.Text = text;
            l.AutoSize = true;
            l.Location = new Point(22, y);
            Controls.Add(l);
            return l;
        }

        private ProgressBar AddBar(int y)
        {
            ProgressBar b = new ProgressBar();
            b.Location = new Point(14, y);
            b.Size = new Size(333, 23);
            b.Step = 1;
            Controls.Add(b);
            return b;
        }

        private void SetMyBarM(ProgressBar bar, int value, int maximum)
        {
            if (maximum > 0)
                bar.Maximum = maximum;
            bar.Value = Math.Max(bar.Minimum, Math.Min(value, bar.Maximum));
            bar.Update();
        }

        private void ProgresMyBarM(ProgressBar bar)
        {
            if (bar.Value < bar.Maximum)
                bar.PerformStep();
            bar.Update();
        }

        /// <summary>
        /// Steps the file reading bar (from the reader's thread).
        /// </summary>
        public void PerformReaderStep()
        {
            if (InvokeRequired)
                Invoke(ProgresMyBarD, progressBar5);
            else
                ProgresMyBarM(progressBar5);
        }

        private void AbortB_Click(object sender, EventArgs e)
        {
            abort = true;
        }
    }
}
