/*
 * Edits the export options of an NX2Bly_ in a window and stores them on disk. The constructor
 * copies the fields of nnn.nx2BlySett into the check boxes, the output text box and the search
 * directory list. OkB_Click writes the controls back into that same NX2BlyS object, serializes it
 * with BinaryFormatter into Bly4NX.sett under NX2Bly_.WritingPath, and then either calls
 * OverrideOk or closes the dialog with OK. The search directories are only listed, not edited.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using MileLin;

namespace NX2Bly3dLib2
{
  /// <summary>
  /// Settings window of the NX export. It edits the NX2BlyS of its NX2Bly_ and, on OK, saves them
  /// to Bly4NX.sett in NX2Bly_.WritingPath, where LeggiSettaggi reads them back. Shown modal it
  /// closes with OK or Cancel; with OverrideOk set (the modeless window inside NX) OK hands the
  /// form to that delegate instead.
  /// </summary>
  public class Settaggi : Form
  {
    /// <summary>
    /// Called after the settings have been saved, in place of setting DialogResult.
    /// </summary>
    public delegate void OverrideOkF(Settaggi S);
    public OverrideOkF OverrideOk = null;
    /// <summary>
    /// True when the displayed part of the running NX session is exported: partFolder then holds
    /// the output file. Otherwise partFolder is the output folder (NX2BlyS.OutputDir).
    /// </summary>
    public bool modalitaInterattiva = false;
    NX2Bly_ nnn;

    /// <summary>
    /// Both callers pass showdialog true.
    /// </summary>
    public Settaggi(NX2Bly_ nnn_, bool showdialog)
    {
      nnn = nnn_;
      InitializeComponent();
      NX2BlyS S = nnn.nx2BlySett;
      esportaModelliC.Checked = S.esportaModelli;
      esportaCurveC.Checked = S.esportaCurve;
      esportaTavoleC.Checked = S.esportaTavole;
      exportBlankedC.Checked = S.exportBlanked;
      memorySaveModeC.Checked = S.memorySaveMode;
      zipFileC.Checked = S.ZipFile;
      // A null OutputDir shows the placeholder text, which OkB_Click turns back into null, as it
      // does an empty box.
      partFolder.Text = S.OutputDir == null ? "Part Directory" : S.OutputDir;
      if (S.SearchDirs != null)
        foreach (string D in S.SearchDirs)
          searchDirsL.Items.Add(D);
    }

    private void OkB_Click(object sender, EventArgs e)
    {
      // S is the object nnn holds, so these assignments take effect for this run even if the write
      // below fails.
      NX2BlyS S = nnn.nx2BlySett;
      S.esportaModelli = esportaModelliC.Checked;
      S.esportaCurve = esportaCurveC.Checked;
      S.esportaTavole = esportaTavoleC.Checked;
      S.exportBlanked = exportBlankedC.Checked;
      S.memorySaveMode = memorySaveModeC.Checked;
      S.ZipFile = zipFileC.Checked;
      // In interactive mode the box holds an output file rather than a folder, so OutputDir keeps
      // its value.
      if (!modalitaInterattiva)
        S.OutputDir = (partFolder.Text.Length == 0 || partFolder.Text == "Part Directory") ? null : partFolder.Text;
      // Saving comes before the callback or DialogResult, so whatever runs next finds the file
      // already written.
      SalvaSettaggi(S);

      if (OverrideOk != null)
        OverrideOk(this);
      else
        DialogResult = DialogResult.OK;
    }

    private void CancelB_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      // A modal form closes once DialogResult is set; a modeless one has to be closed explicitly.
      if (!Modal)
        Close();
    }

    /// <summary>
    /// A failed write keeps the settings for this run only.
    /// </summary>
    private void SalvaSettaggi(NX2BlyS S)
    {
      Stream stream = null;
      try
      {
        if (!Directory.Exists(NX2Bly_.WritingPath))
          Directory.CreateDirectory(NX2Bly_.WritingPath);
        IFormatter f = new BinaryFormatter();
        stream = new FileStream(Path.Combine(NX2Bly_.WritingPath, "Bly4NX.sett"), FileMode.Create, FileAccess.Write, FileShare.None);
        f.Serialize(stream, S);
      }
      catch (Exception ex)
      {
        // The error is only reported and not rethrown, so OkB_Click goes on to accept the form.
        Macro.g_f_f("Unable to write settings: " + ex.Message);
      }
      finally
      {
        // stream stays null when creating the folder or opening the file threw.
        if (stream != null)
          stream.Close();
      }
    }

    public TextBox partFolder;
    /// <summary>
    /// Fills the middle of the window; inside NX PannelliDiAppoggio.PcomandiInterni takes its place.
    /// </summary>
    public Panel fileListPanel;
    Panel opzioniPanel;
    Panel pulsantiPanel;
    Label partFolderL;
    Label searchDirsLabel;
    ListBox searchDirsL;
    CheckBox esportaModelliC;
    CheckBox esportaCurveC;
    CheckBox esportaTavoleC;
    CheckBox exportBlankedC;
    CheckBox memorySaveModeC;
    CheckBox zipFileC;
    Button OkB;
    Button CancelB;

    /// <summary>
    /// The options go in two columns 170 apart and rows 24 apart; for example i = 3 gives (182,
    /// 84). Tab order runs partFolder 0, options 1 to 6, OK 7, Cancel 8.
    /// </summary>
    void InitializeComponent()
    {
      this.partFolder = new TextBox();
      this.fileListPanel = new Panel();
      this.opzioniPanel = new Panel();
      this.pulsantiPanel = new Panel();
      this.partFolderL = new Label();
      this.searchDirsLabel = new Label();
      this.searchDirsL = new ListBox();
      this.esportaModelliC = new CheckBox();
      this.esportaCurveC = new CheckBox();
      this.esportaTavoleC = new CheckBox();
      this.exportBlankedC = new CheckBox();
      this.memorySaveModeC = new CheckBox();
      this.zipFileC = new CheckBox();
      this.OkB = new Button();
      this.CancelB = new Button();
      this.opzioniPanel.SuspendLayout();
      this.pulsantiPanel.SuspendLayout();
      this.fileListPanel.SuspendLayout();
      this.SuspendLayout();
      //
      // partFolderL
      //
      this.partFolderL.AutoSize = true;
      this.partFolderL.Location = new System.Drawing.Point(12, 12);
      this.partFolderL.Text = "Output";
      //
      // partFolder
      //
      this.partFolder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.partFolder.Location = new System.Drawing.Point(12, 30);
      this.partFolder.Size = new System.Drawing.Size(336, 20);
      this.partFolder.Name = "partFolder";
      this.partFolder.TabIndex = 0;
      //
      // esportaModelliC ... zipFileC
      //
      CheckBox[] opzioni = new CheckBox[] { esportaModelliC, esportaCurveC, esportaTavoleC, exportBlankedC, memorySaveModeC, zipFileC };
      string[] testi = new string[] { "Export Models", "Export Curves", "Export Drawings", "Export Blanked Objects", "Memory Save Mode", "Compressed File" };
      for (int i = 0; i < opzioni.Length; i++)
      {
        opzioni[i].AutoSize = true;
        opzioni[i].Location = new System.Drawing.Point(12 + (i % 2) * 170, 60 + (i / 2) * 24);
        opzioni[i].Text = testi[i];
        opzioni[i].TabIndex = 1 + i;
      }
      //
      // opzioniPanel
      //
      this.opzioniPanel.Dock = DockStyle.Top;
      this.opzioniPanel.Size = new System.Drawing.Size(360, 132);
      this.opzioniPanel.Controls.Add(this.partFolderL);
      this.opzioniPanel.Controls.Add(this.partFolder);
      this.opzioniPanel.Controls.AddRange(opzioni);
      //
      // fileListPanel
      //
      this.fileListPanel.Dock = DockStyle.Fill;
      this.fileListPanel.Size = new System.Drawing.Size(360, 160);
      this.fileListPanel.Padding = new Padding(12, 0, 12, 0);
      this.fileListPanel.Name = "fileListPanel";
      this.fileListPanel.Controls.Add(this.searchDirsL);
      this.fileListPanel.Controls.Add(this.searchDirsLabel);
      //
      // searchDirsLabel
      //
      this.searchDirsLabel.Dock = DockStyle.Top;
      this.searchDirsLabel.Height = 18;
      this.searchDirsLabel.Text = "Search Directories";
      //
      // searchDirsL
      //
      this.searchDirsL.Dock = DockStyle.Fill;
      this.searchDirsL.HorizontalScrollbar = true;
      //
      // OkB
      //
      this.OkB.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.OkB.Location = new System.Drawing.Point(192, 8);
      this.OkB.Size = new System.Drawing.Size(75, 28);
      this.OkB.Text = "OK";
      this.OkB.TabIndex = 7;
      this.OkB.Click += new EventHandler(this.OkB_Click);
      //
      // CancelB
      //
      this.CancelB.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.CancelB.Location = new System.Drawing.Point(273, 8);
      this.CancelB.Size = new System.Drawing.Size(75, 28);
      this.CancelB.Text = "Cancel";
      this.CancelB.TabIndex = 8;
      this.CancelB.Click += new EventHandler(this.CancelB_Click);
      //
      // pulsantiPanel
      //
      this.pulsantiPanel.Dock = DockStyle.Bottom;
      this.pulsantiPanel.Size = new System.Drawing.Size(360, 44);
      this.pulsantiPanel.Controls.Add(this.OkB);
      this.pulsantiPanel.Controls.Add(this.CancelB);
      //
      // Settaggi
      //
      // The Fill panel is added first (frontmost), so the Top and Bottom panels dock before it.
      this.AcceptButton = this.OkB;
      this.CancelButton = this.CancelB;
      this.ClientSize = new System.Drawing.Size(360, 336);
      this.Controls.Add(this.fileListPanel);
      this.Controls.Add(this.opzioniPanel);
      this.Controls.Add(this.pulsantiPanel);
      this.Name = "Settaggi";
      this.Text = "NX2Bly Settings";
      this.opzioniPanel.ResumeLayout(false);
      this.opzioniPanel.PerformLayout();
      this.pulsantiPanel.ResumeLayout(false);
      this.fileListPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
