using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MileLin;
using OpenTK.Graphics.OpenGL;

namespace JalvoVo
{
    /// <summary>
    /// The rest of the main window: the state and commands the configurator's classes (BOM,
    /// FCSF2, PDFWRITER, OrientWindow, Ball, ListOfHoles ...) use. The scene is drawn by RenC on
    /// the right panel; each set-up ("ST", 0..8, machine phases 9..17) has its documents in
    /// doclist (0 table, 1 second table, 2 part, 3 machine-phase table) and its items in cubelist.
    /// </summary>
    public partial class OpenGLForm
    {
        const int NumeroST = 18;

        /// <summary>
        /// The program's data folder, the parent of the program folder (JALVOVO, JalvoVo and Misc
        /// are in it); settings are written to its Misc folder.
        /// </summary>
        public static string DirDRARIRA = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        public static string WritingPath = Path.Combine(DirDRARIRA, "Misc");
        public static List<string> ErrorString = new List<string>();
        public static BreilsLib BL;
        public static bool onlyownedcomponent, AccurateCheckPocket, loadbreil;
        public static Ball sedeopaca;

        public MileLin.RenderC RenC = new MileLin.RenderC();
        public double zoom { get { return RenC.zoom; } set { RenC.zoom = value; } }
        public double[] proj { get { return RenC.proj; } }

        public uint currentST, numberST = 1, numberFaseMacchina;
        public List<Cube>[] cubelist = Liste<Cube>();
        public int[] WhatToClamp = new int[NumeroST];
        public bool FaseMacchinaOn, isloading, SpecialClamping, useFaceList, pdfmoderender, sedeopacasecond;
        public bool[] AlignCylinder = new bool[NumeroST];
        public string[] BlibLines = new string[0];
        public List<Ball> CopiedBall = new List<Ball>();
        public List<double[]> PuntiInterferenze = new List<double[]>(), PuntiInterferenzeTemp = new List<double[]>();
        public List<ListOfHoles> OUTPMList = new List<ListOfHoles>();
        public string GuideLineVersion = Application.ProductVersion;

        // Settings kept by ToolBarManager.SaveSettings/LoadSettings.
        public bool ShowWarning = true, machineChecked = true, SphereChecked = true, oldSphereChecked;
        public double interferenceclearance = 0.3, scalefactor = 1;
        public float transparency = 1;
        public int oldrotate, buttonDim = 64;
        public MouseButtons MouseRotateCombination = MouseButtons.Middle, MousePanCombination = MouseButtons.Right | MouseButtons.Middle, MouseZoomCombination = MouseButtons.Left | MouseButtons.Middle;
        public Keys MouseRotateCombinationmodifier, MousePanCombinationModifier, MouseZoomCombinationmodifier;
        public int MouseRotateCombinationValue = 1, MousePanCombinationValue = 2, MouseZoomCombinationValue = 2;

        // The tool windows open at the moment.
        public BOM bom;
        public FCSF2 F2, MC;
        public OrientWindow OW;
        public ScaleTool ST;
        public MouseButtonConfiguration MBC;

        public ComboBox BestSizeCombo = new ComboBox();
        public Panel WarningPanel = new Panel();
        public Button TipsButton = new Button(), NewsButton = new Button(), OrderButton = new Button();
        public Button ShowHidePanel1 = new Button();
        public Control OpenGLPanel { get { return splitContainer1.Panel2; } }

        uint m_Mode = GL_FILL;

        static List<T>[] Liste<T>()
        {
            List<T>[] l = new List<T>[NumeroST];
            for (int i = 0; i < NumeroST; i++) l[i] = new List<T>();
            return l;
        }

        /// <summary>
        /// The right panel gets RenC's OpenGL context (an X11 one under Mono) and RenC draws the
        /// scene on it: the documents of the set-up as components of one assembly (scena). The
        /// form's own mouse handlers move the camera, so RenC is not given the panel's events.
        /// </summary>
        void InitGL()
        {
            BestSizeCombo.Items.AddRange(new object[] { "M6", "M8", "M10", "M12", "M16", "M24", "M30" });
            BestSizeCombo.SelectedIndex = 4;
            RenC.SetPanel2(splitContainer1.Panel2.Handle);
            GL.Enable(EnableCap.Normalize);
            // Assy2 fits the view to the empty scene: the camera set by the form stays.
            double z = zoom;
            double[] p = (double[])proj.Clone();
            RenC.Assy2 = scena = Assieme("Configuratore DRARIRA");
            RenC.zoom = z;
            RenC.proj = p;
            libreria = Assieme("Libreria");
            treeNode1 = new TreeNode("Environment");
            RenC.AfterRenderFunc = Riquadro;
            splitContainer1.Panel2.MouseClick += MenuOggetto;
        }

