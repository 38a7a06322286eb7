/*
 * Shows a message with a "Don't show again" box. OK copies the box into dontshow and closes;
 * closing the window another way leaves dontshow unchanged.
 */
using System;
using System.Windows.Forms;

namespace NX2Bly3dLib2
{
  /// <summary>
  /// Notice about drafting views without extracted edges. dontshow keeps the "Don't show again"
  /// choice of the last one closed; the caller stores it in NX2BlyS.ExtractedEdgesMessageGiven.
  /// </summary>
  public class Extracted : Form
  {
    /// <summary>
    /// Static, so it can be read after the form is gone.
    /// </summary>
    public static bool dontshow = false;

    public Extracted(string testo)
    {
      InitializeComponent();
      messaggioL.Text = testo;
    }

    private void OkB_Click(object sender, EventArgs e)
    {
      dontshow = dontshowC.Checked;
      Close();
    }

    Label messaggioL;
    CheckBox dontshowC;
    Button OkB;

    void InitializeComponent()
    {
      this.messaggioL = new Label();
      this.dontshowC = new CheckBox();
      this.OkB = new Button();
      this.SuspendLayout();
      //
      // messaggioL
      //
      this.messaggioL.Location = new System.Drawing.Point(12, 12);
      this.messaggioL.Size = new System.Drawing.Size(336, 80);
      //
      // dontshowC
      //
      this.dontshowC.AutoSize = true;
      this.dontshowC.Location = new System.Drawing.Point(12, 104);
      this.dontshowC.Text = "Don't show again";
      //
      // OkB
      //
      this.OkB.Location = new System.Drawing.Point(273, 100);
      this.OkB.Size = new System.Drawing.Size(75, 28);
      this.OkB.Text = "OK";
      this.OkB.Click += new EventHandler(this.OkB_Click);
      //
      // Extracted
      //
      this.AcceptButton = this.OkB;
      this.ClientSize = new System.Drawing.Size(360, 140);
      this.Controls.Add(this.messaggioL);
      this.Controls.Add(this.dontshowC);
      this.Controls.Add(this.OkB);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "Extracted";
      this.Text = "NX2Bly";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
