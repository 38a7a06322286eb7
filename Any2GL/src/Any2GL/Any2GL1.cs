using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Any2GL
{
    /// <summary>
    /// Empty form: InitializeComponent sets only the title and font-based autoscaling and creates
    /// the container.
    /// </summary>
    public class Any2GL1 : System.Windows.Forms.Form
    {

        public Any2GL1()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        private void Dispose()
        {
            if (components != null)
                components = null;
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.Text = "Any2GL";
            this.AutoScaleMode = AutoScaleMode.Font;
        }
        private Container components;
    }
}
