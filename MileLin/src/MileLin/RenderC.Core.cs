using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Platform;
using MileLin.VelsaNo.ViewerForms;
using BrightIdeasSoftware;
using Timer = System.Windows.Forms.Timer;

namespace MileLin
{
    /// <summary>
    /// Core of the renderer: state, hooks and the drawing loop. The scene is drawn in model units
    /// with an orthographic projection of half size Width/2·zoom by Height/2·zoom and depth
    /// ±diagonale; proj is the model-view matrix, changed by the pending pan (dx, dy) and rotation
    /// (xx, yy, zz, degrees about the panel axes through Rot_Point) at each Render.
    /// </summary>
    public partial class RenderC
    {
        #region Backing fields
        AssemblyBly Assy_;
        Control RenderPanel_;
        Form F_;
        internal BlyDisplayO LastSelectedObject_;
        BlyDisplayO PreSelectedObject_;
        List<ComponenteBlyR> SelectedComponents_;
        List<EdgeBlyR> SelectedEdges_;
        List<FacciaBlyR> SelectedFaces_;
        List<FacciaBlyR> SelectedFacesPlus_;
        List<ModelloBlyR> SelectedModels_;
        List<ModelloBlyR> SelectedModelsPlus_;
        ColoreBly LastSelectedColor_;
        TavoleBly ActiveTable_;
        TreeView AlternativeTreeView_;
        bool RecordActions_;
        TreeView treeView1_;
        TreeListView treeView2_;
        #endregion

        #region Hooks
        public delegatefunc AfterSelection;
        public AfterSelFunc AfterSelection2;
        public delegatefunc AfterRenderFunc;
        public delegatefunc AfterSBClosed;
        public AfterOpenDelegate AfterOpenFile;
        public NodeSelection AfterNodeCheck;
        public NodeSelection AfterNodeSelection;
        /// <summary>Replaces the save prompt shown before the current assembly is dropped.</summary>
        public Func<DialogResult> CheckSaveDelegate;
        /// <summary>Takes a dropped file instead of opening it.</summary>
        public Action<string> DragDropDelegate;
        /// <summary>Replaces the tree's context menu.</summary>
        public delegatefunc contextmenudelegate;
        public delegatefunc mouseUpFunc;
        /// <summary>Can change the viewer's context menu before it opens.</summary>
        public Action<ContextMenuStrip> preMenuShow;
        /// <summary>Takes the colour of the next face clicked (selectedColorCyl), once.</summary>
        public delegatefunc selectcolorfunc;
        public delegatefunc prepareFly;
        public FilterSortProc selectionfilterSortP;
        public Action<TreeNode> treenodeDelegateAfterCreate;
        /// <summary>Returns false when it drew the node itself.</summary>
        public Func<object, DrawTreeNodeEventArgs, bool> treenodeDelegateDraw;
        #endregion

        #region Windows and helpers
        internal Selectionbehind SB;
        internal LiveSectioning LS;
        internal BrigthTreeC BTC;
        internal Quote_Form QTForm;
        internal LabelForm LabelFormPanel;
        internal BoxForm Box_Panel;
        internal HandlesMove HnMove;
        internal Handles Hndl;
        ContextMenuStrip contextMenuStrip1;
        ToolStripMenuItem DisplayParentToolStripMenuItem, setDisplayPartToolStripMenuItem, removeComponentToolStripMenuItem,
            isolateComponentToolStripMenuItem, compoPositionMmodeToolStripMenuItem;
        ImageList imageList1;
        Timer MiddlePressedTimer;
        BackgroundWorker bwsort;
        GraphicsContext OpenGLPanel;
        IWindowInfo wi;
        /// <summary>Native handle of the window drawn on, owner of the tool windows.</summary>
        public IntPtr Owner;
        internal RawInput.InputDevice spaceball;
        Cursor blendCursor, moveCursor, zoomCursor, rotCursor, zoomSelCursor;
        #endregion