        AssemblyBly scena, libreria;
        readonly List<CMeshDoc> inScena = new List<CMeshDoc>(), inLibreria = new List<CMeshDoc>();

        static AssemblyBly Assieme(string nome)
        {
            AssemblyBly A = new AssemblyBly(nome);
            A.PLL.Add(new List<ParteBly> { new ParteBly(nome) });
            A.UM.disabled = true;
            A.SetDisplayPart(A.PLL[0][0]);
            return A;
        }

        /// <summary>
        /// Draws the scene: the documents of the set-up (a hidden one, unchecked in treeNode1, is
        /// left out, the selected one has its box drawn), seen through proj turned by the pending
        /// mouse rotation (xx, yy) and moved by the pending pan (dx, dy), with the orthographic
        /// size zoom. While a library is browsed its items are drawn instead, in a row, each turned
        /// by xxadd, yyadd, the row scaled by zoomadd; the item under the mouse is tableover.
        /// </summary>
        void Render()
        {
            if (scena == null) return;
            bool sfoglia = addtablebool || addmachinebool;
            double z = RenC.zoom;
            double[] p = RenC.proj;
            int W = splitContainer1.Panel2.ClientSize.Width, H = splitContainer1.Panel2.ClientSize.Height;
            if (sfoglia)
            {
                List<ComponenteBlyR> voci = MostraLibreria(addmachinebool ? machinelist : tablelist, W, H);
                RenC.ReSizeGLScene(W, H, false);
                tableover = Sotto(voci, (int)curx, (int)cury);
                riquadro = tableover >= 0 ? voci[tableover] : null;
            }
            else
            {
                AggiornaScena();
                RenC.TempAssy = null;
                RenC.xx += xx; RenC.yy += yy; RenC.dx += dx; RenC.dy += dy;
                xx = yy = dx = dy = 0;
                RenC.ReSizeGLScene(W, H, false);
                riquadro = nameselected > 0 && nameselected <= doclist[currentST].Count ? doclist[currentST][(int)nameselected - 1].Compo : null;
            }
            GL.PolygonMode(MaterialFace.FrontAndBack, (PolygonMode)m_Mode);
            RenC.Render();
            GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);
            if (sfoglia) { RenC.zoom = z; RenC.proj = p; }
        }

        ComponenteBlyR riquadro;

        /// <summary>
        /// After the scene (RenC.AfterRenderFunc): the box of riquadro, the library item under the
        /// mouse or the selected document, in red, along the scene axes and a little larger than the
        /// component so that it shows around it.
        /// </summary>
        void Riquadro()
        {
            if (riquadro == null) return;
            double[] b = { double.MaxValue, double.MaxValue, double.MaxValue, double.MinValue, double.MinValue, double.MinValue };
            riquadro.CalcolaIngombroParte(MELNOTORMath.IdentiMat(), b);
            for (int k = 0; k < 3 && b[0] <= b[3]; k++)
            {
                double m = (b[3 + k] - b[k]) * 0.03 + 1;
                b[k] -= m;
                b[3 + k] += m;
            }
            GL.Disable(EnableCap.Texture2D);
            GL.Color3(1f, 0f, 0f);
            GL.LoadMatrix(RenC.proj);
            MileLin.gluHelper.DrawBox(b);
        }

