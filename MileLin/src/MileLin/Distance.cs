/*
 * Measures the distance between two picked points or entities in the OpenGL view and can save it
 * as a dimension annotation. Two SelectedOxDistance slots hold the ends, and the inherited Axis
 * field points at whichever slot the user is editing; the two big radio buttons switch it. Each
 * pick or typed coordinate goes through AfterSelPoint. It records the picked edge, face or body in
 * the active slot, then passes both slots' Axis arrays to a UtilityDistance routine chosen by the
 * pair of entity kinds. RenderDistance, run after every render, draws markers, the tick line, the
 * distance text and, for two parallel planar faces, the smart distance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using OpenTK.Graphics.OpenGL;
using System.Windows.Forms;
using OpenTK;

namespace MileLin
{
    public class Distance : PointSelection
    {
        /// <summary>
        /// Axis1 always exists; Axis2 stays null until the user switches to Point 2, types into a
        /// P2 field, or AfterSBClosed fires. Rendering and the distance dispatch do nothing while
        /// it is null.
        /// </summary>
        public SelectedOxDistance Axis1 = new SelectedOxDistance();
        public SelectedOxDistance Axis2 = null;

        public Utility.TraceObjR BestO1 = new Utility.TraceObjR();
        public Utility.TraceObjR BestO2 = new Utility.TraceObjR();

        /// <summary>
        /// Normal shared by two selected planar faces whose transformed normals are parallel; null
        /// otherwise. It is reset on every selection and typed edit. While it is set, the smart
        /// distance is drawn and SaveQt offers the projected dimension.
        /// </summary>
        private double[] smartDir = null;
        private bool skipcheck;

        public Distance() { InitializeComponent(); }

        /// <summary>
        /// Starts with Point 1 active. Hooks rendering, selection and the renderer's AfterSBClosed
        /// event, then moves the small radio indicators into the big buttons.
        /// </summary>
        public Distance(RenderC R_)
            : base(R_)
        {
            InitializeComponent();
            this.simplePointSel = false;
            this.DX.Text = this.DY.Text = this.DZ.Text = "";
            // Axis must point at a slot before SetXYZ, which fills the P1 fields from it.
            Axis = Axis1;
            SetXYZ();
            this.AfterRenderFunc     += new delegatePointfunc(RenderDistance);
            this.AfterSelection      += new delegatePointfunc(AfterSelPoint);

            this.R.AfterSBClosed    += new delegatefunc(AfterSBClosed);

            #region Sistemazione dei radio buttons degli assi
            //Tolgo i radiocom dal controllo
            this.Controls.Remove(this.radioAxis1);
            // The small radios are reparented into the button-style radios, so they move with them
            // and act only as indicators.
            this.Controls.Remove(this.radioAxis2);

            //Metto dentro ai pulsanti
            this.radioButtonAxis1.Controls.Add(this.radioAxis1);
            this.radioButtonAxis2.Controls.Add(this.radioAxis2);

            this.radioAxis1.Top = this.radioAxis2.Top = 2;
            // One width serves both buttons because both are 83 pixels wide, so each indicator
            // sits 2 pixels from the right edge.
            this.radioAxis1.Left = this.radioAxis2.Left = this.radioButtonAxis1.Width - this.radioAxis1.Width - 2;

            #endregion

            // The base selection fields are bound to this form's three mode check boxes, which
            // AfterSelPoint reads to decide what kind of entity was picked.
            this.selectBody = this.solidCheck;
            this.selectFace = faceCheck;
            this.selectCurve = this.curveCheck;
            AddCheck(this.solidCheck);
            AddCheck(this.faceCheck);
            AddCheck(this.curveCheck);

            // Indicators are display only; radioButton1_CheckedChanged keeps them in step with the
            // big buttons.
            radioAxis1.Enabled = radioAxis2.Enabled = false;
        }

        /// <summary>
        /// Wired to the Click of both axis buttons. Before Axis is switched, the text fields of the
        /// slot being left are read back into that slot, so typed values are not lost.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (this.radioButtonAxis1.Checked)
            {
                this.radioButtonAxis1.FlatStyle = FlatStyle.Standard;
                this.radioButtonAxis2.FlatStyle = FlatStyle.Flat;

                // Switching to Point 1 saves the P2 fields into Axis2 first.
                GetXYZ(XX, YY, ZZ, Axis2);
                Axis = Axis1;
                SetXYZ();
            }
            else
            {
                this.radioButtonAxis1.FlatStyle = FlatStyle.Flat;
                this.radioButtonAxis2.FlatStyle = FlatStyle.Standard;

                // Switching to Point 2 saves the P1 fields into Axis1; Axis2 is created on first
                // use.
                GetXYZ(XC, YC, ZC, Axis1);

                if (Axis2 == null)
                {
                    Axis2 = new SelectedOxDistance();
                }
                Axis = Axis2;
                SetXYZ(this.XX, this.YY, this.ZZ, Axis2.Axis);
            }
            radioAxis1.Checked = radioButtonAxis1.Checked;
            radioAxis2.Checked = !radioButtonAxis1.Checked;
        }

        /// <summary>
        /// Skips everything until both slots hold a valid type (&gt;= 0). Depth testing is forced
        /// to Always while markers and lines are drawn, so they show through the model, and is
        /// restored to Lequal at the end.
        /// </summary>
        void RenderDistance(PointSelection P)
        {
            #region Renderizzo le sfere sui punti
            if (Axis1.type < 0)
                return;
            if (Axis2 == null || Axis2.type < 0)
                return;
            object Distanza = "0";
            if (Axis2 != null)
            {
                // Distance and the signed deltas (Axis1 minus Axis2) are rounded to 3 decimals for
                // display.
                Distanza = Math.Round(MELNOTORMath.Vec3Distance(Axis1.Axis, Axis2.Axis), 3);
                this.DX.Text = "DX=" + Math.Round(Axis1.Axis[0] - Axis2.Axis[0], 3);
                this.DY.Text = "DY=" + Math.Round(Axis1.Axis[1] - Axis2.Axis[1], 3);
                this.DZ.Text = "DZ=" + Math.Round(Axis1.Axis[2] - Axis2.Axis[2], 3);
            }
            else
                this.DX.Text = this.DY.Text = this.DZ.Text = "";

            GL.DepthFunc(DepthFunction.Always);

            GL.PushMatrix();
            // Green sphere at Point 1, with its size scaled by R.zoom.
            GL.Translate(Axis1.Axis[0], Axis1.Axis[1], Axis1.Axis[2]);
            GL.Color3(0.0,1.0,0.0);
            gluHelper.DrawSphere(7.0 * R.zoom, 20);
            if (Axis2 != null)
            {
                // The matrix already sits at Axis1, so this translation is the difference Axis2 −
                // Axis1, which places the red sphere at Axis2.
                GL.Translate(Axis2.Axis[0] - Axis1.Axis[0], Axis2.Axis[1] - Axis1.Axis[1], Axis2.Axis[2] - Axis1.Axis[2]);
                GL.Color3(1.0,0.0,0.0);
                gluHelper.DrawSphere(7.0 * R.zoom, 20);
            }
            GL.PopMatrix();

            if (Axis2 != null)
            drawDistanceLine(Axis1.Axis, Axis2.Axis, R.zoom, new double[] { R.proj[2], R.proj[6], R.proj[10] }, R);
            #endregion

            // The text box is written only on change, because this runs on every frame.
            if (this.distanceText.Text != Distanza.ToString())
                this.distanceText.Text = Distanza.ToString();

            #region Calcolo la smartDistance
            // Smart distance is the signed projection of the separation onto smartDir. Example:
            // Axis1 (0,0,10), Axis2 (5,0,0), smartDir (0,0,1) gives proiez 10 and a smart distance
            // of 10, while the 3D distance is about 11.180. A blue sphere and a second line mark
            // x1, which Vec3SubScaled derives from Axis1, proiez and smartDir.
            if (Axis2 != null && smartDir != null)
            {
                double proiez = MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Sub(Axis1.Axis, Axis2.Axis), smartDir);
                double[] x1 = new double[3];
                MELNOTORMath.Vec3SubScaled(Axis1.Axis, proiez, smartDir, x1);
                this.smartDistanceText.Text = Math.Round(Math.Abs(proiez), 3).ToString();

                GL.PushMatrix();
                GL.Translate(x1[0], x1[1], x1[2]);
                GL.Color3(0.0, 0.0, 1.0);
                gluHelper.DrawSphere(7.0 * R.zoom, 20);
                GL.PopMatrix();
                drawDistanceLine(Axis1.Axis, x1, R.zoom, new double[] { R.proj[2], R.proj[6], R.proj[10] }, R);
            }
            else this.smartDistanceText.Text = "";
            #endregion

            GL.DepthFunc(DepthFunction.Lequal);
        }

        /// <summary>
        /// Draws a white segment from Axis1 to Axis2 with tick marks and a caption of its length.
        /// Nothing is drawn when either point's X equals 99999999.0. Line smoothing, the normal
        /// array and lighting are turned off while drawing, and afterwards they are set back to
        /// fixed values (width 2, on) rather than to whatever state came before.
        /// </summary>
        public static void drawDistanceLine(double[] Axis1, double[] Axis2, double zoom, double[] Z, RenderC RR)
        {
            GL.DepthFunc(DepthFunction.Always);
            GL.Color4(1.0, 1.0, 1.0, 1.0);
            if (Axis2[0] != 99999999.0 && Axis1[0] != 99999999.0)
            {

                GL.Disable(EnableCap.LineSmooth);
                GL.DisableClientState(ArrayCap.NormalArray);
                GL.Disable(EnableCap.Lighting);

                GL.LineWidth(1.0f);
                // Linea da 1 a 2
                GL.Begin(BeginMode.Lines);
                GL.Vertex3(Axis1[0], Axis1[1], Axis1[2]);
                GL.Vertex3(Axis2[0], Axis2[1], Axis2[2]);

                // Lv runs from Axis2 toward Axis1. The value Vec3Unitize returns, rounded, becomes
                // the tick count. Example: a length of 12.4 gives max1 12, so ticks are drawn for
                // i = 1..11, and ticks 5 and 10 are 2.5 long on each side instead of 1.0.
                double[] Lv = MELNOTORMath.Vec3Sub(Axis1, Axis2);
                int max1 = (int) Math.Round(MELNOTORMath.Vec3Unitize(Lv));
                double[] Lv_perp = MELNOTORMath.Vec3Cross(Lv, Z);
                MELNOTORMath.Vec3Unitize(Lv_perp);
                double length_m = 1.0;
                // Ticks are emitted inside the same Lines batch, so each pair of vertices is a
                // separate segment across the line at step i from Axis2.
                for (int i = 1; i < max1; i++)
                {
                    if((i%5)==0)
                        length_m = 2.5;
                    else
                        length_m = 1.0;
                    GL.Vertex3(
                        Axis2[0] + Lv[0] * i + length_m * Lv_perp[0],
                        Axis2[1] + Lv[1] * i + length_m * Lv_perp[1],
                        Axis2[2] + Lv[2] * i + length_m * Lv_perp[2]);

                    GL.Vertex3(
                        Axis2[0] + Lv[0] * i - length_m * Lv_perp[0],
                        Axis2[1] + Lv[1] * i - length_m * Lv_perp[1],
                        Axis2[2] + Lv[2] * i - length_m * Lv_perp[2]);
                }

                GL.End();
                #region Renderizzo la quota piu' scritta!
                // The caption endpoints are copies raised by 15 in Z, so the text sits above the
                // line without moving the measured points. L is shown with 2 decimals.
                double[] A = new double[3], B = new double[3];

                int ii;
                for (ii = 0; ii < 3; ii++)
                {
                    A[ii] = Axis1[ii];
                    B[ii] = Axis2[ii];
                }

                A[2] += 15;
                B[2] += 15;

                double L = MELNOTORMath.Vec3Distance(Axis1, Axis2);
                string Dis = string.Format("{0:0.00}", L);
                // A temporary white annotation with all four skip flags set is built and rendered
                // each frame only to draw the caption.
                MileLin.Annotations.BTQuotes Quota = new MileLin.Annotations.BTQuotes(A, B, new float[] { 1.0f, 1.0f, 1.0f, 1.0f });
                Quota.ArrowL1Skip = Quota.ArrowL2Skip = Quota.ExtL1Skip = Quota.ExtL2Skip = true;
                Quota.CreaScritta(new Testi(), Dis, 15);
                Quota.Render(RR, 10, 10);
                #endregion

                GL.LineWidth(2.0f);
                GL.Enable(EnableCap.LineSmooth);
                GL.EnableClientState(ArrayCap.NormalArray);
                GL.Enable(EnableCap.Lighting);

            }
            GL.DepthFunc(DepthFunction.Lequal);

        }

        /// <summary>
        /// Called after each pick, and also by PointEdit_KeyUp with null, since P is not used. It
        /// updates the active slot, recomputes the measurement and re-renders.
        /// </summary>
        private void AfterSelPoint(PointSelection P)
        {
            #region Imposto il punto di controllo
            // When the pick came from a control point, its coordinates overwrite the active slot's
            // point.
            if (UseControlPoint)
            {
                if (Axis == this.Axis1)
                {
                    Array.Copy(this.nextcp, this.Axis1.Axis, 3);
                }
                else
                {
                    Array.Copy(this.nextcp, this.Axis2.Axis, 3);
                }
            }
            #endregion

            #region Azzero puntators e bool di selezione
            // The previous entity of the active slot is deselected and forgotten before the new
            // pick is recorded.
            if (Axis.MRDef != null)
                Axis.MRDef.Selected = false;
            if (Axis.FRDef != null)
                Axis.FRDef.Selected = false;
            if (Axis.ERDef != null)
                Axis.ERDef.Selected = false;
            Axis.FRDef = null;
            Axis.MRDef = null;
            Axis.ERDef = null;
            #endregion

            #region Se Ho selezionato un body/face/curva imposta il flag
            // The type codes are 3 for an edge, 1 for a face, 2 for a body and 0 for a plain
            // point. If a mode is checked but LastSelectedObject is not of the matching class,
            // type keeps its old value and all three references stay null.
            if (this.selectCurve.Checked)
            {
                if (R.LastSelectedObject is EdgeBlyR)
                {
                    Axis.ERDef = (EdgeBlyR)R.LastSelectedObject;
                    Axis.type = 3;
                    Axis.ERDef.Selected = true;
                }
            }
            else
            {
                #region Se è selezionata la Faccia setta i flags
                if (this.selectFace.Checked)
                {
                    if (R.LastSelectedObject is FacciaBlyR)
                    {
                        Axis.FRDef = (FacciaBlyR)R.LastSelectedObject;
                        Axis.type = 1;
                        Axis.FRDef.Selected = true;
                    }
                }
                else
                {
                    #region Se è selezionata il corpo setta i flags
                    if (this.selectBody.Checked)
                    {
                        if (R.LastSelectedObject is ModelloBlyR)
                        {
                            Axis.MRDef = (ModelloBlyR)R.LastSelectedObject;
                            Axis.MRDef.Selected = true;
                            Axis.type = 2;
                        }
                    }
                    else Axis.type = 0;
                    #endregion
                }
                #endregion
            }
            #endregion

            // The dispatch runs only when Axis2 exists, and the first matching pair wins.
            // Point-to-entity cases are tested before entity pairs, and each mixed pair appears
            // twice with the arguments swapped, so the routine always gets the arguments in the
            // same order.
            this.smartDir = null;
            if (Axis2 != null)
            {
                if (Axis1.MRDef != null && Axis2.type == 0)
                    UtilityDistance.PointToBodyDistance(Axis2.Axis, Axis1.MRDef, Axis1.Axis);
                else
                    if (Axis2.MRDef != null && Axis1.type == 0)
                        UtilityDistance.PointToBodyDistance(Axis1.Axis, Axis2.MRDef, Axis2.Axis);
                    else
                        if (Axis1.FRDef != null && Axis2.type == 0)
                            UtilityDistance.PointToFaceDistance(Axis2.Axis, Axis1.FRDef, Axis1.Axis);
                        else
                            if (Axis2.FRDef != null && Axis1.type == 0)
                                UtilityDistance.PointToFaceDistance(Axis1.Axis, Axis2.FRDef, Axis2.Axis);
                            else
                                if (Axis1.ERDef != null && Axis2.type == 0)
                                    UtilityDistance.PointToCurvDistance(Axis2.Axis, Axis1.ERDef, Axis1.Axis);
                                else
                                    if (Axis2.ERDef != null && Axis1.type == 0)
                                        UtilityDistance.PointToCurvDistance(Axis1.Axis, Axis2.ERDef, Axis2.Axis);
                                    else
                                        if (Axis2.MRDef != null && Axis1.MRDef != null)
                                            UtilityDistance.BodyToBodyDistance(Axis1.MRDef, Axis2.MRDef, Axis1.Axis, Axis2.Axis);
                                        else
                                            if (Axis1.ERDef != null && Axis2.FRDef != null)
                                                UtilityDistance.DistanceCurveToFace(Axis1.ERDef, Axis2.FRDef, Axis1.Axis, Axis2.Axis);
                                            else
                                                if (Axis2.ERDef != null && Axis1.FRDef != null)
                                                    UtilityDistance.DistanceCurveToFace(Axis2.ERDef, Axis1.FRDef, Axis2.Axis, Axis1.Axis);
                                                else
                                                    if (Axis1.ERDef != null && Axis2.MRDef != null)
                                                        UtilityDistance.DistanceCurveToBody(Axis1.ERDef, Axis2.MRDef, Axis1.Axis, Axis2.Axis);
                                                    else
                                                        if (Axis2.ERDef != null && Axis1.MRDef != null)
                                                            UtilityDistance.DistanceCurveToBody(Axis2.ERDef, Axis1.MRDef, Axis2.Axis, Axis1.Axis);
                                                        else
                                                            if (Axis1.FRDef != null && Axis2.MRDef != null)
                                                                UtilityDistance.FaceToBodyDistance(Axis1.FRDef, Axis2.MRDef, Axis1.Axis, Axis2.Axis);
                                                            else
                                                                if (Axis2.FRDef != null && Axis1.MRDef != null)
                                                                    UtilityDistance.FaceToBodyDistance(Axis2.FRDef, Axis1.MRDef, Axis2.Axis, Axis1.Axis);
                                                                else
                                                                    if (Axis2.FRDef != null && Axis1.FRDef != null)
                                                                    {
                                                                        UtilityDistance.FaceToFaceDistance(Axis1.FRDef, Axis2.FRDef, Axis1.Axis, Axis2.Axis);
                                                                        // For two faces, smartDir is set only when both
                                                                        // surfaces are planes and their third axes,
                                                                        // transformed by each face's CR.Mat, are parallel.
                                                                        // Any exception leaves smartDir null.
                                                                        try
                                                                        {
                                                                            if (Axis1.FRDef.F.surfData.type == BTSurface.SurfaceType.Plane && Axis2.FRDef.F.surfData.type == BTSurface.SurfaceType.Plane)
                                                                            {
                                                                                double[] tmp, tmp2;
                                                                                tmp = new double[3];
                                                                                tmp2 = new double[3];
                                                                                MELNOTORMath.TransformVector(((PlaneSurface)Axis1.FRDef.F.surfData).Axis[2], Axis1.FRDef.CR.Mat, tmp);
                                                                                MELNOTORMath.TransformVector(((PlaneSurface)Axis2.FRDef.F.surfData).Axis[2], Axis2.FRDef.CR.Mat, tmp2);
                                                                                if (MELNOTORMath.IsParallel(tmp, tmp2))
                                                                                    smartDir = (double[])tmp.Clone();
                                                                            }
                                                                        }
                                                                        catch (Exception) { }

                                                                    }
                                                                    else
                                                                        if (Axis2.ERDef != null && Axis1.ERDef != null)
                                                                            UtilityDistance.CurveToCurveDistance(Axis1.ERDef, Axis2.ERDef, Axis1.Axis, Axis2.Axis);
            }
            // The fields of the active slot are refreshed with the recomputed point, which may
            // have been moved by the distance routine.
            if (Axis == this.Axis1)
                SetXYZ();
            else SetXYZ(this.XX, this.YY, this.ZZ, Axis2.Axis);
            R.Render();
        }

        /// <summary>
        /// The first time the renderer raises AfterSBClosed while Point 2 does not exist, the form
        /// switches to Point 2. Setting Checked does not raise Click, so the handler is called
        /// directly.
        /// </summary>
        private void AfterSBClosed()
        {
            if (Axis2 == null)
            {
                this.radioButtonAxis2.Checked = true;
                radioButton1_CheckedChanged(this.radioButtonAxis2, null);
            }
        }

        /// <summary>
        /// Shows the per-axis distances as absolute values rounded to 3 decimals. It assumes both
        /// slots exist.
        /// </summary>
        private void infoB_Click(object sender, EventArgs e)
        {
            double[] tmp = new double[3];
            for (int i = 0; i < 3; i++)
            {
                tmp[i] = Math.Abs(Math.Round((Axis2.Axis[i] - Axis1.Axis[i]),3));
            }
            MessageBox.Show("Dist X: " + tmp[0] + " mm " +
                "\r\nDist Y: " + tmp[1] + " mm "+
                "\r\nDist Z: " + tmp[2] + " mm " + "\r\n");

        }

        /// <summary>
        /// The base snap handler runs first. Checking one mode unchecks the other two. Each
        /// unchecking re-enters this handler, which then skips the exclusion step, since its sender
        /// is unchecked, and only recomputes SelectionT.
        /// </summary>
        private void snapCheck2_CheckedChanged(object sender, EventArgs e)
        {
            snapCheck_CheckedChanged(sender, e);

            if ((sender == curveCheck) && (curveCheck.Checked == true))
            {
                if (solidCheck.Checked == true) solidCheck.Checked = false;
                if (faceCheck.Checked == true) faceCheck.Checked = false;
            }
            else
                if ((sender == faceCheck) && (faceCheck.Checked == true))
                {
                    if (solidCheck.Checked == true) solidCheck.Checked = false;
                    if (curveCheck.Checked == true) curveCheck.Checked = false;
                }
                else
                    if ((sender == solidCheck) && (solidCheck.Checked == true))
                    {
                        if (faceCheck.Checked == true) faceCheck.Checked = false;
                        if (curveCheck.Checked == true) curveCheck.Checked = false;
                    }
            // Priority is curve, then face, then body. When no mode is checked, the renderer falls
            // back to point selection.
            if (curveCheck.Checked == true)
                R.SelectionT = SelectionType.LoopSelection;
            else
                if (faceCheck.Checked == true)
                    R.SelectionT = SelectionType.FaceSelection;
                else
                    if (solidCheck.Checked == true)
                        R.SelectionT = SelectionType.ModelSelection;
                    else R.SelectionT = SelectionType.PointSelection;

        }

        /// <summary>
        /// Releases both slots and removes the renderer's selected edges from its selection list,
        /// so nothing stays highlighted after the form closes.
        /// </summary>
        private void Distance_FormClosing(object sender, FormClosingEventArgs e)
        {
            Axis1.Dispose();
            if (Axis2 != null)
                Axis2.Dispose();
            foreach (EdgeBlyR s in R.SelectedEdges)
            {
                s.Selected = false;
                R.SelectedObjects.Remove(s);
            }
        }

        private void Distance_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Handles KeyUp in all six coordinate boxes. Empty text and a trailing '.', '-' or ',' are
        /// ignored so half-typed numbers like "3." or "-" are not parsed.
        /// </summary>
        private void PointEdit_KeyUp(object sender, KeyEventArgs e)
        {
            string s = ((TextBox)sender).Text;
            if (s.Length == 0)
                return;

            int c = s.ToCharArray()[s.Length - 1];
            if (c == '.' || c == '-' || c == ',')
                return;
            if (sender == this.XC || sender == this.YC || sender == this.ZC)
            {
                // Typing a coordinate turns the slot into a plain point: its entity is released
                // and type is set to 0 before the fields are parsed. A failed parse stops here.
                Axis1.Dispose();
                Axis1.type = 0;
                if(!GetXYZ(XC, YC, ZC, Axis1))
                    return;
            }
            else
            {
                if (Axis2 == null)
                    Axis2 = new SelectedOxDistance();
                Axis2.Dispose();
                Axis2.type = 0;
                if (!GetXYZ(XX, YY, ZZ, Axis2))
                    return;
            }
            // Control-point use and the last picked object are cleared, so AfterSelPoint neither
            // copies a stale control point nor records an entity, and the typed value stands.
            UseControlPoint = false;
            R.LastSelectedObject = null;
            
            this.smartDir = null;

            AfterSelPoint(null);
            R.Render();

        }

        /// <summary>
        /// Adds a permanent dimension to R.QuotesToShow. The dimension line is offset 25 units
        /// along a perpendicular from GM.AskPerpendicular, and the extension lines start at the
        /// real points. Example: Start (0,0,0) and End (100,0,0) give the caption "100.00".
        /// </summary>
        public static void AggiungiQuota(RenderC R, double[] StartPt, double[] EndPt)
        {
            double[] DistP1 = new double[3];
            double[] DistP2 = new double[3];
            for (int i = 0; i < 3; i++)
            {
                DistP1[i] = StartPt[i];
                DistP2[i] = EndPt[i];
            }
            double[] Directions = MELNOTORMath.Vec3Sub(StartPt, EndPt);
            MELNOTORMath.Vec3Unitize(Directions);

            double[] perpNormal = null;

            GM.AskPerpendicular(Directions, ref perpNormal);

            for (int i = 0; i < 3; i++)
            {
                DistP1[i] += perpNormal[i] * 25.0;
                DistP2[i] += perpNormal[i] * 25.0;
            }

            double L = MELNOTORMath.Vec3Distance(StartPt, EndPt);
            string Dis = string.Format("{0:0.00}", L);

            MileLin.Annotations.BTQuotes TBCK = new MileLin.Annotations.BTQuotes(DistP1, DistP2, new float[] { 0.0f, 0.0f, 0.0f, 1.0f });
            TBCK.ExtL1.pl.SetPoint(0, StartPt);
            TBCK.ExtL2.pl.SetPoint(0, EndPt);
            TBCK.CreaScritta(new Testi(), Dis, 15);
            R.QuotesToShow.Add(TBCK);
        }

        /// <summary>
        /// Needs both slots with points. When smartDir is set, the user picks between the projected
        /// smart dimension (Axis1 to x1, computed as in RenderDistance) and the direct one. The
        /// quotes list form, if it is open, is refreshed afterwards.
        /// </summary>
        private void SaveQt_Click(object sender, EventArgs e)
        {
            if (Axis1 == null || Axis1.Axis == null)
                return;

            if (Axis2 == null || Axis2.Axis == null)
                return;

            if (smartDir != null)
            {
                var s = MessageBox.Show("Smart Distance ?", "Smart Distance", MessageBoxButtons.YesNo);

                if (s == System.Windows.Forms.DialogResult.Yes)
                {
                    double proiez = MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Sub(Axis1.Axis, Axis2.Axis), smartDir);
                    double[] x1 = new double[3];
                    MELNOTORMath.Vec3SubScaled(Axis1.Axis, proiez, smartDir, x1);
                    AggiungiQuota(R, Axis1.Axis, x1);
                }
                else
                    AggiungiQuota(R, Axis1.Axis, Axis2.Axis);
            }
            else
                AggiungiQuota(R, Axis1.Axis, Axis2.Axis);

            R.Render();
            if (R.QTForm != null && R.QTForm.Visible)
                R.QTForm.UpdateRows();
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RadioButton radioButtonAxis1;
        private System.Windows.Forms.RadioButton radioButtonAxis2;
        private System.Windows.Forms.TextBox distanceText;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button infoB;
        private System.Windows.Forms.CheckBox solidCheck;
        private System.Windows.Forms.CheckBox faceCheck;
        private System.Windows.Forms.RadioButton radioAxis1;
        private System.Windows.Forms.RadioButton radioAxis2;
        private System.Windows.Forms.CheckBox curveCheck;
        private System.Windows.Forms.ToolTip toolTip1;
        public System.Windows.Forms.Label label1;
        public System.Windows.Forms.Label label3;
        public System.Windows.Forms.Label label7;
        /// <summary>
        /// XX, YY and ZZ hold Point 2; the inherited XC, YC and ZC hold Point 1.
        /// </summary>
        public System.Windows.Forms.TextBox ZZ;
        public System.Windows.Forms.TextBox YY;
        public System.Windows.Forms.TextBox XX;
        public System.Windows.Forms.Label DX;
        public System.Windows.Forms.Label DY;
        public System.Windows.Forms.Label DZ;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox smartDistanceText;
        private System.Windows.Forms.Button SaveQt;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Both axis buttons send Click to radioButton1_CheckedChanged, the three
        /// mode check boxes send CheckedChanged to snapCheck2_CheckedChanged, and all six
        /// coordinate boxes send KeyUp to PointEdit_KeyUp.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.radioButtonAxis1 = new System.Windows.Forms.RadioButton();
            this.radioButtonAxis2 = new System.Windows.Forms.RadioButton();
            this.distanceText = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.infoB = new System.Windows.Forms.Button();
            this.solidCheck = new System.Windows.Forms.CheckBox();
            this.faceCheck = new System.Windows.Forms.CheckBox();
            this.radioAxis1 = new System.Windows.Forms.RadioButton();
            this.radioAxis2 = new System.Windows.Forms.RadioButton();
            this.curveCheck = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.ZZ = new System.Windows.Forms.TextBox();
            this.YY = new System.Windows.Forms.TextBox();
            this.XX = new System.Windows.Forms.TextBox();
            this.DX = new System.Windows.Forms.Label();
            this.DY = new System.Windows.Forms.Label();
            this.DZ = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.smartDistanceText = new System.Windows.Forms.TextBox();
            this.SaveQt = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ZC
            // 
            this.ZC.Location = new System.Drawing.Point(47, 213);
            this.ZC.Size = new System.Drawing.Size(76, 20);
            this.ZC.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PointEdit_KeyUp);
            // 
            // YC
            // 
            this.YC.Location = new System.Drawing.Point(47, 189);
            this.YC.Size = new System.Drawing.Size(76, 20);
            this.YC.TabIndex = 1;
            this.YC.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PointEdit_KeyUp);
            // 
            // XC
            // 
            this.XC.Location = new System.Drawing.Point(48, 163);
            this.XC.Size = new System.Drawing.Size(76, 20);
            this.XC.TabIndex = 0;
            this.XC.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PointEdit_KeyUp);
            // 
            // endPoints
            // 
            this.endPoints.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.endPoints.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.endPoints.Location = new System.Drawing.Point(137, 115);
            this.endPoints.TabStop = false;
            // 
            // controlPoints
            // 
            this.controlPoints.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.controlPoints.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.controlPoints.Location = new System.Drawing.Point(178, 115);
            this.controlPoints.TabStop = false;
            // 
            // arcCenter
            // 
            this.arcCenter.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.arcCenter.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.arcCenter.Location = new System.Drawing.Point(219, 115);
            this.arcCenter.TabStop = false;
            // 
            // pointOnCurve
            // 
            this.pointOnCurve.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.pointOnCurve.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.pointOnCurve.Location = new System.Drawing.Point(260, 115);
            this.pointOnCurve.TabStop = false;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(14, 216);
            this.label6.Size = new System.Drawing.Size(30, 13);
            this.label6.Text = "Z P1";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(14, 192);
            this.label5.Size = new System.Drawing.Size(30, 13);
            this.label5.Text = "Y P1";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(15, 166);
            this.label4.Size = new System.Drawing.Size(30, 13);
            this.label4.Text = "X P1";
            // 
            // CancelB
            // 
            this.CancelB.Location = new System.Drawing.Point(225, 278);
            // 
            // OkB
            // 
            this.OkB.Location = new System.Drawing.Point(107, 278);
            this.OkB.TabIndex = 6;
            // 
            // ApplyB
            // 
            this.ApplyB.Location = new System.Drawing.Point(166, 278);
            this.ApplyB.TabIndex = 7;
            // 
            // pointOnFace
            // 
            this.pointOnFace.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.pointOnFace.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.pointOnFace.Location = new System.Drawing.Point(301, 115);
            this.pointOnFace.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(349, 55);
            // 
            // radioButtonAxis1
            // 
            this.radioButtonAxis1.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonAxis1.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.radioButtonAxis1.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.radioButtonAxis1.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.radioButtonAxis1.Image = global::MileLin.Properties.Resources.sferaverde;
            this.radioButtonAxis1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.radioButtonAxis1.Location = new System.Drawing.Point(72, 61);
            this.radioButtonAxis1.Name = "radioButtonAxis1";
            this.radioButtonAxis1.Size = new System.Drawing.Size(83, 38);
            this.radioButtonAxis1.TabIndex = 9;
            this.radioButtonAxis1.Text = "Point 1";
            this.radioButtonAxis1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButtonAxis1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioButtonAxis1.UseVisualStyleBackColor = true;
            this.radioButtonAxis1.Click += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButtonAxis2
            // 
            this.radioButtonAxis2.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonAxis2.CheckAlign = System.Drawing.ContentAlignment.TopRight;
            this.radioButtonAxis2.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.radioButtonAxis2.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.radioButtonAxis2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioButtonAxis2.Image = global::MileLin.Properties.Resources.sferarossa;
            this.radioButtonAxis2.Location = new System.Drawing.Point(160, 61);
            this.radioButtonAxis2.Name = "radioButtonAxis2";
            this.radioButtonAxis2.Size = new System.Drawing.Size(83, 38);
            this.radioButtonAxis2.TabIndex = 10;
            this.radioButtonAxis2.Text = "Point 2";
            this.radioButtonAxis2.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioButtonAxis2.UseVisualStyleBackColor = true;
            this.radioButtonAxis2.Click += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // distanceText
            // 
            this.distanceText.BackColor = System.Drawing.SystemColors.Control;
            this.distanceText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.distanceText.Location = new System.Drawing.Point(84, 246);
            this.distanceText.Name = "distanceText";
            this.distanceText.ReadOnly = true;
            this.distanceText.Size = new System.Drawing.Size(51, 20);
            this.distanceText.TabIndex = 17;
            this.distanceText.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 248);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(66, 13);
            this.label2.TabIndex = 18;
            this.label2.Text = "Distance 3D";
            // 
            // infoB
            // 
            this.infoB.Font = new System.Drawing.Font("Comic Sans MS", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.infoB.Location = new System.Drawing.Point(301, 237);
            this.infoB.Name = "infoB";
            this.infoB.Size = new System.Drawing.Size(26, 31);
            this.infoB.TabIndex = 19;
            this.infoB.TabStop = false;
            this.infoB.Text = "i";
            this.infoB.UseVisualStyleBackColor = true;
            this.infoB.Visible = false;
            this.infoB.Click += new System.EventHandler(this.infoB_Click);
            // 
            // solidCheck
            // 
            this.solidCheck.Appearance = System.Windows.Forms.Appearance.Button;
            this.solidCheck.BackgroundImage = global::MileLin.Properties.Resources.Body;
            this.solidCheck.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.solidCheck.FlatAppearance.BorderSize = 0;
            this.solidCheck.ImageKey = "part.JPG";
            this.solidCheck.Location = new System.Drawing.Point(7, 115);
            this.solidCheck.Name = "solidCheck";
            this.solidCheck.Size = new System.Drawing.Size(36, 28);
            this.solidCheck.TabIndex = 20;
            this.solidCheck.TabStop = false;
            this.toolTip1.SetToolTip(this.solidCheck, "Bodies");
            this.solidCheck.UseVisualStyleBackColor = true;
            this.solidCheck.CheckedChanged += new System.EventHandler(this.snapCheck2_CheckedChanged);
            // 
            // faceCheck
            // 
            this.faceCheck.Appearance = System.Windows.Forms.Appearance.Button;
            this.faceCheck.BackgroundImage = global::MileLin.Properties.Resources.face;
            this.faceCheck.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.faceCheck.FlatAppearance.BorderSize = 0;
            this.faceCheck.ImageKey = "Face.bmp";
            this.faceCheck.Location = new System.Drawing.Point(49, 115);
            this.faceCheck.Name = "faceCheck";
            this.faceCheck.Size = new System.Drawing.Size(36, 28);
            this.faceCheck.TabIndex = 20;
            this.faceCheck.TabStop = false;
            this.toolTip1.SetToolTip(this.faceCheck, "Faces");
            this.faceCheck.UseVisualStyleBackColor = true;
            this.faceCheck.CheckedChanged += new System.EventHandler(this.snapCheck2_CheckedChanged);
            // 
            // radioAxis1
            // 
            this.radioAxis1.AutoSize = true;
            this.radioAxis1.Checked = true;
            this.radioAxis1.Location = new System.Drawing.Point(138, 64);
            this.radioAxis1.Name = "radioAxis1";
            this.radioAxis1.Size = new System.Drawing.Size(14, 13);
            this.radioAxis1.TabIndex = 21;
            this.radioAxis1.UseVisualStyleBackColor = true;
            // 
            // radioAxis2
            // 
            this.radioAxis2.AutoSize = true;
            this.radioAxis2.Location = new System.Drawing.Point(229, 64);
            this.radioAxis2.Name = "radioAxis2";
            this.radioAxis2.Size = new System.Drawing.Size(14, 13);
            this.radioAxis2.TabIndex = 21;
            this.radioAxis2.UseVisualStyleBackColor = true;
            // 
            // curveCheck
            // 
            this.curveCheck.Appearance = System.Windows.Forms.Appearance.Button;
            this.curveCheck.BackgroundImage = global::MileLin.Properties.Resources.curve4;
            this.curveCheck.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.curveCheck.FlatAppearance.BorderSize = 0;
            this.curveCheck.ImageKey = "curve2.png";
            this.curveCheck.Location = new System.Drawing.Point(91, 115);
            this.curveCheck.Name = "curveCheck";
            this.curveCheck.Size = new System.Drawing.Size(36, 28);
            this.curveCheck.TabIndex = 20;
            this.curveCheck.TabStop = false;
            this.toolTip1.SetToolTip(this.curveCheck, "Curves");
            this.curveCheck.UseVisualStyleBackColor = true;
            this.curveCheck.CheckedChanged += new System.EventHandler(this.snapCheck2_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(136, 216);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(30, 13);
            this.label1.TabIndex = 25;
            this.label1.Text = "Z P2";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(136, 192);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(30, 13);
            this.label3.TabIndex = 26;
            this.label3.Text = "Y P2";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(137, 166);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(30, 13);
            this.label7.TabIndex = 27;
            this.label7.Text = "X P2";
            // 
            // ZZ
            // 
            this.ZZ.Location = new System.Drawing.Point(172, 213);
            this.ZZ.Name = "ZZ";
            this.ZZ.Size = new System.Drawing.Size(76, 20);
            this.ZZ.TabIndex = 5;
            this.ZZ.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PointEdit_KeyUp);
            // 
            // YY
            // 
            this.YY.Location = new System.Drawing.Point(172, 189);
            this.YY.Name = "YY";
            this.YY.Size = new System.Drawing.Size(76, 20);
            this.YY.TabIndex = 4;
            this.YY.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PointEdit_KeyUp);
            // 
            // XX
            // 
            this.XX.Location = new System.Drawing.Point(173, 163);
            this.XX.Name = "XX";
            this.XX.Size = new System.Drawing.Size(76, 20);
            this.XX.TabIndex = 3;
            this.XX.KeyUp += new System.Windows.Forms.KeyEventHandler(this.PointEdit_KeyUp);
            // 
            // DX
            // 
            this.DX.AutoSize = true;
            this.DX.Location = new System.Drawing.Point(264, 166);
            this.DX.Name = "DX";
            this.DX.Size = new System.Drawing.Size(14, 13);
            this.DX.TabIndex = 27;
            this.DX.Text = "X";
            // 
            // DY
            // 
            this.DY.AutoSize = true;
            this.DY.Location = new System.Drawing.Point(263, 192);
            this.DY.Name = "DY";
            this.DY.Size = new System.Drawing.Size(14, 13);
            this.DY.TabIndex = 26;
            this.DY.Text = "Y";
            // 
            // DZ
            // 
            this.DZ.AutoSize = true;
            this.DZ.Location = new System.Drawing.Point(263, 216);
            this.DZ.Name = "DZ";
            this.DZ.Size = new System.Drawing.Size(14, 13);
            this.DZ.TabIndex = 25;
            this.DZ.Text = "Z";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(156, 248);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(79, 13);
            this.label8.TabIndex = 18;
            this.label8.Text = "Smart Distance";
            // 
            // smartDistanceText
            // 
            this.smartDistanceText.BackColor = System.Drawing.SystemColors.Control;
            this.smartDistanceText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.smartDistanceText.Location = new System.Drawing.Point(244, 246);
            this.smartDistanceText.Name = "smartDistanceText";
            this.smartDistanceText.ReadOnly = true;
            this.smartDistanceText.Size = new System.Drawing.Size(51, 20);
            this.smartDistanceText.TabIndex = 17;
            this.smartDistanceText.TabStop = false;
            // 
            // SaveQt
            // 
            this.SaveQt.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SaveQt.Location = new System.Drawing.Point(11, 278);
            this.SaveQt.Name = "SaveQt";
            this.SaveQt.Size = new System.Drawing.Size(73, 34);
            this.SaveQt.TabIndex = 28;
            this.SaveQt.Text = "Save Quote";
            this.SaveQt.UseVisualStyleBackColor = true;
            this.SaveQt.Click += new System.EventHandler(this.SaveQt_Click);
            // 
            // Distance
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(349, 324);
            this.Controls.Add(this.SaveQt);
            this.Controls.Add(this.DZ);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.DY);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.DX);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.ZZ);
            this.Controls.Add(this.YY);
            this.Controls.Add(this.XX);
            this.Controls.Add(this.smartDistanceText);
            this.Controls.Add(this.distanceText);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.infoB);
            this.Controls.Add(this.faceCheck);
            this.Controls.Add(this.solidCheck);
            this.Controls.Add(this.radioAxis1);
            this.Controls.Add(this.radioButtonAxis1);
            this.Controls.Add(this.radioAxis2);
            this.Controls.Add(this.radioButtonAxis2);
            this.Controls.Add(this.curveCheck);
            this.Name = "Distance";
            this.Text = "Distance";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Distance_FormClosing);
            this.Load += new System.EventHandler(this.Distance_Load);
            this.Controls.SetChildIndex(this.endPoints, 0);
            this.Controls.SetChildIndex(this.arcCenter, 0);
            this.Controls.SetChildIndex(this.controlPoints, 0);
            this.Controls.SetChildIndex(this.curveCheck, 0);
            this.Controls.SetChildIndex(this.pointOnCurve, 0);
            this.Controls.SetChildIndex(this.pointOnFace, 0);
            this.Controls.SetChildIndex(this.radioButtonAxis2, 0);
            this.Controls.SetChildIndex(this.radioAxis2, 0);
            this.Controls.SetChildIndex(this.radioButtonAxis1, 0);
            this.Controls.SetChildIndex(this.radioAxis1, 0);
            this.Controls.SetChildIndex(this.solidCheck, 0);
            this.Controls.SetChildIndex(this.faceCheck, 0);
            this.Controls.SetChildIndex(this.infoB, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.label8, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.distanceText, 0);
            this.Controls.SetChildIndex(this.smartDistanceText, 0);
            this.Controls.SetChildIndex(this.ZC, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.YC, 0);
            this.Controls.SetChildIndex(this.XC, 0);
            this.Controls.SetChildIndex(this.ApplyB, 0);
            this.Controls.SetChildIndex(this.OkB, 0);
            this.Controls.SetChildIndex(this.CancelB, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.XX, 0);
            this.Controls.SetChildIndex(this.YY, 0);
            this.Controls.SetChildIndex(this.ZZ, 0);
            this.Controls.SetChildIndex(this.label7, 0);
            this.Controls.SetChildIndex(this.DX, 0);
            this.Controls.SetChildIndex(this.label3, 0);
            this.Controls.SetChildIndex(this.DY, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.DZ, 0);
            this.Controls.SetChildIndex(this.SaveQt, 0);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

    }
}