        #region State
        /// <summary>Size of the drawing area in pixels.</summary>
        public int Width = 1, Height = 1;
        bool TopMost;
        FormWindowState WindowState;
        /// <summary>Pending pan (model units) and rotation (degrees), applied by the next Render.</summary>
        public double dx, dy, xx, yy, zz;
        int[] OldPos, CurPos;
        internal Utility.TraceObjR[] OA;
        public bool rotating, fitting, working;
        bool sorting, deepSort;
        internal int notmove;
        internal bool moveclicked;
        public bool stereo, flip, flip2;
        camera leftCam, rightCam;
        double aspect = 1;
        public TextureBly backGround, backGroundlogo;
        /// <summary>Corner colours (RGBA) of a gradient background; null draws the wallpaper.</summary>
        public float[][] BackGroundColors;
        public float backgrounddiff = 0.2f;
        public string texturepath;
        public string Vendor, Renderer, Version;
        public static string[] GLSupportedExtensions = new string[0];
        bool movingPiece, zoomselectioncursor, zoomselectioncursorsel, movecursorbool, rotatecursorbool, zoomcursorbool;
        public bool infopointbool, infopointbool2;
        bool setrotationpoint, rotationaroundcursor, SetRotationOnMouseUp;
        internal MouseButtons Buttons;
        Point LastPointShowT;
        bool noPaint, donot, skip_AfterSelect, SkipAfterCheck;
        internal bool nobuttons, noHideButtons;
        TreeNode StartNode;
        internal bool contextMenuStrip1On;
        public bool DontUseColors, disablePreselection, ShowNamesCompo, RenderAxisLabel;
        List<string> AttributiFiltro;
        double[] oldProj;
        /// <summary>Assembly shown in place of Assy while it is being built.</summary>
        public AssemblyBly TempAssy;
        Image bmIm;
        internal double[] spherepoint;
        public float[] selectedColorCyl;
        ColoreBly PreSelectedColor;
        /// <summary>Box (min xyz, max xyz) that limits picking; null picks everywhere.</summary>
        public double[] ClipPlanes;
        public Keys MousePanCombinationModifier = Keys.None, MouseZoomCombinationModifier = Keys.None, MouseRotateCombinationModifier = Keys.None;
        /// <summary>True while a frame belongs to a drag: translucent faces keep their last order.</summary>
        bool inMovimento;
        #endregion

        public SelectionType SelectionT
        {
            get { return SelectionT_; }
            set { SelectionT_ = value; }
        }

        public void Render()
        {
            Render(false);
        }

        /// <summary>
        /// Draws background, assembly (or the active drawing table), handles, notes and overlays,
        /// then shows the frame. moving marks a frame of a drag.
        /// </summary>
        public void Render(bool moving)
        {
            if (OpenGLPanel == null || wi == null || proj == null || working) return;
            if (RenderPanel_ != null && RenderPanel_.IsDisposed) return;
            inMovimento = moving;
            OpenGLPanel.MakeCurrent(wi);
            ApplicaMovimento();
            if (stereo)
            {
                StereoDisplay();
            }
            else
            {
                GL.ClearColor(backgroundcolor[0], backgroundcolor[1], backgroundcolor[2], 1f);
                GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
                // The selection / zoom window rectangle (RenderVariePost) turns depth testing off.
                GL.Enable(EnableCap.DepthTest);
                GL.MatrixMode(MatrixMode.Modelview);
                GL.LoadIdentity();
                if (BackGroundColors != null) RenderBackGroundColor();
                else if (backGround != null && backGroundlogo != null) RenderBackGround();
                GL.LoadMatrix(proj);
                if (ActiveTable != null) RenderTavola();
                else RenderAssy();
                if (LastSelectedObject != null && LastSelectedObject.isVisible && LastSelectedObject is ComponenteBlyR
                    && ((ComponenteBlyR)LastSelectedObject).C.permitHandle && (moveclicked || showHandle) && Hndl != null && Hndl.HandlesMat != null)
                    Hndl.RenderHandles();
                if (HnMove != null) HnMove.RenderMove();
                RenderVariePost();
                if (AfterRenderFunc != null) AfterRenderFunc();
            }
            OpenGLPanel.SwapBuffers();
        }