        /// <summary>
        /// Makes the scene hold the documents of doclist[currentST], in order. A document not yet
        /// in it is taken in through CMeshDoc.ImportData and replaced in doclist by the imported
        /// one, whose component (Compo) is its instance in the scene. treeNode1 keeps a checked
        /// node per document, in the same order.
        /// </summary>
        void AggiornaScena()
        {
            List<CMeshDoc> docs = doclist[currentST];
            if (!System.Linq.Enumerable.SequenceEqual(docs, inScena))
            {
                List<ComponenteBly> C = new List<ComponenteBly>();
                for (int i = 0; i < docs.Count; i++)
                {
                    if (inScena.Contains(docs[i])) { C.Add(docs[i].Compo.C); continue; }
                    CMeshDoc importato = new CMeshDoc();
                    C.Add(importato.ImportData(docs[i]));
                    docs[i] = importato;
                }
                RenC.ClearSelectedObjects();
                Componi(scena, C);
                List<TreeNode> nodi = new List<TreeNode>();
                for (int i = 0; i < docs.Count; i++)
                {
                    docs[i].Compo = scena.RootCompo.ChildrenBly2[i];
                    TreeNode n = null;
                    foreach (TreeNode t in treeNode1.Nodes) if (t.Tag == docs[i]) n = t;
                    nodi.Add(n ?? new TreeNode(docs[i].wrmlFilename) { Tag = docs[i], Checked = true });
                }
                treeNode1.Nodes.Clear();
                treeNode1.Nodes.AddRange(nodi.ToArray());
                inScena.Clear();
                inScena.AddRange(docs);
            }
            for (int i = 0; i < docs.Count && i < treeNode1.Nodes.Count; i++)
                docs[i].is_hidden = !treeNode1.Nodes[i].Checked;
        }

        /// <summary>
        /// The components C become the only children of the assembly's root part, and its render
        /// tree is built again.
        /// </summary>
        static void Componi(AssemblyBly A, List<ComponenteBly> C)
        {
            ParteBly radice = A.PLL[0][0];
            radice.ChildrenBly.Clear();
            A.PLL[0].RemoveRange(1, A.PLL[0].Count - 1);
            foreach (ComponenteBly c in C)
            {
                c.OwningPart = radice;
                radice.ChildrenBly.Add(c);
                if (!A.PLL[0].Contains(c.Part)) A.PLL[0].Add(c.Part);
            }
            radice.RootCompo = null;
            A.SetDisplayPart(radice);
        }

        /// <summary>
        /// Shows the library items instead of the scene: each one scaled to a cell of 100, the
        /// cells 130 apart in a row (moved up by menuytrans), each item turned about its centre by
        /// xxadd and yyadd; at zoomadd 0.3 the row fills the panel (W by H). Returns the items'
        /// components in list order.
        /// </summary>
        List<ComponenteBlyR> MostraLibreria(List<CMeshDoc> lista, int W, int H)
        {
            if (!System.Linq.Enumerable.SequenceEqual(lista, inLibreria))
            {
                Componi(libreria, lista.ConvertAll(d => new ComponenteBly(d.Compo.C.Part)));
                inLibreria.Clear();
                inLibreria.AddRange(lista);
            }
            OpenTK.Matrix4d r = OpenTK.Matrix4d.CreateRotationX(xxadd * Math.PI / 180) * OpenTK.Matrix4d.CreateRotationY(yyadd * Math.PI / 180);
            double[] rot = new double[16];
            Wrlm.Trasform_Matrix4d_to_double(ref r, rot);
            for (int i = 0; i < lista.Count; i++)
            {
                double[] box = { double.MaxValue, double.MaxValue, double.MaxValue, double.MinValue, double.MinValue, double.MinValue };
                lista[i].Compo.CalcolaIngombroParte(MELNOTORMath.IdentiMat(), box);
                double lato = Math.Max(box[3] - box[0], Math.Max(box[4] - box[1], box[5] - box[2]));
                double[] centro = MELNOTORMath.IdentiMat(), scala = MELNOTORMath.IdentiMat(), cella = MELNOTORMath.IdentiMat();
                for (int k = 0; k < 3; k++)
                {
                    centro[12 + k] = box[0] < box[3] ? -(box[k] + box[3 + k]) / 2 : 0;
                    scala[k * 5] = lato > 0 ? 100 / lato : 1;
                }
                cella[12] = (i - (lista.Count - 1) / 2.0) * 130;
                cella[13] = menuytrans;
                double[] m = MELNOTORMath.MultMat(MELNOTORMath.MultMat(MELNOTORMath.MultMat(centro, scala), rot), cella);
                Array.Copy(m, libreria.PLL[0][0].ChildrenBly[i].Mat, 16);
            }
            RenC.TempAssy = libreria;
            RenC.proj = MELNOTORMath.IdentiMat();
            RenC.zoom = zoomadd / 0.3 * 130 * Math.Max(Math.Max(lista.Count, 1) / (double)Math.Max(W, 1), 1.0 / Math.Max(H, 1));
            return libreria.RootCompo.ChildrenBly2;
        }

