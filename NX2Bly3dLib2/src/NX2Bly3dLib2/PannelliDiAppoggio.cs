using System;
using System.Windows.Forms;

namespace NX2Bly3dLib2
{
  /// <summary>
  /// Holder of panels that NX2bly3dLib moves into the settings window. PcomandiInterni replaces
  /// the file list when the displayed part of the running NX session is exported.
  /// </summary>
  public class PannelliDiAppoggio : Form
  {
    public Panel PcomandiInterni;
    Label displayPartL;

    public PannelliDiAppoggio()
    {
      InitializeComponent();
    }

    void InitializeComponent()
    {
      this.PcomandiInterni = new Panel();
      this.displayPartL = new Label();
      this.PcomandiInterni.SuspendLayout();
      this.SuspendLayout();
      //
      // displayPartL
      //
      this.displayPartL.Dock = DockStyle.Fill;
      this.displayPartL.Text = "The displayed part of this NX session is exported to the Output file.";
      //
      // PcomandiInterni
      //
      this.PcomandiInterni.Dock = DockStyle.Fill;
      this.PcomandiInterni.Padding = new Padding(12, 0, 12, 0);
      this.PcomandiInterni.Name = "PcomandiInterni";
      this.PcomandiInterni.Controls.Add(this.displayPartL);
      //
      // PannelliDiAppoggio
      //
      this.ClientSize = new System.Drawing.Size(360, 150);
      this.Controls.Add(this.PcomandiInterni);
      this.Name = "PannelliDiAppoggio";
      this.ShowInTaskbar = false;
      this.PcomandiInterni.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
