/*
 * Provides the stereo rendering pass, the depth-ordering comparators and background sort, and
 * mouse picking for RenderC. StereoDisplay draws the assembly twice, once per eye, into separate
 * colour channels. SortModels3, SortFaces, SortBox and SortBoxOld are comparisons that order
 * models or faces by their boxes transformed through proj. Sort runs Sort4 on a BackgroundWorker
 * and DeepSort runs it on the calling thread; they share the toSort, sorting, deepSort and bwsort
 * fields, and Sort4 does work only while toSort is true. SelectObject casts a ray from the cursor
 * through the inverse of proj and updates pre-selection and selection according to the SelectionT
 * flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using Timer = System.Windows.Forms.Timer;

namespace MileLin
{
    public partial class RenderC
    {
        #region Attributes

        #region Public
        /// <summary>
        /// True when the COMPUTERNAME environment variable starts with "MELNOTOR_" or equals the
        /// other listed machine name; a missing variable is treated as an empty string, so the
        /// prefix test is false rather than throwing.
        /// </summary>
        public static bool testMELNOTOR = (System.Environment.GetEnvironmentVariable("COMPUTERNAME") ?? "").StartsWith("MELNOTOR_")
                      || (System.Environment.GetEnvironmentVariable("COMPUTERNAME") == "PC-DEV2");
        public static List<double[]> PPP = new List<double[]>();
        public static bool disableUNDOMandager = false;
        private static uint[] buff = new uint[1024*256];
        public static string Text = "";
        /// <summary>
        /// RGBA colour with components from 0 to 1; the two arrays below use the same layout.
        /// </summary>
        public static float[] selcolor = { 0.5f, 0, 0, 1 };
        public static float[] preselcolor = { 1, 0, 0, 1 };
        public static float[] filtercolor = { 0, 1, 0, 1 };
        public static bool coloraEdge = false;
        public static bool cullfaces = true;
        public delegate void AfterOpenDelegate(AssemblyBly A);
        public delegate void NodeSelection(TreeNode TN);
        #endregion

        #region Private
        /// <summary>
        /// Frustum bounds and a horizontal model translation for one eye; StereoDisplay reads them
        /// through leftCam and rightCam in its non-flip2 path.
        /// </summary>
        struct camera
        {
            internal double leftfrustum;
            internal double rightfrustum;
            internal double bottomfrustum;
            internal double topfrustum;
            internal float modeltranslation;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Takes the list of traced hits and returns the ordered hits through FRA; the bool result
        /// reports success.
        /// </summary>
        public delegate bool FilterSortProc(RenderC R, List<Utility.TraceObjR> FRL, out Utility.TraceObjR[] FRA);
        #endregion

        #endregion

        #region Privated methods
        #region Stereo methods

        /// <summary>
        /// Draws an anaglyph: the first eye writes only the red channel and the second writes only
        /// green and blue, or the reverse when flip is set. The depth buffer is cleared between the
        /// two passes so the second eye is not hidden by the first eye's depth, while the first
        /// eye's colour stays in the frame.
        /// </summary>
        void StereoDisplay()
        {

            init();
            reshape(Width, Height);

            if (flip2)
            {
                setFrustum2();

                // render from rightside looking slightly left toward center of point of interest
                SetRenderSide(FrustumRight, LookAtRight);
                if (!flip)
                {
                    GL.ColorMask(true, false, false, false);
                }
                else
                {
                    GL.ColorMask(false, true, true, false);
                }

                RenderAssy();


                SetRenderSide(FrustumLeft, LookAtLeft);
                GL.Clear(ClearBufferMask.DepthBufferBit);
                if (flip)
                {
                    GL.ColorMask(true, false, false, false);
                }
                else
                {
                    GL.ColorMask(false, true, true, false);
                }

                RenderAssy();
                // Restores writes to every channel so later drawing is not limited to cyan.
                GL.ColorMask(true, true, true, true);
            }
            else
            {
                GL.PushMatrix();

                GL.MatrixMode(MatrixMode.Projection);
                GL.LoadIdentity();
                GL.Frustum(leftCam.leftfrustum, leftCam.rightfrustum, leftCam.bottomfrustum,
                             leftCam.topfrustum, nearZ, farZ);
                // The translation goes onto the projection matrix, shifting this eye's image
                // sideways without changing the modelview.
                GL.Translate(leftCam.modeltranslation, 0, 0);
                GL.MatrixMode(MatrixMode.Modelview);
                GL.LoadIdentity();

                GL.PushMatrix();
                // Moves the scene back by depthZ and then applies the view matrix proj, which is
                // the same set of steps as for the other eye.
                GL.Translate(0, 0, depthZ);
                GL.MultMatrix(proj);
                GL.LightModel(LightModelParameter.LightModelColorControl, new float[] { 1.0f, 1.0f, 1.0f, 1.0f });
                if (!flip)
                {
                    GL.ColorMask(true, false, false, false);
                }
                else
                {
                    GL.ColorMask(false, true, true, false);
                }
                RenderAssy();
                GL.PopMatrix();

                GL.MatrixMode(MatrixMode.Projection);
                GL.LoadIdentity();
                GL.Frustum(rightCam.leftfrustum, rightCam.rightfrustum, rightCam.bottomfrustum,
                             rightCam.topfrustum, nearZ, farZ);
                GL.Translate(rightCam.modeltranslation, 0, 0);
                GL.MatrixMode(MatrixMode.Modelview);
                GL.LoadIdentity();
                
                
                GL.PushMatrix();
                GL.Translate(0, 0, depthZ);
                GL.MultMatrix(proj);
                GL.LightModel(LightModelParameter.LightModelColorControl, new float[] { 1.0f, 1.0f, 1.0f, 1.0f });
                GL.Clear(ClearBufferMask.DepthBufferBit);
                if (flip)
                {
                    GL.ColorMask(true, false, false, false);
                }
                else
                {
                    GL.ColorMask(false, true, true, false);
                }
                RenderAssy();
                GL.ColorMask(true, true, true, true);
                GL.PopMatrix();
                GL.PopMatrix();
            }
            // Rebuilds the normal single-view projection for the current size.
            ReSizeGLScene(Width, Height, false);
        }
        #endregion

        #region Sub orderings 

        /// <summary>
        /// Comparison for depth-ordering models: a negative result places M1 first. Components that
        /// are not visible come first; otherwise SortData either decides directly or provides
        /// separating axes, and when it gives no usable axis the models' transformed boxes are
        /// compared.
        /// </summary>
        private int SortModels3(ModelloBlyR M1, ModelloBlyR M2)
        {
            if (M1 == M2)
                return 0;
            if(!M1.isVisible && !M2.isVisible)
                return 0;
            if (!M1.CR.isVisible && !M2.CR.isVisible)
                return 0;
            if (!M1.CR.isVisible)
                return -1;
            if (!M2.CR.isVisible)
                return 1;

            SortData SD = new SortData(M1, M2);
            // NoGiudizio returns 1 whatever the argument order.
            if (SD.Sr == SortRelation.NoGiudizio)  
                return 1;
            if (SD.Sr == SortRelation.O1Contained)
                return -1;
            if (SD.Sr == SortRelation.ExistSeparator)
            {
                // Keeps the signed dot product with the largest magnitude. For example, dots of
                // 0.2 and -0.7 give -0.7, so the method returns 1 and M2 goes first.
                double maxvalue = 0;
                for (int i = 0; i < SD.minDAxis2vs1.Length; i++)
                {
                    // With OpenGL's column-major layout, proj[2], proj[6] and proj[10] form the
                    // row that produces view-space z, so this measures each axis along the viewing
                    // depth.
                    double A2vs1 = MELNOTORMath.Vec3Dot(new double[] { proj[2], proj[6], proj[10] }, SD.minDAxis2vs1[i]);
                    if (Math.Abs(A2vs1) > Math.Abs(maxvalue))
                        maxvalue = A2vs1;
                }
                // When one instance name contains "MODEL1" and the sign matches, the axes, both
                // boxes and the decision are passed to Macro.g_f_f.
                if ((M1.CR.C.instanceName.Contains("MODEL1") && maxvalue > 0)
                    || (M2.CR.C.instanceName.Contains("MODEL1") && maxvalue < 0))
                {
                    for (int i = 0; i < SD.minDAxis2vs1.Length; i++)
                    {
                        Macro.g_f_f(SD.minDAxis2vs1[i]);
                    }
                    Macro.g_f_f(M1.RotBox);
                    Macro.g_f_f(M2.RotBox);
                    Macro.g_f_f((maxvalue > 0 ? -1 : 1) + "   " + M1.CR.C.instanceName + "   " + M2.CR.C.instanceName + "   " + maxvalue);
                }
                // A zero maximum, reached when there are no axes or every axis is perpendicular to
                // the view depth, falls through to the box comparison.
                if (Math.Abs(maxvalue) > 0)
                    return maxvalue > 0 ? -1 : 1;
            }

            double[] Mat1 = new double[16];
            Mat1 = MELNOTORMath.MultMat(M1.CR.Mat, proj);
            // The box is evaluated under the model matrix times proj, so its coordinates are in
            // view space.
            double[] RB1 = UtilityBox.EvalRotatedBox(Mat1, M1.midPoint, M1.HalfLens);

            double[] Mat2 = new double[16];
            Mat2 = MELNOTORMath.MultMat(M2.CR.Mat, proj);
            double[] RB2 = UtilityBox.EvalRotatedBox(Mat2, M2.midPoint, M2.HalfLens);

            return SortBox(RB1, RB2);
        }

        /// <summary>
        /// Redraws the view with the new order, clears all sort flags and drops the worker
        /// reference, so the next call to Sort starts a new worker.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Render(); toSort = false; sorting = false; deepSort = false; bwsort = null;
        }

        public void DeepSortAbort(string sender, MouseButtons Button)
        {
        }

        /// <summary>
        /// Runs the triangle sort on the calling thread with deepSort set. Sort4 clears toSort and
        /// sorting but not deepSort, so deepSort stays true after this method returns.
        /// </summary>
        public void DeepSort()
        {
            if (Assy == null || Assy.RootCompo == null || Assy.RootCompo.RenderModelsTrans == null || Assy.RootCompo.RenderModelsTrans.Count == 0)
                return;
            toSort = true;
            deepSort = true;
            Sort4(null, null);
            Render();
        }

        /// <summary>
        /// Starts Sort4 in the background and does nothing when there are no transparent render
        /// models. This method does not set toSort, so Sort4 returns at once unless toSort is
        /// already true.
        /// </summary>
        public void Sort()
        {
            if (Assy == null || Assy.RootCompo == null || Assy.RootCompo.RenderModelsTrans == null || Assy.RootCompo.RenderModelsTrans.Count == 0)
                return;
            bwsort = new BackgroundWorker();
            bwsort.WorkerSupportsCancellation = true;
            bwsort.DoWork += new DoWorkEventHandler(Sort4);
            bwsort.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            bwsort.RunWorkerAsync();
        }

        
        #endregion

        /// <summary>
        /// The sorting flag prevents a second run from starting while one is in progress. For each
        /// visible model it builds the model matrix times proj and passes it to each face whose
        /// surface data is missing or is not of type 22. Triangles are re-sorted only when deepSort
        /// is true.
        /// </summary>
        private void Sort4(object sender, DoWorkEventArgs e)
        {
            if (!toSort || sorting || Assy == null)
                return;
            sorting = true;
            foreach (ModelloBlyR MR in Assy.RootCompo.RenderModelsTrans)
            {
                if (!MR.CR.isVisible)
                    continue;
                double[] mat = MELNOTORMath.MultMat(MR.CR.Mat, proj);
                foreach (FacciaBlyR FR in MR.FRLTrans )
                {
                    if (FR.F.surfData == null || FR.F.surfData.type != 22)
                        if (deepSort)
                            FR.SortTriangoli2(mat);
                }

            }
            sorting = false;
            toSort = false;
        }

        /// <summary>
        /// Comparison for faces that uses only element 5 of each RotBox; the same face compares
        /// equal to itself.
        /// </summary>
        private static int SortFaces(FacciaBlyR F1, FacciaBlyR F2)
        {
            if (F1 == F2)
                return 0;
            return SortBoxOld(F1.RotBox, F2.RotBox);

        }

        /// <summary>
        /// Orders by element 5 and then by element 2, with smaller values first. For example,
        /// {…[2]=1…[5]=3} against {…[2]=4…[5]=3} ties on element 5 and returns -1 on element 2.
        /// </summary>
        private static int SortBox(double[] RotBox1, double[] RotBox2)
        {
            if (RotBox1[5] < RotBox2[5])
                return -1;
            if (RotBox2[5] < RotBox1[5])
                return 1;
            if (RotBox1[2] < RotBox2[2])
                return -1;
            if (RotBox2[2] < RotBox1[2])
                return 1;
            return 0;
        }

        /// <summary>
        /// Same as SortBox but with no tie-breaker, so boxes with equal element 5 compare as 0.
        /// </summary>
        private static int SortBoxOld(double[] RotBox1, double[] RotBox2)
        {
            if (RotBox1[5] < RotBox2[5])
                return -1;
            if (RotBox2[5] < RotBox1[5])
                return 1;
            return 0;

        }

        /// <summary>
        /// Picks under the cursor at (x, y): a hover (click false) sets PreSelectedObject and its
        /// highlight, while a click sets LastSelectedObject. When FR is not null, a click also adds
        /// every face hit to FR. Handles are tested before the ray, and a hit on a handle ends the
        /// pick.
        /// </summary>
        private void SelectObject(int x, int y, bool click, List<FacciaBlyR> FR)
        {
            if (PreSelectedObject != null)
                PreSelectedObject.HighLight = false;
            PreSelectedObject = null;

            // donot is set before tracing and cleared at the end, so a call made while a pick is
            // in progress returns after only removing the old highlight.
            if (donot)
                return;
            if (LastSelectedObject != null && LastSelectedObject.isVisible && LastSelectedObject is ComponenteBlyR 
                && ((ComponenteBlyR)LastSelectedObject).C.permitHandle)
                if (moveclicked || showHandle )
                    if (Hndl.HandlesMat != null)
                        if (Hndl.CursorOverHandle(x, y))
                        {
                            Render();
                            return;
                        }
            // No component handle is under the cursor, so any handle chosen earlier is released.
            Hndl.selectedHandleComponent = -1;

            if (HnMove != null)
                if (HnMove.CursorOverHandle(x, y))
                {
                    Render();
                    return;
                }


            if (Assy == null || zoomselectioncursor) return;

            double[] Mat = new double[16];

            double[] P1 = new double[3];
            double[] P2 = new double[3];
            // Converts the cursor to offsets from the window centre with y pointing up, scaled by
            // zoom. For example, Width 800, x 500 and zoom 0.1 give (500-400)*0.1 = 10. Width/2
            // uses integer division. The ray runs from +diagonale to -diagonale in depth.
            double[] p1 = new double[3] { (x - Width / 2) * zoom, (Height / 2 - y) * zoom, diagonale };
            double[] p2 = new double[3] { (x - Width / 2) * zoom, (Height / 2 - y) * zoom, -diagonale };

            // Inverting proj maps both ray ends from view space into model space for TraceARay2.
            MELNOTORMath.invertMatrix(proj, Mat);
            MELNOTORMath.TransformPoint(p1, Mat, P1);
            MELNOTORMath.TransformPoint(p2, Mat, P2);
            donot = true;
            Utility.TraceObjR[] FRA;
            // No ray is traced in stereo mode, so a click there counts as a miss.
            if (!stereo && Utility.TraceARay2(this, Assy, click, P1, P2, false, out FRA))
            {
                OA = FRA;
                if (click)
                    if(SB!=null)
                        SB.Close();

                Utility.TraceObjR OAo = OA[0];
                if (click && showSelectionBehind && BlySmallChildren.Count > 0 && OA != null && OA.Length > 0 && this.F is BlyFormL1)
                    ((BlyFormL1)F).ShowToolBar(0, true);
                // Chooses the first hit of the wanted kind: faces (type 0) unless loop selection
                // is on, otherwise non-face hits. While point selection is on nothing matches and
                // OA[0] is kept.
                for (int i = 0; i < OA.Length; i++)
                    if ((OA[i].type == 0) == ((SelectionT & SelectionType.LoopSelection) == 0) && (SelectionT & SelectionType.PointSelection) == 0)
                    {
                        OAo = OA[i];
                        break;
                    }

                // Face hits use the flag with highest precedence: component, then model, then face
                // or point, then colour. For component and model selection, hovering moves the
                // highlight from the face to its owner.
                if (OAo.type == 0)
                {
                    PreSelectedObject = OAo.FR;
                    if ((SelectionT & SelectionType.ComponentSelection) != 0)
                    {
                        PreSelectedObject.HighLight = false;
                        if (!click)
                        {
                            PreSelectedObject = ((FacciaBlyR)PreSelectedObject).MR.CR;
                            PreSelectedObject.HighLight = true;
                        }
                        else{
                            // Stores the 3D hit point together with the component selection.
                            spherepoint = OAo.point;
                            LastSelectedObject = ((FacciaBlyR)PreSelectedObject).MR.CR;
                        }
                    }
                    else if ((SelectionT & SelectionType.ModelSelection) != 0)
                    {
                        PreSelectedObject.HighLight = false;
                        if (!click)
                        {
                            PreSelectedObject = ((FacciaBlyR)PreSelectedObject).MR;
                            PreSelectedObject.HighLight = true;
                        }
                        else
                            LastSelectedObject = ((FacciaBlyR)PreSelectedObject).MR;
                    }
                    else if ((SelectionT & SelectionType.FaceSelection) != 0 || (SelectionT & SelectionType.PointSelection) != 0)
                        if (!click)
                            PreSelectedObject.HighLight = true;
                        else
                            if(selectcolorfunc==null)
                                LastSelectedObject = (FacciaBlyR)PreSelectedObject;
                            else
                            {
                                // A pending colour request is served once: the face's colour is
                                // stored, the callback runs and is then cleared, and the face is
                                // not selected.
                                selectedColorCyl = ((FacciaBlyR)PreSelectedObject).F.C.color;
                                selectcolorfunc();
                                selectcolorfunc = null;
                            }
                    else if ((SelectionT & SelectionType.ColorSelection) != 0)
                            if (!click)
                            {
                                PreSelectedColor = ((FacciaBlyR)PreSelectedObject).F.C;
                                PreSelectedColor.HighLight = true;
                            }
                            else
                                LastSelectedColor = ((FacciaBlyR)PreSelectedObject).F.C;
                }
                else if (OAo.type == 1)
                {

                    PreSelectedObject = OAo.ER;
                    if (!click)
                    {
                        if (PreSelectedObject != null) PreSelectedObject.HighLight = true;
                    }
                    else
                        LastSelectedObject = PreSelectedObject;
                }
                // Without Shift, objects that are already selected are not highlighted; with Shift
                // held alone, unselected objects are not. Shift combined with another modifier
                // counts as no Shift.
                if (PreSelectedObject != null && PreSelectedObject.Selected == !(Control.ModifierKeys == Keys.Shift))
                    PreSelectedObject.HighLight = false;
                if (click && FR != null)
                    foreach (Utility.TraceObjR oa in OA)
                        if (oa.type == 0)
                            FR.Add(oa.FR);
                // Exact comparison, so point selection combined with other flags skips this block.
                if(SelectionT == SelectionType.PointSelection)
                    if (!click)
                    {
                        if (PreSelectedObject != null)
                            PreSelectedObject.HighLight = true;
                    }
                    else if (setrotationpoint)
                    {
                        // Uses the first face hit, or OA[0] if none, as the pivot, and goes back
                        // to component selection.
                        SelectionT = SelectionType.ComponentSelection;
                        Utility.TraceObjR RP = OA[0];
                        for (int i = 0; i < OA.Length; i++)
                            if (OA[i].type == 0)
                            {
                                RP = OA[i];
                                break;
                            }
                        SetRotationPoint(RP.point[0], RP.point[1], RP.point[2]);
                        setrotationpoint = false;
                        rotating = true;
                        // Pans proj over ten rendered frames by a total of p1's x and y, the
                        // cursor's scaled offset from the centre. rotating is true for the whole
                        // pan.
                        double[] pp = new double[] {p1[0] / 10, p1[1] / 10};
                        for (int i = 0; i < 10; i++)
                        {
                            proj[12] -= pp[0];
                            proj[13] -= pp[1];
                            Render();
                        }
                        rotating = false;
                    }
                // Passes every hit, not only the chosen one, to the subscriber after a left click.
                if (click && Buttons == MouseButtons.Left && AfterSelection2 != null)
                    AfterSelection2(OA);
            }
            else if (click && !invertCTRL)
            {
                // A click that misses clears both selections unless invertCTRL is set.
                LastSelectedObject = null;
                LastSelectedColor = null;
            }

            if (click && F != null && F is BlyFormL1 && Buttons == MouseButtons.Left)
                ((BlyFormL1)F).ShowToolBar(SelectedObjects.Count > 0 ? 400 : 0, false);
            
            donot = false;
            // Redraws so the highlight and selection changes made above appear.
            Render();
        }

        #endregion
    }
}
