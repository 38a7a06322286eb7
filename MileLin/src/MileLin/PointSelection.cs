/*
 * A point-picking dialog that gets a 3D point either from typed X/Y/Z fields or by snapping to
 * features of the edge or face under the cursor in the renderer R. The constructor hooks
 * filterProc, AfterSel and AfterRender into R. filterProc sorts the hits and stores the nearest
 * hit point in next. AfterRender2 then builds snap candidates for the preselected object, picks
 * one with PointOverControlPoints, writes it to nextcp in world coordinates and draws markers.
 * AfterSel either copies nextcp into the fields or hands off to the AfterSelection callback. Axis
 * holds the current point; SetXYZ writes it to the text fields and GetXYZ reads it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System.Drawing;
using static MileLin.Utility;
using System.Globalization;
using System.ComponentModel;

namespace MileLin
{
    /// <summary>
    /// A form built on BlySmallBase that attaches to the renderer R passed to its constructor; the
    /// check boxes choose which hits and snap candidates are kept.
    /// </summary>
    [Serializable]
	public class PointSelection : BlySmallBase
{
    /// <summary>
    /// Callback type that receives the dialog itself, so a handler can read Axis, nextcp and
    /// UseControlPoint.
    /// </summary>
    public delegate void delegatePointfunc(PointSelection P);

        /// <summary>
        /// May be null; filterProc and snapCheck_CheckedChanged treat a null selection box as
        /// unchecked.
        /// </summary>
        public CheckBox selectCurve;
        public CheckBox selectFace;
        public CheckBox selectBody;
        /// <summary>
        /// Run by AfterSel after each renderer selection; when it is set, nextcp is no longer
        /// copied into the fields automatically.
        /// </summary>
        public delegatePointfunc AfterSelection;
        /// <summary>
        /// Run after the markers are drawn, once per frame.
        /// </summary>
        public delegatePointfunc AfterRenderFunc;
        private bool error;
        /// <summary>
        /// True when the last frame's AfterRender2 found a snap point and wrote it to nextcp.
        /// </summary>
        public bool UseControlPoint = false;
        /// <summary>
        /// Set while snapCheck_CheckedChanged unchecks other boxes, so the events it raises do no
        /// further clearing.
        /// </summary>
        private bool skipcheck = false;
        
        /// <summary>
        /// World-space point of the nearest hit, written by filterProc.
        /// </summary>
        public double[] next = new double[3];
        /// <summary>
        /// World-space snap point chosen by AfterRender2 and read by AfterSel.
        /// </summary>
        public double[] nextcp = new double[3];

		/// <summary>
		/// Current point; its three coordinates are shown in XC, YC and ZC.
		/// </summary>
		public SelectedOxDistance Axis = new SelectedOxDistance();

        /// <summary>
        /// When true, the current Axis point is drawn as a red sphere each frame.
        /// </summary>
        public bool simplePointSel = true;
        /// <summary>
        /// Builds the controls only, with no renderer hooks.
        /// </summary>
        public PointSelection()
        {
            InitializeComponent();
        }
        
        public PointSelection(RenderC R_) : base(R_)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture =
                   new System.Globalization.CultureInfo("en-US", false);
            
            //Initialize the structures

            R = R_;
        
            InitializeComponent();

            //Bind the form to NXOpenUI (the parent window for every dialog in NX is the old GUI (NXOpenUI.exe))
            //so if this is not set, the form is opened behind the NX window
            if (R.F != null) { Owner = R.F; }
            //Set Selection Buttons
            
            R.SelectionT = SelectionType.PointSelection;
            R.selectionfilterSortP = new RenderC.FilterSortProc (filterProc);
            // Both handlers are removed again in PointSelection_FormClosing.
            R.AfterSelection += new delegatefunc(AfterSel);
            R.AfterRenderFunc+= new delegatefunc(AfterRender);

            R.RenderPanel.Cursor = FormUtility.CreateCursor(MileLin.Properties.Resources.PointSel.Handle,16, 16);

            R.nobuttons = true;

            AddCheck(endPoints);
            AddCheck(controlPoints);
            AddCheck(arcCenter);
            AddCheck(pointOnCurve);
            AddCheck(pointOnFace);
        }

        /// <summary>
        /// Filters FRL in place by hit type, copies it into FRA sorted by dist, and returns false
        /// when nothing is left. FRL itself keeps the removals but not the sort order.
        /// </summary>
        internal bool filterProc(RenderC R, List<Utility.TraceObjR> FRL, out TraceObjR[] FRA)
        {
            int kk;
            // Type 1 entries are dropped only when curve selection and every curve snap are off.
            if (selectCurve == null || selectCurve.Checked == false)
            {
                if (endPoints.Checked == false && controlPoints.Checked == false && arcCenter.Checked == false && pointOnCurve.Checked == false)
                    for (kk = FRL.Count -1; kk >= 0 ; kk--)
                    {
                        // The loop walks backwards, so RemoveAt never shifts an entry that has not
                        // been visited yet.
                        var F = FRL[kk];
                        if (F.type == 1) FRL.RemoveAt(kk);
                    }
            }
            // Type 0 entries are dropped only when point-on-face, face and body selection are all
            // off.
            if (!pointOnFace.Checked)
            {
                if (selectFace == null || selectFace.Checked == false)
                {
                    if (selectBody == null || selectBody.Checked == false)
                    {
                        for (kk = FRL.Count - 1; kk >= 0; kk--)
                        {
                            var F=FRL[kk];
                            if (F.type == 0) FRL.RemoveAt(kk);
                        }
                    }
                }
            }
            // These pruning helpers run after the type filters and before the array copy, so FRA
            // reflects all of them.
            Utility.ScartaBlankati(FRL);
            Utility.ScartaOltrePianoLS(R, FRL);
            Utility.ScartaDoppioni(FRL);
            // FRA is assigned before the empty check, so the out parameter is set on every path.
            FRA = FRL.ToArray();
            if (FRL.Count == 0) return false;

            // props is a parallel key array: Array.Sort(keys, items) reorders FRA to match. For
            // example, dists 5, 2, 9 give FRA in the order of 2, 5, 9.
            double[] props = new double[FRA.Length];
            for (int k = 0; k < FRL.Count; k++)
            {
                props[k] = FRA[k].dist;
            }
            // Sorts FRA by ascending dist, so FRA[0] is the hit nearest the viewer or cursor.
            Array.Sort(props, FRA);
            // next feeds the point-on-curve and point-on-face markers drawn in AfterRender2.
            if (FRA.Length > 0) next = FRA[0].point;
            return true;
        }

        /// <summary>
        /// Values are rounded to 10 decimals. A field is rewritten only when it is empty or parses
        /// to a different value, so equal text the user typed is kept.
        /// </summary>
        public void SetXYZ(TextBox XX, TextBox YY, TextBox ZZ, Double[] Axis_)// per mostrare a schermo
        {
            // When called from SetXYZ(), Axis_ is Axis.Axis itself, so the copy overwrites the
            // array with its own values.
            Array.Copy(Axis_, Axis.Axis, 3);
            // For example, 1.23456789012345 rounds to 1.2345678901. A field already reading
            // "1.2345678901" is left as it is. A field with unparsable text reads as 0 here and is
            // overwritten.
            if (XX.Text.Length == 0 || ToDouble(XX.Text) != Math.Round(Axis_[0], 10)) XX.Text = Math.Round(Axis_[0], 10).ToString();
            if (YY.Text.Length == 0 || ToDouble(YY.Text) != Math.Round(Axis_[1], 10)) YY.Text = Math.Round(Axis_[1], 10).ToString();
            if (ZZ.Text.Length == 0 || ToDouble(ZZ.Text) != Math.Round(Axis_[2], 10)) ZZ.Text = Math.Round(Axis_[2], 10).ToString();    
        }
        /// <summary>
        /// Shows Axis in XC, YC and ZC.
        /// </summary>
        public void SetXYZ()// per mostrare a schermo
        {
            SetXYZ(this.XC, this.YC, this.ZC, Axis.Axis);    
        }
        /// <summary>
        /// Stores the given coordinates in Axis and then shows them.
        /// </summary>
        public void SetXYZ(Double[] Axis_)// per mostrare a schermo
        {
            Array.Copy(Axis_, Axis.Axis, 3);
            SetXYZ();    
        }
        private  double ToDouble(String T)
        {
            // Empty text reads as 0 without setting error.
            if (T == null | T.Length == 0) return 0;
            try
            {
                // Commas become dots, so "1,5" reads as 1.5. A parse failure sets error and
                // returns 0.
                return System.Convert.ToDouble(T.Replace(",", "."));
            }
            catch (Exception) { error = true; }
            return 0;
        }


        /// <summary>
        /// Returns false when AxisXYZ is null or any field fails to parse. On a failure, the fields
        /// that parsed are still stored and the failed ones become 0.
        /// </summary>
        public bool GetXYZ(TextBox XX, TextBox YY, TextBox ZZ, SelectedOxDistance AxisXYZ)
        {
            if (AxisXYZ == null) return false;
            error = false;
            AxisXYZ.Axis[0] = ToDouble(XX.Text);
            AxisXYZ.Axis[1] = ToDouble(YY.Text);
            AxisXYZ.Axis[2] = ToDouble(ZZ.Text);
            return  (!error);
        }

        /// <summary>
        /// Reads XC, YC and ZC into Axis.
        /// </summary>
        public bool GetXYZ()
        {
            return GetXYZ(XC, YC, ZC, Axis);
        }
        /// <summary>
        /// Runs through R.AfterSelection after the renderer makes a selection.
        /// </summary>
        private void AfterSel()
        {
            // With no external callback, a snapped point goes straight into the fields. With a
            // callback, the callback decides.
            if (AfterSelection == null && UseControlPoint) SetXYZ(nextcp);
            if (AfterSelection != null) AfterSelection(this);
        }
        /// <summary>
        /// Projects p through Matrix and measures only the X/Y distance to the cursor, ignoring
        /// depth.
        /// </summary>
        double ControlPdist(double[] p, double[] zero, double[] Matrix)
        {
            double[] pt = new double[3];
            // Matrix is projView from AfterRender2, so p is expected in the edge's local frame and
            // is compared with the cursor in projected space.
            MELNOTORMath.TransformPoint(p, Matrix, pt);
            return MELNOTORMath.Vec2Distance(pt, zero);
        }
        /// <summary>
        /// Returns the index in points of the candidate nearest the cursor on screen, or -1 when
        /// none is close enough.
        /// </summary>
        int PointOverControlPoints(List<double[]> points, double[] Matrix)
        {
            // With one candidate it is returned as index 0 without any distance test, and nextcp
            // is left unchanged. With none the result is -1.
            if (points.Count < 2) return points.Count - 1;

            GL.Clear(ClearBufferMask.DepthBufferBit);
            // Cursor position in panel pixels, with the origin at the top-left.
            Point p = R.RenderPanel.PointToClient(System.Windows.Forms.Cursor.Position);
            // Cursor position re-centred on the panel, Y flipped upward, then scaled by zoom. With
            // an 800x600 panel, cursor at (500,200) and zoom 0.5 this gives (50, 50, 0).
            double[] zero = new double[] { (p.X - R.Width / 2) * R.zoom, (R.Height / 2 - p.Y) * R.zoom, 0 };


            // p_nchk carries the candidate indices through the sort. For example, dist {12, 3, 8}
            // sorts to p_nchk {1, 2, 0}.
            int[] p_nchk = new int[points.Count];
            double[] dist = new double[points.Count];
            for (int k = 0; k < points.Count; k++)
            {
                p_nchk[k] = k;
                dist[k] = ControlPdist(points[k], zero, Matrix);
            }
            Array.Sort(dist, p_nchk);
            // The threshold is 10 pixels, because zero is in pixels times zoom. With zoom 0.5 a
            // candidate must lie within 5 units of the cursor.
            if (dist[0] < 10.0*R.zoom)
            {
                // nextcp gets a separate copy, still in local coordinates. AfterRender2 then
                // overwrites it with the world transform of points[chk].
                nextcp = (double[])points[p_nchk[0]].Clone();
                return p_nchk[0];
            }
            return -1;
        }
        /// <summary>
        /// Runs through R.AfterRenderFunc after each render. The built-in markers are drawn before
        /// the external callback.
        /// </summary>
        private void AfterRender()
        {
            AfterRender2();    
            if (AfterRenderFunc != null) AfterRenderFunc(this);
        }
        private void AfterRender2()
        {
            if (R == null) return;

            // Drawn with depth test Always, so the current point shows through the model. The
            // translation is undone by hand.
            if (simplePointSel && Axis!=null)
            {
                GL.DepthFunc(DepthFunction.Always);
                GL.Color4(1d, 0, 0, 1d);
                GL.Translate(Axis.Axis[0], Axis.Axis[1], Axis.Axis[2]);
                gluHelper.DrawSphere(7d * R.zoom, 20);
                GL.Translate(-Axis.Axis[0], -Axis.Axis[1], -Axis.Axis[2]);

                GL.DepthFunc(DepthFunction.Lequal);
            }
            
            // Recomputed every frame from the current preselection.
            UseControlPoint = (R.PreSelectedObject != null);
            if (!(UseControlPoint)) return;
        
            
            
            // Index into points of the marker drawn yellow and used for nextcp; -1 means none.
            int chk = -1;
            List<double[]> points = new List<double[]>();

            // Each branch below must reach one of the two PopMatrix calls, so the matrix stack
            // stays balanced.
            GL.PushMatrix();
            double[] matr;
            if (R.PreSelectedObject is EdgeBlyR)
            {
              
                double[] projView = new double[16];
                

                EdgeBlyR Ed = (EdgeBlyR)R.PreSelectedObject;
                MELNOTORCurve CB = Ed.E.CBly;
     
               
                // Edge model matrix; an edge with no MR is treated as already in world
                // coordinates.
                if (Ed.MR!=null) matr=Ed.MR.CR.Mat;
                else matr = MELNOTORMath.IdentiMat();
                // Combines the edge matrix with the renderer projection, so candidates in the
                // edge's frame can be compared with the cursor on screen.
                MELNOTORMath.MultMat(matr, R.proj, projView);
                
            
                if (CB != null)
                {
                    
                    // Candidates are added in the order start, midpoint, end, each only when its
                    // box is checked. With every box checked and the cursor near the end, chk is
                    // 2.
                    if (CB.type == MELNOTORCurveTypes.LINE)
                    {
                        LineCurve LL = (LineCurve) CB;
                        if (endPoints.Checked) points.Add(LL.start);
                        if (controlPoints.Checked) points.Add(MELNOTORMath.Vec3MidPoint(LL.start, LL.end));
                        if (endPoints.Checked) points.Add(LL.end);

                        // When only one box adds a candidate, chk is 0 whatever the cursor
                        // distance.
                        chk = PointOverControlPoints(points, projView);

                        if (chk == -1 && pointOnCurve.Checked)
                        {
                            // Taken before the Add, so chk indexes the cursor point about to be
                            // appended.
                            chk = points.Count;
                            double[] Minv=new double[16];
                            MELNOTORMath.invertMatrix(matr, Minv);
                            // next is in world coordinates. The inverse of matr brings it into the
                            // curve's own frame, because every marker is drawn after
                            // GL.MultMatrix(matr).
                            points.Add(MELNOTORMath.TransformPoint(next, Minv));
                        }
                    }
                    else if (CB.type == MELNOTORCurveTypes.CONIC)
                    {
                        // Candidates are added in the order centre, start, parameter midpoint,
                        // end. The midpoint is evaluated at the average of the two MinMaxT bounds,
                        // not at the arc length midpoint.
                        ConicCurve LL = (ConicCurve)CB;
                        double[] tmp = new double[3];
                        double[] n_tmpl = new double[3];
                        if (arcCenter.Checked) points.Add(((ConicCurve)CB).center);
                        // tmp is reused for each evaluation, so every stored point must be a
                        // clone.
                        if (endPoints.Checked) { LL.evaluateCurvePoint(Ed.E.MinMaxT[0], tmp, n_tmpl); points.Add((double[])tmp.Clone()); }
                        if (controlPoints.Checked) { LL.evaluateCurvePoint((Ed.E.MinMaxT[0] + Ed.E.MinMaxT[1]) / 2, tmp, n_tmpl); points.Add((double[])tmp.Clone()); }
                        if (endPoints.Checked) { LL.evaluateCurvePoint(Ed.E.MinMaxT[1], tmp, n_tmpl); points.Add((double[])tmp.Clone()); }

                        chk = PointOverControlPoints(points, projView);
                        
                        if (chk == -1)
                        {
                            if (arcCenter.Checked)
                            {
                                // The centre was added first, so with arc centre enabled an
                                // unmatched conic falls back to its centre.
                                chk = 0;
                            }
                            else if (pointOnCurve.Checked)
                            {
                                chk = points.Count;
                                double[] Minv = new double[16];
                                MELNOTORMath.invertMatrix(matr, Minv);
                                points.Add(MELNOTORMath.TransformPoint(next, Minv));
                            }
                        }
                    }
                    else
                    {
                        // Any curve type other than a line or a conic is handled as a NURBS curve.
                        NurbsCurve LL = (NurbsCurve)CB;
                        // Poles are homogeneous, with the weight in column 3. The first pole is
                        // always added; the last is added only when the curve is not fully
                        // periodic.
                        points.Add(new double[] { LL.P[0, 0] / LL.P[0, 3], LL.P[0, 1] / LL.P[0, 3], LL.P[0, 2] / LL.P[0, 3] });
                        if (!LL.fullyperiodicCurve) points.Add(new double[] { LL.P[LL.num_poles - 1, 0] / LL.P[LL.num_poles - 1, 3], LL.P[LL.num_poles - 1, 1] / LL.P[LL.num_poles - 1, 3], LL.P[LL.num_poles - 1, 2] / LL.P[LL.num_poles - 1, 3] });

                        // Unlike lines and conics, an unmatched NURBS curve falls back to the
                        // cursor point whether or not pointOnCurve is checked.
                        chk = PointOverControlPoints(points, projView);
                        if (chk == -1)
                        {
                            double[] Minv = new double[16];
                            MELNOTORMath.invertMatrix(matr, Minv);
                            points.Add(MELNOTORMath.TransformPoint(next, Minv));
                            // The same index as points.Count taken before the Add, pointing to the
                            // cursor point.
                            chk = points.Count - 1;
                        }
                    }
        
                }
                // UseControlPoint stays false when no candidate matched and no fallback applied,
                // or when the edge had no curve.
                UseControlPoint = (chk != -1);
                if (UseControlPoint)
                {
                    // points are local to the edge, so the chosen one is transformed back to world
                    // coordinates for nextcp.
                    MELNOTORMath.TransformPoint(points[chk], matr, nextcp);
                }
            }
            else if (R.PreSelectedObject is FacciaBlyR)
            {
                // A face uses its own model matrix, so the cursor point is drawn in the face's
                // frame like an edge point.
                matr = ((FacciaBlyR)R.PreSelectedObject).MR.CR.Mat;
                // The single cursor point is always the highlighted one.
                chk = 0;
                double[] Minv = new double[16];
                MELNOTORMath.invertMatrix(matr, Minv);
                points.Add(MELNOTORMath.TransformPoint(next, Minv));
                // A face gives no snap candidates, so its world point is used as it is.
                Array.Copy(next, nextcp, 3);
            }
            else { UseControlPoint = false; GL.PopMatrix(); return; }

            
            // Markers are drawn over the model; the chosen one is yellow and the others blue.
            GL.DepthFunc(DepthFunction.Always);
            // Brings the local candidate points back into world space for drawing.
            GL.MultMatrix(matr);
            for (int k = 0; k < points.Count; k++)
            {
                if (chk==k) GL.Color4(1d, 1d, 0, 1d);
                else GL.Color4(0, 0, 1d, 1d);
                // Each translation is undone after its sphere, so every marker is placed relative
                // to the same matrix.
                GL.Translate(points[k][0], points[k][1], points[k][2]);
                gluHelper.DrawSphere(7d * R.zoom, 20);
                GL.Translate(-points[k][0], -points[k][1], -points[k][2]);
            }
            // Matches the PushMatrix taken before the branches.
            GL.PopMatrix();

            // Restores the depth function the rest of rendering expects.
            GL.DepthFunc(DepthFunction.Lequal);
        }//end aftrerednder

        /// <summary>
        /// Cancel closes the dialog without reading the fields or running the apply action.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }
        

        public void OkB_Click(object sender, EventArgs e)
        {
            // Apply runs first so applyActionP sees the parsed field values before the dialog
            // closes.
            ApplyB_Click(sender, e);
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }
        /// <summary>
        /// An unparsable field stops the apply action but leaves the dialog open.
        /// </summary>
        public void ApplyB_Click(object sender, EventArgs e)
        {
            // Copies the text fields into Axis before the apply action reads it.
            if (!GetXYZ()) return;
            if (applyActionP != null) applyActionP();
        }
        

        /// <summary>
        /// Runs on every close, whether by OK, Cancel or the window frame.
        /// </summary>
        private void PointSelection_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cleared so no caller callback runs after the form closes.
            AfterSelection = null;
            AfterRenderFunc = null;
            // Drops the renderer's last selection, so the next dialog does not start with it.
            if (R.LastSelectedObject != null)
            {
                R.LastSelectedObject = null;
            }
            // Delegates compare by target and method, so a new instance removes the handler added
            // in the constructor.
            R.AfterSelection -= new delegatefunc(AfterSel);
            R.AfterRenderFunc -= new delegatefunc(AfterRender);
        }
        /// <summary>
        /// Always unchecks C, whatever check is, then mirrors the state into an embedded
        /// RadioButton, if there is one, and restyles the box as flat.
        /// </summary>
        private void settaCheck(CheckBox C, bool check)
        {
            C.Checked = false;
            if (C.Controls.Count > 0 && C.Controls[0] is RadioButton) ((RadioButton)C.Controls[0]).Checked = C.Checked;
            C.FlatStyle = C.Checked ? FlatStyle.Standard : FlatStyle.Flat;
        }

        /// <summary>
        /// Wired to the five snap boxes in InitializeComponent. Restyles the sender to match its
        /// state, then clears the opposite group.
        /// </summary>
        public void snapCheck_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox Ch = (CheckBox)sender;
            if (Ch.Controls.Count > 0 && Ch.Controls[0] is RadioButton) ((RadioButton)Ch.Controls[0]).Checked = Ch.Checked;
            // Checked boxes are drawn standard and unchecked ones flat, so the pressed state is
            // visible on button-style boxes.
            Ch.FlatStyle = Ch.Checked?FlatStyle.Standard:FlatStyle.Flat;
            // The restyling above runs before this check, so boxes changed by settaCheck still
            // update their look.
            if (skipcheck) return;
            // Selection boxes and snap boxes exclude each other. Checking one group clears the
            // other, but only when selectBody exists.
            if (selectBody!=null && Ch.Checked)
            {
                // settaCheck changes Checked and so raises this handler again; skipcheck stops
                // that recursion.
                skipcheck = true;
                // A selection box was checked, so every snap box is cleared; otherwise a snap box
                // was checked and the selection boxes are cleared.
                if (sender == selectBody || sender == selectFace || sender == selectCurve)
                {
                    settaCheck(endPoints, false);
                    settaCheck(controlPoints, false);
                    settaCheck(arcCenter, false);
                    settaCheck(pointOnCurve, false);
                    settaCheck(pointOnFace, false);
                }
                else
                {
                    settaCheck(selectCurve, false);
                    settaCheck(selectFace, false);
                    settaCheck(selectBody, false);
                }
                skipcheck = false;
            }
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds the tooltip created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.endPoints = new System.Windows.Forms.CheckBox();
            this.controlPoints = new System.Windows.Forms.CheckBox();
            this.arcCenter = new System.Windows.Forms.CheckBox();
            this.pointOnCurve = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.ZC = new System.Windows.Forms.TextBox();
            this.YC = new System.Windows.Forms.TextBox();
            this.XC = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pointOnFace = new System.Windows.Forms.CheckBox();
            this.CancelB = new System.Windows.Forms.Button();
            this.OkB = new System.Windows.Forms.Button();
            this.ApplyB = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(217, 55);
            // 
            // endPoints
            // 
            this.endPoints.Appearance = System.Windows.Forms.Appearance.Button;
            this.endPoints.BackColor = System.Drawing.SystemColors.Control;
            this.endPoints.BackgroundImage = global::MileLin.Properties.Resources.endpoint;
            this.endPoints.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.endPoints.Checked = true;
            this.endPoints.CheckState = System.Windows.Forms.CheckState.Checked;
            this.endPoints.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.endPoints.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.endPoints.ImageKey = "endpoint.png";
            this.endPoints.Location = new System.Drawing.Point(6, 67);
            this.endPoints.Name = "endPoints";
            this.endPoints.Size = new System.Drawing.Size(36, 30);
            this.endPoints.TabIndex = 0;
            this.toolTip1.SetToolTip(this.endPoints, "End Point");
            this.endPoints.UseVisualStyleBackColor = false;
            this.endPoints.CheckedChanged += new System.EventHandler(this.snapCheck_CheckedChanged);
            // 
            // controlPoints
            // 
            this.controlPoints.Appearance = System.Windows.Forms.Appearance.Button;
            this.controlPoints.BackColor = System.Drawing.SystemColors.Control;
            this.controlPoints.BackgroundImage = global::MileLin.Properties.Resources.midpoint;
            this.controlPoints.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.controlPoints.Checked = true;
            this.controlPoints.CheckState = System.Windows.Forms.CheckState.Checked;
            this.controlPoints.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.controlPoints.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.controlPoints.ImageKey = "controlpoint.png";
            this.controlPoints.Location = new System.Drawing.Point(48, 67);
            this.controlPoints.Name = "controlPoints";
            this.controlPoints.Size = new System.Drawing.Size(36, 30);
            this.controlPoints.TabIndex = 0;
            this.toolTip1.SetToolTip(this.controlPoints, "Mid Point");
            this.controlPoints.UseVisualStyleBackColor = false;
            this.controlPoints.CheckedChanged += new System.EventHandler(this.snapCheck_CheckedChanged);
            // 
            // arcCenter
            // 
            this.arcCenter.Appearance = System.Windows.Forms.Appearance.Button;
            this.arcCenter.BackColor = System.Drawing.SystemColors.Control;
            this.arcCenter.BackgroundImage = global::MileLin.Properties.Resources.arccenter;
            this.arcCenter.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.arcCenter.Checked = true;
            this.arcCenter.CheckState = System.Windows.Forms.CheckState.Checked;
            this.arcCenter.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.arcCenter.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.arcCenter.ImageKey = "arccenter.png";
            this.arcCenter.Location = new System.Drawing.Point(90, 67);
            this.arcCenter.Name = "arcCenter";
            this.arcCenter.Size = new System.Drawing.Size(36, 30);
            this.arcCenter.TabIndex = 0;
            this.toolTip1.SetToolTip(this.arcCenter, "Arc Center");
            this.arcCenter.UseVisualStyleBackColor = false;
            this.arcCenter.CheckedChanged += new System.EventHandler(this.snapCheck_CheckedChanged);
            // 
            // pointOnCurve
            // 
            this.pointOnCurve.Appearance = System.Windows.Forms.Appearance.Button;
            this.pointOnCurve.BackColor = System.Drawing.SystemColors.Control;
            this.pointOnCurve.BackgroundImage = global::MileLin.Properties.Resources.pointoncurve;
            this.pointOnCurve.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pointOnCurve.Checked = true;
            this.pointOnCurve.CheckState = System.Windows.Forms.CheckState.Checked;
            this.pointOnCurve.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.pointOnCurve.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.pointOnCurve.ImageKey = "oncurve.png";
            this.pointOnCurve.Location = new System.Drawing.Point(132, 67);
            this.pointOnCurve.Name = "pointOnCurve";
            this.pointOnCurve.Size = new System.Drawing.Size(36, 30);
            this.pointOnCurve.TabIndex = 0;
            this.toolTip1.SetToolTip(this.pointOnCurve, "Point On Curve");
            this.pointOnCurve.UseVisualStyleBackColor = false;
            this.pointOnCurve.CheckedChanged += new System.EventHandler(this.snapCheck_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(17, 171);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(14, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "Z";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(17, 147);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(14, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Y";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(18, 121);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(14, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "X";
            // 
            // ZC
            // 
            this.ZC.Location = new System.Drawing.Point(58, 168);
            this.ZC.Name = "ZC";
            this.ZC.Size = new System.Drawing.Size(113, 20);
            this.ZC.TabIndex = 2;
            // 
            // YC
            // 
            this.YC.Location = new System.Drawing.Point(58, 144);
            this.YC.Name = "YC";
            this.YC.Size = new System.Drawing.Size(113, 20);
            this.YC.TabIndex = 3;
            // 
            // XC
            // 
            this.XC.Location = new System.Drawing.Point(59, 118);
            this.XC.Name = "XC";
            this.XC.Size = new System.Drawing.Size(112, 20);
            this.XC.TabIndex = 4;
            // 
            // pointOnFace
            // 
            this.pointOnFace.Appearance = System.Windows.Forms.Appearance.Button;
            this.pointOnFace.BackColor = System.Drawing.SystemColors.Control;
            this.pointOnFace.BackgroundImage = global::MileLin.Properties.Resources.pointonface;
            this.pointOnFace.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pointOnFace.Checked = true;
            this.pointOnFace.CheckState = System.Windows.Forms.CheckState.Checked;
            this.pointOnFace.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.pointOnFace.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.pointOnFace.ImageKey = "Pt.png";
            this.pointOnFace.Location = new System.Drawing.Point(174, 67);
            this.pointOnFace.Name = "pointOnFace";
            this.pointOnFace.Size = new System.Drawing.Size(36, 30);
            this.pointOnFace.TabIndex = 0;
            this.toolTip1.SetToolTip(this.pointOnFace, "Point On Face");
            this.pointOnFace.UseVisualStyleBackColor = false;
            this.pointOnFace.CheckedChanged += new System.EventHandler(this.snapCheck_CheckedChanged);
            // 
            // CancelB
            // 
            this.CancelB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelB.Location = new System.Drawing.Point(141, 202);
            this.CancelB.Name = "CancelB";
            this.CancelB.Size = new System.Drawing.Size(53, 34);
            this.CancelB.TabIndex = 8;
            this.CancelB.Text = "Cancel";
            this.CancelB.UseVisualStyleBackColor = true;
            this.CancelB.Click += new System.EventHandler(this.button5_Click);
            // 
            // OkB
            // 
            this.OkB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OkB.Location = new System.Drawing.Point(23, 202);
            this.OkB.Name = "OkB";
            this.OkB.Size = new System.Drawing.Size(53, 34);
            this.OkB.TabIndex = 8;
            this.OkB.Text = "Ok";
            this.OkB.UseVisualStyleBackColor = true;
            this.OkB.Click += new System.EventHandler(this.OkB_Click);
            // 
            // ApplyB
            // 
            this.ApplyB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ApplyB.Location = new System.Drawing.Point(82, 202);
            this.ApplyB.Name = "ApplyB";
            this.ApplyB.Size = new System.Drawing.Size(53, 34);
            this.ApplyB.TabIndex = 8;
            this.ApplyB.Text = "Apply";
            this.ApplyB.UseVisualStyleBackColor = true;
            this.ApplyB.Click += new System.EventHandler(this.ApplyB_Click);
            // 
            // PointSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(217, 248);
            this.Controls.Add(this.ApplyB);
            this.Controls.Add(this.OkB);
            this.Controls.Add(this.CancelB);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.ZC);
            this.Controls.Add(this.YC);
            this.Controls.Add(this.XC);
            this.Controls.Add(this.pointOnFace);
            this.Controls.Add(this.pointOnCurve);
            this.Controls.Add(this.arcCenter);
            this.Controls.Add(this.controlPoints);
            this.Controls.Add(this.endPoints);
            this.Name = "PointSelection";
            this.Text = "Point Selection";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PointSelection_FormClosing);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.endPoints, 0);
            this.Controls.SetChildIndex(this.controlPoints, 0);
            this.Controls.SetChildIndex(this.arcCenter, 0);
            this.Controls.SetChildIndex(this.pointOnCurve, 0);
            this.Controls.SetChildIndex(this.pointOnFace, 0);
            this.Controls.SetChildIndex(this.XC, 0);
            this.Controls.SetChildIndex(this.YC, 0);
            this.Controls.SetChildIndex(this.ZC, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.CancelB, 0);
            this.Controls.SetChildIndex(this.OkB, 0);
            this.Controls.SetChildIndex(this.ApplyB, 0);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Adds the start and end of a line or conic; with curve selection off, also keeps type 1
        /// hits in filterProc.
        /// </summary>
        public CheckBox endPoints;
        /// <summary>
        /// Adds the midpoint of a line or the parameter midpoint of a conic.
        /// </summary>
        public CheckBox controlPoints;
        /// <summary>
        /// Adds the conic centre, which is also the fallback marker when no conic candidate is near
        /// the cursor.
        /// </summary>
        public CheckBox arcCenter;
        /// <summary>
        /// Adds the cursor point on a line or conic when no other candidate is near.
        /// </summary>
        public CheckBox pointOnCurve;
        /// <summary>
        /// XC, YC and ZC are read by GetXYZ and written by SetXYZ.
        /// </summary>
        public TextBox ZC;
        public TextBox YC;
        public TextBox XC;
        public Label label6;
        public Label label5;
        public Label label4;
        private System.Windows.Forms.ToolTip toolTip1;
        public Button CancelB;
        public Button OkB;
        public Button ApplyB;
        /// <summary>
        /// Keeps type 0 hits in filterProc even when face and body selection are off.
        /// </summary>
        public CheckBox pointOnFace;

        
	}
}
