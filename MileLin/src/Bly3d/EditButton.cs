/*
 * Lets a form control be moved and resized with the mouse at run time. WireControl hooks a control
 * so that pressing on it selects it: SelectControl moves the move handlers onto it, puts eight
 * small square Labels around it on the parent and starts a drag at once. While the shared dragging
 * flag is set, moving the pointer over the control shifts it within the parent, vertically only in
 * whole rowH steps, and moving over a handle resizes it. Releasing the mouse repositions the
 * handles and shows them again. Only the left and right handles are ever shown, so in practice a
 * handle drag changes only width.
 */
using System; using System.Collections.Generic; using System.Text;
using System.Windows.Forms; using System.Drawing;

namespace Bly3d
{

    class EditButton
    {
        /// <summary>
        /// Used both as the number of handles and as each handle's side in pixels.
        /// </summary>
        const int BOX_SIZE = 8;
        /// <summary>
        /// Smallest width or height, in pixels, that a handle drag can leave the control.
        /// </summary>
        const int MIN_SIZE = 20;
        private Color BOX_COLOR = Color.White;
        private Control m_control;
        /// <summary>
        /// Handles indexed clockwise from the top-left corner: 0 top-left, 1 top, 2 top-right, 3
        /// right, 4 bottom-right, 5 bottom, 6 bottom-left, 7 left.
        /// </summary>
        private Label[] lbl = new Label[BOX_SIZE];
        /// <summary>
        /// Control bounds captured when a handle is pressed; resizing is computed from these, not
        /// from the live bounds.
        /// </summary>
        private int startl, startt, startw, starth;
        /// <summary>
        /// Pointer position inside the control at the press that starts a move.
        /// </summary>
        private int startx, starty;
        /// <summary>
        /// Resize cursor for each handle, in the same order as lbl.
        /// </summary>
        Cursor[] arrArrow = new Cursor[8] { Cursors.SizeNWSE, Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE, Cursors.SizeNWSE, Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE };
        /// <summary>
        /// Shared by handle resizing and control moving; each press sets it and each release clears
        /// it.
        /// </summary>
        private bool dragging;
        private Cursor oldCursor;

        /// <summary>
        /// Vertical step for moving the control; it must be nonzero, because ctl_MouseMove divides
        /// by it.
        /// </summary>
        private int rowH;
        public EditButton(int rowH_)
        {
            rowH = rowH_;
            for (int i = 0; i < BOX_SIZE; i++)
            {
                lbl[i] = new Label();
                // TabIndex carries the handle index that lbl_MouseMove switches on.
                lbl[i].TabIndex = i;
                lbl[i].FlatStyle = FlatStyle.Flat;
                lbl[i].BorderStyle = BorderStyle.FixedSingle;
                lbl[i].BackColor = BOX_COLOR;
                lbl[i].Cursor = arrArrow[i];
                lbl[i].Text = "";
                lbl[i].BringToFront();
                lbl[i].MouseDown += new MouseEventHandler(lbl_MouseDown);
                lbl[i].MouseMove += new MouseEventHandler(lbl_MouseMove);
                lbl[i].MouseUp += new MouseEventHandler(lbl_MouseUp);

            }
        }

        /// <summary>
        /// Hooks only MouseDown; the move handlers are attached later, to whichever control gets
        /// selected.
        /// </summary>
        public void WireControl(Control ctl)
        {
            ctl.MouseDown += this.SelectControl;
            // Clears dragging until a press starts one.
            dragging = false;
        }

