/*
 * Sets up and tears down the OpenGL viewer for a loaded assembly and provides the tools around it:
 * printing, coordinate mapping, reference sets and table mode. SetPanel2 builds the GL context on
 * a window handle and then runs InitGL, so every other GL call here needs that setup done first.
 * The Assy setter is the main entry point for a new model: it clears selection, sorts, fits the
 * view, rebuilds the tree and only then disposes the previous assembly. The proj matrix, zoom and
 * diagonale fields are shared by the view mapping, table mode and the GL setup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using MileLin.Annotations;

namespace MileLin
{
    public partial class RenderC
    {
        /// <summary>
        /// Gathers the component trees of both render-model lists, removes every component not
        /// reachable from a visible model, disposes the parts the assembly collected as removed,
        /// exports what remains from the root and then closes the application. Export runs before
        /// Application.Exit, so the file is written before the message loop stops.
        /// </summary>
        public void KeepVisibleAndSaveMemory()
        {
            List<ComponenteBlyR> visibleCompos = new List<ComponenteBlyR>();
            List<ComponenteBlyR> allCompos = new List<ComponenteBlyR>();
            for (int i = 0; i < 2; i++)
            {
                foreach (ModelloBlyR model in Assy.RootCompo.RenderModels[i])
                {
                    AddCompoTree(model.CR, allCompos);
                    if (model.isVisible)
                    {
                        AddCompoTree(model.CR, visibleCompos);
                    }
                }
            }
            // Visible components are taken out of the full list, so what remains in allCompos are
            // the ones to remove.
            foreach (ComponenteBlyR compo in visibleCompos)
            {
                allCompos.Remove(compo);
            }
            foreach (ComponenteBlyR compo in allCompos)
            {
                Assy.RemoveComponent(compo.C, this, false, false);
            }
            // RemoveComponent fills Assy.RemovedParts; the list is cleared after disposal so those
            // parts are not disposed again.
            foreach (ParteBly part in Assy.RemovedParts)
            {
                part.Dispose();
            }
            Assy.RemovedParts.Clear();
            Export(Assy.RootCompo);
            Application.Exit();
        }

        private void Button_Click_Update(MesureType Mes)
        {
        }

        public bool RecordActions
        {
            get
            {
                return RecordActions_;
            }
            // Setting the same value does nothing, so a Start action is recorded only when
            // recording goes from off to on while an assembly is loaded.
            set
            {
                if (RecordActions_ == value)
                {
                    return;
                }
                RecordActions_ = value;
                if (value && Assy != null)
                {
                    // The Start action stores the current zoom, projection and all components,
                    // with the fixed values 0 and 1 as its last arguments.
                    Assy.AddAction(this, TipoAnimazione.Start, zoom, proj, AllCompoBlyR(), (List<double[]>)null, 0d, 1d);
                }
            }
        }

        /// <summary>
        /// Keeps the image in bmIm for the PrintPage handler, then prints in landscape only if the
        /// user confirms the print dialog.
        /// </summary>
        private void PrintImage(Image img)
        {
            bmIm = img;
            PrintDocument document = new PrintDocument();
            document.PrintPage += new PrintPageEventHandler(PrintPage);
            // With OriginAtMargins set, the point (0,0) in PrintPage is the top-left corner of the
            // page margin, not of the paper.
            document.OriginAtMargins = true;
            document.DefaultPageSettings.Landscape = true;
            if (new PrintDialog() { Document = document }.ShowDialog() == DialogResult.OK)
            {
                document.Print();
            }
        }

        /// <summary>
        /// Draws the stored image at a fixed 27 by 18 cm. Print graphics work in hundredths of an
        /// inch, so 27 cm becomes 27 × 39.37 ≈ 1063 units and 18 cm becomes ≈ 709 units.
        /// </summary>
        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            double cmToHundredthsOfInch = 39.37007874015748;
            e.Graphics.DrawImage(bmIm, 0f, 0f, (float)(27d * cmToHundredthsOfInch), (float)(18d * cmToHundredthsOfInch));
        }

        /// <summary>
        /// Renders once with the wallpaper switched off, grabs the panel as a bitmap and renders
        /// again with the saved wallpaper flag and colour. The grab goes to the clipboard and then
        /// to the print dialog.
        /// </summary>
        internal void Print()
        {
            float[] savedColor = new float[] { backgroundcolor[0], backgroundcolor[1], backgroundcolor[2], backgroundcolor[3] };
            bool savedWallpaper = usewallpaper;
            usewallpaper = false;
            Render();
            Bitmap screenshot = Extras.ScreenShot.GrabScreenshot(this, RenderPanel.Width, RenderPanel.Height);
            usewallpaper = savedWallpaper;
            // Only the first three saved colour entries are copied back; the fourth entry is left
            // as it is.
            for (int i = 0; i < 3; i++)
            {
                backgroundcolor[i] = savedColor[i];
            }
            Render();
            Clipboard.SetImage(screenshot);
            PrintImage(screenshot);
        }

        /// <summary>
        /// Assigns an assembly without the extra steps of Assy: labels and quotes are not cleared,
        /// no save prompt appears, no quotes are read and the previous assembly is not disposed. A
        /// null value returns right after the selection and texture state are cleared.
        /// </summary>
        public AssemblyBly Assy2
        {
            get
            {
                return Assy_;
            }
            set
            {
                ClearSelectedObjects();
                GL.Disable(EnableCap.Texture2D);
                GL.DisableClientState(ArrayCap.TextureCoordArray);
                Stopwatch watch = new Stopwatch();
                watch.Start();
                Assy_ = value;
                if (Assy_ == null)
                {
                    return;
                }
                // toSort is raised before Sort() so that the sort runs for the new assembly.
                toSort = true;
                Sort();
                long sortTime = watch.ElapsedMilliseconds;
                watch.Reset();
                watch.Start();
                if (RenderPanel_ != null)
                {
                    RenderPanel_.Cursor = Cursors.WaitCursor;
                }
                FitAll(false);
                long fitTime = watch.ElapsedMilliseconds;
                watch.Reset();
                watch.Start();
                CompilaTreeView();
                long treeTime = watch.ElapsedMilliseconds;
                watch.Reset();
                watch.Start();
                if (LS != null)
                {
                    LS.UpdateLiveSectionPlane(true);
                }
                Macro.Log("Time to Assign=" + sortTime + "     " + fitTime + "     " + treeTime);
                if (RenderPanel_ != null)
                {
                    RenderPanel_.Cursor = Cursors.Default;
                }
                if (F != null)
                {
                    // The title reads the first part of the first part list, so the assembly must
                    // have at least one part by this point.
                    F.Text = "Bly 3D Viewer - " + Assembly.GetExecutingAssembly().GetName().Version + "   " + Path.GetFileNameWithoutExtension(Assy.PLL[0][0].partName) + (ParserBly.LowerMemory ? "   Memory Saver" : "");
                }
            }
        }

        /// <summary>
        /// Builds a one-part assembly named "Alfabeto Arial", fills that part with one glyph table
        /// per character and loads it through the Assy setter. That setter also disposes any
        /// assembly shown before.
        /// </summary>
        private void AddNewAssyAlphabet()
        {
            AssemblyBly alphabetAssy = new AssemblyBly("Alfabeto Arial");
            alphabetAssy.PLL = new List<List<ParteBly>>();
            alphabetAssy.PLL.Add(new List<ParteBly>());
            ParteBly part = new ParteBly();
            alphabetAssy.PLL[0].Add(part);
            alphabetAssy.SetDisplayPart(alphabetAssy.PLL[0][0]);
            AddAlphabet("Arial", part);
            Assy = alphabetAssy;
        }

        /// <summary>
        /// Each character of the fixed string becomes its own table on the part, so the part can
        /// look up a glyph by the character itself.
        /// </summary>
        private void AddAlphabet(string Font, ParteBly P)
        {
            string letters = "QWERTYUIOPASDFGHJKLZXCVBNMqwertyuiopasdfghjklzxcvbnmèéòçàùì°§#@<>,;.:-_\\1234567890'|!\"£$%&/()[]{}=?^€";
            for (int i = 0; i < letters.Length; i++)
            {
                AddLetter(letters[i], Font, P);
            }
        }

        /// <summary>
        /// Converts one character to edges at size 10 and wraps them in a single curve. The curve
        /// list is stored on the part under the character as a string key, for example "A".
        /// </summary>
        private void AddLetter(char Letter, string font, ParteBly P)
        {
            string letterText = Letter.ToString();
            Testi texts = new Testi();
            List<EdgeBly> edges = texts.CreaTesto(letterText, null, font, 10f);
            CurveParteBly curve = new CurveParteBly(new float[] { 0f, 0f, 0f, 1f });
            curve.Curve = edges;
            List<CurveParteBly> curves = new List<CurveParteBly>();
            curves.Add(curve);
            P.AddTable(letterText, curves);
        }

        /// <summary>
        /// Creates the label form again only when it is missing or disposed, so repeated calls
        /// reuse one window. A newly shown form is placed against the left edge of QTForm when
        /// QTForm is visible; an already visible form is only brought to front.
        /// </summary>
        public void ShowLabelForm(Form Owner)
        {
            if (LabelFormPanel == null || LabelFormPanel.IsDisposed)
            {
                LabelFormPanel = new LabelForm(this);
                LabelFormPanel.Owner = Owner;
            }
            if (!LabelFormPanel.Visible)
            {
                LabelFormPanel.Show();
                if (QTForm != null && QTForm.Visible)
                {
                    LabelFormPanel.Location = new Point(QTForm.Location.X - LabelFormPanel.Size.Width, QTForm.Location.Y);
                }
            }
            else
            {
                LabelFormPanel.BringToFront();
            }
        }

        /// <summary>
        /// The first call creates the box form and shows it owned by RenderPanel. Later calls reuse
        /// that form, passing in the new selection flag and updating it.
        /// </summary>
        public void ShowBoundingBox(bool onlyselectedcompos)
        {
            if (Box_Panel == null)
            {
                Box_Panel = new BoxForm(this, onlyselectedcompos);
                Box_Panel.Show(RenderPanel);
                return;
            }
            Box_Panel.UpdateSelectedCompos(onlyselectedcompos);
            Box_Panel.UpdateB();
        }

        public AssemblyBly Assy
        {
            get
            {
                return Assy_;
            }
            set
            {
                // previousAssy is kept so that it can be disposed only after the new assembly is
                // fully set up.
                AssemblyBly previousAssy = null;
                ClearSelectedObjects();
                LabelsToShow.Clear();
                QuotesToShow.Clear();
                GL.Disable(EnableCap.Texture2D);
                GL.DisableClientState(ArrayCap.TextureCoordArray);
                Stopwatch watch = new Stopwatch();
                watch.Start();
                if (Assy != null)
                {
                    // Clearing the assembly asks about unsaved changes first; if the user cancels,
                    // the old assembly stays, but selection, labels and quotes have already been
                    // cleared above.
                    if (value == null && CheckSavedStatus() == DialogResult.Cancel)
                    {
                        return;
                    }
                    // Assigning the same assembly again leaves previousAssy null, so the object in
                    // use is never disposed.
                    previousAssy = ReferenceEquals(value, Assy) ? null : Assy;
                }
                Assy_ = null;
                Assy_ = value;
                if (Assy_ == null)
                {
                    return;
                }
                if (Assy.RootCompo != null && Assy.RootCompo.Part.stringhe != null)
                {
                    // Quotes are read from the last string stored on the root part, split into
                    // lines at each carriage return.
                    Quote_Form.LeggiQuote(this, Assy.RootCompo.Part.stringhe[Assy.RootCompo.Part.stringhe.Count - 1].Split(new char[] { '\r' }));
                }
                toSort = true;
                Sort();
                long sortTime = watch.ElapsedMilliseconds;
                watch.Reset();
                watch.Start();
                if (RenderPanel_ != null)
                {
                    RenderPanel_.Cursor = Cursors.WaitCursor;
                }
                FitAll(false);
                long fitTime = watch.ElapsedMilliseconds;
                watch.Reset();
                watch.Start();
                CompilaTreeView();
                long treeTime = watch.ElapsedMilliseconds;
                watch.Reset();
                watch.Start();
                if (LS != null)
                {
                    LS.UpdateLiveSectionPlane(true);
                }
                Macro.Log("Time to Assign=" + sortTime + "     " + fitTime + "     " + treeTime);
                if (RenderPanel_ != null)
                {
                    RenderPanel_.Cursor = Cursors.Default;
                }
                // Disposal comes last, after sorting, fitting and the tree rebuild have all moved
                // to the new assembly. On a null value the method returned earlier, so this step
                // does not run for null.
                if (previousAssy != null)
                {
                    previousAssy.Dispose();
                }
                if (F != null)
                {
                    F.Text = "Bly 3D Viewer - " + Assembly.GetExecutingAssembly().GetName().Version + "   " + Path.GetFileNameWithoutExtension(Assy.PLL[0][0].partName) + (ParserBly.LowerMemory ? "   (Memory Saver)" : "");
                }
            }
        }

        /// <summary>
        /// The integer is cast straight to GL clear bits, so callers pass the combined
        /// ClearBufferMask flags as an int.
        /// </summary>
        public void ClearBuffer(int b)
        {
            GL.Clear((ClearBufferMask)b);
        }

        /// <summary>
        /// Maps a model point to panel coordinates: transform by proj, divide by zoom, move the
        /// origin to the panel centre and scale depth by diagonale. Example: zoom 2, a transformed
        /// point (100, 50, 3000) and an 800×600 panel give (450, 325, 0.1).
        /// </summary>
        public void Map3DToRenderPanel(double[] point, double[] XYZ)
        {
            MELNOTORMath.TransformPoint(point, proj, XYZ);
            MELNOTORMath.Vec3Scale(XYZ, 1d / zoom, XYZ);
            XYZ[0] += Width / 2;
            XYZ[1] += Height / 2;
            XYZ[2] /= diagonale;
        }

        /// <summary>
        /// Goes from panel coordinates back to model space by undoing the centre offset and the
        /// zoom, then applying the inverse of proj. With the numbers above, (450, 325) at zoom 2
        /// gives back x = 100 and y = 50 before the inverse transform. Depth is only multiplied by
        /// diagonale.
        /// </summary>
        public void MapRenderPanelTo3D(int x, int y, float z, double[] point3D)
        {
            double[] inverseProj = new double[16];
            double[] screenPoint = new double[3];
            // The y line is written as -(H/2 - y), which equals (y - H/2) × zoom. It keeps the
            // same sign as the forward mapping, which adds H/2.
            screenPoint[0] = (x - Width / 2) * zoom;
            screenPoint[1] = -(Height / 2 - y) * zoom;
            screenPoint[2] = z * diagonale;
            MELNOTORMath.invertMatrix(proj, inverseProj);
            MELNOTORMath.TransformPoint(screenPoint, inverseProj, point3D);
        }

        /// <summary>
        /// Creates LS only when opening and none exists; when closing, its SF window is closed
        /// first, then LS is disposed and set to null. Any other call changes nothing, but the
        /// scene is always rendered again.
        /// </summary>
        public void ShowHideLS(bool Open)
        {
            if (LS == null && Open)
            {
                LS = new LiveSectioning(this);
            }
            else if (LS != null && !Open)
            {
                if (LS.SF.Visible)
                {
                    LS.SF.Close();
                }
                LS.Dispose();
                LS = null;
            }
            Render();
        }

        public TavoleBly ActiveTable
        {
            get
            {
                return ActiveTable_;
            }
            // Entering table mode from normal view saves a copy of proj and zoom, then switches to
            // an identity projection. Leaving restores those copies and resizes the scene. Moving
            // from one table to another keeps the view saved on first entry.
            set
            {
                if (value == null && ActiveTable_ != null)
                {
                    proj = (double[])oldProj.Clone();
                    zoom = oldZoom;
                    ReSizeGLScene(Width, Height, false);
                }
                else if (value != null && ActiveTable_ == null)
                {
                    oldProj = (double[])proj.Clone();
                    proj = MELNOTORMath.IdentiMat();
                    oldZoom = zoom;
                }
                ActiveTable_ = value;
                // Table mode turns off the normal array and refits the view; normal view turns it
                // back on.
                if (value != null)
                {
                    GL.DisableClientState(ArrayCap.NormalArray);
                    FitAll(false);
                    Render();
                    return;
                }
                GL.EnableClientState(ArrayCap.NormalArray);
            }
        }

        /// <summary>
        /// Each call opens a new info window owned by RenderPanel; earlier windows are not reused.
        /// </summary>
        public void WriteInfo(string S)
        {
            InfoWindow infoWindow = new InfoWindow();
            infoWindow.Append(S);
            infoWindow.Show(RenderPanel);
        }

        /// <summary>
        /// Loads the attribute filter from FiltroAttributi.txt beside the executable, one trimmed
        /// entry per non-blank line. A missing file leaves AttributiFiltro unchanged. Any exception
        /// is swallowed, which can leave a partly filled list.
        /// </summary>
        private void LeggiFiltroAttributi()
        {
            try
            {
                string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string filterFile = Path.Combine(directory, "FiltroAttributi.txt");
                if (!File.Exists(filterFile))
                {
                    return;
                }
                AttributiFiltro = new List<string>();
                string[] lines = File.ReadAllLines(filterFile);
                foreach (string line in lines)
                {
                    if (line.Trim().Length > 0)
                    {
                        AttributiFiltro.Add(line.Trim());
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public bool ShowMenuToolBar = true;
        public bool selectFace = true;
        public bool selectEdge = true;
        private SelectionType SelectionT_ = SelectionType.ComponentSelection;
        public bool showSelectionBehind = true;
        public BoxSelectionType BoxSelectionMode = BoxSelectionType.Internal;
        private Timer SBTimer2 = new Timer();
        public List<BlyDisplayO> SelectedObjects = new List<BlyDisplayO>();
        public List<FacciaBlyR> FilteredFaces = new List<FacciaBlyR>();
        public List<ColoreBly> SelectedColors = new List<ColoreBly>();
        public bool inEditMode = true;
        public List<Control> CList = new List<Control>();
        private bool shown = true;
        /// <summary>
        /// Depth scale for the panel mapping: model depth is divided by it in Map3DToRenderPanel
        /// and screen depth is multiplied by it in MapRenderPanelTo3D.
        /// </summary>
        private float diagonale = 15000f;
        private FormBorderStyle FormBorderStyle = FormBorderStyle.FixedDialog;
        public bool zoomwheelS = true;
        private Stopwatch RectTimer = new Stopwatch();
        private Point StartPt = default(Point);
        private Point LastPt = default(Point);
        public TransformMode TransformCROnly = TransformMode.OverridePropagate;
        internal List<BlySmallBase> BlySmallChildren = new List<BlySmallBase>();
        public double Mouse3DDivisor = 5d;
        public bool invertCTRL = true;
        /// <summary>
        /// Zoom saved when table mode starts, restored when it ends.
        /// </summary>
        private double oldZoom = 1d;
        public bool toSort = true;
        public double alpha = 0.699999988079071;
        public double zoom = 1d;
        public double sensivity = 0.30000001192092896;
        public double zoomFactor = 0.30000001192092896;
        public MouseButtons MousePanCombination = MouseButtons.Right | MouseButtons.Middle;
        public MouseButtons MouseZoomCombination = MouseButtons.Left | MouseButtons.Middle;
        public MouseButtons MouseRotateCombination = MouseButtons.Middle;
        public int MousePanCombinationValue = 2;
        public int MouseRotateCombinationValue = 1;
        public int MouseZoomCombinationValue = 2;
        /// <summary>
        /// 4×4 view transform stored as 16 doubles; InitGL resets it to identity, and table mode
        /// swaps it with oldProj.
        /// </summary>
        public double[] proj = new double[16];
        public List<ComponenteBlyR> ToShowBox = new List<ComponenteBlyR>();
        public List<BTQuotes> QuotesToShow = new List<BTQuotes>();
        public List<BTLabels> LabelsToShow = new List<BTLabels>();
        public List<LabelCompoR> ComposLabel = new List<LabelCompoR>();
        public bool RenderSysRif = true;
        public bool enableSelectionWindow = true;
        public float[] diffuseLight = new float[] { 0.7f, 0.7f, 0.7f, 1f };
        /// <summary>
        /// Four entries passed to GL.ClearColor in InitGL; Print restores only the first three.
        /// </summary>
        public float[] backgroundcolor = new float[] { 1f, 1f, 1f, 0.7f };
        public bool usewallpaper = true;
        public bool showEdges = true;
        public double[] Rot_Point = new double[3];
        public bool showHandle = true;
        public bool AlwaysRenderLoop = true;
        public float depthZ = -2000f;
        public double fovy = 31d;
        public double nearZ = 75d;
        public double farZ = 19426d;
        public double screenZ = 797d;
        public double IOD = 11d;
        private double[] LookAtRight = new double[9];
        private double[] LookAtLeft = new double[9];
        private double[] FrustumRight = new double[6];
        private double[] FrustumLeft = new double[6];
        /// <summary>
        /// Shared comparison delegate built once from SortFaces, so face sorting does not create a
        /// new delegate each time.
        /// </summary>
        internal Comparison<FacciaBlyR> SF = new Comparison<FacciaBlyR>(SortFaces);

        /// <summary>
        /// Settings are loaded before anything else, so values they set, such as colours and
        /// lights, are in place before the GL setup reads them.
        /// </summary>
        public RenderC()
        {
            Settaggi.Settaggi.GetSettings(this);
            LeggiFiltroAttributi();
        }

        /// <summary>
        /// Same as the default constructor, then builds the GL context on the given window handle.
        /// </summary>
        public RenderC(IntPtr Handle)
        {
            Settaggi.Settaggi.GetSettings(this);
            LeggiFiltroAttributi();
            SetPanel2(Handle);
        }

        /// <summary>
        /// Replaces the background bitmap with a newly loaded texture; backGround must already
        /// exist, which SetPanel2 ensures.
        /// </summary>
        public void SetBackTexture(Bitmap B)
        {
            BmpBly texture = new BmpBly(B);
            texture.LoadTexture(true);
            backGround.bmp = texture;
        }

        /// <summary>
        /// Collects reference-set names from the parts of the selected components and reports the
        /// shared active set. Active stays null with no selection and becomes "" when the selected
        /// components differ. Refsets must be non-null; names are appended without duplicates, so
        /// "&amp;RefSet=Body" adds "Body" once.
        /// </summary>
        public void PupulateRefsetForSelectedCompos(ref List<string> Refsets, out string Active)
        {
            Active = null;
            if (SelectedComponents == null || SelectedComponents.Count == 0)
            {
                return;
            }
            string refSetPrefix = "&RefSet=";
            int prefixLength = refSetPrefix.Length;
            Active = SelectedComponents[0].refSet;
            foreach (ComponenteBlyR compo in SelectedComponents)
            {
                if (compo.refSet != Active)
                {
                    Active = "";
                }
                if (compo.C.Part.stringhe != null)
                {
                    foreach (string entry in compo.C.Part.stringhe)
                    {
                        if (entry.StartsWith(refSetPrefix) && !Refsets.Contains(entry.Substring(prefixLength)))
                        {
                            Refsets.Add(entry.Substring(prefixLength));
                        }
                    }
                }
            }
        }

        public void SetReferenceSet(string Refset)
        {
            // The name "Entire Set" is stored as null on each component; any other name is stored
            // as it is.
            bool entireSet = Refset == "Entire Set";
            foreach (ComponenteBlyR compo in SelectedComponents)
            {
                if (entireSet)
                {
                    compo.refSet = null;
                }
                else
                {
                    compo.refSet = Refset;
                }
            }
            // The root component's Ftrans is cleared before the render that shows the new
            // reference sets.
            Assy.RootCompo.Ftrans = null;
            Render();
        }

        public void SetPanel2(IntPtr Handle)
        {
            Owner = Handle;
            Hndl = new Handles(this);
            wi = null;
            // Under Mono on X11 the window is an X11 one, on the display, screen and root window
            // of Mono's WinForms driver.
            Type x11 = Environment.OSVersion.Platform == PlatformID.Unix ? Type.GetType("System.Windows.Forms.XplatUIX11, System.Windows.Forms") : null;
            Func<string, object> x = n => x11.GetField(n, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            wi = x11 == null ? OpenTK.Platform.Utilities.CreateWindowsWindowInfo(Handle)
                : OpenTK.Platform.Utilities.CreateX11WindowInfo((IntPtr)x("DisplayHandle"), (int)x("ScreenNo"), Handle, (IntPtr)x("RootWindow"), IntPtr.Zero);
            // Requests 32-bit colour, a 24-bit depth buffer, an 8-bit stencil buffer, 4 samples,
            // no accumulation buffer, two buffers and no stereo.
            OpenGLPanel = new GraphicsContext(new GraphicsMode(new ColorFormat(32), 24, 8, 4, ColorFormat.Empty, 2, false), wi);
            // The context is made current before LoadAll and InitGL because the GL calls that
            // follow act on the current context.
            OpenGLPanel.MakeCurrent(wi);
            OpenGLPanel.LoadAll();
            OpenGLPanel.ErrorChecking = true;
            InitGL();
            // These limits are only read to be logged; nothing else here uses them.
            int[] limits = new int[7];
            GL.GetInteger(GetPName.MaxColorAttachments, out limits[0]);
            GL.GetInteger(GetPName.AuxBuffers, out limits[1]);
            GL.GetInteger(GetPName.MaxDrawBuffers, out limits[2]);
            GL.GetInteger(GetPName.Stereo, out limits[3]);
            GL.GetInteger(GetPName.Samples, out limits[4]);
            GL.GetInteger(GetPName.Doublebuffer, out limits[5]);
            GL.GetInteger(GetPName.StencilBits, out limits[6]);
            Macro.Log("max. ColorBuffers: " + limits[0] + " max. AuxBuffers: " + limits[1] + " max. DrawBuffers: " + limits[2] + "\r\nStereo: " + limits[3] + " Samples: " + limits[4] + " DoubleBuffer: " + limits[5] + " StencilBits: " + limits[6]);
            texturepath = Assembly.GetExecutingAssembly().Location;
            texturepath = Path.GetDirectoryName(texturepath);
            BmpBly backBitmap = new BmpBly(Properties.Resources.Sfondo2);
            backBitmap.LoadTexture(true);
            backGround = new TextureBly(null, null, 0f, 1f, 1f, new double[3], null);
            backGround.bmp = backBitmap;
            backGroundlogo = new TextureBly(null, null, 0f, 1f, 1f, new double[3], null);
            backGroundlogo.bmp = new BmpBly(Properties.Resources.BLY);
            backGroundlogo.bmp.LoadTexture(true);
            // One-second timer for a held middle button; its Tick sets the rotation point.
            MiddlePressedTimer = new Timer();
            MiddlePressedTimer.Interval = 1000;
            MiddlePressedTimer.Tick += new EventHandler(MiddlePressedTimerTick);
            blendCursor = new Cursor(new MemoryStream(Properties.Resources.blendcursor));
            moveCursor = new Cursor(new MemoryStream(Properties.Resources.move));
            zoomCursor = new Cursor(new MemoryStream(Properties.Resources.zoom));
            rotCursor = new Cursor(new MemoryStream(Properties.Resources.rot));
            zoomSelCursor = new Cursor(new MemoryStream(Properties.Resources.zoomSelCur));
        }

        /// <summary>
        /// After the middle button has been held for the timer interval, sets the rotation point
        /// under the mouse. LastSelectedObject is put back afterwards, so the earlier selection is
        /// kept. A non-zero rotation point turns on rotation around the cursor. The timer is then
        /// disabled, so it fires once each time it is started.
        /// </summary>
        private void MiddlePressedTimerTick(object sender, EventArgs e)
        {
            BlyDisplayO lastSelected = LastSelectedObject;
            SetRotPointOnMouse();
            if (lastSelected != null)
            {
                LastSelectedObject = lastSelected;
                Render();
            }
            if (Rot_Point[0] != 0d || Rot_Point[1] != 0d || Rot_Point[2] != 0d)
            {
                rotationaroundcursor = true;
            }
            MiddlePressedTimer.Enabled = false;
        }

        /// <summary>
        /// Saves settings, then clears the assembly through Assy. If the user cancels the save
        /// prompt, Assy stays set and false is returned with working reset. Otherwise the GL data
        /// references are released and true is returned, even if an exception was swallowed on the
        /// way.
        /// </summary>
        public bool Dispose()
        {
            Settaggi.Settaggi.SaveSettings(this);
            try
            {
                working = true;
                Assy = null;
                if (Assy != null)
                {
                    working = false;
                    return false;
                }
                texturepath = null;
                GLSupportedExtensions = null;
                if (spaceball != null)
                {
                    spaceball = null;
                }
                proj = null;
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Logs the driver strings and sets fixed GL state: smoothing, two spot lights, two-sided
        /// lighting, material values, alpha blending, depth testing and vertex/normal arrays.
        /// Always returns true.
        /// </summary>
        private bool InitGL()
        {
            Version = GL.GetString(StringName.Version);
            Vendor = GL.GetString(StringName.Vendor);
            Renderer = GL.GetString(StringName.Renderer);
            Macro.Log("Version=" + Version + "  Vendor=" + Vendor + "  Renderer=" + Renderer);
            GLSupportedExtensions = GL.GetString(StringName.Extensions).Split(new char[] { ' ' });
            // Reading the error flag clears any error left by the calls above, so later checks
            // start clean.
            GL.GetError();
            GL.ShadeModel(ShadingModel.Smooth);
            GL.Hint(HintTarget.LineSmoothHint, HintMode.Nicest);
            GL.Hint(HintTarget.PolygonSmoothHint, HintMode.Nicest);
            GL.Enable(EnableCap.PolygonSmooth);
            GL.Enable(EnableCap.LineSmooth);
            GL.LineWidth(2f);
            GL.Enable(EnableCap.Light0);
            GL.Enable(EnableCap.Light1);
            GL.Enable(EnableCap.Lighting);
            float[] ambientLight = new float[] { 0f, 0f, 0f, 1f };
            float[] specularLight = new float[] { 0.3f, 0.3f, 0.3f, 1f };
            // The two lights sit at opposite x positions, ±15000, at the same height and depth,
            // each aimed back toward the origin with a 20 degree spot cone.
            float[] light0Position = new float[] { -15000f, 15000f, 15000f, 1f };
            float[] light1Position = new float[] { 15000f, 15000f, 15000f, 1f };
            float[] light0Direction = new float[] { 1f, -1f, -1f, 1f };
            float[] light1Direction = new float[] { -1f, -1f, -1f, 1f };
            float[] spotCutoff = new float[] { 20f };
            GL.Light(LightName.Light0, LightParameter.Ambient, ambientLight);
            GL.Light(LightName.Light0, LightParameter.Diffuse, diffuseLight);
            GL.Light(LightName.Light0, LightParameter.Specular, specularLight);
            GL.Light(LightName.Light0, LightParameter.Position, light0Position);
            GL.Light(LightName.Light0, LightParameter.SpotDirection, light0Direction);
            GL.Light(LightName.Light0, LightParameter.SpotCutoff, spotCutoff);
            GL.Light(LightName.Light1, LightParameter.Ambient, ambientLight);
            GL.Light(LightName.Light1, LightParameter.Diffuse, diffuseLight);
            GL.Light(LightName.Light1, LightParameter.Specular, specularLight);
            GL.Light(LightName.Light1, LightParameter.Position, light1Position);
            GL.Light(LightName.Light1, LightParameter.SpotDirection, light1Direction);
            GL.Light(LightName.Light1, LightParameter.SpotCutoff, spotCutoff);
            GL.LightModel(LightModelParameter.LightModelTwoSide, new float[] { 1f, 1f, 1f, 1f });
            GL.ClearColor(backgroundcolor[0], backgroundcolor[1], backgroundcolor[2], backgroundcolor[3]);
            GL.ClearDepth(1d);
            float[] materialSpecular = new float[] { 0.8f, 0.8f, 0.8f, 1f };
            float[] materialEmission = new float[] { 0f, 0f, 0f, 1f };
            GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Specular, materialSpecular);
            GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Emission, materialEmission);
            float[] materialShininess = new float[] { 20f };
            GL.Material(MaterialFace.FrontAndBack, MaterialParameter.Shininess, materialShininess);
            GL.ColorMaterial(MaterialFace.FrontAndBack, ColorMaterialParameter.AmbientAndDiffuse);
            GL.Enable(EnableCap.ColorMaterial);
            GL.Enable(EnableCap.Blend);
            // Standard alpha blending: source × alpha + destination × (1 − alpha).
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            GL.Enable(EnableCap.DepthTest);
            // Lequal lets a fragment at exactly the stored depth pass, so items drawn again at the
            // same depth still show.
            GL.DepthFunc(DepthFunction.Lequal);
            MELNOTORMath.IdentiMat(proj);
            GL.EnableClientState(ArrayCap.VertexArray);
            GL.EnableClientState(ArrayCap.NormalArray);
            GL.Disable(EnableCap.Dither);
            return true;
        }

        /// <summary>
        /// When enabled, back faces are culled; when disabled, both sides are drawn.
        /// </summary>
        public void SetCull(bool cullEnable)
        {
            if (cullEnable)
            {
                GL.Enable(EnableCap.CullFace);
                GL.CullFace(CullFaceMode.Back);
                return;
            }
            GL.Disable(EnableCap.CullFace);
        }
    }
}
