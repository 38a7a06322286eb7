/*
 * Builds a fixed 300 by 60 window, centred on screen, with a label above a progress bar. Both
 * controls are public so that the code doing the work can set the status text and the progress
 * value.
 */
using System.Drawing;
using System.Windows.Forms;

namespace JalvoVo
{
    /// <summary>
    /// Progress window shown while a model is read (CParserVrml.Run).
    /// </summary>
    public class LoadingWindow : Form
    {
        public ProgressBar progressBar1 = new ProgressBar();
        public Label LoadingText = new Label();

        public LoadingWindow()
        {
            Text = "Loading...";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(300, 60);
            LoadingText.SetBounds(10, 5, 280, 20);
            progressBar1.SetBounds(10, 30, 280, 20);
            Controls.Add(LoadingText);
            Controls.Add(progressBar1);
        }
    }
}
