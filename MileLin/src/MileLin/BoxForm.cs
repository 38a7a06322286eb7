/*
 * A tool window that, on opening and on each UpdateB call, recomputes and shows the box of either
 * the selected components or the assembly root. It prints each component's X, Y and Z extents in a
 * read-only text box. Closing it clears R.Box_Panel and redraws the scene.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace MileLin
{
    /// <summary>
    /// Shows the bounding box of the selected components (or of the whole assembly) in the scene
    /// and lists its size along the component axes.
    /// </summary>
    public class BoxForm : Form
    {
        RenderC R;
        bool onlyselectedcompos;
        TextBox Info;

        public BoxForm(RenderC R_, bool onlyselectedcompos_)
        {
            R = R_;
            onlyselectedcompos = onlyselectedcompos_;
            Text = "Bounding Box";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 160);
            Info = new TextBox() { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            Controls.Add(Info);
            // On close the viewer is refreshed and Box_Panel is cleared before the redraw.
            FormClosed += delegate
            {
                R.Refresh();
                R.Box_Panel = null;
                R.Render();
            };
            UpdateB();
        }

        /// <summary>
        /// Only the flag changes; the shown boxes stay as they are until UpdateB runs again.
        /// </summary>
        public void UpdateSelectedCompos(bool onlyselectedcompos_)
        {
            onlyselectedcompos = onlyselectedcompos_;
        }

        /// <summary>
        /// Recomputes the boxes from the current selection and redraws them.
        /// </summary>
        public void UpdateB()
        {
            R.Refresh();
            List<ComponenteBlyR> CRL = new List<ComponenteBlyR>();
            // If the flag is set and nothing is selected, the list stays empty and the text box is
            // cleared.
            if (onlyselectedcompos) CRL.AddRange(R.SelectedComponents);
            else if (R.Assy != null && R.Assy.RootCompo != null) CRL.Add(R.Assy.RootCompo);
            StringBuilder S = new StringBuilder();
            foreach (ComponenteBlyR CR in CRL)
            {
                // boxIngombro is read only after MostraIngombroParte has run for the component.
                R.MostraIngombroParte(CR);
                double[] B = CR.boxIngombro;
                // A missing box, or one whose min X exceeds its max X, gets no line.
                if (B == null || B[0] > B[3]) continue;
                S.AppendLine(CR.C.instanceName);
                S.AppendLine(string.Format(CultureInfo.InvariantCulture, "  X {0:0.###}   Y {1:0.###}   Z {2:0.###} mm", B[3] - B[0], B[4] - B[1], B[5] - B[2]));
            }
            Info.Text = S.ToString();
            R.Render();
        }
    }
}
