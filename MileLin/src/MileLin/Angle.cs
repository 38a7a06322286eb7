/*
 * Lets the user define two axes from one shared point and draws and reports the angle between
 * them. Axis1 and Axis2 hold the two vectors, and the base class's Axis field is pointed at
 * whichever one the two button-style radio buttons make active, so coordinate edits land in that
 * array. The constructor replaces the base's axis drawing on the renderer's AfterRenderFunc chain
 * with RenderAngle, which draws both axes and a filled sector each frame. Closing the form removes
 * RenderAngle from that chain.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using OpenTK.Graphics.OpenGL;


namespace MileLin
{
    public partial  class Angle : AxisSelection
    {
        public Angle()
        {
            InitializeComponent();
        }

        public Angle(RenderC R_):base(R_)
        {
            InitializeComponent();
            // Axis is pointed at Axis1 itself rather than given a copy, so axis 1 is the one being
            // edited first.
            Axis = Axis1;
            SetXYZ();
            R.AfterRenderFunc -= new delegatefunc(RenderAxis);
            R.AfterRenderFunc += new delegatefunc(RenderAngle);
            AfterSelection = new delegatePointfunc(AfterSelAngle);
           
            R.AfterSBClosed += new delegatefunc(AfterSBClosed);
            // The small radio buttons are moved inside the large buttons as state markers. With
            // the designer sizes they sit 2 px from the top and at 124 − 21 − 2 = 101 px from the
            // left. They are disabled so they only show which axis is active.
            this.Controls.Remove(this.radioAxis1);
            this.Controls.Remove(this.radioAxis2);
            this.radioButtonAxis1.Controls.Add(this.radioAxis1);
            this.radioButtonAxis2.Controls.Add(this.radioAxis2);
            this.radioAxis1.Top = this.radioAxis2.Top = 2;
            this.radioAxis1.Left = this.radioAxis2.Left = this.radioButtonAxis1.Width - this.radioAxis1.Width - 2;
            this.radioAxis1.Enabled = this.radioAxis2.Enabled = false;

            normalOnFace = this.nomralOnFaceCheck.Checked;
        }
        private void Angle_FormClosing(object sender, FormClosingEventArgs e)
        {
            R.AfterRenderFunc -= new delegatefunc(RenderAngle);
        }

        public double[] Axis1 = new double[3];
        public double[] Axis2 = new double[3];
        // colori da usare per i 2 assi
        double[] color1 = { 0, 1, 0, 1 };
        double[] color2 = { 1, 0, 0, 1 };

        // gestore di selezione dell'asse 1
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonAxis1.Checked)
            {
                this.radioButtonAxis1.FlatStyle = FlatStyle.Standard;
                this.radioButtonAxis2.FlatStyle = FlatStyle.Flat;
                // Axis still refers to the axis that was active before the switch, so GetXYZ runs
                // before Axis is pointed at the new array and SetXYZ fills the fields from it.
                GetXYZ();
                Array.Copy(Axis, Axis2, 3);
                Axis = Axis1;
                SetXYZ();
               

            }
            else
            {
                this.radioButtonAxis1.FlatStyle = FlatStyle.Flat;
                this.radioButtonAxis2.FlatStyle = FlatStyle.Standard;
                GetXYZ();
                Array.Copy(Axis, Axis1, 3);
                Axis = Axis2;
                SetXYZ();
                

            }
            this.radioAxis1.Checked = this.radioButtonAxis1.Checked;
            this.radioAxis2.Checked = !this.radioButtonAxis1.Checked;
        }

        /// <summary>
        /// Builds a frame with x = A1, z = A1×A2 made unit length, and y = z×x, with its origin at
        /// Point. It multiplies that frame onto the GL matrix and maps A2 into it. There the y
        /// component of A2 is |A1×A2| and never negative, so Atan2 returns a value between 0 and π.
        /// The result is used as the sweep of the fan. This expects A1 to be a unit vector, as
        /// RenderAngle passes it.
        /// </summary>
        public static double RenderAngleArea(double[] Point, double[] A1, double[] A2, double Rad, double zoom)
        {
            double res;
            double[] TranfMatInv = new double[16];
            double[] v;
            double[][] V = new double[3][];

            v = MELNOTORMath.IdentiMat();

            V[2] = MELNOTORMath.Vec3Cross(A1, A2);
            MELNOTORMath.Vec3Unitize(V[2]);
            V[0] = A1;
            V[1] = MELNOTORMath.Vec3Cross(V[2], V[0]);

            for (int j = 0; j < 3; j++)
            {
                v[j] = V[0][j];
                v[j + 4] = V[1][j];
                v[j + 8] = V[2][j];
                v[j + 12] = Point[j];
            }

            GL.PushMatrix();
            GL.MultMatrix(v);

            MELNOTORMath.invertMatrix(v, TranfMatInv);
            A2 = MELNOTORMath.TransformVector(A2, TranfMatInv);

            res = Math.Atan2(A2[1], A2[0]);

            GL.Begin(BeginMode.TriangleFan);
            GL.Vertex2(0, 0);
            // The arc advances in 3° steps. For res = π/2 that gives 30 vertices, then one more
            // exactly at res.
            double stepCircle = Math.PI / 60;
            GL.Vertex2(100.0 * zoom, 0);
            for (double a = 0; a < res; a += stepCircle)
                GL.Vertex2(Rad * zoom * Math.Cos(a), Rad * zoom * Math.Sin(a));
            GL.Vertex2(Rad * zoom * Math.Cos(res), Rad * zoom * Math.Sin(res));
            GL.End();
            GL.PopMatrix();
            return res;
        }

        private void RenderAngle()
        {
            double _angle_;
            double[] _Axis1_ = new double[3], _Axis2_ = new double[3];
            // If either axis has zero length, nothing is drawn and the text box is not updated.
            if (MELNOTORMath.Vec3Unitize(Axis1, _Axis1_) == 0)
                return;
            if (MELNOTORMath.Vec3Unitize(Axis2, _Axis2_) == 0)
                return;
            // Always makes the axes and sector draw over the model; Lequal is restored at the end.
            GL.DepthFunc(DepthFunction.Always);
            UtilityRender.RenderAxis(_Axis1_, Point, 100 * R.zoom, color1);
            UtilityRender.RenderAxis(_Axis2_, Point, 100 * R.zoom, color2);
            _angle_ = RenderAngleArea(Point, _Axis1_, _Axis2_, 100, R.zoom);
            GL.Enable(EnableCap.Lighting);

            GL.EnableClientState(ArrayCap.NormalArray);
            // Converts to degrees and shows 3 decimals, so π/4 appears as 45.
            _angle_ = _angle_ * 180 / Math.PI;
            if (angleTextBox.Text != _angle_.ToString())
                angleTextBox.Text = Math.Round(_angle_, 3).ToString();
            GL.DepthFunc(DepthFunction.Lequal);
        }

        private void AfterSBClosed()
        {
            // If axis 2 was never set, it is made active so that the next entry fills it.
            if (MELNOTORMath.Vec3ModNoSqtr(this.Axis2) == 0 && !this.radioButtonAxis2.Checked)
            {
                this.radioButtonAxis2.Checked = true;
                radioButton1_CheckedChanged(this.radioButtonAxis2, null);
            }
        }
        private void AfterSelAngle(AxisSelection A)
        {

        }

        private void nomralOnFaceCheck_CheckedChanged(object sender, EventArgs e)
        {
            normalOnFace = this.nomralOnFaceCheck.Checked;
        }

        

    }
}
