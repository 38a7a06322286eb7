/*
 * Places a text label at a point picked through the PointSelection base. OkB_Click runs for both
 * the hidden OkB and ApplyB. It reads the picked coordinates from Axis and passes them to
 * AggiungiLabel, which adds a BTLabels to R.LabelsToShow, refreshes the QT form if it is visible,
 * and re-renders. The constructor also precomputes a table of pixel offsets sorted by distance.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;

using MileLin.Annotations;

namespace MileLin
{
    public partial class LabelForm : PointSelection
    {
        RenderC R;
        const int limit = 300;
        int[] d;
        Point[] pp;
        float[] depth = new float[0];

        public LabelForm(RenderC R_)
            : base(R_)
        {
            InitializeComponent();

            // numero di px del ds2 allo zoom 1.
            initLimit();

            R = R_;
           

        }

        /// <summary>
        /// Builds a 300×300 grid of offsets from -150 to 149 on each axis and stores the negated
        /// squared distance of each offset in d. Sorting d carries pp along with it, so pp runs
        /// from farthest to nearest. The corner (-150,-150) has d = -45000 and sorts first, and
        /// (0,0) has d = 0 and sorts last.
        /// </summary>
        private void initLimit()
        {
            this.d = new int[limit * limit];
            this.pp = new Point[limit * limit];
            int x, y, d2;
            // A fixed value of 150 centres the grid only while limit is 300.
            int a = 150;

            for (x = 0; x < limit; x++)
            {
                //array di partenza in senso di ordinamento
                // ma questo coincide con crescente per x^2
                d2 = (x - a) * (x - a);
                for (y = 0; y < limit; y++)
                {
                    pp[x + y * limit].X = x - a;
                    pp[x + y * limit].Y = y - a;
                    this.d[x + y * limit] = -(d2 + (y - a) * (y - a));
                }
            }
            Array.Sort(this.d, this.pp);

        }
        
        public static void AggiungiLabel(RenderC R, string Text, double[] pt)
        {
            string label = Text;
            BTLabels Lab = new BTLabels(new float[] {  0, 0, 0,1});
            Lab.CreaScritta(new Testi(), label, 15);

            // Only pt[0..2] are read, so pt needs at least three entries.
            for (int i = 0; i < 3; i++) Lab.point[i] = pt[i];

            R.LabelsToShow.Add(Lab);
            if (R.QTForm != null && R.QTForm.Visible)
            {
                R.QTForm.UpdateRows();
            }

            R.Render();

        }

        void OkB_Click(object sender, EventArgs e)
        {
            if (Axis == null || Axis.Axis == null)
            {
                MessageBox.Show("Nessun punto selezionato", "Error");
                return;
            }

            AggiungiLabel(R, richTextBox1.Text, Axis.Axis);
        }

        private void quoteB_Click(object sender, EventArgs e)
        {
            R.ShowQTForm(Owner);
        }

    }
}
