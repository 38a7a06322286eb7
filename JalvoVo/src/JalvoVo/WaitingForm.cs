/*
 * Fixed, centred, topmost tool window that shows only "Connecting to the server ..." and has no
 * control box or taskbar entry.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace JalvoVo
{
	public class WaitingForm : Form
	{
		private IContainer components = null;

		private Label label1;

		public WaitingForm()
		{
this.InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
if (disposing && this.components != null)
{
	this.components.Dispose();
}
base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
this.label1 = new Label();
base.SuspendLayout();
this.label1.Location = new System.Drawing.Point(1, 13);
this.label1.Name = "label1";
this.label1.Size = new System.Drawing.Size(184, 25);
this.label1.TabIndex = 0;
this.label1.Text = "Connecting to the server ...";
this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
base.AutoScaleMode = AutoScaleMode.Font;
base.ClientSize = new System.Drawing.Size(186, 57);
base.ControlBox = false;
base.Controls.Add(this.label1);
base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
base.Name = "WaitingForm";
base.ShowIcon = false;
base.ShowInTaskbar = false;
base.StartPosition = FormStartPosition.CenterScreen;
this.Text = "Connecting...";
base.TopMost = true;
base.ResumeLayout(false);
		}
	}
}
