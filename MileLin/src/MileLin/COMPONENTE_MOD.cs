/*
 * OLimits bundles a start and end index, a ManualResetEvent and, optionally, edge, surface and
 * line-count data for one piece of split work. ModelloBlyR wraps a ModelloBly for drawing: it
 * builds a FacciaBlyR per face and sorts them into opaque and translucent lists by colour alpha.
 * It moves itself between the root component's opaque and translucent model lists when its
 * translucency changes. It draws faces from per-colour OpenGL buffers or face by face, and edges
 * through a display list cached on the model.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using OpenTK.Graphics.OpenGL;
namespace MileLin
{
    /// <summary>
    /// Carries the bounds of one slice of work plus the event to signal; the longer constructor
    /// also attaches edge, surface and line-count data.
    /// </summary>
    public class OLimits
    {
        public ManualResetEvent evento;
        public int start;
        public int end;

        public EdgeBly EBly;
        public Surf surfData;
        public int num_lines;

        public OLimits() { }

        public OLimits(int start_, int end_, ManualResetEvent evento_)
        {
            start = start_;
            end = end_;
            evento = evento_;
        }

        public OLimits(int start_, int end_, ManualResetEvent evento_, EdgeBly EBly_, Surf surfData_, int num_lines_)
        {
            this.start = start_;
            this.end = end_;
            this.EBly = EBly_;
            this.surfData = surfData_;
            this.evento = evento_;
            this.num_lines = num_lines_;
        }
    }

    public class ModelloBlyR : BlyDisplayO
    {
        public string RefSet;

        //parti modello render
        public List<FacciaBlyR>[] FRLTot;

        /// <summary>
        /// Opaque faces; FRLTrans below holds translucent ones, and FRLTot indexes them as 0 and 1
        /// so loops can walk both.
        /// </summary>
        public List<FacciaBlyR> FRLPieni = new List<FacciaBlyR>();
        public List<FacciaBlyR> FRLTrans = new List<FacciaBlyR>();
        public ModelloBly M;

        internal int TranslucencyIndexPieni = -1;
        internal int TranslucencyIndexTrasp = -1;
        public double[] RotBox;
        public double[] midPoint;
        public double[] HalfLens;
        public int m_ListOpenGL;
        internal int IDModello;
        internal int FacciaIDStart;

        /// <summary>
        /// ModelloID is consumed even when M is null. FacciaID comes back as the value CompilaFacce
        /// returns after every FacciaBlyR has had the counter by ref, so the next model numbers its
        /// faces after this one's.
        /// </summary>
        public ModelloBlyR(ComponenteBlyR CR_, ModelloBly M_, ref int ModelloID, ref int FacciaID)
        {
            this.M = M_;
            this.CR = CR_;
            // Built before the null check, so even a model without M has both lists.
            FRLTot = new List<FacciaBlyR>[] { FRLPieni, FRLTrans };
            IDModello = ModelloID++;
            if (M == null) return;
            this.FacciaIDStart = FacciaID;
            FacciaID = CompilaFacce();
        }

        /// <summary>
        /// Numbering restarts at FacciaIDStart, so a rebuild reuses the same ID range. A colour
        /// whose alpha a__ is anything but exactly 1 (for example 0.5) sends all its faces to
        /// FRLTrans; alpha 1 sends them to FRLPieni. The box centre and half lengths are refreshed
        /// from M.modelBox at the end.
        /// </summary>
        public int CompilaFacce()
        {
            int fID = FacciaIDStart;
            bool TRANS = true;
            FacciaBlyR FB = null;
            foreach (ColoreBly C in M.Colors)
            {
                TRANS = C.a__ != 1;
                foreach (FacciaBly F in C.Faces)
                {
                    FB = new FacciaBlyR(this, F, ref fID);
                    if (TRANS)
                        FRLTrans.Add(FB);
                    else
                        FRLPieni.Add(FB);
                }
            }
            UtilityBox.ExtractBoxInfo(M.modelBox, out midPoint, out HalfLens);
            return fID;
        }

        /// <summary>
        /// The edge list is stored on M and reset to 0 so RenderModelEdges compiles a new one; face
        /// lists go only when asked.
        /// </summary>
        public void DeleteList(bool deleteFaceList)
        {
            if (M.m_ListOpenGLEdge != 0)
            {
                GL.DeleteLists(M.m_ListOpenGLEdge, 1);
                M.m_ListOpenGLEdge = 0;
            }

            if (!deleteFaceList) return;

            foreach (FacciaBlyR F in FRLPieni)
                F.DeleteList();
            foreach (FacciaBlyR F in FRLTrans)
                F.DeleteList();
        }

        /// <summary>
        /// The null check on M makes a second call return at once; face lists are not deleted here,
        /// each face is disposed instead.
        /// </summary>
        internal void Dispose()
        {
            if (M == null)
                return;
            DeleteList(false);
            M = null;
            CR = null;

            if (FRLPieni != null)
            {
                foreach (FacciaBlyR F in FRLPieni)
                    F.Dispose();
                foreach (FacciaBlyR F in FRLTrans)
                    F.Dispose();
                FRLPieni.Clear();
                FRLTrans.Clear();
            }
            FRLTot = null;
            FRLPieni = null;
            FRLTrans = null;
            midPoint = null;
            HalfLens = null;
            RotBox = null;
            color = null;
        }

        public float Translucency
        {
            get
            {
                return Translucency_;
            }
            // Faces with a per-face colour change are reset first and taken out of their colour's
            // render_each2 list.
            set
            {
                for (int i = 0; i < 2; i++)
                    for (int j = 0; j < FRLTot[i].Count; j++)
                    {
                        FacciaBlyR FB = FRLTot[i][j];
                        if (FB.colorchanged)
                        {
                            FB.colorchanged = false;
                            FB.F.C.render_each2.Remove(FB);
                            if (FB.color != null)
                                FB.color = null;
                        }
                    }

                // All faces move to one list on every set, even when the value is unchanged; for
                // example 0.4 puts every face in FRLTrans, and 1 puts every face back in FRLPieni.
                if (value != 1)
                {
                    FRLTrans.AddRange(FRLPieni);
                    FRLPieni.Clear();
                }
                else
                {
                    FRLPieni.AddRange(FRLTrans);
                    FRLTrans.Clear();
                }

                // Ftrans is cleared before the equality check, so it is reset even when the value
                // does not change.
                CR.RootCompo.Ftrans = null;
                if (Translucency_ == value)
                    return;

                Translucency_ = value;
                // The model only changes root lists if it is already in the source list, so it is
                // never added to both.
                if (Translucency_ != 1 && CR.RootCompo.RenderModelsPieni.Contains(this))
                {
                    CR.RootCompo.RenderModelsPieni.Remove(this);
                    CR.RootCompo.RenderModelsTrans.Add(this);
                }

                if (Translucency_ == 1 && CR.RootCompo.RenderModelsTrans.Contains(this))
                {
                    CR.RootCompo.RenderModelsTrans.Remove(this);
                    CR.RootCompo.RenderModelsPieni.Add(this);
                }
            }
        }

        public override bool isVisible
        {
            get
            {
                // With a component, the model needs the component visible, its own flag set and no
                // ref-set exclusion; without one, only its own flag counts.
                return CR != null ? CR.isVisible && isVisible_ && !isDisabledByRefSet : isVisible_;
            }
            set
            {
                if (isVisible_ == value)
                    return;
                CR.RootCompo.Ftrans = null;
                isVisible_ = value;
                // Showing a model also shows its hidden parent component.
                if (value && !CR.isVisible)
                    CR.isVisible = true;
            }
        }

        /// <summary>
        /// Not disabled without a component or ref set; disabled if the component is hidden by ref
        /// set. Otherwise it is enabled only if M.stringhe holds the exact text, e.g. refSet "A"
        /// needs the entry "&amp;RefSet=A".
        /// </summary>
        public bool isDisabledByRefSet
        {
            get
            {
                if (CR == null)
                    return false;
                if (CR.hiddenByRefSet == true)
                    return true;

                if (CR.refSet == null)
                    return false;

                string REFSEQ = "&RefSet=" + CR.refSet;
                foreach (string C in M.stringhe)
                    if (C == REFSEQ)
                        return false;

                return true;
            }
        }

        internal void RimuoviFacce(RenderC R, List<FacciaBly> LF)
        {
            EditModelloBly EM = new EditModelloBly(R, this);
            EM.ReMoveFaces(LF);
        }

        /// <summary>
        /// Drops edge and face lists, empties both face lists and rebuilds them with the original
        /// FacciaIDStart; the returned counter is not used.
        /// </summary>
        internal void FixAfterModelChanges()
        {
            DeleteList(true);
            FRLPieni.Clear();
            FRLTrans.Clear();
            CompilaFacce();
        }

        public void RenderEdge()
        {
            foreach (FacciaBlyR F in FRLPieni)
                F.RenderEdge();
            foreach (FacciaBlyR F in FRLTrans)
                F.RenderEdge();
        }

        public void RenderModelRColor(RenderC RenC)
        {
              // Only FRLPieni is checked, so a model whose faces are all translucent draws nothing
              // here.
              if (!isVisible || FRLPieni.Count == 0)
                return;

            bool selectcolor = false;
            GL.PushMatrix();
            GL.MultMatrix(CR.Mat);
            // Override colour priority: preselection highlight, then selection, then the model's
            // own colour with Translucency as alpha. ColorMaterial is turned off so the material
            // diffuse wins over Color3.
            if (!RenC.ShowNamesCompo)
            {
                if (!RenC.disablePreselection && (HighLight || CR.HighLight))
                {
                    selectcolor = true;
                    GL.Disable(EnableCap.ColorMaterial);
                    GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Diffuse, RenderC.preselcolor);
                }
                else if (Selected || CR.Selected)
                {
                    selectcolor = true;
                    GL.Disable(EnableCap.ColorMaterial);
                    GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Diffuse, RenderC.selcolor);
                }
                else if (color != null)
                {
                    selectcolor = true;
                    GL.Disable(EnableCap.ColorMaterial);
                    GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Diffuse, new float[] { color[0], color[1], color[2], Translucency });
                }
            }
            foreach (ColoreBly C in M.Colors)
            {
                if (!C.BufferCreated) C.CreateBuffer();
                // buffer[0] holds positions, buffer[1] normals and buffer[2] triangle indices.
                GL.BindBuffer(BufferTarget.ArrayBuffer, C.buffer[0]);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, C.buffer[1]);
                GL.EnableClientState(ArrayCap.NormalArray);
                GL.NormalPointer(NormalPointerType.Float, 0, 0);

                // && binds tighter than ||. Faces are drawn one by one when there is no override
                // colour and some face has per-face rendering, or whenever Translucency is in
                // [0,1). Buffers are unbound first so each face supplies its own data, and only
                // this colour's opaque faces are drawn.
                if (!selectcolor && (C.render_each.Count > 0 || C.render_each2.Count > 0) || Translucency < 1 && Translucency >= 0)
                {
                    GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                    foreach (FacciaBlyR F in FRLPieni)
                        if (F.F.C == C)
                            F.RenderFacciaBly(RenC.Assy.listeCreate, false);
                    continue;
                }
                GL.Color3(C.r__, C.g__, C.b__);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, C.buffer[2]);
                // One call draws all NT triangles of the colour: NT*3 16-bit indices.
                GL.DrawElements(BeginMode.Triangles, C.NT * 3, DrawElementsType.UnsignedShort, IntPtr.Zero);
                GL.DisableClientState(ArrayCap.NormalArray);
                // In low-memory mode the CPU copy of the normals is released once the buffers
                // exist.
                if (ParserBly.LowerMemory)
                    C.normali = null;
            }
            // Restores state for later models; the normal array is re-enabled because the
            // single-call branch disables it per colour.
            if (selectcolor)
                GL.Enable(EnableCap.ColorMaterial);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
            GL.EnableClientState(ArrayCap.NormalArray);
            GL.PopMatrix();
        }

        /// <summary>
        /// Lighting and colour material are off so the current Color3 is the line colour; the edges
        /// are walked from last to first and state is restored afterwards.
        /// </summary>
        public void RenderModelEdges2()
        {
            GL.Disable(EnableCap.ColorMaterial);
            GL.Disable(EnableCap.Lighting);
            GL.DisableClientState(ArrayCap.NormalArray);
            for (int EI = M.MEL.Length - 1; EI >= 0; EI--)
            {
                M.MEL[EI].RenderEdge();
            }
            GL.Enable(EnableCap.ColorMaterial);
            GL.Enable(EnableCap.Lighting);
            GL.EnableClientState(ArrayCap.NormalArray);
        }

        public void RenderModelEdges(bool crea_liste)
        {
            if (M.MEL == null)
                return;
            // Highlighted or selected edges are drawn 4 px wide, each colour channel raised by
            // 0.3, directly and never cached, so they do not overwrite the plain edge list.
            if (RenderC.coloraEdge)
            {
                if (HighLight || CR.HighLight)
                {
                    GL.LineWidth(4f);
                    GL.Color3(RenderC.preselcolor[0] + 0.3f, RenderC.preselcolor[1] + 0.3f, RenderC.preselcolor[2] + 0.3f);
                    RenderModelEdges2();
                    return;
                }
                else if (Selected || CR.Selected)
                {
                    GL.LineWidth(4f);
                    GL.Color3(RenderC.selcolor[0] + 0.3f, RenderC.selcolor[1] + 0.3f, RenderC.selcolor[2] + 0.3f);
                    RenderModelEdges2();
                    return;
                }
            }

            // A cached list on M is replayed as is, so it keeps the 1.5 px dark grey it was
            // compiled with.
            if (M.m_ListOpenGLEdge != 0)
            {
                GL.CallList(M.m_ListOpenGLEdge);
                return;
            }

            int newList = 0;
            if (crea_liste)
            {
                // GenLists returns 0 on failure; the edges are then drawn without recording.
                // CompileAndExecute draws and records in the same pass.
                newList = GL.GenLists(1);
                if (newList != 0)
                    GL.NewList(newList, ListMode.CompileAndExecute);
            }

            GL.LineWidth(1.5f);
            GL.Color3(0.1f, 0.1f, 0.1f);
            RenderModelEdges2();

            // Only a created list is stored, so a failed or skipped compile leaves
            // m_ListOpenGLEdge at 0 and the next call tries again.
            if (newList > 0)
            {
                GL.EndList();
                M.m_ListOpenGLEdge = newList;
            }
        }
    }
}