        /// <summary>
        /// Runs on every press of a wired control, including one already selected; it unhooks
        /// before hooking, so repeated presses don't stack the move handlers.
        /// </summary>
        private void SelectControl(object sender, MouseEventArgs e)
        {
            //Remove previous control w/ events wired-up
            if (m_control != null)
            {
                // Gives the previous control back the cursor it had before selection set it to
                // SizeAll.
                m_control.Cursor = oldCursor;
                m_control.MouseDown -= new MouseEventHandler(this.ctl_MouseDown);
                m_control.MouseMove -= new MouseEventHandler(this.ctl_MouseMove);
                m_control.MouseUp -= new MouseEventHandler(this.ctl_MouseUp);
                m_control = null;
            }
            m_control = (Control)sender;
            m_control.MouseDown += new MouseEventHandler(this.ctl_MouseDown);
            m_control.MouseMove += new MouseEventHandler(this.ctl_MouseMove);
            m_control.MouseUp += new MouseEventHandler(this.ctl_MouseUp);
            for (int i = 0; i < BOX_SIZE; i++)
            {
                // Handles live in the selected control's parent, so MoveHandles can use the
                // control's Left and Top directly as their coordinates.
                m_control.Parent.Controls.Add(lbl[i]);
                lbl[i].BringToFront();
            }
            // Handlers added while an event is being raised don't run for that event, so the
            // current press has to start the move explicitly.
            ctl_MouseDown(sender, e);
            MoveHandles();
            ShowHandles();
            oldCursor = m_control.Cursor;
            m_control.Cursor = Cursors.SizeAll;
        }

        /// <summary>
        /// Requires a prior selection; m_control is null until then.
        /// </summary>
        public void Remove()
        {
            HideHandles();
            m_control.Cursor = oldCursor;
        }

        private void ShowHandles()
        {
            if (m_control != null)
            {
                // Only the right (3) and left (7) handles become visible; the others are
                // positioned but stay hidden.
                for (int i = 0; i < BOX_SIZE; i++)
                    lbl[i].Visible = (i == 3 || i == 7);

            }
        }

        private void HideHandles()
        {
            for (int i = 0; i < BOX_SIZE; i++)
                lbl[i].Visible = false;
        }

        private void MoveHandles()
        {
            // Example: a control at Left 100, Top 50, Width 60, Height 20 gives l 92, t 42, w 68,
            // h 28, p 4, so handle 3 lands at (156, 56) and handle 7 at (96, 56), each 8 by 8 and
            // centred on the control's edge.
            int l = m_control.Left - BOX_SIZE;
            int t = m_control.Top - BOX_SIZE;
            int w = m_control.Width + BOX_SIZE;
            int h = m_control.Height + BOX_SIZE;
            int p = BOX_SIZE / 2;

            int[] left = new int[8] { l + p, l + w / 2, l + w - p, l + w - p, l + w - p, l + w / 2, l + p, l + p };
            int[] top = new int[8] { t + p, t + p, t + p, t + h / 2, t + h - p, t + h - p, t + h - p, t + h / 2 };

            for (int i = 0; i < BOX_SIZE; i++)
                lbl[i].SetBounds(left[i], top[i], BOX_SIZE, BOX_SIZE);
        }

        /// <summary>
        /// Handles hide so they don't sit at stale positions during the resize.
        /// </summary>
        private void lbl_MouseDown(object sender, MouseEventArgs e)
        {
            dragging = true;
            startl = m_control.Left; startt = m_control.Top; startw = m_control.Width;
            starth = m_control.Height;
            HideHandles();
        }