        /// <summary>
        /// Folds the pending pan and rotation into proj. Rotations turn about the panel axes (X
        /// right, Y down, as the mouse moves) through the rotation point.
        /// </summary>
        void ApplicaMovimento()
        {
            if (xx != 0 || yy != 0 || zz != 0)
            {
                double[] pe = MELNOTORMath.TransformPoint(Rot_Point, proj);
                double[] T1 = MELNOTORMath.IdentiMat(), T2 = MELNOTORMath.IdentiMat();
                for (int i = 0; i < 3; i++) { T1[12 + i] = -pe[i]; T2[12 + i] = pe[i]; }
                double[] Rot = MELNOTORMath.MultMat(MELNOTORMath.MultMat(Rotazione(0, xx), Rotazione(1, -yy)), Rotazione(2, -zz));
                proj = MELNOTORMath.MultMat(MELNOTORMath.MultMat(MELNOTORMath.MultMat(proj, T1), Rot), T2);
                Utility.OrthoNormalize(proj);
                xx = yy = zz = 0;
                toSort = true;
            }
            if (dx != 0 || dy != 0)
            {
                proj[12] += dx;
                proj[13] += dy;
                dx = dy = 0;
            }
        }

        static double[] Rotazione(int asse, double gradi)
        {
            double[] m = MELNOTORMath.IdentiMat();
            double a = gradi * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
            int i1 = (asse + 1) % 3, i2 = (asse + 2) % 3;
            m[i1 * 4 + i1] = c; m[i2 * 4 + i2] = c;
            m[i1 * 4 + i2] = s; m[i2 * 4 + i1] = -s;
            return m;
        }

        /// <summary>
        /// Draws the assembly: opaque models, textured faces, edges, curves, then the translucent
        /// faces from back to front, all cut by the live section when there is one.
        /// </summary>
        void RenderAssy()
        {
            AssemblyBly A = TempAssy != null ? TempAssy : Assy;
            if (A == null || A.RootCompo == null) return;
            ComponenteBlyR RC = A.RootCompo;
            if (LS != null) LS.Clip();
            if (LS == null || LS.ShowAssy)
            {
                for (int t = 0; t < 2; t++)
                    foreach (ModelloBlyR MR in RC.RenderModels[t])
                    {
                        // As in CompilaColori: back faces are culled only for closed-looking
                        // models, not for single faces or models with translucent faces.
                        SetCull(cullfaces && MR.FRLTrans.Count == 0 && MR.FRLPieni.Count > 1);
                        MR.RenderModelRColor(this);
                    }
                SetCull(false);
                for (int t = 0; t < 2; t++)
                    foreach (ModelloBlyR MR in RC.RenderModels[t])
                        if (MR.isVisible)
                            foreach (FacciaBlyR FR in MR.FRLPieni)
                                if (FR.ft != null && FR.isVisible)
                                {
                                    GL.PushMatrix();
                                    GL.MultMatrix(MR.CR.Mat);
                                    FR.RenderFacciaBly(false, true);
                                    GL.PopMatrix();
                                }
                if (showEdges)
                {
                    GL.Disable(EnableCap.Lighting);
                    for (int t = 0; t < 2; t++)
                        foreach (ModelloBlyR MR in RC.RenderModels[t])
                            if (MR.isVisible)
                            {
                                GL.PushMatrix();
                                GL.MultMatrix(MR.CR.Mat);
                                MR.RenderModelEdges(A.listeCreate);
                                GL.PopMatrix();
                            }
                    GL.Enable(EnableCap.Lighting);
                }
                RenderEdgesSelezionati();
                if (RC.RenderCurve != null)
                {
                    GL.Disable(EnableCap.Lighting);
                    foreach (CurveParteBlyR cb in RC.RenderCurve) cb.RenderEdgeR(false);
                    GL.Enable(EnableCap.Lighting);
                    GL.EnableClientState(ArrayCap.NormalArray);
                }
                RenderTrasparenti(RC);
            }
            if (LS != null) LS.Render();
        }

