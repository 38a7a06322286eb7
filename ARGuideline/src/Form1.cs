/*
 * A plain 300 by 300 window titled Form1, whose component container is created in
 * InitializeComponent and released in Dispose before the base Form cleans up.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ARGuideline
{
    public class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeComponents();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            Size = new Size(300, 300);
            Text = "Form1";
            Padding = new Padding(0);
            AutoScaleMode = AutoScaleMode.Font;
        }

        private void DisposeComponents()
        {
            if (components != null)
                components.Dispose();
        }

        private System.ComponentModel.Container components;
    }
}
