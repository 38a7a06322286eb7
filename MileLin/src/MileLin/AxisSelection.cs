/*
 * A dialog for choosing a direction vector (Axis) and an origin (Point), either by picking a face
 * or edge in the 3D view, by choosing a preset from the combo box, or by typing the three
 * components. The constructor hooks the renderer: filterProc orders the hit candidates and keeps
 * the nearest hit point in tmpPoint, AfterSel turns the picked face or edge into Axis, and
 * RenderAxis draws the axis after every render. SetXYZ copies Axis into the text boxes, and GetXYZ
 * parses them back. The hooks stay attached until CloseDelegates runs during FormClosing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static MileLin.Utility;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using NX2Bly3dLib2;
using System.Drawing;
using MileLin.Properties;

using System.Threading;


namespace MileLin
{
    public partial class AxisSelection : BlySmallBase
    {
        /// <summary>
        /// Current direction; the text boxes mirror it through SetXYZ and GetXYZ.
        /// </summary>
        public double[] Axis = new double[3];
        /// <summary>
        /// Origin of the drawn axis; after a selection it refers to the same array as tmpPoint.
        /// </summary>
        public double[] Point = new double[3];
        private bool parseError;

        /// <summary>
        /// Builds only the controls, with no renderer hooks.
        /// </summary>
        public AxisSelection()
        {
            InitializeComponent();
        }
        public AxisSelection(RenderC R_)
            : base(R_)
        {
            InitializeComponent();
            renderNeededOnClose = true;
            System.Threading.Thread t = System.Threading.Thread.CurrentThread;
            t.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);

            if (R.F != null)
                Owner = R.F;
            // Faces and loops both start enabled, and the two check boxes below take their state
            // from this value.
            R.SelectionT = SelectionType.FaceSelection | SelectionType.LoopSelection;
            // These hooks must be removed by CloseDelegates, or the renderer keeps calling this
            // form.
            R.selectionfilterSortP = new RenderC.FilterSortProc(filterProc);
            R.AfterRenderFunc += new delegatefunc(RenderAxis);
            R.AfterSelection2 += new AfterSelFunc(AfterSel);

            CurveCheckBox.Checked = ((R.SelectionT & SelectionType.LoopSelection) != 0);
            FaceCheckBox.Checked = ((R.SelectionT & SelectionType.FaceSelection) != 0);

            AddCheck(CurveCheckBox);
            AddCheck(FaceCheckBox);

        }
        private bool filterProc(RenderC R, List<TraceObjR> FRL, out TraceObjR[] FRA)
        {
            int i;

            // Walks backwards so that RemoveAt does not skip the next item; it drops edges with no
            // curve or a point curve.
            for (i = FRL.Count - 1; i >= 0; i--)
            {
                if (FRL[i].type == 1)
                {

                    if ((FRL[i] as TraceEdgeR).ER.E.CBly == null || ((FRL[i] as TraceEdgeR).ER.E.CBly.type == CurveTypes.Point))
                    {
                        FRL.RemoveAt(i);
                        continue;
                    }
                }
            }
            ScartaBlankati(FRL);
            ScartaOltrePianoLS(R, FRL);
            ScartaDoppioni(FRL);

            FRA = FRL.ToArray();
            double[] distances = new double[FRA.Length];
            for (i = 0; i < FRL.Count; i++)
                distances[i] = FRA[i].dist;
            // Array.Sort with a key array sorts FRA by distance, so hits at 5 and 2 come out as
            // the 2 hit first.
            Array.Sort(distances, FRA);
            // With no hits, tmpPoint keeps the value from the previous pick; the method always
            // returns true.
            if (FRA.Length > 0)
                tmpPoint = (double[])FRA[0].point.Clone();
            return true;
        }
        /// <summary>
        /// Axis_ must hold at least three values.
        /// </summary>
        public void SetXYZ(double[] Axis_)
        {
            Array.Copy(Axis_, Axis, 3);
            SetXYZ();
        }
        public void SetXYZ(double[] Mat, double[] Axis_)
        {
            // Transforms Axis_ by Mat and writes the result straight into Axis.
            MELNOTORMath.TransformVector(Axis_, Mat, Axis);
            SetXYZ();
        }
        internal void RenderAxis()
        {

            double[] p = new double[3], AA;
            // AA is the same array as p, so Axis itself is never normalized.
            AA = p;

            // A zero-length axis draws nothing and skips AfterRenderFunc.
            if (MELNOTORMath.Vec3Unitize(Axis, AA) == 0)
                return;

            double[] col = new double[4] { 0,1,0,1 };
            // Depth testing set to Always draws the axis over the geometry; Lequal is restored
            // afterwards.
            GL.DepthFunc(DepthFunction.Always);
            // The length scales with zoom, for example 100 * 0.5 = 50.
            UtilityRender.RenderAxis( AA, Point, 100 * R.zoom,col);
            GL.DepthFunc(DepthFunction.Lequal);
            if (AfterRenderFunc != null)
                AfterRenderFunc(this);
        }

        public void SetXYZ()
        {
            // Rounding to 14 places turns noise such as 1e-17 into 0.
            XC.Text = Math.Round(Axis[0], 14).ToString();
            YC.Text = Math.Round(Axis[1], 14).ToString();
            ZC.Text = Math.Round(Axis[2], 14).ToString();
        }
        private double ToDouble(string T)
        {
            double ret;
            // An empty box counts as 0 and is not treated as an error.
            if (T == null || T.Length == 0)
                return 0;

            try
            {
                // The comma is replaced, so "1,5" parses as 1.5 under en-US.
                ret = Convert.ToDouble(T.Replace(",", "."));
                return ret;
            }
            catch (System.Exception)
            {
                // Each bad box shows its own message, sets parseError and yields 0.
                MessageBox.Show("Fix numerical values " + T, "Error");
                parseError = true;
            }
            return 0;
        }
        /// <summary>
        /// Returns false when any text box holds unparsable text.
        /// </summary>
        public bool GetXYZ()
        {
            // Reset first so that an earlier failure does not stick; all three boxes are parsed
            // even after one fails.
            parseError = false;
            Axis[0] = ToDouble(XC.Text);
            Axis[1] = ToDouble(YC.Text);
            Axis[2] = ToDouble(ZC.Text);
            return !parseError;
        }
        private void AfterSel(TraceObjR[] Objs)
        {
            double[] m;

                // The branch depends on the renderer's last selected object, while Objs is only
                // read for a face with no surface data.
                if (R.LastSelectedObject is FacciaBlyR)
            {
                FacciaBlyR FR = R.LastSelectedObject as FacciaBlyR;
                m = FR.MR.CR.Mat;
                if (FR.F.surfData != null)
                {
                    // The inverse of FR.CR.Mat brings tmpPoint into the face's frame for
                    // evaluateUV, and the vector written to dif is then transformed by m.
                    if (normalOnFace || FR.F.surfData.type == SurfaceType.NUBS)
                    {
                        double u = -1;
                        double v = -1;
                        double[] dif = new double[3];
                        double[] invm = new double[16];
                        MELNOTORMath.invertMatrix(FR.CR.Mat, invm);
 
                        FR.F.surfData.InitEvaluator();
                        FR.F.surfData.evaluateUV(MELNOTORMath.TransformPoint(tmpPoint, invm), ref u, ref v, dif);
                        SetXYZ(m, dif);
                    }
                    else if (FR.F.surfData.type == SurfaceType.PLANE)
                    {
                        // Plane, cylinder, cone, torus and revolved surfaces use the third axis of
                        // their frame, and extruded surfaces use extrudeDir.
                        SetXYZ(m, (FR.F.surfData as PlaneSurface).Axis[2]);
                    }
                    else if(FR.F.surfData.type == SurfaceType.CYLINDER)
                    {
                        SetXYZ(m, (FR.F.surfData as CylinderSurface).Axis[2]);
                    }
                    else if(FR.F.surfData.type == SurfaceType.CONE)
                    {
                        SetXYZ(m, (FR.F.surfData as ConeSurface).Axis[2]);
                    }
                    else if(FR.F.surfData.type == SurfaceType.TORUS)
                    {
                        SetXYZ(m, (FR.F.surfData as TorusSurface).Axis[2]);
                    }
                    else if(FR.F.surfData.type == SurfaceType.EXTRUDED)
                    {
                        SetXYZ(m, (FR.F.surfData as ExtrudeSurface).extrudeDir);
                    }
                    else if(FR.F.surfData.type == SurfaceType.REVOLVED)
                    {
                        SetXYZ(m, (FR.F.surfData as RevolvedSurface).Axis[2]);
                    }
                }
                else
                    if (Objs[0].type == TraceType.FACE)           // FACE
                    {
                        // Falls back to the normal stored on the traced face.
                        TraceFaceR FfR = Objs[0] as TraceFaceR;
                        m = FfR.FR.MR.CR.Mat;
                        double[] norm = new double[3];
                        for (int i = 0; i < 3; i++)
                            norm[i] = FfR.norm[i];
                        SetXYZ(m, norm);
                    }
            }
            else
                    if(R.LastSelectedObject is EdgeBlyR)
                    {
                        EdgeBlyR ER= R.LastSelectedObject as EdgeBlyR;
                        m = ER.MR.CR.Mat;
                        if(ER.E.CBly.type == CurveTypes.Line)
                        {
                            // The curve data is initialized before dir is read, and dir is
                            // unitized because it may have any length.
                            ER.E.CBly.InitDataCurve();
                            double[] dir = new double[3];
                            MELNOTORMath.Vec3Unitize((ER.E.CBly as LineCurve).dir, dir);
                            SetXYZ(m, dir);
                        }
                        else 
                            if(ER.E.CBly.type == CurveTypes.Conic)
                        { 
                            SetXYZ(m,(ER.E.CBly as ConicCurve).Axis[2]);
                        }
                    }
                else
                    return;
                // This is reached even for an edge that is neither a line nor a conic, so Point
                // moves while Axis stays the same.
                Point = tmpPoint;
                if (AfterSelection != null)
                    AfterSelection(this);
                R.Render();
            }
        private void button6_Click(object sender, EventArgs e)
        {
            // The dialog stays open until all three boxes parse.
            if (!GetXYZ())
                return;
            DialogResult = DialogResult.OK;
            Close();
            return;
        }

        private void button5_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
            return;
        }

        private void ReverseB_Click(object sender, EventArgs e)
        {
            // Reads the typed values first, so a reversal applies to any manual edits.
            if (!GetXYZ())
                return;
            MELNOTORMath.Vec3Negate(Axis, Axis);
            SetXYZ();

            if (AfterSelection != null)
                AfterSelection(null);
            R.Render();

        }

        /// <summary>
        /// Runs on Click; each check box has Button appearance and toggles on click.
        /// </summary>
        private void SelectionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox CB = (CheckBox)sender;

            if (CB.Controls.Count > 0 && CB.Controls[0] is RadioButton)
            {
                (CB.Controls[0] as RadioButton).Checked = CB.Checked;

            }
            
            // Rebuilds the selection type from both boxes; with both unchecked it becomes 0.
            R.SelectionT = ((CurveCheckBox.Checked ? SelectionType.LoopSelection : 0) | (FaceCheckBox.Checked ? SelectionType.FaceSelection : 0));
        }

        private void ApplyB_Click(object sender, EventArgs e)
        {
            if (applyActionP != null)
                applyActionP();
            return;
        }
        internal void CloseDelegates()
        {
            if (R != null)
            {
                // Removal works with new delegate instances because delegate equality compares
                // target and method.
                R.AfterRenderFunc -= new delegatefunc(RenderAxis);
                R.AfterSelection2 -= new AfterSelFunc(AfterSel);
            }
        }

        private void AxisSelection_FormClosing(object sender, FormClosingEventArgs e)
        {
            CloseDelegates();
            // Clearing the selection removes its highlight, and the view is re-rendered only if
            // something had been selected.
            if (R.LastSelectedObject != null)
            {
                R.LastSelectedObject = null;
                R.Render();
            }
            return;
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The indexes follow the item order X+, Y+, Z+, X-, Y-, Z-; index -1 leaves Axis
            // unchanged but still refreshes the boxes and the view.
            if (comboBox1.SelectedIndex == 0)
            {
                    Axis[0] = 1;
                    Axis[1] = 0;
                    Axis[2] = 0;
            }else  if (comboBox1.SelectedIndex == 1)
            {
                    Axis[0] = 0;
                    Axis[1] = 1;
                    Axis[2] = 0;
            }else  if (comboBox1.SelectedIndex == 2)
            {
                    Axis[0] = 0;
                    Axis[1] = 0;
                    Axis[2] = 1;
            }else  if (comboBox1.SelectedIndex == 3)
            {
                    Axis[0] = -1;
                    Axis[1] = 0;
                    Axis[2] = 0;
            }else  if (comboBox1.SelectedIndex == 4)
            {
                    Axis[0] = 0;
                    Axis[1] = -1;
                    Axis[2] = 0;
            }else  if (comboBox1.SelectedIndex == 5)
            {
                    Axis[0] = 0;
                    Axis[1] = 0;
                    Axis[2] = -1;
            }
            SetXYZ();
            if (AfterSelection != null)
                AfterSelection(this);
            R.Render();
        }
        }
}
