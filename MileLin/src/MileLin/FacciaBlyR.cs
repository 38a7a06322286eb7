/*
 * Draws one face of a model with legacy OpenGL and keeps that face's render-side state: its
 * colour, texture, visibility, selection and highlight, and its view-space bounds. The geometry is
 * not stored here: vertices, normals and triangle indices live in shared arrays on the face's
 * component (F.C), and the face only knows its offsets and counts within them. RenderFacciaBly
 * picks a colour or material, binds a texture, and then replays a compiled display list, compiles
 * one, or draws directly through RenderFacciaBly2. SortTriangoli2 fills indiciTriangoli with a
 * reordered copy of the indices. The next draw uses that copy once and then clears it, so a sort
 * must come right before the draw it is meant for. The other Render methods draw debug overlays:
 * edges, tessellation, loops and normals.
 */
using OpenTK.Graphics.OpenGL;
using System;
using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Faccia render
    /// </summary>
    public class FacciaBlyR : BlyDisplayO
    {
        /// <summary>
        /// indici triangoli da renderizare
        /// </summary>
        public ushort[] indiciTriangoli;

        /// <summary>
        /// Texture della faccia
        /// </summary>
        public TextureBly ft;

        /// <summary>
        /// texture animata
        /// </summary>
        public TextureBly faceAna;

        /// <summary>
        /// indici lista Opengl
        /// </summary>
        public int m_ListOpenGL;

        /// <summary>
        /// modello padre
        /// </summary>
        public ModelloBlyR MR;

        /// <summary>
        /// faccia logica
        /// </summary>
        public FacciaBly F;

        /// <summary>
        /// uv static
        /// </summary>
        public float[] texturefloat;

        /// <summary>
        /// uv animate
        /// </summary>
        public float[] texturefloatAna;

        /// <summary>
        /// bounding box, dipendente da trasformazione di vista
        /// </summary>
        public double[] RotBox;

        /// <summary>
        /// serve esclusivamente all'estrusione
        /// </summary>
        public bool Filtered;

        /// <summary>
        /// Id faccia
        /// </summary>
        public int IDFaccia;

        /// <summary>
        /// oggetto utente per creare una Mappa
        /// </summary>
        public object Tag;

        /// <summary>
        /// colore della faccia
        /// </summary>
        public bool colorchanged;

        /// <summary>
        /// Name of the OpenGL buffer that holds this face's UVs; 0 means none yet. RenderTexture
        /// creates it and Dispose deletes it.
        /// </summary>
        internal int TextureBuffer;

        /// <summary>
        /// UV array last uploaded into TextureBuffer.
        /// </summary>
        private float[] TextureBufferArray;

        /// <summary>
        /// middpint path->logic
        /// </summary>
        public double[] midPoint
        {
            // Computed lazily: the first read extracts both midPoint and HalfLens from F.faceBox
            // and caches them on the logic face, so the two properties fill each other.
            get
            {
                if (F.midPoint == null)
                    UtilityBox.ExtractBoxInfo(F.faceBox, out F.midPoint, out F.HalfLens);
                return F.midPoint;
            }
        }

        /// <summary>
        /// half path->logic
        /// </summary>
        public double[] HalfLens
        {
            // Shares the lazy fill with midPoint: whichever is read first computes both.
            get
            {
                if (F.HalfLens == null)
                    UtilityBox.ExtractBoxInfo(F.faceBox, out F.midPoint, out F.HalfLens);
                return F.HalfLens;
            }
        }

        /// <summary>
        /// A value of 0 means no list exists. Resetting to 0 lets the next CreaLista compile a
        /// fresh list instead of returning early.
        /// </summary>
        public void DeleteList()
        {
            // GL.DeleteLists needs a current OpenGL context, like every GL call in this class.
            if (m_ListOpenGL != 0)
            {
                GL.DeleteLists(m_ListOpenGL, 1);
                m_ListOpenGL = 0;
            }
        }

        /// <summary>
        /// Scratch depth keys reused by SortTriangoli2. It is reallocated only when the triangle
        /// count changes.
        /// </summary>
        private float[] ZA = new float[0];

        /// <summary>
        /// FacciaID is a running counter. The face takes its current value and then advances it, so
        /// a caller passing 5 gets IDFaccia 5 and leaves the counter at 6.
        /// </summary>
        public FacciaBlyR(ModelloBlyR MR_, FacciaBly F_, ref int FacciaID)
        {
            colorchanged = false;

            if (F_.ftF != null)
            {
                ft = F_.ftF.Texture;
                // Registers the face with its texture's FRL list.
                ft.FRL.Add(this);

                // Per-texture UVs win over the face's own verticiuv.
                if (F_.ftF.uv != null)
                    texturefloat = F_.ftF.uv;
                else
                    texturefloat = F_.verticiuv;
                ft.initialized = true;
            }

            this.CR = MR_.CR;
            MR = MR_;
            F = F_;
            if (F == null)
            {
                Macro.g_f_f("FFFF");
            }
            IDFaccia = FacciaID++;
        }

        /// <summary>
        /// Priority order: a per-face alpha in color[3] comes first. Next, when the model's value
        /// is -1, the component alpha F.C.a__ is used. Otherwise the model's Translucency applies.
        /// </summary>
        public float Translucency
        {
            get
            {
                if (color != null && color.Length > 3)
                    return color[3];
                if (MR.Translucency == -1)
                    return F.C.a__;

                return MR.Translucency;
            }
            set
            {
                // Resets RootCompo.Ftrans to null on every assignment, the same reset isVisible
                // does on a real change.
                MR.CR.RootCompo.Ftrans = null;

                // Only values in [0,1) count as translucent. For example, 0.5 moves the face into
                // MR.FRLTrans, while 1 or any negative value moves it into MR.FRLPieni.
                if (value >= 0 && value < 1)
                {
                    if (MR.FRLPieni.Contains(this))
                        MR.FRLPieni.Remove(this);

                    if (!MR.FRLTrans.Contains(this))
                        MR.FRLTrans.Add(this);

                    // The model moves to the translucent render list only when it currently sits
                    // in the opaque one.
                    if (MR.CR.RootCompo.RenderModelsPieni.Contains(MR))
                    {
                        MR.CR.RootCompo.RenderModelsPieni.Remove(MR);
                        MR.CR.RootCompo.RenderModelsTrans.Add(MR);
                    }
                }
                else
                {
                    if (MR.FRLTrans.Contains(this))
                        MR.FRLTrans.Remove(this);

                    if (!MR.FRLPieni.Contains(this))
                        MR.FRLPieni.Add(this);

                    // The model returns to the opaque list only when none of its faces are still
                    // translucent.
                    if (MR.FRLTrans.Count == 0 && MR.CR.RootCompo.RenderModelsTrans.Contains(MR))
                    {
                        MR.CR.RootCompo.RenderModelsPieni.Add(MR);
                        MR.CR.RootCompo.RenderModelsTrans.Remove(MR);
                    }
                }

                // render_each2 holds the faces whose alpha differs from their model's. Setting a
                // value equal to MR.Translucency takes the face back out.
                if ((MR.Translucency != value) && (!F.C.render_each2.Contains(this)))
                    F.C.render_each2.Add(this);
                else if (MR.Translucency == value)
                    F.C.render_each2.Remove(this);

                if (color != null)
                    color[3] = value;
                else
                {
                    // With no per-face colour yet, the component's RGB is copied so that only
                    // alpha changes. colorchanged then lets PreSettedColor return this array.
                    color = new float[4];
                    color[0] = F.C.r__;
                    color[1] = F.C.g__;
                    color[2] = F.C.b__;
                    color[3] = value;
                }
                colorchanged = true;
            }
        }

        public override bool isVisible
        {
            get
            {
                // A face counts as visible only when its model exists and is visible as well.
                return ((MR != null) && MR.isVisible && isVisible_);
            }
            set
            {
                // Returning early on no change avoids clearing RootCompo.Ftrans needlessly.
                if (isVisible_ == value)
                    return;

                MR.CR.RootCompo.Ftrans = null;
                isVisible_ = value;
            }
        }

        /// <summary>
        /// Frees the GL list and UV buffer, disposes the cached triangle copies, and drops
        /// references. The object cannot render afterwards, since most render paths dereference F.
        /// </summary>
        internal void Dispose()
        {
            DeleteList();

            if (TextureBuffer != 0)
            {
                GL.DeleteBuffers(1, new int[] { TextureBuffer });
                TextureBuffer = 0;
            }
            MR = null;
            F = null;
            ft = null;
            RotBox = null;
            color = null;

            if (triangoli2 != null)
            {
                foreach (triR tr in triangoli2)
                    tr.Dispose();

                triangoli2 = null;
            }

            indiciTriangoli = null;

            ZA = null;
            texturefloat = null;
        }

        /// <summary>
        /// ordina i triangoli validi per la normale in vista, non in profondità
        /// </summary>
        /// <param name="MatR2"></param>
        internal void SortTriangoli2(double[] MatR2)
        {
            // A compiled list would replay the previous index order, so it is discarded before the
            // order changes.
            DeleteList();

            F.PopolaArrayPerBaricentro();

            // With no triangles the method returns before indiciTriangoli is set.
            if (F.triangoli == null)
                return;

            // num_trix3 is three indices per triangle.
            indiciTriangoli = new ushort[F.num_trix3];

            // triangoli2 starts empty, so the first call always clones. Array.Clone is a shallow
            // copy: the triR objects are shared with F.triangoli.
            if (triangoli2.Length != F.triangoli.Length)
                triangoli2 = (triR[])F.triangoli.Clone();

            if (ZA.Length != F.triangoli.Length)
                ZA = new float[F.triangoli.Length];

            // Each key is the view-space Z of a triangle's barycentre under MatR2.
            for (int i = 0; i < triangoli2.Length; i++)
                ZA[i] = (float)MELNOTORMath.TransformPointZOnly(triangoli2[i].baricentro, MatR2);

            // Sorts the keys ascending and reorders triangoli2 in step. For example, Z values -2,
            // 5 and 1 give the order -2, 1, 5.
            Array.Sort(ZA, triangoli2);

            // Copies each triangle's three indices from the component array starting at its IT.
            // For example, the triangle sorted second with IT 12 writes indicitriangolo[12..14]
            // into indiciTriangoli[3..5].
            for (int i = 0; i < triangoli2.Length; i++)
            {
                for (int i2 = 0; i2 < 3; i2++)
                    indiciTriangoli[(i * 3) + i2] = F.C.indicitriangolo[triangoli2[i].IT + i2];
            }
        }

        public override bool Selected
        {
            get
            {
                return Selected_;
            }
            set
            {
                // Being in render_each marks the face for separate drawing. Deselecting removes it
                // whatever HighLight is.
                Selected_ = value;

                if (value)
                {
                    if (!F.C.render_each.Contains(this))
                        F.C.render_each.Add(this);
                }
                else
                {
                    F.C.render_each.Remove(this);
                }
            }
        }

        public override bool HighLight
        {
            get
            {
                return HighLight_;
            }
            set
            {
                HighLight_ = value;

                // Guards a disposed face, whose F is null.
                if (F == null || F.C == null)
                    return;

                // Clearing the highlight keeps the face in render_each while it is still selected.
                if (value)
                {
                    if (!F.C.render_each.Contains(this))
                        F.C.render_each.Add(this);
                }
                else if (!Selected_)
                    F.C.render_each.Remove(this);
            }
        }

        /// <summary>
        /// calcola la bounding box per la frustrost culling
        /// </summary>
        /// <param name="MatR2"></param>
        internal unsafe void CalcolaBox(double[] MatR2)
        {
            // Computes the axis-aligned bounds of the face's vertices after transforming them by
            // MatR2.
            int i2;
            double[] PVER = new double[3];
            // The layout is min X, Y, Z and then max X, Y, Z, seeded with opposite extremes. A
            // face with no vertices keeps min greater than max.
            double[] RotBox2 = new double[6] { float.MaxValue, float.MaxValue, float.MaxValue, float.MinValue, float.MinValue, float.MinValue };
            // The pointer starts at the face's first vertex in the shared array. Vertex i is at
            // offset i*3.
            fixed (float* vertfix = &F.C.vertici[F.start_vertexx3])
            {
                for (int i = 0; i < F.num_vertex; i++)
                {
                    MELNOTORMath.TransformPoint(vertfix + (i * 3), MatR2, PVER);

                    for (i2 = 0; i2 < 3; i2++)
                    {
                        RotBox2[i2] = Math.Min(RotBox2[i2], PVER[i2]);
                        RotBox2[i2 + 3] = Math.Max(RotBox2[i2 + 3], PVER[i2]);
                    }
                }
            }
            // Filled in a local and assigned at the end, so RotBox is never seen half-built.
            RotBox = RotBox2;
        }

        public unsafe void RenderEdge()
        {
            // Draws black lines, 2 px wide, for the face's edges.
            if (F.num_edge == 0)
                return;

            GL.Color3(0.0, 0.0, 0.0);
            GL.LineWidth(2f);
            GL.Begin(BeginMode.Lines);
            fixed (float* v = F.C.vertici)
            {
                for (int i = 0; i < F.num_edge; i++)
                {
                    // edge1 and edge2 index the whole component vertex array. Entries with edge2
                    // equal to -1 are skipped.
                    if (F.edge2[i] != -1)
                    {
                        GL.Vertex3(v + (F.edge1[i] * 3));
                        GL.Vertex3(v + (F.edge2[i] * 3));
                    }
                }
            }
            GL.End();
        }

        /// <summary>
        /// Draws green triangle outlines, three segments per index triple, and then the loops in
        /// red.
        /// </summary>
        public unsafe void RenderTass()
        {
            GL.Color3(0.0, 1.0, 0.0);
            GL.LineWidth(2f);
            GL.Begin(BeginMode.Lines);
            fixed (float* v = F.C.vertici)
            {
                // Walks the face's slice of the shared index array: start_trix3 up to start_trix3
                // + num_trix3, one triangle per step of 3.
                for (int i = F.start_trix3; i < F.start_trix3 + F.num_trix3; i += 3)
                {
                    GL.Vertex3(v + (F.C.indicitriangolo[i] * 3));
                    GL.Vertex3(v + (F.C.indicitriangolo[i + 1] * 3));

                    GL.Vertex3(v + (F.C.indicitriangolo[i + 1] * 3));
                    GL.Vertex3(v + (F.C.indicitriangolo[i + 2] * 3));

                    GL.Vertex3(v + (F.C.indicitriangolo[i + 2] * 3));
                    GL.Vertex3(v + (F.C.indicitriangolo[i] * 3));
                }
            }
            GL.End();

            if (F.Loops != null)
            {
                GL.Color3(1.0, 0.0, 0.0);
                GL.LineWidth(2f);
                GL.Begin(BeginMode.Lines);

                fixed (float* v = F.C.vertici)
                {
                    for (int i = 0; i < F.Loops.Count; i++)
                    {
                        // Loop indices are relative to the face's first vertex. Each step joins a
                        // vertex to the next, so endIndex is reached as an endpoint. For example,
                        // with startIndex 0, endIndex 2 and start_vertexx3 30, the segments run
                        // 30→33 and 33→36, which are vertices 10→11 and 11→12.
                        for (int i2 = (F.Loops[i].startIndex * 3) + F.start_vertexx3; i2 < (F.Loops[i].endIndex * 3) + F.start_vertexx3; i2 += 3)
                        {
                            GL.Vertex3(v + i2);
                            GL.Vertex3(v + i2 + 3);
                        }
                    }
                }
                GL.End();
            }
        }

        private triR[] triangoli2 = new triR[0];

        public unsafe void RenderNormals()
        {
            // Returns with nothing drawn when the component has no normals.
            if (F.C.normali == null)
                return;

            GL.Color3(0.0, 0.0, 0.0);
            float[] vp = new float[3];
            GL.Begin(BeginMode.Lines);
            // Normals sit parallel to vertices, so the same start_vertexx3 offset addresses both.
            fixed (float* vfix = &F.C.vertici[F.start_vertexx3])
            fixed (float* nfix = &F.C.normali[F.start_vertexx3])
            {
                for (int i = 0; i < F.num_vertex; i++)
                {
                    // Each line runs from the vertex to the point vp that
                    // MELNOTORMath.Vec3SubScaled produces from it, its normal and factor -1.
                    MELNOTORMath.Vec3SubScaled(vfix + (i * 3), -1, nfix + (i * 3), vp);
                    GL.Vertex3(vfix + (i * 3));
                    GL.Vertex3(vp);
                }
            }
            GL.End();
        }

        /// <summary>
        /// The first matching case wins. Highlight anywhere up the chain comes first, then
        /// selection, then the filter colour at full alpha, then a changed per-face colour, then
        /// the model colour. A null result means the caller falls back to texture or material.
        /// </summary>
        private float[] PreSettedColor()
        {
            if (HighLight || MR.HighLight || MR.CR.HighLight || F.C.HighLight)
            {
                return new float[] { RenderC.preselcolor[0], RenderC.preselcolor[1], RenderC.preselcolor[2], Translucency };
            }
            else if (Selected || MR.Selected || MR.CR.Selected || F.C.Selected)
            {
                return new float[] { RenderC.selcolor[0], RenderC.selcolor[1], RenderC.selcolor[2], Translucency };
            }
            else if (Filtered)
                return new float[] { RenderC.filtercolor[0], RenderC.filtercolor[1], RenderC.filtercolor[2], 1 };
            else if (colorchanged && color != null)
                return color;
            else if (MR.color != null)
            {
                float[] V = new float[4];
                V[0] = MR.color[0];
                V[1] = MR.color[1];
                V[2] = MR.color[2];

                // A negative model translucency means fully opaque here.
                if (MR.Translucency >= 0)
                    V[3] = MR.Translucency;
                else
                    V[3] = 1;

                return V;
            }
            else if (MR.Translucency >= 0)
                return new float[] { F.C.r__, F.C.g__, F.C.b__, MR.Translucency };
            return null;
        }

        public void CreaLista(bool bindBuffer)
        {
            // Returns at once when a list already exists, so a rebuild needs DeleteList first.
            if (m_ListOpenGL != 0)
                return;

            // With no element buffer bound, the index pointer given to DrawElements is read as
            // client memory rather than as a buffer offset.
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
            GL.BindTexture(TextureTarget.Texture2D, 0);

            m_ListOpenGL = GL.GenLists(1);
            // If no list name is available, nothing is drawn this frame.
            if (m_ListOpenGL == 0)
                return;

            // CompileAndExecute draws now while recording. Client-array indices are captured at
            // compile time, so the list freezes the current triangle order.
            GL.NewList(m_ListOpenGL, ListMode.CompileAndExecute);
            RenderFacciaBly2(bindBuffer);
            GL.EndList();
        }

        private void RenderTexture(TextureBly TB, float[] arrayf, int delta)
        {
            // For clipped textures, any existing list is replayed first, before texturing is set
            // up.
            if (TB.Clip && m_ListOpenGL != 0)
                GL.CallList(m_ListOpenGL);
            GL.Enable(EnableCap.Texture2D);
            GL.BindTexture(TextureTarget.Texture2D, TB.bmp.address);

            GL.EnableClientState(ArrayCap.TextureCoordArray);

            // Creazione/Binding VBO
            if (TextureBuffer == 0 || !GL.IsBuffer(TextureBuffer))
            {
                GL.GenBuffers(1, out TextureBuffer);
                GL.BindBuffer(BufferTarget.ArrayBuffer, TextureBuffer);
                // Dimensione in byte: F.num_vertex * 2 (UV totali) * sizeof(float) (4 byte)
                int dataSizeBytes = 4 * F.num_vertex * 2;

                GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)dataSizeBytes, arrayf, BufferUsageHint.StaticDraw);
                TextureBufferArray = arrayf;
            }
            else
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, TextureBuffer);
                // The check compares references, so in-place edits to the same array are not
                // uploaded again.
                if (TextureBufferArray != arrayf)
                {
                    GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(4 * F.num_vertex * 2), arrayf, BufferUsageHint.StaticDraw);
                    TextureBufferArray = arrayf;
                }
            }

            // Indices address the whole component, so the pointer is shifted back by the face's
            // first vertex. For example, start_vertexx3 30 means vertex 10, delta 20 and offset
            // -80 bytes, so vertex 10 reads UV element 0.
            GL.TexCoordPointer(2, TexCoordPointerType.Float, 0, (IntPtr)(-delta * sizeof(float)));

            // The pointer keeps the buffer it was set with, so unbinding afterwards is allowed.
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

            GL.Color4(1.0, 1.0, 1.0, 1.0);
            if (TB.Clip)
            {
                // Clamping applies only while drawing this face. RenderFacciaBly restores Repeat
                // afterwards.
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
            }
        }

        public void RenderFacciaBly(bool create_list, bool bindBuffer)
        {
            if (F == null) return;

            // t records that a texture was bound; tx records that ColorMaterial was disabled and
            // must be re-enabled.
            bool t = false;
            bool tx = false;

            float[] prec = PreSettedColor();

            if (prec != null)
            {
                tx = true;
                GL.Disable(EnableCap.ColorMaterial);
                // A preset colour goes into the emission term, so it shows regardless of lighting.
                GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Emission, prec);
            }

            // The animated texture takes precedence over the static one, and each needs a nonzero
            // TM and UVs.
            if (faceAna != null && faceAna.MatType.TM != 0 && texturefloatAna != null)
            {
                t = true;
                RenderTexture(faceAna, texturefloatAna, (F.start_vertexx3 / 3) * 2);
            }
            else if (ft != null && ft.MatType.TM != 0 && texturefloat != null)
            {
                t = true;
                RenderTexture(ft, texturefloat, (F.start_vertexx3 / 3) * 2);
            }
            else if (!tx)
            {
                GL.Disable(EnableCap.ColorMaterial); tx = true;

                // The fallback material is built once per component from its colour and the
                // current Translucency, and marked notsave.
                if (F.C.Materiale == null)
                {
                    // gray
                    float[] specular2 = { 0.8f, 0.8f, 0.8f, 1 };

                    // black
                    float[] emission2 = { 0, 0, 0, 1 };

                    float[] ambient2 = new float[] { F.C.r__, F.C.g__, F.C.b__, Translucency };
                    float[] diffuse2 = ambient2;

                    F.C.Materiale = new MaterialeBly(ambient2, diffuse2, emission2, specular2, 20);
                    F.C.Materiale.notsave = true;
                }
                GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Diffuse, F.C.Materiale.diffuse);
                GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Ambient, F.C.Materiale.ambient);
                GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Emission, F.C.Materiale.emission);
                GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Specular, F.C.Materiale.specular);
                GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Shininess, F.C.Materiale.shiness);
            }

            if (m_ListOpenGL != 0)
            {
                GL.CallList(m_ListOpenGL);
            }
            else if (create_list)
                CreaLista(bindBuffer);
            else
                RenderFacciaBly2(bindBuffer);

            // The sorted order is used for one draw only.
            indiciTriangoli = null;

            if (tx)
                GL.Enable(EnableCap.ColorMaterial);

            if (t)
            {
                GL.BindTexture(TextureTarget.Texture2D, 0);
                GL.Disable(EnableCap.Texture2D);
                GL.DisableClientState(ArrayCap.TextureCoordArray);
                GL.Enable(EnableCap.DepthTest);
                // Also resets depth testing and the standard alpha blend after a textured draw.
                GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);

                if ((ft != null && ft.Clip) || (faceAna != null && faceAna.Clip))
                {
                    GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.Repeat);
                    GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.Repeat);
                }
            }
        }

        private unsafe void RenderFacciaBly2(bool bindBuffer)
        {
            // When asked, binds the component's buffers: positions in buffer[0] and normals in
            // buffer[1], created on first use.
            if (bindBuffer)
            {
                if (!F.C.BufferCreated)
                    F.C.CreateBuffer();

                GL.EnableClientState(ArrayCap.VertexArray);
                GL.EnableClientState(ArrayCap.NormalArray);
                GL.BindBuffer(BufferTarget.ArrayBuffer, F.C.buffer[0]);

                GL.VertexPointer(3, VertexPointerType.Float, 0, (IntPtr)0);

                GL.BindBuffer(BufferTarget.ArrayBuffer, F.C.buffer[1]);

                GL.NormalPointer(NormalPointerType.Float, 0, (IntPtr)0);
            }

            // Without a sorted copy, the face's own slice of the shared index array is drawn,
            // starting at start_trix3.
            if (indiciTriangoli == null)
            {
                fixed (ushort* indfix = F.C.indicitriangolo)
                {
                    GL.DrawElements(BeginMode.Triangles, F.num_trix3, DrawElementsType.UnsignedShort, (IntPtr)(indfix + F.start_trix3));
                }
            }
            else
            {
                GL.DrawElements(BeginMode.Triangles, F.num_trix3, DrawElementsType.UnsignedShort, indiciTriangoli);
            }

            if (bindBuffer)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
            }

            indiciTriangoli = null;
        }

        /// <summary>
        /// Draws each loop's edges through their own RenderEdge in half-transparent black with
        /// lighting off, then re-enables the disabled state.
        /// </summary>
        public void RenderLoopsFacciaBly()
        {
            if (F.Loops != null && F.Loops.Count > 0)
            {
                GL.Disable(EnableCap.ColorMaterial);
                GL.Disable(EnableCap.Lighting);
                GL.DisableClientState(ArrayCap.NormalArray);
                GL.LineWidth(1.5f);
                GL.Color4(0.0f, 0.0f, 0.0f, 0.5f);

                foreach (LoopBly LY in F.Loops)
                {
                    for (int i2 = 0; i2 < LY.EL.Count; i2++)
                        LY.EL[i2].RenderEdge();
                }

                GL.Enable(EnableCap.ColorMaterial);
                GL.Enable(EnableCap.Lighting);
                GL.EnableClientState(ArrayCap.NormalArray);
            }
        }
    }
}