        /// <summary>
        /// Picked and highlighted edges are drawn again, thicker, in the selection colours.
        /// </summary>
        void RenderEdgesSelezionati()
        {
            List<EdgeBlyR> ER = new List<EdgeBlyR>(SelectedEdges);
            if (PreSelectedObject is EdgeBlyR) ER.Add((EdgeBlyR)PreSelectedObject);
            if (ER.Count == 0) return;
            GL.Disable(EnableCap.Lighting);
            GL.DepthFunc(DepthFunction.Always);
            GL.LineWidth(4f);
            foreach (EdgeBlyR E in ER)
            {
                float[] c = E == PreSelectedObject ? preselcolor : selcolor;
                GL.Color3(c[0], c[1], c[2]);
                GL.PushMatrix();
                if (E.MR != null) GL.MultMatrix(E.MR.CR.Mat);
                E.E.RenderEdge();
                GL.PopMatrix();
            }
            GL.LineWidth(2f);
            GL.DepthFunc(DepthFunction.Lequal);
            GL.Enable(EnableCap.Lighting);
            GL.EnableClientState(ArrayCap.NormalArray);
        }

        /// <summary>
        /// Translucent faces of the visible models, collected once in RC.Ftrans (rebuilt when set
        /// to null) and sorted back to front on still frames.
        /// </summary>
        void RenderTrasparenti(ComponenteBlyR RC)
        {
            if (RC.Ftrans == null)
            {
                RC.Ftrans = new List<FacciaBlyR>();
                foreach (ModelloBlyR MR in RC.RenderModelsTrans)
                    if (MR.isVisible)
                        foreach (FacciaBlyR FR in MR.FRLTrans)
                            if (FR.isVisible) RC.Ftrans.Add(FR);
                toSort = true;
            }
            if (RC.Ftrans.Count == 0) return;
            if (!inMovimento && (toSort || RC.Ftrans[0].RotBox == null))
            {
                foreach (FacciaBlyR FR in RC.Ftrans) FR.CalcolaBox(MELNOTORMath.MultMat(FR.CR.Mat, proj));
                RC.Ftrans.Sort(SF);
            }
            GL.DepthMask(false);
            foreach (FacciaBlyR FR in RC.Ftrans)
            {
                GL.PushMatrix();
                GL.MultMatrix(FR.CR.Mat);
                FR.RenderFacciaBly(false, true);
                GL.PopMatrix();
            }
            GL.DepthMask(true);
        }

        /// <summary>
        /// The active drawing table: its curves and 2D lines, seen from the top.
        /// </summary>
        void RenderTavola()
        {
            GL.Disable(EnableCap.Lighting);
            if (ActiveTable.Curve != null)
                foreach (CurveParteBly CP in ActiveTable.Curve) CP.RenderEdge(false);
            if (ActiveTable.CurveTavola != null)
                foreach (LineeTavolaBly LT in ActiveTable.CurveTavola)
                {
                    if (LT.Curve == null) continue;
                    GL.Color3(LT.color[0], LT.color[1], LT.color[2]);
                    GL.VertexPointer(2, VertexPointerType.Float, 0, LT.Curve);
                    GL.DrawArrays(BeginMode.Lines, 0, LT.numcurve * 2);
                }
            GL.Enable(EnableCap.Lighting);
        }