        private void lbl_MouseMove(object sender, MouseEventArgs e)
        {
            int l = m_control.Left, w = m_control.Width,
                 t = m_control.Top, h = m_control.Height;
            if (dragging)
            {
                // e.X and e.Y are relative to the pressed handle, which stays put while hidden, so
                // they act as the drag offset.
                switch (((Label)sender).TabIndex)
                {
                    case 0: //Top left
                        // Left and top drags move the origin but keep the opposite edge fixed; the
                        // origin is capped so that at least MIN_SIZE remains.
                        l = (startl + e.X < startl + startw - MIN_SIZE ? startl + e.X : startl + startw - MIN_SIZE);
                        t = (startt + e.Y < startt + starth - MIN_SIZE ? startt + e.Y : startt + starth - MIN_SIZE);
                        w = startl + startw - l;
                        h = startt + starth - t;
                        break;
                    case 1: //Top
                        t = (startt + e.Y < startt + starth - MIN_SIZE ? startt + e.Y : startt + starth - MIN_SIZE);
                        h = startt + starth - t;
                        break;
                    case 2: //Top right
                        w = (startw + e.X > MIN_SIZE ? startw + e.X : MIN_SIZE);
                        t = (startt + e.Y < startt + starth - MIN_SIZE ? startt + e.Y : startt + starth - MIN_SIZE);
                        h = startt + starth - t;
                        break;
                    case 3: //Right
                        // Right and bottom drags change only size: startw 60 with e.X 15 gives 75,
                        // while e.X -50 would give 10 and is raised to 20.
                        w = (startw + e.X > MIN_SIZE ? startw + e.X : MIN_SIZE);
                        break;
                    case 4: //Bottom right
                        w = (startw + e.X > MIN_SIZE ? startw + e.X : MIN_SIZE);
                        h = (starth + e.Y > MIN_SIZE ? starth + e.Y : MIN_SIZE);
                        break;
                    case 5: //Bottom
                        h = (starth + e.Y > MIN_SIZE ? starth + e.Y : MIN_SIZE);
                        break;
                    case 6: //Bottom left
                        l = (startl + e.X < startl + startw - MIN_SIZE ? startl + e.X : startl + startw - MIN_SIZE);
                        w = startl + startw - l;
                        h = (starth + e.Y > MIN_SIZE ? starth + e.Y : MIN_SIZE);
                        break;
                    case 7: //Left
                        // With startl 100 and startw 60, e.X -10 gives l 90 and w 70; e.X 50 would
                        // put l at 150, past 140, so l becomes 140 and w 20.
                        l = (startl + e.X < startl + startw - MIN_SIZE ? startl + e.X : startl + startw - MIN_SIZE);
                        w = startl + startw - l;
                        break;
                }
                // Only the origin is clamped to the parent's top-left; width and height are not
                // recalculated here.
                l = (l < 0 ? 0 : l);
                t = (t < 0 ? 0 : t);
                m_control.SetBounds(l, t, w, h);
            }
        }

        private void lbl_MouseUp(object sender, MouseEventArgs e)
        {
            dragging = false;
            MoveHandles();
            ShowHandles();

        }

        private void ctl_MouseDown(object sender, MouseEventArgs e)
        {
            dragging = true;
            // Stored relative to the control, so later moves measure how far the pointer has
            // slipped from this grab point.
            startx = e.X; starty = e.Y;
            HideHandles();

        }

        private void ctl_MouseMove(object sender, MouseEventArgs e)
        {
            int L, W, T, H;
            L = m_control.Left; W = m_control.Width; T = m_control.Top; H = m_control.Height;
            if (dragging)
            {
                L = m_control.Left + e.X - startx;
                T = m_control.Top + e.Y - starty;
                W = m_control.Width; H = m_control.Height;
                // Keeps the control inside the parent's client area; the right and bottom limits
                // subtract the control's own size.
                L = (L < 0) ? 0 : ((L + W > m_control.Parent.ClientRectangle.Width) ? m_control.Parent.ClientRectangle.Width - W : L);
                T = (T < 0) ? 0 : ((T + H > m_control.Parent.ClientRectangle.Height) ? m_control.Parent.ClientRectangle.Height - H : T);
                m_control.Left = L;
                int r;
                // DivRem truncates toward zero, so only whole rows count: with rowH 20 and Top 40,
                // a target of 67 becomes 60, while 55 and 25 both leave it at 40.
                T = Math.DivRem(T - m_control.Top, rowH, out r) * rowH + m_control.Top;
                m_control.Top = T;
            }

        }

        private void ctl_MouseUp(object sender, MouseEventArgs e)
        {
            dragging = false;
            MoveHandles();
            ShowHandles();
        }

    }
}
