/*
 * Turns a label into a hover tip for one control. Entering the control adds the label to the
 * control's parent the first time, and just shows it on later hovers. Leaving the control starts a
 * thread that waits 100 ms and then hides the tip, unless the mouse has moved onto the tip. The
 * tip's own enter and leave events set the shared mouseOver flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace JalvoVo
{
    public class MyToolTip : System.Windows.Forms.Label {

        Thread myThread;
        Control parentCtrl;
        bool ctrlAdded = false;
        bool mouseOver = false;

        public MyToolTip(System.Windows.Forms.Control c, String caption) {
            this.Text = caption;
            this.Top = c.Top + 15;
            this.Left = c.Left + 35;
            this.BackColor = Color.Ivory;
            BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            c.MouseEnter += new System.EventHandler(this.ShowTip);
            c.MouseLeave += new System.EventHandler(this.HideTip);
            parentCtrl = c;
        }

        public void ShowTip(object sender, System.EventArgs e) {
            if (!ctrlAdded) {
                // Replaces the constructor's offset: the tip sits 10 pixels right of and below the
                // hovered control.
                this.Location = new Point(((Control)sender).Location.X + 10, ((Control)sender).Location.Y+10);
                parentCtrl.Parent.Controls.Add(this);
                this.BringToFront();

                // These handlers are added only on the first show, so repeated hovers don't stack
                // them.
                this.MouseEnter += new System.EventHandler(this.PersistTrue);
                this.MouseLeave += new System.EventHandler(this.PersistFalse);
            } else {
                this.Visible = true;
            }
            ctrlAdded = true;
        }

        public void HideTip(object sender, System.EventArgs e) {
            myThread = new Thread(new ThreadStart(UpdateVisibility));
            myThread.Start();
        }

        public void UpdateVisibility() {
            System.Threading.Thread.Sleep(100);
            if (!mouseOver) {
                HideC();
            }
        }

        public void HideC() {
            // A call from the delay thread posts itself to the control's UI thread and returns;
            // that second call then does the hiding.
            if (parentCtrl.InvokeRequired) {
                parentCtrl.BeginInvoke(new MethodInvoker(HideC));
                return;
            }
            this.Visible = false;
        }

        public void PersistTrue(object sender, System.EventArgs e) {
            mouseOver = true;
        }

        public void PersistFalse(object sender, System.EventArgs e) {
            mouseOver = false;
            UpdateVisibility();
        }
    }
}
