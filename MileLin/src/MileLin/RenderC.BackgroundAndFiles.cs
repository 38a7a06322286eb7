/*
 * Draws the viewport backdrop and the overlays that go on top of the scene, and opens model files
 * into an AssemblyBly. The backdrop quads are sized from Width, Height and zoom, so they fill the
 * view, and sit at depth -diagonale, behind the model. The overlays are drawn by RenderVariePost:
 * queued bounding boxes, the zoom rectangle, the rotation point, a small axis triad, quotes,
 * labels and component names. Opening a file first calls CheckSavedStatus, which can cancel the
 * open. OpenFile then picks a reader from the file extension, restores the cursor and passes the
 * result to AfterOpenFile. The face edits group the selected faces by their owning model before
 * changing any geometry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

using System.Drawing;
using System.Drawing.Imaging;

using MileLin.VelsaNo.ViewerForms;
using MileLin.Annotations;
using OpenTK.Graphics.OpenGL;

namespace MileLin
{
    public partial class RenderC
    {
        /// <summary>
        /// Fills the whole view with one quad whose corners take BackGroundColors[0..3],
        /// counter-clockwise from bottom-left, so OpenGL blends a four-corner gradient. Half the
        /// pixel size times zoom gives the half extents in view units. Lighting is off while
        /// drawing so the vertex colours show unshaded, and it is switched back on at the end.
        /// </summary>
        private void RenderBackGroundColor()
        {

            GL.Disable(EnableCap.Texture2D);
            double offsetZ = -diagonale;

            double W = Width / 2 * zoom;
            double H = Height / 2 * zoom;
            GL.PushMatrix();
            // Drawing with an identity modelview keeps the quad fixed to the screen whatever the
            // current model rotation is; PopMatrix restores the caller's matrix.
            GL.LoadIdentity();

            GL.Disable(EnableCap.Lighting);


            GL.Begin(BeginMode.Quads);
            GL.Normal3(0, 0, 1);
            GL.Color4(this.BackGroundColors[0][0], this.BackGroundColors[0][1], this.BackGroundColors[0][2], this.BackGroundColors[0][3]);

            GL.Vertex3(-W, -H, offsetZ);
            GL.Color4(this.BackGroundColors[1][0], this.BackGroundColors[1][1], this.BackGroundColors[1][2], this.BackGroundColors[1][3]);

            GL.Vertex3(W, -H, offsetZ);
            GL.Color4(this.BackGroundColors[2][0], this.BackGroundColors[2][1], this.BackGroundColors[2][2], this.BackGroundColors[2][3]);

            GL.Vertex3(W, H, offsetZ);
            GL.Color4(this.BackGroundColors[3][0], this.BackGroundColors[3][1], this.BackGroundColors[3][2], this.BackGroundColors[3][3]);

            GL.Vertex3(-W, H, offsetZ);
            GL.End();
            GL.PopMatrix();
            GL.Disable(EnableCap.Texture2D);

            GL.Enable(EnableCap.Lighting);
        }

        /// <summary>
        /// Passes the list to the root component's AddCompoBlyR, which fills it. Returns an empty
        /// list when there is no assembly or no root component.
        /// </summary>
        internal List<ComponenteBlyR> AllCompoBlyR()
        {
            // liste where add the comps to save
            List<ComponenteBlyR> lstAll = new List<ComponenteBlyR>();
            // if there nothing to save return an empty list
            if (this.Assy != null && this.Assy.RootCompo != null)
            {
                Assy.RootCompo.AddCompoBlyR(lstAll);
            }
            //get All the components
            return lstAll;
        }
        /// <summary>
        /// Draws the backGround texture over the whole view, then the logo at one eighth of its
        /// thumbnail size in the top-left corner. For example, with a 400x200 thumbnail and zoom 2,
        /// ww = 100 and hh = 50 view units, which is 50x25 pixels of half extent. The centre is at
        /// -Width/2 + 50 + 20 pixels, so the logo's edges sit 20 pixels in from the left and top.
        /// </summary>
        public void RenderBackGround()
        {
            RenderBackGround(this.backGround, 0.0, 0.0, 0, Width / 2 * zoom, Height / 2 * zoom);
            double scala = 0.125;
            double ww = (this.backGroundlogo.bmp.thumb.Width * zoom) * scala;
            double hh = (this.backGroundlogo.bmp.thumb.Height * zoom) * scala;
            RenderBackGround(this.backGroundlogo, -Width / 2 + ww / zoom + 20, Height / 2 - hh / zoom - 20, 0, ww, hh);

        }

         
        /// <summary>
        /// W and H are half extents in view units, while offsetX/Y/Z are in pixels because
        /// Translate multiplies them by zoom. The texture is bound and enabled only when
        /// usewallpaper is set; otherwise the quad is plain colour.
        /// </summary>
        public void RenderBackGround(TextureBly Bt, double offsetX, double offsetY, double offsetZ, double W, double H)
        {
            if (usewallpaper)
            {
                GL.BindTexture(TextureTarget.Texture2D, Bt.bmp.address);
            }

            double v2 = 1.0;
            // One unit nearer the viewer than the -diagonale plane used by RenderBackGroundColor,
            // so this quad covers that one.
            double offset = -diagonale + 1f;
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Translate(offsetX * zoom, offsetY * zoom, offsetZ * zoom);

            // The alpha comes from backgroundcolor[3] but is forced to 1 (fully opaque) while
            // ActiveTable is set.
            float alphaBg = this.backgroundcolor[3];
            if (ActiveTable != null)
            {
                alphaBg = 1;
            }
          

            GL.Disable(EnableCap.Lighting);
            if (usewallpaper)
            {
                GL.Enable(EnableCap.Texture2D);
            }
            // Both deltas are zero, so the texture coordinates cover the full 0..1 range of the
            // image.
            double deltaXsx = 0;
            double deltaYtop = 0.0;
            GL.Begin(BeginMode.Quads);

            GL.Normal3(0, 0, 1);
            GL.Color4(this.backgroundcolor[0], this.backgroundcolor[1], this.backgroundcolor[2], alphaBg);
            GL.TexCoord2(0 + deltaXsx, 0 + deltaYtop);
            GL.Vertex3(-W, H, offset);
            GL.TexCoord2(1.0 - deltaXsx, 0 + deltaYtop);
            GL.Vertex3(W, H, offset);
            // Without wallpaper, the bottom two vertices are lightened by backgrounddiff, which
            // gives a vertical gradient from top to bottom. With wallpaper, all four vertices
            // share one colour.
            if (!usewallpaper)
            {
                GL.Color4(this.backgroundcolor[0] + backgrounddiff, this.backgroundcolor[1] + backgrounddiff, this.backgroundcolor[2] + backgrounddiff, alphaBg);
            }
            GL.TexCoord2(1.0 - deltaXsx, v2 - deltaYtop);
            GL.Vertex3(W, -H, offset);
            GL.TexCoord2(0 + deltaXsx, v2 - deltaYtop);
            GL.Vertex3(-W, -H, offset);
            GL.End();
            GL.PopMatrix();
            if (usewallpaper)
            {
                GL.Disable(EnableCap.Texture2D);
            }


            GL.Enable(EnableCap.Lighting);

        }
        /// <summary>
        /// Draws the same full-view quad at -diagonale as RenderBackGroundColor, but in a fixed
        /// green (0, 0.5, 0) at 0.6 alpha. Texturing is disabled here, so the texture coordinates
        /// have no effect.
        /// </summary>
        private void RenderBackGroundMary()
        {

            GL.Disable(EnableCap.Texture2D);
            double offsetZ = -diagonale;

            double W = Width / 2 * zoom;
            double H = Height / 2 * zoom;
            GL.PushMatrix();
            GL.LoadIdentity();

            GL.Disable(EnableCap.Lighting);



            GL.Begin(BeginMode.Quads);
            GL.Normal3(0, 0, 1);

            GL.Color4(0.0, 0.5, 0.0, 0.6);
            GL.TexCoord2(0, 0);
            GL.Vertex3(-W, -H, offsetZ);
            GL.TexCoord2(1, 0);
            GL.Vertex3(W, -H, offsetZ);
            GL.TexCoord2(1, 1);
            GL.Vertex3(W, H, offsetZ);
            GL.TexCoord2(0, 1);
            GL.Vertex3(-W, H, offsetZ);

            GL.End();
            GL.PopMatrix();
            GL.Disable(EnableCap.Texture2D);

            GL.Enable(EnableCap.Lighting);
        }
        /// <summary>
        /// Draws a quad 70000 units wide and 2*diagonale tall at z = 0, with alpha al. There is no
        /// LoadIdentity, so the quad is placed in the current model space and moves with the scene.
        /// Three corners are 0.95 grey and the last is pure white, which gives a faint shading.
        /// </summary>
        private void RenderMirrorPlane(double al)
        {
            double W = 35000;
            double H = diagonale;

            double offsetZ = 0;



            GL.PushMatrix();

            GL.Disable(EnableCap.Lighting);





            GL.Begin(BeginMode.Quads);
            GL.Normal3(0, 0, 1);

            GL.Color4(0.95, 0.95, 0.95, al);
            GL.TexCoord2(0, 0);
            GL.Vertex3(-W, -H, offsetZ);
            GL.TexCoord2(1, 0);
            GL.Vertex3(W, -H, offsetZ);
            GL.TexCoord2(1, 1);
            GL.Vertex3(W, H, offsetZ);
            GL.Color4((float)1, (float)1, (float)1, al);
            GL.TexCoord2(0, 1);
            GL.Vertex3(-W, H, offsetZ);

            GL.End();

            GL.PopMatrix();

            GL.Enable(EnableCap.Lighting);
        }
        /// <summary>
        /// Returns Cancel when the caller must abort. A CheckSaveDelegate, if set, decides
        /// everything. Otherwise the SaveItem dialog is shown only when the panel is visible and
        /// the assembly exists and is unsaved. Choosing Yes calls GenBly; if GenBly returns false,
        /// the method returns No and leaves saved false. A successful Yes or a No marks the
        /// assembly saved, so later calls will not ask again. In every other case the result is No.
        /// </summary>
        private DialogResult CheckSavedStatus()
        {
            if (CheckSaveDelegate != null)
            {
                return CheckSaveDelegate();
            }
            else if (RenderPanel != null && RenderPanel.Visible == true && Assy != null && Assy.saved == false)
            {
                SaveItem Si = new SaveItem();
                DialogResult Dr = Si.ShowDialog();
                if (Dr == DialogResult.Cancel)
                {
                    return Dr;
                }
                else if (Dr == DialogResult.Yes)
                {
                    if (Assy.GenBly() == false)
                    {
                        return DialogResult.No;
                    }
                }
                Assy.saved = true;
                return Dr;
            }
            return DialogResult.No;
        }

        /// <summary>
        /// Builds an assembly from in-memory bytes, with no extension dispatch and no AfterOpenFile
        /// call. If the user cancels, it returns the current Assy so the caller keeps it. Setting
        /// name and bytes to null only clears the local parameters.
        /// </summary>
        public AssemblyBly OpenFile(string name, byte[] bytes)
        {
            if (this.CheckSavedStatus() == DialogResult.Cancel)
            {
                return Assy;
            }
            AssemblyBly Ass = new AssemblyBly(name);
            Ass.saved = true;
            name = null;
            Ass.ReadFile(bytes);
            bytes = null;
            return Ass;
        }    
        /// <summary>
        /// Shows a progress window owned by F. Update paints it at once, before the long conversion
        /// that follows blocks the UI thread.
        /// </summary>
        internal ProgressReport AvviaPR()
        {
            ProgressReport PR = new ProgressReport();
            PR.Show(this.F);
            PR.Update();
            return PR;
        }
        /// <summary>
        /// Always asks about unsaved changes before opening.
        /// </summary>
        public AssemblyBly OpenFile(string name)
        {
            return this.OpenFile(name, true);
        }
        /// <summary>
        /// If the file is missing, shows a message and returns null. If the user cancels the save
        /// prompt, returns the current Assy. Otherwise the reader is chosen from the lower-cased
        /// extension, so "Part.STEP" goes to StepBly2. An unmatched extension leaves carica null,
        /// which is still passed to AfterOpenFile and returned.
        /// </summary>
        public AssemblyBly OpenFile(string name, bool CheckSaved)
        {
            if (File.Exists(name) == false)
            {
                MessageBox.Show("File not Found\r\n" + name, "Warning");
                return null;
            }
            if (CheckSaved)
            {
                if (this.CheckSavedStatus() == DialogResult.Cancel)
                {
                    return Assy;
                }
            }
            // The wait cursor is set before parsing and put back to Default after the reader
            // returns.
            if (RenderPanel_ != null)
            {
                RenderPanel_.Cursor = Cursors.WaitCursor;
            }
            AssemblyBly carica = null;
            if (name.ToLower().EndsWith(".prt"))
            {
                NX2Bly NXBS = new NX2Bly(this);
                carica = NXBS.ReadNXFile(name);
            }
            else if (name.ToLower().EndsWith(".stp") || name.ToLower().EndsWith(".step"))
            {
                // The STEP, IGES and STL branches each time the conversion, show a progress window
                // and log the elapsed milliseconds through Macro.g_f_f.
                Stopwatch sw = new Stopwatch();
                sw.Start();
                ProgressReport PR = this.AvviaPR();
                
                StepBly2 SB = new StepBly2();

                carica = SB.ReadStep(PR, name);
                sw.Stop();
                Macro.g_f_f("Fine Conversione Totale STep=" + sw.ElapsedMilliseconds);
            }

            else if (name.ToLower().EndsWith(".igs") || name.ToLower().EndsWith(".iges"))
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                ProgressReport PR = this.AvviaPR();

                IgesBly IBL = new IgesBly();

                carica = IBL.ReadIges(PR, name);
                sw.Stop();
                Macro.g_f_f("Fine Conversione Totale Iges=" + sw.ElapsedMilliseconds);
            }
            else if (name.ToLower().EndsWith(".bly"))
            {
                carica = ReadBly(name);
            }
            else if (name.ToLower().EndsWith(".obj"))
            {
                
                OBJBly BOB = new OBJBly();
                carica = BOB.ReadObj(name);
            }
            else if (name.ToLower().EndsWith(".wrml") || name.ToLower().EndsWith(".wrl") || name.ToLower().EndsWith(".melnotor"))
            {
                // The Wrlm reader is disposed straight after reading, and it is the only reader
                // here that is handed this RenderC.
                Wrlm Wr = new Wrlm();
                carica = Wr.ReadWrml(name, this);
                Wr.Dispose();
                Wr = null;

            }
            else if (name.ToLower().EndsWith(".stl"))
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                ProgressReport PR = this.AvviaPR();
                Stl2Bly stlb = new Stl2Bly();
                carica = stlb.ReadStl(PR, name);
                sw.Stop();
                Macro.g_f_f("Fine Conversione Totale STl=" + sw.ElapsedMilliseconds);
            }
            if (RenderPanel_ != null)
            {
                RenderPanel_.Cursor = Cursors.Default;
            }
            if (this.AfterOpenFile != null)
            {
                this.AfterOpenFile(carica);
            }
            return carica;
        }

        /// <summary>
        /// Static, so it can be used without a RenderC. The undo manager's disabled flag is copied
        /// from disableUNDOMandager before reading. The assembly is marked saved because it matches
        /// the file on disk, and ReadFile's duration is logged.
        /// </summary>
        public static AssemblyBly ReadBly(string name)
        {
            AssemblyBly carica = new AssemblyBly(name);
                carica.UM.disabled=disableUNDOMandager;
            carica.saved = true;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            carica.ReadFile();
            sw.Stop();
            Macro.g_f_f("Time to Open=" + sw.ElapsedMilliseconds);


            return carica;
        }

        /// <summary>
        /// Groups the selected faces by owning model (C.MBly), filling toMove and MRL in parallel:
        /// MRL[i] is the ModelloBlyR of the first selected face of group i. For example, faces A1,
        /// B1, A2 from models A and B give toMove [[A1, A2], [B1]] and MRL [A1.MR, B1.MR]. Each
        /// group is created holding a face, so FBL[0] always exists.
        /// </summary>
        private void PopolaSelectedObjectsList(List<List<FacciaBly>> toMove, List<ModelloBlyR> MRL, bool DeleteList)
        {
            List<FacciaBly> curLst;
            foreach (FacciaBlyR SO in SelectedObjects)
            {
                curLst = null;
                foreach (List<FacciaBly> FBL in toMove)
                {
                    if (SO.F.C.MBly == FBL[0].C.MBly)
                    {
                        curLst = FBL;
                        break;
                    }
                }
                if (curLst == null)
                {
                    curLst = new List<FacciaBly>();
                    toMove.Add(curLst);
                    MRL.Add(SO.MR);
                }
                // DeleteList(true) is called on the ModelloBlyR of every selected face, including
                // repeats for faces of the same model.
                SO.MR.DeleteList(true);
                curLst.Add(SO.F);
            }
        }


        /// <summary>
        /// Sets working while the faces are being removed. Each group is handed to an
        /// EditModelloBly built on the matching MRL entry, which depends on the two lists staying
        /// index-aligned. The selection is cleared afterwards, before the scene is rendered again.
        /// </summary>
        public void ReMoveFace()
        {
            working = true;
            List<ModelloBlyR> MRL = new List<ModelloBlyR>();
            List<List<FacciaBly>> toMove = new List<List<FacciaBly>>();

            PopolaSelectedObjectsList(toMove, MRL, true);
            EditModelloBly MB;
            for (int i = 0; i < toMove.Count; i++)
            {
                MB = new EditModelloBly(this, MRL[i]);
                MB.ReMoveFaces(toMove[i]);                
            }
            ClearSelectedObjects();
            working = false;
            this.Render();
        }
        /// <summary>
        /// Builds an identity matrix with element 12 set to delta. In the column-major layout used
        /// elsewhere here (Mat[12..14] are shown as X, Y, Z), that element is a translation along
        /// X. Each model moves its own group of faces; the selection is left in place.
        /// </summary>
        public void MoveFace(double delta)
        {
            List<List<FacciaBly>> toMove = new List<List<FacciaBly>>();
            List<ModelloBlyR> MRL = new List<ModelloBlyR>();

            PopolaSelectedObjectsList(toMove, MRL, true);

            double[] mat = MELNOTORMath.IdentiMat();
            mat[12] = delta;
            foreach (List<FacciaBly> FBL in toMove)
            {
                FBL[0].C.MBly.MoveFaces(FBL, mat);
            }

            Render();
        }

        /// <summary>
        /// Computes the component's bounding box and queues it for RenderVariePost. Adding a
        /// component twice draws its box twice until Refresh empties the queue.
        /// </summary>
        public void MostraIngombroParte(ComponenteBlyR CR)
        {
            CR.CalcolaIngombroParte();
            ToShowBox.Add(CR);

        }
        public void Refresh()
        {
            ToShowBox.Clear();


        }
        /// <summary>
        /// Draws overlays after the scene in this order: queued boxes in each component's own
        /// matrix, the zoom rectangle, the rotation point, the axis triad, quotes, labels and
        /// component names.
        /// </summary>
        public void RenderVariePost()
        {
            foreach (ComponenteBlyR CR in ToShowBox)
            {
                GL.PushMatrix();
                GL.MultMatrix(CR.Mat);

                gluHelper.DrawBox(CR.boxIngombro);
                GL.PopMatrix();
            }
            // Mouse pixels (origin top-left, Y down) become centred view units: x = (px -
            // Width/2)*zoom, y = (Height/2 - py)*zoom. With Width 800, Height 600, zoom 2 and
            // StartPt (500, 100), this gives (200, 400). Depth testing is turned off so the
            // translucent fill and white outline are never hidden by the model.
            if (zoomselectioncursor == true)
            {
                GL.Disable(EnableCap.DepthTest);
                GL.PushMatrix();
                GL.LoadIdentity();
                double[] Pt1 = new double[3];
                Pt1[0] = (StartPt.X - Width / 2) * zoom;
                Pt1[1] = ((Height / 2) - StartPt.Y) * zoom;
                Pt1[2] = (this.diagonale);
                double[] Pt2 = new double[3];
                Pt2[0] = (LastPt.X - Width / 2) * zoom;
                Pt2[1] = ((Height / 2) - LastPt.Y) * zoom;
                Pt2[2] = (-this.diagonale);
                GL.PushMatrix();
                GL.Translate(0, 0, (diagonale - 3));
                GL.Color4((float)1, (float)1, (float)1, 0.2);
                GL.Begin(BeginMode.Quads);
                GL.Vertex3(Pt1[0], Pt1[1], 0);
                GL.Vertex3(Pt1[0], Pt2[1], 0);
                GL.Vertex3(Pt2[0], Pt2[1], 0);
                GL.Vertex3(Pt2[0], Pt1[1], 0);
                GL.End();
                GL.Begin(BeginMode.LineLoop);
                GL.Color4(System.Drawing.Color.White);
                GL.Vertex3(Pt1[0], Pt1[1], 1);
                GL.Vertex3(Pt1[0], Pt2[1], 1);
                GL.Vertex3(Pt2[0], Pt2[1], 1);
                GL.Vertex3(Pt2[0], Pt1[1], 1);
                GL.End();
                GL.PopMatrix();
                GL.PopMatrix();
            }
            // The sphere radius is 5*zoom, so it stays about 5 pixels wide at any zoom. DepthFunc
            // Always draws it through the geometry, and Lequal is restored afterwards.
            if (rotationaroundcursor && this.rotating)
            {
                GL.DepthFunc(DepthFunction.Always);
                GL.Color4(1f, 0f, 0f, 0.5f);
                GL.PushMatrix();
                GL.Translate(Rot_Point[0], Rot_Point[1], Rot_Point[2]);
                gluHelper.DrawSphere(5 * zoom, 10);
                GL.PopMatrix();
                GL.DepthFunc(DepthFunction.Lequal);
            }
            this.RenderSysRifLittle();



            foreach (BTQuotes BTL in QuotesToShow)
            {
                BTL.Render(this, 10, 10);
            }
            foreach (BTLabels BTL in LabelsToShow)
            {
                BTL.RenderLabel(this);
            }

            RenderCompoNames();
        }

        /// <summary>
        /// Keeps ComposLabel in the same order as the visible selected components and reuses
        /// existing LabelCompoR objects. j counts the labels already matched at the front. A match
        /// found at ii ≥ j is swapped to position j. A new label goes to position j, and the label
        /// it displaces moves to the end so it can still be matched later. Everything beyond j is
        /// then removed. For example, [L(B), L(A)] with selection [A, C] becomes [L(A), L(B)], then
        /// [L(A), L(C), L(B)], and is trimmed to [L(A), L(C)].
        /// </summary>
        private void RenderCompoNames()
        {
            if (this.ShowNamesCompo == false)
            {
                return;
            }

            List<ComponenteBlyR> ToShowCompoNames = this.SelectedComponents;
            // With nothing selected, every cached label is dropped at once.
            if (ToShowCompoNames.Count == 0 && this.ComposLabel.Count > 0)
            {
                this.ComposLabel.Clear();
            }
            LabelCompoR btl;
            int j = 0;
            for (int i = 0; i < ToShowCompoNames.Count; i++)
            {
                if (ToShowCompoNames[i].isVisible == false)
                {
                    continue;
                }
                bool found = false;
                for (int ii = j; ii < ComposLabel.Count; ii++)
                {
                    if (ToShowCompoNames[i] == ComposLabel[ii].Compo)
                    {
                        ComposLabel[ii].RenderLabel(this);
                        LabelCompoR Temp = ComposLabel[j];
                        ComposLabel[j] = this.ComposLabel[ii];
                        ComposLabel[ii] = Temp;
                        j++;
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    continue;
                }
                btl = new LabelCompoR(ToShowCompoNames[i]);
                btl.RenderLabel(this);
                if (j < ComposLabel.Count)
                {
                    LabelCompoR Temp = ComposLabel[j];
                    ComposLabel[j] = btl;

                    ComposLabel.Add(Temp);
                }
                else
                {
                    ComposLabel.Add(btl);
                }
                j++;
            }
            if (j < ComposLabel.Count)
            {
                ComposLabel.RemoveRange(j, ComposLabel.Count - j);
            }

        }






        /// <summary>
        /// BlyDisplayO.accendituttifigli is switched off during the walk and restored at the end.
        /// Each child of the root sorts components into the two lists. Hiding is applied before
        /// showing, so a component in both lists ends up visible. Assy and its RootCompo must be
        /// non-null.
        /// </summary>
        public void InvertVisibility()
        {

            bool SaveOldAlumBulb = BlyDisplayO.accendituttifigli;
            BlyDisplayO.accendituttifigli = false;
            List<ComponenteBlyR> listaAccesi = new List<ComponenteBlyR>();
            List<ComponenteBlyR> listaSpenti = new List<ComponenteBlyR>();
            for (int i = 0; i < this.Assy.RootCompo.ChildrenBly2.Count; i++)
            {
                this.Assy.RootCompo.ChildrenBly2[i].InvertVisibility(ref listaAccesi, ref listaSpenti);

            }
            for (int i = 0; i < listaSpenti.Count; i++)
            {
                listaSpenti[i].isVisible = false;

            }
            for (int i = 0; i < listaAccesi.Count; i++)
            {
                listaAccesi[i].isVisible = true;

            }
            // Refreshes the tree through BTC when it exists; otherwise the tree view is rebuilt.
            if (BTC != null)
            {
                BTC.UpdateTreeview();
            }
            else
            {
                CompilaTreeView();
            }
            this.Render();

            BlyDisplayO.accendituttifigli = SaveOldAlumBulb;

        }

        /// <summary>
        /// Creates the single Quote_Form on first use and reassigns its owner on every call. A
        /// hidden form is shown and, when LabelFormPanel is visible, placed against that panel's
        /// right edge. A form that is already visible has its rows refreshed and is brought to the
        /// front.
        /// </summary>
        public void ShowQTForm(System.Windows.Forms.Form Owner)
        {
            if (QTForm == null)
            {
                QTForm = new Quote_Form(this);
            }
            QTForm.Owner = Owner;
            if (QTForm.Visible == false)
            {
                QTForm.Show();

                if (LabelFormPanel != null && LabelFormPanel.Visible)
                {
                    QTForm.Location = new Point(LabelFormPanel.Location.X + LabelFormPanel.Size.Width, LabelFormPanel.Location.Y);
                }
            }
            else
            {
                QTForm.UpdateRows();
                QTForm.BringToFront();
            }
        }




        /// <summary>
        /// Draws a small axis triad centred 50 pixels in from the bottom-left corner. Scale(zoom,
        /// zoom, 1) makes the units below screen pixels. The unit axes are transformed by proj, so
        /// the triad follows the view orientation.
        /// </summary>
        private void RenderSysRifLittle()
        {
            if (RenderSysRif == false)
            {
                return;
            }
            GL.Disable(EnableCap.Texture2D);
            double W = 3;
            double H = 4;
            double offSet = 40;
            // 40 + 4 + 3 = 47, so each letter's centre sits 7 units past the tip of its 40-unit
            // axis.
            double offset = offSet + H + 3;
            GL.PushMatrix();
            double[] X;
            double[] Y;
            double[] Z;
            double[] centro;
            double[] pt;
            X = new double[3] { 1, 0, 0 };
            Y = new double[3] { 0, 1, 0 };
            Z = new double[3] { 0, 0, 1 };
            centro = new double[] { -(Width / 2 - 50f), -(Height / 2 - 50), diagonale - offset };



            MELNOTORMath.TransformVector(X, proj, X);
            MELNOTORMath.TransformVector(Y, proj, Y);
            MELNOTORMath.TransformVector(Z, proj, Z);


            GL.LoadIdentity();
            GL.Scale(zoom, zoom, 1);
            GL.Translate(centro[0], centro[1], centro[2]);
            GL.Color3(0.5, .5, .5);
            gluHelper.DrawSphere(5, 10);
            GL.DisableClientState(ArrayCap.NormalArray);
            GL.LineWidth(1.9f);
            GL.Disable(EnableCap.Lighting);
            // The fresh array is all zeros, so the first vertex stays at the origin. The vertex
            // pointer is set once, and each DrawArrays uses the values then in pt, so rewriting
            // pt[3..5] turns the same line into the X, Y and Z axes in red, green and blue.
            pt = new double[18];
            GL.Color4(1d, 0, 0, 1);
            pt[3] = X[0] * offSet;
            pt[4] = X[1] * offSet;
            pt[5] = X[2] * offSet;
            GL.VertexPointer(3, VertexPointerType.Double, 0, pt);
            GL.DrawArrays(BeginMode.Lines, 0, 2);
            GL.Color4(0d, 1, 0, 1);
            pt[3] = Y[0] * offSet;
            pt[4] = Y[1] * offSet;
            pt[5] = Y[2] * offSet;
            GL.DrawArrays(BeginMode.Lines, 0, 2);
            GL.Color4(0d, 0, 1d, 1);
            pt[3] = Z[0] * offSet;
            pt[4] = Z[1] * offSet;
            pt[5] = Z[2] * offSet;
            GL.DrawArrays(BeginMode.Lines, 0, 2);

            // Draws the axis letters as line segments: X as two crossing diagonals, Y as three
            // segments meeting at the centre, Z as a strip of top bar, diagonal and bottom bar.
            // Each letter is moved by only the x and y of its axis direction and then moved back.
            if (RenderAxisLabel == false)
            {
                GL.Translate(X[0] * offset, X[1] * offset, 0);
                GL.Color4((double)1, 0, 0.0, 1);
                pt[0] = -W;
                pt[1] = -H;

                pt[3] = W;
                pt[4] = H;
                pt[5] = 0;
                pt[6] = -W;
                pt[7] = H;
                pt[8] = H;
                pt[9] = W;
                pt[10] = -H;
                pt[11] = 0;

                GL.DrawArrays(BeginMode.Lines, 0, 4);

                GL.Translate(-X[0] * offset, -X[1] * offset, 0);

                GL.Translate(Y[0] * offset, Y[1] * offset, 0);
                GL.Color4((double)0, 1, 0.0, 1);

                pt[0] = 0;
                pt[1] = -H;
                pt[2] = 0;
                pt[3] = 0;
                pt[4] = 0;
                pt[5] = 0;
                pt[6] = -W;
                pt[7] = H;
                pt[8] = 0;
                pt[9] = 0;
                pt[10] = 0;
                pt[11] = 0;
                pt[12] = W;
                pt[13] = H;
                pt[14] = 0;
                pt[15] = 0;
                pt[16] = 0;
                pt[17] = 0;
                GL.DrawArrays(BeginMode.Lines, 0, 6);
                GL.Translate(-Y[0] * offset, -Y[1] * offset, 0);

                GL.Translate(Z[0] * offset, Z[1] * offset, 0);
                GL.Color4((double)0, 0, 1, 1.0);

                pt[0] = -W;
                pt[1] = H;
                pt[2] = 0;
                pt[3] = W;
                pt[4] = H;
                pt[5] = 0;

                pt[6] = -W;
                pt[7] = -H;
                pt[8] = 0;
                pt[9] = W;
                pt[10] = -H;
                pt[11] = 0;
                GL.DrawArrays(BeginMode.LineStrip, 0, 4);

                GL.Translate(-Z[0] * offset, -Z[1] * offset, 0);
            }
            else
            {
                // Draws text labels instead of letters. When a component is selected, they show
                // its position from Mat[12..14] with up to three decimals, so 3.14159 becomes "X =
                // 3.142"; otherwise they show fixed axis names.
                Testi pupu = new Testi();
                Annotations.Notes X1 = new Notes(new float[] { 1, 0, 0 });
                Annotations.Notes Y1 = new Notes(new float[] { 0, 1, 0 });
                Annotations.Notes Z1 = new Notes(new float[] { 0, 0, 1 });
                string[] scritta = new string[3];
                if (SelectedComponents != null && SelectedComponents.Count > 0)
                {
                    ComponenteBlyR CompoSel = SelectedComponents[0];
                    scritta[0] = "X = " + string.Format("{0:0.###}", CompoSel.Mat[12]);
                    scritta[1] = "Y = " + string.Format("{0:0.###}", CompoSel.Mat[13]);
                    scritta[2] = "Z = " + string.Format("{0:0.###}", CompoSel.Mat[14]);
                }
                else
                {
                    scritta[0] = "X  Axis";
                    scritta[1] = "Y  Axis";
                    scritta[2] = "Z  Axis";
                }

                X1.CreaScritta(pupu, scritta[0], 12);
                Y1.CreaScritta(pupu, scritta[1], 12);
                Z1.CreaScritta(pupu, scritta[2], 12);

                GL.LineWidth(1f);

                // The labels are laid out in a row starting at (-40, -30). Each step moves by half
                // the current label's width plus half the next label's width plus a 6-unit gap,
                // counting 6 units per character.
                GL.Translate(-offSet, -30, 0);
                GL.Translate(6 * scritta[0].Length / 2, 0, 0);
                X1.RenderEdge(false);

                GL.Translate(6 * scritta[0].Length / 2 + 6 * scritta[1].Length / 2 + 6, 0, 0);
                Y1.RenderEdge(false);

                GL.Translate(6 * scritta[1].Length / 2 + 6 * scritta[2].Length / 2 + 6, 0, 0);
                Z1.RenderEdge(false);
            }


            // Restores the caller's matrix, switches lighting back on and sets the line width to
            // 2.
            GL.PopMatrix();
            GL.Enable(EnableCap.Lighting);
            GL.LineWidth(2.0f);

        }
    }
}