        /// <summary>
        /// Sets the viewport and the projection for a drawing area of width x height pixels: an
        /// orthographic box scaled by zoom, or with perspective the frustum of fovy, nearZ, farZ.
        /// </summary>
        public void ReSizeGLScene(int width, int height, bool perspective)
        {
            if (width <= 0) width = 1;
            if (height <= 0) height = 1;
            Width = width;
            Height = height;
            if (OpenGLPanel == null || wi == null) return;
            OpenGLPanel.MakeCurrent(wi);
            OpenGLPanel.Update(wi);
            GL.Viewport(0, 0, width, height);
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();
            if (perspective)
            {
                double top = nearZ * Math.Tan(fovy * Math.PI / 360);
                GL.Frustum(-top * width / height, top * width / height, -top, top, nearZ, farZ);
            }
            else
                GL.Ortho(-width / 2.0 * zoom, width / 2.0 * zoom, -height / 2.0 * zoom, height / 2.0 * zoom, -diagonale, diagonale);
            GL.MatrixMode(MatrixMode.Modelview);
        }

        #region Stereo
        /// <summary>
        /// Start of an anaglyph frame: black background, all colour channels writable.
        /// </summary>
        void init()
        {
            GL.ColorMask(true, true, true, true);
            GL.ClearColor(0f, 0f, 0f, 1f);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
            GL.Enable(EnableCap.DepthTest);
        }

        void reshape(int w, int h)
        {
            if (h <= 0) h = 1;
            aspect = (double)w / h;
            GL.Viewport(0, 0, w, h);
            setFrustum();
        }

        /// <summary>
        /// Parallel-axis stereo: both eyes look straight ahead through frustums shifted so that
        /// they meet on the screen plane at screenZ; IOD is the eye distance.
        /// </summary>
        void setFrustum()
        {
            double top = nearZ * Math.Tan(fovy * Math.PI / 360);
            double right = aspect * top;
            double shift = IOD / 2 * nearZ / screenZ;
            leftCam.topfrustum = top; leftCam.bottomfrustum = -top;
            leftCam.leftfrustum = -right + shift; leftCam.rightfrustum = right + shift;
            leftCam.modeltranslation = (float)(IOD / 2);
            rightCam.topfrustum = top; rightCam.bottomfrustum = -top;
            rightCam.leftfrustum = -right - shift; rightCam.rightfrustum = right - shift;
            rightCam.modeltranslation = (float)(-IOD / 2);
        }

        /// <summary>
        /// Toed-in stereo: symmetric frustums (left, right, bottom, top, near, far) and eyes
        /// (eye xyz, target xyz, up xyz) IOD apart, both aimed at the centre of the screen plane.
        /// </summary>
        void setFrustum2()
        {
            double top = nearZ * Math.Tan(fovy * Math.PI / 360);
            double right = aspect * top;
            double[] F = new double[] { -right, right, -top, top, nearZ, farZ };
            Array.Copy(F, FrustumLeft, 6);
            Array.Copy(F, FrustumRight, 6);
            double[] L = new double[] { -IOD / 2, 0, 0, 0, 0, -screenZ, 0, 1, 0 };
            Array.Copy(L, LookAtLeft, 9);
            L[0] = IOD / 2;
            Array.Copy(L, LookAtRight, 9);
        }

        void SetRenderSide(double[] Frustum, double[] LookAt)
        {
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();
            GL.Frustum(Frustum[0], Frustum[1], Frustum[2], Frustum[3], Frustum[4], Frustum[5]);
            GL.MatrixMode(MatrixMode.Modelview);
            Matrix4d look = Matrix4d.LookAt(LookAt[0], LookAt[1], LookAt[2], LookAt[3], LookAt[4], LookAt[5], LookAt[6], LookAt[7], LookAt[8]);
            GL.LoadMatrix(ref look);
            GL.Translate(0, 0, depthZ);
            GL.MultMatrix(proj);
        }
        #endregion

