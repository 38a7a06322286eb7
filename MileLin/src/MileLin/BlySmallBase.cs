using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Base of the small tool windows of the viewer (point and axis pickers, quotes, ...). The top
    /// strip panel1 holds the filter toggles added with AddCheck; panel2 sits at its right end.
    /// While open, the window is listed in R.BlySmallChildren; closing it gives the viewer back its
    /// component selection, cursor and buttons.
    /// </summary>
    public class BlySmallBase : Form
    {
        public RenderC R;
        protected Panel panel1;
        protected Panel panel2;
        /// <summary>
        /// Run by the window's Apply/OK buttons.
        /// </summary>
        public delegatefunc applyActionP;
        /// <summary>
        /// Redraw the scene once the window is closed, so its markers disappear.
        /// </summary>
        public bool renderNeededOnClose = false;
        List<CheckBox> checks = new List<CheckBox>();

        public BlySmallBase()
        {
            panel1 = new Panel();
            panel2 = new Panel();
            panel1.SuspendLayout();
            SuspendLayout();
            panel2.Dock = DockStyle.Right;
            panel2.Size = new Size(10, 55);
            panel2.Name = "panel2";
            panel1.Controls.Add(panel2);
            panel1.Dock = DockStyle.Top;
            panel1.Size = new Size(200, 55);
            panel1.Name = "panel1";
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        public BlySmallBase(RenderC R_) : this()
        {
            R = R_;
            if (R != null)
            {
                R.BlySmallChildren.Add(this);
                FormClosed += new FormClosedEventHandler(BlySmallBase_FormClosed);
                // Opens next to the top right corner of the render panel.
                if (R.RenderPanel != null && R.RenderPanel.IsHandleCreated)
                    Location = R.RenderPanel.PointToScreen(new Point(Math.Max(0, R.RenderPanel.Width - 320), 10));
            }
        }

        /// <summary>
        /// A filter toggle of the top strip: it looks pressed while checked.
        /// </summary>
        public void AddCheck(CheckBox C)
        {
            if (C == null || checks.Contains(C)) return;
            checks.Add(C);
            C.Appearance = Appearance.Button;
            C.FlatStyle = C.Checked ? FlatStyle.Standard : FlatStyle.Flat;
            C.CheckedChanged += delegate (object sender, EventArgs e) { C.FlatStyle = C.Checked ? FlatStyle.Standard : FlatStyle.Flat; };
        }

        void BlySmallBase_FormClosed(object sender, FormClosedEventArgs e)
        {
            R.BlySmallChildren.Remove(this);
            if (R.BlySmallChildren.Count == 0)
            {
                R.selectionfilterSortP = null;
                R.nobuttons = false;
                R.SelectionT = SelectionType.ComponentSelection;
                if (R.RenderPanel != null) R.RenderPanel.Cursor = Cursors.Default;
            }
            if (renderNeededOnClose) R.Render();
        }
    }
}