        /// <summary>
        /// The index of the component whose box, as drawn, holds the panel point (x, y); the
        /// smallest such box wins. -1 when there is none.
        /// </summary>
        int Sotto(List<ComponenteBlyR> lista, int x, int y)
        {
            int trovato = -1;
            double area = double.MaxValue;
            for (int i = 0; i < lista.Count; i++)
            {
                double[] b = { double.MaxValue, double.MaxValue, double.MaxValue, double.MinValue, double.MinValue, double.MinValue };
                lista[i].CalcolaIngombroParte(RenC.proj, b);
                double x0 = b[0] / RenC.zoom + RenC.Width / 2, x1 = b[3] / RenC.zoom + RenC.Width / 2;
                double y0 = RenC.Height / 2 - b[4] / RenC.zoom, y1 = RenC.Height / 2 - b[1] / RenC.zoom;
                if (x >= x0 && x <= x1 && y >= y0 && y <= y1 && (x1 - x0) * (y1 - y0) < area)
                {
                    trovato = i;
                    area = (x1 - x0) * (y1 - y0);
                }
            }
            return trovato;
        }

        /// <summary>
        /// Right click on the view: on a document its menu (contextMenuStrip2, for nameclicked),
        /// elsewhere the menu of the whole scene (contextMenuStrip1).
        /// </summary>
        void MenuOggetto(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || addtablebool || addmachinebool) return;
            AggiornaScena();
            List<ComponenteBlyR> compo = doclist[currentST].ConvertAll(d => d.Compo);
            nameclicked = (uint)(Sotto(compo, e.X, e.Y) + 1);
            (nameclicked > 0 ? contextMenuStrip2 : contextMenuStrip1).Show(splitContainer1.Panel2, e.Location);
        }

        public void LoadLib()
        {
            BlibLines = File.ReadAllLines(Path.Combine(DirDRARIRA, "Misc\\JalvoVoLib.txt"));
            if (BL == null) BL = new BreilsLib(this);
            else BL.AggiornaRighe(this);
        }

        /// <summary>
        /// The code of a library file or button name ("File;CODE.bly" gives CODE); the height of
        /// its H field is added to H.
        /// </summary>
        public static string FilenameToCode(string filename, ref int H)
        {
            string code = Path.GetFileNameWithoutExtension(filename.Substring(filename.LastIndexOf(';') + 1));
            double h = Utility.HFromEvmerelCode(code);
            if (h > 0) H += (int)Math.Round(h);
            return code;
        }

        /// <summary>
        /// The code without its quantity field ("M16xBODYxH70xQ2" gives "M16xBODYxH70").
        /// </summary>
        public string RemovexQ(string code)
        {
            return string.Join("x", Array.FindAll(code.Split('x'), t => !t.StartsWith("Q")));
        }

        public static EvmerelM returnCursize(int Size)
        {
            return BL.BLL.Find(m => m.Size == Size);
        }

        public void ChangeToST(uint st)
        {
            currentST = st;
            for (int i = 0; i < NumeroST; i++)
                foreach (CMeshDoc d in doclist[i])
                    if (d != null && d.Compo != null) SetVisibilityforCompo(d.Compo, i == st);
        }

        public void SetVisibilityforCompo(ComponenteBlyR compo, bool visible)
        {
            if (compo != null) compo.isVisible = visible;
        }

        public void UpdateTransParency()
        {
            foreach (CMeshDoc d in doclist[currentST])
                if (d != null && d.Compo != null) d.Compo.Translucency = transparency;
        }

        /// <summary>
        /// After the part or a stack moved: the seats are checked again, shown with their spheres
        /// when spheres is set, and the scene redrawn when render is set.
        /// </summary>
        public void AfterMove(bool spheres, bool aggiornaSedi, bool render)
        {
            foreach (Cube c in cubelist[currentST])
                foreach (ListOfHoles l in c.Out)
                    if (l.possSedi != null)
                    {
                        if (aggiornaSedi) l.possSedi.UpdatePossibleBalls();
                        if (spheres) l.possSedi.ShowAll();
                    }
            if (render) RenC.Render();
        }

        public void UpdateTools(bool ruotato, bool aggiornaBloccati, Ball B)
        {
            if (B.LoH == null || B.LoH.possSedi == null) return;
            if (aggiornaBloccati) B.LoH.possSedi.UpdateLocked();
            if (ruotato) B.LoH.possSedi.UpdatePossibleBalls();
        }

        /// <summary>
        /// The set-up has changes not yet saved: the title shows it.
        /// </summary>
        public void SaveState()
        {
            if (!Text.EndsWith("*")) Text += " *";
        }

        /// <summary>
        /// The seat of face at the point (x, y, z) of the scene, or null.
        /// </summary>
        public Ball Trova_Punto(ListOfHoles face, double x, double y, double z)
        {
            if (face == null) return null;
            double[] T = face.Mrotated16;
            double[] d = { x - T[12], y - T[13], z - T[14] };
            if (Math.Abs(d[0] * T[8] + d[1] * T[9] + d[2] * T[10]) > 0.1) return null;
            int i = face.holes.IndexOf(new Point2d(d[0] * T[0] + d[1] * T[1] + d[2] * T[2], d[0] * T[4] + d[1] * T[5] + d[2] * T[6]));
            return i < 0 ? null : face.TutteLeSedi[i];
        }

        /// <summary>
        /// The stacks best fitting height H for the seat: exact if possible, otherwise the highest
        /// below it; H becomes its height. The search starts after precedente when given.
        /// </summary>
        public Combination Find_Comb(Combination precedente, Ball ball, ref double H, EvmerelM size, bool extraStep)
        {
            Combination best = null;
            bool dopo = precedente == null;
            foreach (Combination c in size.Combs)
            {
                if (!dopo) { dopo = c == precedente; continue; }
                if (c.H > H) break;
                if (!extraStep && c.Pila[0].Contains("BODYES")) continue;
                if (ball.LoH != null && ball.LoH.parentCube != null && c.checkM12(ball.LoH.parentCube, size.Size)) continue;
                best = c;
            }
            if (best != null) H = best.H;
            return best;
        }

        /// <summary>
        /// Replaces the stack of a third-point seat with TPPila, keeping the doubleTPEXT fixed
        /// TPEXT pieces on top.
        /// </summary>
        public void CreaPilaTP(Ball b, List<PilaElement> pila, int doubleTPEXT, List<PilaElement> TPPila)
        {
            List<PilaElement> fissi = pila.FindAll(p => p.Code.Contains("TPEXT"));
            pila.Clear();
            pila.AddRange(TPPila);
            pila.AddRange(fissi.GetRange(0, Math.Min(doubleTPEXT, fissi.Count)));
            b.HPila = b.ObtainHPila();
        }

        /// <summary>
        /// Moves the part of the current set-up by ds along the normal of the face it stands on.
        /// </summary>
        public void Move_item_to_a_distance(ListOfHoles face, double ds)
        {
            double[] m = doclist[currentST][2].mview;
            double[] r = face.Mrotated;
            for (int i = 0; i < 3; i++) m[12 + i] += r[6 + i] * ds;
            face.min_distance += ds;
            if (face.possSedi != null) face.possSedi.MoveToDist(ds);
            AfterMove(SphereChecked, true, false);
        }

        /// <summary>
        /// Which axis of the part points up in set-up st: 0..5 for X+, X-, Y+, Y-, Z+, Z-, -1 when
        /// none does.
        /// </summary>
        public int FindOrientIndex(uint st)
        {
            double[] m = doclist[st][2].mview;
            for (int i = 0; i < 3; i++)
                if (Math.Abs(Math.Abs(m[2 + 4 * i]) - 1) < 1e-6) return 2 * i + (m[2 + 4 * i] < 0 ? 1 : 0);
            return -1;
        }

        /// <summary>
        /// Puts the part of the current set-up in the middle of its table, standing on it.
        /// </summary>
        public void Centra_Pezzo()
        {
            CMeshDoc pezzo = doclist[currentST][2], tavola = doclist[currentST][FaseMacchinaOn ? 3 : 0];
            double[] bp = Ingombro(pezzo), bt = Ingombro(tavola);
            double[] m = pezzo.mview;
            m[12] += (bt[0] + bt[3]) / 2 - (bp[0] + bp[3]) / 2;
            m[13] += (bt[1] + bt[4]) / 2 - (bp[1] + bp[4]) / 2;
            m[14] += bt[5] - bp[2];
        }

        static double[] Ingombro(CMeshDoc d)
        {
            double[] box = { double.MaxValue, double.MaxValue, double.MaxValue, double.MinValue, double.MinValue, double.MinValue };
            d.Compo.CalcolaIngombroParte(d.mview, box);
            return box;
        }

        public void MostraSphereChange(object sender, EventArgs e)
        {
            SphereChecked = !SphereChecked;
            AfterMove(SphereChecked, false, true);
        }

        public void SetMouseButtonsRenderC()
        {
            RenC.MouseRotateCombinationValue = MouseRotateCombinationValue;
            RenC.MousePanCombinationValue = MousePanCombinationValue;
            RenC.MouseZoomCombinationValue = MouseZoomCombinationValue;
        }

        public void Close_All()
        {
            foreach (Form f in new Form[] { bom, F2, MC, OW, ST, MBC })
                if (f != null && !f.IsDisposed) f.Close();
        }

        /// <summary>
        /// The view as drawn on the right panel.
        /// </summary>
        public Bitmap GrabScreenshot(RenderC R, Rectangle bounds)
        {
            R.Render();
            Bitmap b = new Bitmap(bounds.Width, bounds.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var data = b.LockBits(new Rectangle(0, 0, bounds.Width, bounds.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, b.PixelFormat);
            GL.ReadPixels(0, 0, bounds.Width, bounds.Height, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, data.Scan0);
            b.UnlockBits(data);
            b.RotateFlip(RotateFlipType.RotateNoneFlipY);
            return b;
        }

        /// <summary>
        /// Click of the tips, news and order buttons of the fuller configurator window (BOM
        /// forwards its order button here). The pages they would open are named nowhere in the
        /// project, so the click opens nothing.
        /// </summary>
        public void TipsButton_Click(object sender, EventArgs e)
        {
        }

        // Camera presets: the rows are the scene directions that point right, up and towards the
        // viewer (Z is up in the scene).
        public void frontToolStripMenuItem_Click(object sender, EventArgs e) { Vista(1, 0, 0, 0, 0, 1); }
        public void rearToolStripMenuItem_Click(object sender, EventArgs e) { Vista(-1, 0, 0, 0, 0, 1); }
        public void leftToolStripMenuItem_Click(object sender, EventArgs e) { Vista(0, -1, 0, 0, 0, 1); }
        public void rightToolStripMenuItem_Click(object sender, EventArgs e) { Vista(0, 1, 0, 0, 0, 1); }
        public void isometricToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Vista(Math.Sqrt(0.5), Math.Sqrt(0.5), 0, -1 / Math.Sqrt(6), 1 / Math.Sqrt(6), 2 / Math.Sqrt(6));
        }

        void Vista(double xx_, double xy, double xz, double yx, double yy_, double yz)
        {
            double[] x = { xx_, xy, xz }, y = { yx, yy_, yz }, z = new double[3];
            Utility.Inner(x, y, z);
            for (int i = 0; i < 3; i++)
            {
                proj[i * 4] = x[i]; proj[i * 4 + 1] = y[i]; proj[i * 4 + 2] = z[i]; proj[i * 4 + 3] = 0;
                proj[12 + i] = 0;
            }
            proj[15] = 1;
            Render();
        }

        // Turns the part of the current set-up by 90 degrees about a scene axis (OrientWindow).
        public void Xplusbutton_Click() { RuotaPezzo(0, 90); }
        public void Xminusbutton_Click() { RuotaPezzo(0, -90); }
        public void Yplusbutton_Click() { RuotaPezzo(1, 90); }
        public void Yminusbutton_Click() { RuotaPezzo(1, -90); }
        public void Zplusbutton_Click() { RuotaPezzo(2, 90); }
        public void Zminusbutton_Click() { RuotaPezzo(2, -90); }

        void RuotaPezzo(int asse, double gradi)
        {
            CMeshDoc pezzo = doclist[currentST][FaseMacchinaOn ? 3 : 2];
            double[] r = new double[3];
            r[asse] = gradi;
            Ruota(pezzo, r[0], r[1], r[2], true);
            Centra_Pezzo();
            AfterMove(SphereChecked, true, true);
        }

        /// <summary>
        /// Sets (or, with add, applies) the rotation of a document by xrot, yrot, zrot degrees about
        /// the scene axes, in that order; its position stays.
        /// </summary>
        void Ruota(CMeshDoc d, double xrot, double yrot, double zrot, bool add = false)
        {
            OpenTK.Matrix4d r = OpenTK.Matrix4d.CreateRotationX(xrot * Math.PI / 180) * OpenTK.Matrix4d.CreateRotationY(yrot * Math.PI / 180) * OpenTK.Matrix4d.CreateRotationZ(zrot * Math.PI / 180);
            double[] m = d.mview, n = new double[16];
            Wrlm.Trasform_Matrix4d_to_double(ref r, n);
            if (add) n = MELNOTORMath.MultMat(m, n);
            for (int i = 0; i < 12; i++) m[i] = n[i];
        }
    }
}
