using System;
using System.Drawing;
using System.Windows.Forms;
using MileLin.Properties;

namespace MileLin
{
    /// <summary>
    /// Main window of the Bly viewer: the menus and selection toolbar of BlyFormL1, a render panel
    /// and, along its right edge, the navigation buttons (pan, zoom, rotate, zoom window, fit, the
    /// standard views and a pin that keeps them shown), plus a button that opens a file.
    /// RenderC.RenderPanel moves these buttons onto whatever panel it draws on.
    /// </summary>
    public class BlyFormL2 : BlyFormL1
    {
        public Panel RenderPanel;
        public Button openPanel1B;
        /// <summary>Tree of the components, filled by RenderC (treeView1).</summary>
        public TreeView treeView1;

        public BlyFormL2()
        {
            SuspendLayout();
            RenderPanel = new Panel() { Name = "RenderPanel", Dock = DockStyle.Fill, BackColor = Color.White, Size = ClientSize };
            openPanel1B = new Button() { Name = "openPanel1B", Text = "Open...", Location = new Point(5, 5), Size = new Size(80, 28) };
            openPanel1B.Click += new EventHandler(openPanel1B_Click);
            RenderPanel.Controls.Add(openPanel1B);
            int y = 10;
            AggiungiBottone("pan", "Pan", Resources.pan, ref y, delegate { R.Button_Click_Update(true, false, false, false); });
            AggiungiBottone("zoom", "Zoom", Resources.zoominout, ref y, delegate { R.Button_Click_Update(false, true, false, false); });
            AggiungiBottone("rotate", "Rotate", Resources.rotate, ref y, delegate { R.Button_Click_Update(false, false, true, false); });
            AggiungiBottone("zoomwindow", "Zoom Window", Resources.zoomwindow, ref y, delegate { R.Button_Click_Update(false, false, false, true); });
            AggiungiBottone("fit", "Fit", Resources.fit, ref y, delegate { R.FitAll(true); });
            // OrientView picks the view by the control's name.
            AggiungiBottone("TopViewButton", "Top", Resources.top, ref y, OrientView);
            AggiungiBottone("FrontViewButton", "Front", Resources.front, ref y, OrientView);
            AggiungiBottone("RearViewButton", "Rear", Resources.back, ref y, OrientView);
            AggiungiBottone("BottomViewButton", "Bottom", Resources.bottom, ref y, OrientView);
            AggiungiBottone("LeftViewButton", "Left", Resources.left, ref y, OrientView);
            AggiungiBottone("RightViewButton", "Right", Resources.right, ref y, OrientView);
            AggiungiBottone("TrimetricViewButton", "Trimetric", Resources.trimetric, ref y, OrientView);
            AggiungiBottone("IsometicViewButton", "Isometric", Resources.isometric, ref y, OrientView);
            // The two buttons UndoManager enables and disables (undoB, redoB), beside Open: they
            // step through the configurations the assembly stored after each move or removal.
            UndoManager.undoB = new Button() { Name = "undoB", Text = "Undo", Location = new Point(90, 5), Size = new Size(60, 28) };
            UndoManager.redoB = new Button() { Name = "redoB", Text = "Redo", Location = new Point(155, 5), Size = new Size(60, 28) };
            UndoManager.undoB.Click += delegate { AnnullaRipeti(false); };
            UndoManager.redoB.Click += delegate { AnnullaRipeti(true); };
            RenderPanel.Controls.Add(UndoManager.undoB);
            RenderPanel.Controls.Add(UndoManager.redoB);
            CheckBox pin = new CheckBox() { Name = "pinUnpin", Text = "Pin", Appearance = Appearance.Button, Size = new Size(36, 24), Location = new Point(ClientSize.Width - 40, y), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            RenderPanel.Controls.Add(pin);
            Controls.Add(RenderPanel);
            RenderPanel.SendToBack();
            treeView1 = new TreeView() { Name = "treeView1", Dock = DockStyle.Left, Width = 220 };
            Controls.Add(treeView1);
            treeView1.SendToBack();
            Text = "Bly 3D Viewer";
            FormBorderStyle = FormBorderStyle.Sizable;
            ResumeLayout(false);
        }

        void AggiungiBottone(string nome, string testo, Image img, ref int y, EventHandler click)
        {
            Button B = new Button() { Name = nome, Image = img, Size = new Size(36, 36), Location = new Point(ClientSize.Width - 40, y), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            new ToolTip().SetToolTip(B, testo);
            B.Click += click;
            RenderPanel.Controls.Add(B);
            y += 38;
        }

        /// <summary>
        /// Loads the configuration before (or after) the current one and shows it, with the
        /// selection emptied: its components are rebuilt.
        /// </summary>
        void AnnullaRipeti(bool ripeti)
        {
            if (R.Assy == null) return;
            if (!(ripeti ? R.Assy.UM.Redo(R.Assy) : R.Assy.UM.Undo(R.Assy))) return;
            R.ClearSelectedObjects();
            R.CompilaTreeView();
            R.Render();
        }

        void openPanel1B_Click(object sender, EventArgs e)
        {
            string[] file = SelectSingleFile(AllSupportedFormats: true, Convert: false);
            if (file != null && file.Length > 0) OpenFile(file[0]);
        }
    }
}