        /// <summary>
        /// Puts the rotation point on the model under the cursor (middle button held), keeping the
        /// selection mode.
        /// </summary>
        void SetRotPointOnMouse()
        {
            if (RenderPanel_ == null || Assy == null) return;
            Point p = RenderPanel_.PointToClient(Cursor.Position);
            SelectionType prima = SelectionT;
            setrotationpoint = true;
            SelectionT = SelectionType.PointSelection;
            SelectObject(p.X, p.Y, true);
            setrotationpoint = false;
            SelectionT = prima;
        }

        /// <summary>
        /// Turns the view to the nearest one looking along the model axes; with transition the
        /// turn is shown in ten steps.
        /// </summary>
        public void RotateToNearest(bool transition)
        {
            double[] target = (double[])proj.Clone();
            bool[] usato = new bool[3];
            for (int r = 0; r < 2; r++)
            {
                int best = -1;
                for (int c = 0; c < 3; c++)
                    if (!usato[c] && (best < 0 || Math.Abs(proj[r * 4 + c]) > Math.Abs(proj[r * 4 + best]))) best = c;
                usato[best] = true;
                for (int c = 0; c < 3; c++) target[r * 4 + c] = c == best ? Math.Sign(proj[r * 4 + best]) : 0;
            }
            double[] z = MELNOTORMath.Vec3Cross(new double[] { target[0], target[1], target[2] }, new double[] { target[4], target[5], target[6] });
            for (int c = 0; c < 3; c++) target[8 + c] = z[c];
            // The point in the middle of the panel stays where it is.
            double[] inv = new double[16];
            MELNOTORMath.invertMatrix(proj, inv);
            double[] centro = MELNOTORMath.TransformPoint(new double[] { 0, 0, 0 }, inv);
            double[] start = (double[])proj.Clone();
            int passi = transition ? 10 : 1;
            for (int i = 1; i <= passi; i++)
            {
                for (int k = 0; k < 12; k++) proj[k] = start[k] + (target[k] - start[k]) * i / passi;
                Utility.OrthoNormalize(proj);
                double[] pc = MELNOTORMath.TransformPoint(centro, proj);
                for (int k = 0; k < 3; k++) proj[12 + k] -= pc[k];
                Render();
            }
        }

        /// <summary>
        /// Test tool: removes the components whose part is closed (drawn in red as not loaded).
        /// </summary>
        public void RimuoviRossi()
        {
            if (Assy == null || Assy.RootCompo == null) return;
            List<ComponenteBlyR> chiusi = new List<ComponenteBlyR>();
            foreach (ComponenteBlyR CR in AllCompoBlyR())
                if (CR.Part != null && CR.Part.isClosed) chiusi.Add(CR);
            foreach (ComponenteBlyR CR in chiusi)
                Assy.RemoveComponent(CR.C, this, false, false);
            CompilaTreeView();
            Render();
        }

        /// <summary>
        /// Un-marks every filtered face (FacciaBlyR.Filtered) of the assembly and empties
        /// FilteredFaces.
        /// </summary>
        public void ClearFiltered()
        {
            if (Assy != null && Assy.RootCompo != null)
                foreach (List<ModelloBlyR> L in Assy.RootCompo.RenderModels)
                    foreach (ModelloBlyR MR in L)
                    {
                        foreach (FacciaBlyR FR in MR.FRLPieni) FR.Filtered = false;
                        foreach (FacciaBlyR FR in MR.FRLTrans) FR.Filtered = false;
                    }
            foreach (FacciaBlyR FR in FilteredFaces) FR.Filtered = false;
            FilteredFaces.Clear();
        }

        /// <summary>
        /// The texture image of the file, loaded once per assembly.
        /// </summary>
        public BmpBly FindOrAddBitmap(string FileName)
        {
            if (Assy != null)
                foreach (BmpBly B in Assy.lbmp)
                    if (B.isEqual(FileName)) return B;
            BmpBly nuova = new BmpBly(FileName);
            if (Assy != null) Assy.lbmp.Add(nuova);
            return nuova;
        }
    }
}
