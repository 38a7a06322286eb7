using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MileLin;
using OpenTK.Graphics.OpenGL;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Bly viewer's own tools on an opened model, through the window as Program.Main builds it
    /// (BlyFormL2 + RenderC on its panel + the component tree): view, picking and selection, the
    /// selection toolbar, the context menu, undo/redo, save and reopen, and the commands another
    /// program sends. The model is the shipped assy3.bly: two placed instances of a 10x6x4 box,
    /// the second turned and set at x = 20. Mouse and key events reach the panel as the window
    /// delivers them (its On... methods).
    /// </summary>
    public class ViewerToolsTests : IDisposable
    {
        readonly string Dir = Path.Combine(Path.GetTempPath(), "viewertools-" + Guid.NewGuid().ToString("N"));
        readonly BlyFormL2 W;
        readonly RenderC R;

        public ViewerToolsTests()
        {
            Directory.CreateDirectory(Dir);
            W = new BlyFormL2();
            R = new RenderC(W.RenderPanel.Handle);
            W.R = R;
            R.F = W;
            R.RenderPanel2 = W.RenderPanel;
            R.treeView1 = W.treeView1;
            // No save prompt when the window closes (it would be modal).
            R.CheckSaveDelegate = () => DialogResult.No;
            W.Show();
            Application.DoEvents();
            string copia = Path.Combine(Dir, "assy3.bly");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "viewer", "assy3.bly"), copia);
            W.OpenFile(copia);
            Application.DoEvents();
        }

        public void Dispose()
        {
            // The tool windows are closed, and their closing handled, before the viewer's own.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != W).ToList()) f.Close();
            Application.DoEvents();
            W.Close();
            Application.DoEvents();
            Directory.Delete(Dir, true);
        }

        List<ComponenteBlyR> Cubi { get { return R.Assy.RootCompo.ChildrenBly2; } }

        // Panel pixel of a model point, as SelectObject maps it back (y down).
        Point Schermo(double[] p)
        {
            double[] q = MELNOTORMath.TransformPoint(p, R.proj);
            return new Point((int)Math.Round(R.Width / 2 + q[0] / R.zoom), (int)Math.Round(R.Height / 2 - q[1] / R.zoom));
        }

        Point Centro(ComponenteBlyR CR)
        {
            return Schermo(MELNOTORMath.TransformPoint(new double[] { 5, 3, 2 }, CR.Mat));
        }

        void Mouse(string evento, MouseButtons b, Point p, int delta = 0)
        {
            typeof(Control).GetMethod(evento, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(W.RenderPanel, new object[] { new MouseEventArgs(b, 1, p.X, p.Y, delta) });
        }

        void Tasto(Keys k)
        {
            typeof(Control).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(W.RenderPanel, new object[] { new KeyEventArgs(k) });
        }

        ToolStripItem Voce(ToolStripItemCollection items, string nome)
        {
            return items.Cast<ToolStripItem>().First(i => i.Name == nome);
        }

        ToolStripMenuItem Menu(string nome)
        {
            return (ToolStripMenuItem)Voce(W.contextMenuStrip1.Items, nome);
        }

        static IEnumerable<Control> Tutti(Control C)
        {
            return C.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Tutti(c)));
        }

        // The selection toolbar, shown at once as a click on the model shows it.
        void MostraBarra()
        {
            typeof(BlyFormL1).GetMethod("ShowToolBar", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(W, new object[] { 0, false });
        }

        ToolStrip Barra { get { return W.Controls.OfType<ToolStrip>().First(t => t.Name == "MenuSelectionBar"); } }

        void Clicca(Point p)
        {
            Mouse("OnMouseDown", MouseButtons.Left, p);
            R.MouseClick(p, MouseButtons.Left);
        }

        static IEnumerable<FacciaBlyR> Facce(ComponenteBlyR CR)
        {
            return CR.RenderModels.SelectMany(l => l).SelectMany(m => m.FRLPieni.Concat(m.FRLTrans));
        }

        [Fact]
        public void FitPanRotateAndWheelMoveTheView()
        {
            // Fit: the middle of the model's box sits in the middle of the panel and the box fills
            // it along one side (assy3 seen from the top spans x 0..20, y 0..10).
            R.FitAll(false);
            double[] c = MELNOTORMath.TransformPoint(new double[] { 10, 5, 2 }, R.proj);
            Assert.Equal(0, c[0], 6);
            Assert.Equal(0, c[1], 6);
            Assert.Equal(Math.Max(20.0 / R.Width, 10.0 / R.Height), R.zoom, 6);
            // Pan button, then a left drag of 40 px right and 10 px down moves the model with it.
            R.Button_Click_Update(true, false, false, false);
            Point a = Centro(Cubi[0]);
            R.MoveMouse(new Point(100, 100), MouseButtons.None);
            R.MoveMouse(new Point(140, 110), MouseButtons.Left);
            Assert.Equal(new Point(a.X + 40, a.Y + 10), Centro(Cubi[0]));
            // The wheel zooms about the cursor: the point under it stays there.
            R.Button_Click_Update_Reset();
            double z = R.zoom;
            Mouse("OnMouseWheel", MouseButtons.None, a, 120);
            Assert.NotEqual(z, R.zoom);
            a = Centro(Cubi[0]);
            z = R.zoom;
            R.zoomWheel(a, -120);
            Assert.True(R.zoom < z);
            Assert.InRange(Math.Abs(Centro(Cubi[0]).X - a.X) + Math.Abs(Centro(Cubi[0]).Y - a.Y), 0, 2);
            // Zoom button, then a left drag 30 px upwards zooms out by zoomFactor % a pixel.
            R.Button_Click_Update(false, true, false, false);
            z = R.zoom;
            R.MoveMouse(new Point(150, 150), MouseButtons.None);
            R.MoveMouse(new Point(150, 120), MouseButtons.Left);
            Assert.Equal(z * (1 + 30 * R.zoomFactor / 100), R.zoom, 6);
            R.Button_Click_Update_Reset();
            // Middle drag turns the view; F8 turns it back to the nearest view along the axes.
            R.MoveMouse(new Point(200, 200), MouseButtons.None);
            R.MoveMouse(new Point(230, 215), MouseButtons.Middle);
            R.Render();
            Assert.NotEqual(1, R.proj[0], 3);
            Tasto(Keys.F8);
            Assert.Equal(new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 }, new[] { 0, 1, 2, 4, 5, 6, 8, 9, 10 }.Select(i => Math.Round(R.proj[i], 6)));
        }

        [Fact]
        public void ZoomWindowFramesTheDraggedBox()
        {
            // Zoom Window from the context menu, then a drag round the first box: the box's middle
            // comes to the middle of the panel and the box fills the panel along one side.
            Menu("zoomWindowToolStripMenuItem").PerformClick();
            Point a = Schermo(new double[] { 0, 0, 4 }), b = Schermo(new double[] { 10, 6, 4 });
            Mouse("OnMouseDown", MouseButtons.Left, a);
            Mouse("OnMouseMove", MouseButtons.Left, b);
            Mouse("OnMouseUp", MouseButtons.Left, b);
            double[] c = MELNOTORMath.TransformPoint(new double[] { 5, 3, 4 }, R.proj);
            Assert.InRange(Math.Abs(c[0] / R.zoom) + Math.Abs(c[1] / R.zoom), 0, 2);
            Assert.InRange(R.zoom / Math.Max(10.0 / R.Width, 6.0 / R.Height), 0.98, 1.02);
            // The rectangle drawn during the drag switched depth testing off; frames after it
            // have it again.
            R.Render();
            Assert.True(GL.IsEnabled(EnableCap.DepthTest));
        }

        [Fact]
        public void StandardViewsLookAlongTheAxes()
        {
            // Each view sets the rows of proj (screen x, y and depth in model axes) and fits.
            var viste = new Dictionary<string, double[]>
            {
                { "TopViewButton", new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 } },
                { "FrontViewButton", new double[] { 1, 0, 0, 0, 0, -1, 0, 1, 0 } },
                { "RearViewButton", new double[] { -1, 0, 0, 0, 0, 1, 0, 1, 0 } },
                { "BottomViewButton", new double[] { -1, 0, 0, 0, 1, 0, 0, 0, -1 } },
                { "LeftViewButton", new double[] { 0, 0, -1, -1, 0, 0, 0, 1, 0 } },
                { "RightViewButton", new double[] { 0, 0, 1, 1, 0, 0, 0, 1, 0 } },
            };
            ToolStripItemCollection orient = Menu("orientViewToolStripMenuItem").DropDownItems;
            byte[] alto = Pixel(Centro(Cubi[0]));
            foreach (var v in viste)
            {
                Voce(orient, v.Key).PerformClick();
                Assert.Equal(v.Value, new[] { 0, 1, 2, 4, 5, 6, 8, 9, 10 }.Select(i => Math.Round(R.proj[i], 6)));
                // Fitted: the model's middle is in the middle of the panel.
                double[] box = { double.MaxValue, double.MaxValue, double.MaxValue, double.MinValue, double.MinValue, double.MinValue };
                R.Assy.RootCompo.CalcolaIngombroParte(R.proj, box);
                Assert.InRange(Math.Abs(box[0] + box[3]) + Math.Abs(box[1] + box[4]), 0, 1e-6);
            }
            // Isometric looks down the diagonal: model x, y and z all lean the same way into the
            // screen.
            Voce(orient, "IsometicViewButton").PerformClick();
            Assert.Equal(new[] { 0.5774, -0.5774, 0.5773 }, new[] { 2, 6, 10 }.Select(i => Math.Round(R.proj[i], 4)));
            // Back on top the box is lit as at the start: the lights stay with the viewer.
            Voce(orient, "TopViewButton").PerformClick();
            Assert.Equal(alto, Pixel(Centro(Cubi[0])));
        }

        // Colour of a panel pixel in the frame just drawn (Mesa keeps it in the back buffer).
        byte[] Pixel(Point p)
        {
            R.Render();
            byte[] px = new byte[3];
            GL.ReadBuffer(ReadBufferMode.Back);
            GL.ReadPixels(p.X, R.Height - 1 - p.Y, 1, 1, PixelFormat.Rgb, PixelType.UnsignedByte, px);
            return px;
        }

        [Fact]
        public void KeysResetTheModeAndSwapTheBackground()
        {
            Point angolo = new Point(2, 2);
            byte[] prima = Pixel(angolo);
            Tasto(Keys.W | Keys.Control);
            Assert.Equal(new byte[] { 255, 255, 255 }, Pixel(angolo));
            Tasto(Keys.Q | Keys.Control);
            Assert.Equal(prima, Pixel(angolo));
            // Esc leaves the rotate mode: a left drag then no longer turns the view.
            R.Button_Click_Update(false, false, true, false);
            Tasto(Keys.Escape);
            double[] p = (double[])R.proj.Clone();
            R.MoveMouse(new Point(100, 100), MouseButtons.Left);
            R.MoveMouse(new Point(150, 120), MouseButtons.Left);
            R.Render();
            Assert.Equal(p, R.proj);
        }

        [Fact]
        public void TranslucencyOfTheSelectedComponent()
        {
            Clicca(Centro(Cubi[0]));
            AlphaForm A = new AlphaForm(R);
            A.Show(W);
            TrackBar T = A.Controls.OfType<TrackBar>().Single();
            T.Value = 30;
            typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(T, new object[] { EventArgs.Empty });
            Assert.All(Facce(Cubi[0]), f => Assert.Equal(0.3f, f.Translucency, 3));
            // The faces are drawn with the translucent ones, after the opaque models.
            Assert.Equal(6, R.Assy.RootCompo.Ftrans.Count);
            Assert.False(R.Assy.saved);
            // Reset Color on the selection toolbar gives the faces back the colour of their body.
            MostraBarra();
            Voce(Barra.Items, "toolStripButton4").PerformClick();
            Assert.All(Facce(Cubi[0]), f => Assert.Null(f.color));
            Assert.All(Facce(Cubi[0]), f => Assert.Equal(1f, f.Translucency));
        }

        [Fact]
        public void ClickPicksTheComponentAndTheTreeFollows()
        {
            // Hover highlights the component under the cursor; a click selects it and its node.
            R.MoveMouse(Centro(Cubi[1]), MouseButtons.None);
            R.MoveMouse(Centro(Cubi[1]), MouseButtons.None);
            Assert.Same(Cubi[1], R.PreSelectedObject);
            Assert.True(Cubi[1].HighLight);
            Clicca(Centro(Cubi[1]));
            Assert.Same(Cubi[1], R.LastSelectedObject);
            Assert.Same(Cubi[1], W.treeView1.SelectedNode.Tag);
            // Picking the other node in the tree selects that component.
            TreeNode n0 = W.treeView1.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Tag == Cubi[0]);
            W.treeView1.SelectedNode = n0;
            Assert.Contains(Cubi[0], R.SelectedComponents);
            // Unticking a node hides its component, ticking shows it again.
            n0.Checked = false;
            Assert.False(Cubi[0].isVisible);
            n0.Checked = true;
            Assert.True(Cubi[0].isVisible);
        }

        [Fact]
        public void SelectionBehindListsEveryComponentOnTheRay()
        {
            // Seen from the left the two boxes lie one behind the other.
            Voce(Menu("orientViewToolStripMenuItem").DropDownItems, "LeftViewButton").PerformClick();
            Clicca(Schermo(new double[] { 5, 3, 2 }));
            BlyDisplayO davanti = R.LastSelectedObject;
            // The first button of the selection toolbar opens the list of what lies behind.
            MostraBarra();
            // A click shows it after a 1 ms timer, if the cursor stayed where it was.
            Voce(Barra.Items, "SelectionBehindMB").PerformClick();
            Form SB = null;
            for (int i = 0; i < 100 && SB == null; i++)
            {
                System.Threading.Thread.Sleep(10);
                Application.DoEvents();
                SB = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is Selectionbehind);
            }
            Assert.Equal(1.0, SB.Opacity);
            RadioButton[] voci = Tutti(SB).OfType<RadioButton>().ToArray();
            Assert.Equal(2, voci.Length);
            Assert.Contains(voci, v => v.Tag == Cubi[0]);
            Assert.Contains(voci, v => v.Tag == Cubi[1]);
            voci.First(v => v.Tag != davanti).PerformClick();
            Assert.NotSame(davanti, R.LastSelectedObject);
            Assert.Equal(new[] { R.LastSelectedObject }, R.SelectedObjects);
        }

        [Fact]
        public void SelectionToolbarOffersTheCommandsOfTheSelection()
        {
            Clicca(Centro(Cubi[0]));
            MostraBarra();
            Assert.True(Barra.Visible);
            Assert.True(Voce(Barra.Items, "hideSelectedTS").Available);
            Assert.True(Voce(Barra.Items, "BoundBoxButton").Available);
            // Bounding box of the selected component: 10 x 6 x 4.
            Voce(Barra.Items, "BoundBoxButton").PerformClick();
            Form B = Application.OpenForms.Cast<Form>().Single(f => f is BoxForm);
            Assert.Contains("X 10   Y 6   Z 4 mm", B.Controls[0].Text);
            // Hide: the component goes, and so do its tick and the selection.
            Voce(Barra.Items, "hideSelectedTS").PerformClick();
            Assert.False(Cubi[0].isVisible);
            Assert.False(Cubi[0].T.Checked);
            Assert.Empty(R.SelectedObjects);
            Assert.Empty(R.SelectedFacesPlus);
        }

        [Fact]
        public void ContextMenuOffersWhatFitsTheSelection()
        {
            Func<string[]> visibili = delegate
            {
                W.contextMenuStrip1.Show(W.RenderPanel, new Point(50, 50));
                string[] v = W.contextMenuStrip1.Items.Cast<ToolStripItem>().Where(i => i.Available).Select(i => i.Name).ToArray();
                W.contextMenuStrip1.Close();
                return v;
            };
            string[] nulla = visibili();
            Assert.Contains("showAllToolStripMenuItem", nulla);
            Assert.DoesNotContain("hideSelectedToolStripMenuItem", nulla);
            Assert.DoesNotContain("setDisplayPartToolStripMenuItem", nulla);
            Clicca(Centro(Cubi[0]));
            string[] uno = visibili();
            Assert.Contains("hideSelectedToolStripMenuItem", uno);
            Assert.Contains("setDisplayPartToolStripMenuItem", uno);
            Assert.Contains("removeComponentToolStripMenuItem", uno);
            Assert.DoesNotContain("displayParentToolStripMenuItem", uno);
        }

        [Fact]
        public void ContextMenuIsolateShowAllAndPositionMode()
        {
            Clicca(Centro(Cubi[1]));
            Menu("isolateComponentToolStripMenuItem").PerformClick();
            Assert.Equal(new[] { false, true }, Cubi.Select(c => c.isVisible));
            Assert.Equal(new[] { false, true }, Cubi.Select(c => c.T.Checked));
            Menu("showAllToolStripMenuItem").PerformClick();
            Assert.Equal(new[] { true, true }, Cubi.Select(c => c.isVisible));
            // Position Type: the entry's place in the list is the mode.
            ToolStripMenuItem pos = Menu("compoPositionMmodeToolStripMenuItem");
            typeof(ToolStripMenuItem).GetMethod("OnDropDownItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(pos, new object[] { new ToolStripItemClickedEventArgs(pos.DropDownItems[1]) });
            Assert.Equal(TransformMode.OverridePropagate, Cubi[1].overriddenposition);
            // The menu ticks the mode of the selection when it opens.
            W.contextMenuStrip1.Show(W.RenderPanel, new Point(50, 50));
            Assert.Equal(new[] { false, true, false }, pos.DropDownItems.Cast<ToolStripMenuItem>().Select(i => i.Checked));
            W.contextMenuStrip1.Close();
        }

        [Fact]
        public void ContextMenuDensityInformationAndDisplayPart()
        {
            Clicca(Centro(Cubi[0]));
            // Density 100 g/cm^3 on a 240 mm^3 box: 0.02 kg in the information window.
            Menu("setDensityToolStripMenuItem").PerformClick();
            Form D = Application.OpenForms.Cast<Form>().Single(f => f is Density);
            D.Controls.OfType<NumericUpDown>().Single().Value = 100;
            D.Controls.OfType<Button>().Single().PerformClick();
            Menu("showInformationToolStripMenuItem").PerformClick();
            string info = Application.OpenForms.Cast<Form>().Single(f => f is InfoWindow).Controls[0].Text;
            Assert.Contains("Part Name = CUBE", info);
            Assert.Contains("Mass = 0.02Kg", info);
            // Set Display Part shows the box alone; Display Parent goes back to the assembly.
            Menu("setDisplayPartToolStripMenuItem").PerformClick();
            Assert.Equal("CUBE", R.Assy.RootCompo.Part.partName);
            Assert.Equal(new[] { "CUBE" }, W.treeView1.Nodes.Cast<TreeNode>().Select(n => n.Text));
            R.ClearSelectedObjects();
            Clicca(Schermo(new double[] { 5, 3, 4 }));
            W.contextMenuStrip1.Show(W.RenderPanel, new Point(50, 50));
            ToolStripMenuItem padre = Menu("displayParentToolStripMenuItem");
            Assert.True(padre.Available);
            ToolStripItem assy = padre.DropDownItems[0];
            W.contextMenuStrip1.Close();
            assy.PerformClick();
            Assert.Same(R.Assy.PLL[0][0], R.Assy.RootCompo.Part);
            Assert.Equal(2, W.treeView1.Nodes[0].Nodes.Count);
        }

        [Fact]
        public void UndoAndRedoAComponentMove()
        {
            Button undo = (Button)W.RenderPanel.Controls["undoB"], redo = (Button)W.RenderPanel.Controls["redoB"];
            Assert.False(undo.Enabled);
            // Move from the context menu; its panel shown as a press on the handle shows it; 7
            // along Y typed and applied.
            Clicca(Centro(Cubi[0]));
            Menu("moveToolStripMenuItem").PerformClick();
            Fly F = ((Handles)typeof(RenderC).GetField("Hndl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(R)).Fly_;
            F.Show();
            F.radioButton4.Checked = true;
            Tutti(F).OfType<TextBox>().Single(t => !t.ReadOnly).Text = "7";
            Tutti(F).OfType<Button>().Single(b => b.Text == "Apply").PerformClick();
            Assert.Equal(7, Cubi[0].Mat[13], 6);
            Assert.True(undo.Enabled);
            undo.PerformClick();
            Assert.Equal(0, Cubi[0].Mat[13], 6);
            Assert.True(redo.Enabled);
            Assert.False(undo.Enabled);
            redo.PerformClick();
            Assert.Equal(7, Cubi[0].Mat[13], 6);
            // The tree holds the rebuilt components.
            Assert.Equal(Cubi, W.treeView1.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Tag));
        }

        [Fact]
        public void SavedBlyReopensAsShown()
        {
            // Moved, hidden and translucent, saved as the viewer saves (GenBly), then reopened.
            double[] d = MELNOTORMath.IdentiMat();
            d[14] = 5;
            Cubi[1].Transform(Cubi[1].Mat, Cubi[1].Mat, d, TransformMode.RealMove, null);
            Cubi[0].isVisible = false;
            foreach (FacciaBlyR f in Facce(Cubi[1]).ToList()) f.Translucency = 0.25f;
            string file = Path.Combine(Dir, "salvato.bly");
            R.Assy.GenBly(file);
            AssemblyBly A = RenderC.ReadBly(file);
            Assert.Equal(R.Assy.PLL[0].Select(p => p.partName), A.PLL[0].Select(p => p.partName));
            Assert.Equal(Cubi.Select(c => c.Mat.Select(v => Math.Round(v, 4))), A.RootCompo.ChildrenBly2.Select(c => c.Mat.Select(v => Math.Round(v, 4))));
            Assert.Equal(new[] { false, true }, A.RootCompo.ChildrenBly2.Select(c => c.isVisible));
            Assert.Equal(new[] { -1f, 0.25f }, A.RootCompo.ChildrenBly2.Select(c => Facce(c).Max(f => f.color == null ? -1f : f.Translucency)));
        }

        [Fact]
        public void CommandsFromAnotherProgram()
        {
            Action<string> invia = delegate (string testo)
            {
                BlyFormL1.MyStruct S = new BlyFormL1.MyStruct { Number = 0, Message = testo };
                IntPtr dati = Marshal.AllocHGlobal(Marshal.SizeOf(S));
                Marshal.StructureToPtr(S, dati, false);
                BlyFormL1.COPYDATASTRUCT C = new BlyFormL1.COPYDATASTRUCT { cbData = Marshal.SizeOf(S), lpData = dati };
                IntPtr cds = Marshal.AllocHGlobal(Marshal.SizeOf(C));
                Marshal.StructureToPtr(C, cds, false);
                Message m = Message.Create(W.Handle, BlyFormL1.WM_COPYDATA, (IntPtr)8888, cds);
                typeof(BlyFormL1).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(W, new object[] { m });
                Marshal.FreeHGlobal(cds);
                Marshal.FreeHGlobal(dati);
            };
            string file = R.Assy.nomeParteBly;
            AssemblyBly prima = R.Assy;
            // The same file with a part: the open assembly shows that part.
            invia("BLYOpen|" + file.ToUpper() + "|cube");
            Assert.Same(prima, R.Assy);
            Assert.Equal("CUBE", R.Assy.RootCompo.Part.partName);
            invia("RemoveBorders");
            Assert.Equal(FormBorderStyle.None, W.FormBorderStyle);
            invia("Undock");
            Assert.Equal(FormBorderStyle.Sizable, W.FormBorderStyle);
            invia("CloseAll");
            Assert.Null(R.Assy);
            // Another file is read and shown whole.
            // BLYGETTREE reads the file and keeps it to itself; BLYOpen reads and shows it whole.
            string box = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "viewer", "box.stl");
            invia("BLYGETTREE|" + box);
            Assert.Null(R.Assy);
            invia("BLYOpen|" + box);
            Assert.Same(R.Assy.PLL[0][0], R.Assy.RootCompo.Part);
            Assert.Equal(R.Assy.PLL[0][0].partName, W.treeView1.Nodes[0].Name);
        }
    }
}
