/*
 * A fixed tool-window dialog that builds a STEP model from the dimensions the user enters and
 * writes it under OpenGLForm.DirDRARIRA. The constructor picks one of two modes by showing either
 * the gauge box or the machine and working-area boxes. CreateButton_Click later reads that
 * visibility back to decide what to build. Gauge mode generates a rectangular or circular
 * structure with StepAssembly and writes it to the TABLES folder. Machine mode loads a master STEP
 * file, keeps and repositions the chosen head models, appends a base block and writes the result
 * to the MACHINES folder. The outcome is left in DialogResult.
 */
namespace JalvoVo
{
    using StepLib;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public class CreateItem : Form
    {
        /// <summary>
        /// Set only by CreateButton_Click, to &lt;DirDRARIRA&gt;\JalvoVo\TABLES or \MACHINES plus
        /// the file name and ".stp". It stays null until the button is pressed, and it is set even
        /// when the dialog then ends with Abort.
        /// </summary>
        public string PathtoSave;
        /// <summary>
        /// Holds the six working-area bounds that CreateButton_Click fills. It is allocated in the
        /// constructor, so its length is always 6.
        /// </summary>
        public double[] CubeA;
        private IContainer components;
        /// <summary>
        /// The item order Vertical, Frontal, Side maps to SelectedIndex 0, 1 and 2, which
        /// CreateButton_Click matches against the head model names.
        /// </summary>
        public ComboBox headtype;
        private NumericUpDown BaseDimX;
        private NumericUpDown BaseDimY;
        private Label HeadTypeLabel;
        private Label label13;
        private Label label12;
        private GroupBox CreateMachineBox;
        private GroupBox CreateTableBox;
        private NumericUpDown LE;
        private NumericUpDown H;
        private NumericUpDown WI;
        private ComboBox TableType;
        private Label label5;
        private Label label1;
        private Label label3;
        private Label label2;
        private Button CreateButton;
        private Label label4;
        private TextBox Fname;
        /// <summary>
        /// Created with components as its container, so Dispose releases it along with the
        /// container.
        /// </summary>
        private ToolTip toolTip1;
        /// <summary>
        /// Holds a single item, Rectangular, at index 0. CreateButton_Click loads the rectangular
        /// master only for that index.
        /// </summary>
        public ComboBox BaseType;
        private Label BaseTypeLabel;
        private GroupBox WABox;
        private NumericUpDown XMin;
        private Label label11;
        private Label label8;
        private Label label10;
        private NumericUpDown YMin;
        private Label label7;
        private NumericUpDown XMax;
        private Label label9;
        private NumericUpDown ZMin;
        private NumericUpDown YMax;
        private NumericUpDown ZMax;
        private Label label6;
        private BackgroundWorker backgroundWorker1;
        private PictureBox pictureBox1;

        public CreateItem(int type)
        {
            // Must run first, because every control field is null until it creates them.
            this.InitializeComponent();
            // Abort is the default, so closing the dialog without creating anything reports Abort.
            this.DialogResult = DialogResult.Abort;
            this.CubeA = new double[6];
            // Type 1 is gauge mode and type 2 is machine mode. The designer hides CreateTableBox
            // and WABox and shows CreateMachineBox by default.
            if (type == 1)
            {
                this.CreateTableBox.Visible = true;
                this.CreateMachineBox.Visible = false;
                this.WABox.Visible = false;
            }
            else if (type == 2)
            {
                this.CreateTableBox.Visible = false;
                this.CreateMachineBox.Visible = true;
                this.WABox.Visible = true;
            }
            else
            {
                this.Close();
            }
            this.CreateButton.BringToFront();
        }

        /// <summary>
        /// Runs on every edit of Fname. Any one of the listed characters disables the button and
        /// turns the box red. Otherwise the box turns white and the button is enabled only for a
        /// non-empty name. For example "base?1" is rejected, "base1" enables the button, and
        /// clearing the text disables it without a warning.
        /// </summary>
        private void Fname_TextChanged(object sender, EventArgs e)
        {
            // CreateButton starts disabled in the designer, so it is enabled only after the first
            // edit of the name.
            if ((((this.Fname.Text.Contains("*") || this.Fname.Text.Contains(":")) || (this.Fname.Text.Contains("<") || this.Fname.Text.Contains(">"))) || ((this.Fname.Text.Contains("\"") || this.Fname.Text.Contains(@"\")) || (this.Fname.Text.Contains("|") || this.Fname.Text.Contains("/")))) || (this.Fname.Text.Contains("'") || this.Fname.Text.Contains("?")))
            {
                this.CreateButton.Enabled = false;
                this.Fname.BackColor = Color.LightCoral;
                // The tooltip stays up for 2000 ms.
                this.toolTip1.Show("Filenames cannot contain these characters: * : ? < > ' \" \\ / | ", this, this.Fname.Location, 0x7d0);
            }
            else
            {
                this.CreateButton.Enabled = this.Fname.Text.Length > 0;
                this.Fname.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Fills CubeA, builds the model in a fresh StepAssembly, writes it with ScriviStep and
        /// closes with OK. The machine branch can instead close with Abort and return early. The
        /// file name is taken straight from Fname, as screened by Fname_TextChanged.
        /// </summary>
        private void CreateButton_Click(object sender, EventArgs e)
        {
            // CubeA is stored as min/max pairs per axis: [XMin, XMax, YMin, YMax, ZMin, ZMax]. It
            // is filled in both modes.
            this.CubeA[0] = (double) this.XMin.Value;
            this.CubeA[2] = (double) this.YMin.Value;
            this.CubeA[4] = (double) this.ZMin.Value;
            this.CubeA[1] = (double) this.XMax.Value;
            this.CubeA[3] = (double) this.YMax.Value;
            this.CubeA[5] = (double) this.ZMax.Value;
            StepAssembly assembly = new StepAssembly();
            // The mode is taken from which group box the constructor made visible.
            if (this.CreateTableBox.Visible)
            {
                // With a name of "G1" the target becomes <DirDRARIRA>\JalvoVo\TABLES\G1.stp. No
                // existence check is made in this branch, so the path goes straight to ScriviStep.
                this.PathtoSave = Path.Combine(OpenGLForm.DirDRARIRA, @"JalvoVo\TABLES");
                this.PathtoSave = Path.Combine(this.PathtoSave, this.Fname.Text + ".stp");
                // The indexes follow TableType's item order: TF, TR, Circular. The circular gauge
                // uses WI as its size and ignores LE.
                if (this.TableType.SelectedIndex == 0)
                {
                    // TF and TR differ only in the last argument, which is true for TF and false
                    // for TR. WI, LE and H are passed in that order.
                    assembly.CompilaStrutturaRect((double) this.WI.Value, (double) this.LE.Value, (double) this.H.Value, true);
                }
                else if (this.TableType.SelectedIndex == 1)
                {
                    assembly.CompilaStrutturaRect((double) this.WI.Value, (double) this.LE.Value, (double) this.H.Value, false);
                }
                else if (this.TableType.SelectedIndex == 2)
                {
                    assembly.CompilaStrutturaCirc((double) this.WI.Value, (double) this.H.Value);
                }
                assembly.ScriviStep(this.PathtoSave);
            }
            else
            {
                this.PathtoSave = Path.Combine(OpenGLForm.DirDRARIRA, @"JalvoVo\MACHINES");
                this.PathtoSave = Path.Combine(this.PathtoSave, this.Fname.Text + ".stp");
                // The overwrite prompt is keyed on the .melnotor file beside the target, not on the
                // .stp itself. When it is confirmed, both files are deleted before the new model
                // is written.
                string path = Path.ChangeExtension(this.PathtoSave, ".melnotor");
                if (File.Exists(path))
                {
                    // Answering No leaves both existing files untouched.
                    if (MessageBox.Show(path + "\r\nalready exist in your Database. Do you want to overwrite it ?", "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        this.DialogResult = DialogResult.Abort;
                        this.Close();
                        base.Dispose();
                        return;
                    }
                    // If either delete throws, the dialog ends with Abort and nothing is written.
                    try
                    {
                        File.Delete(path);
                        if (File.Exists(this.PathtoSave))
                        {
                            File.Delete(this.PathtoSave);
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Error in overwriting old file,please delete it manually", "Error");
                        this.DialogResult = DialogResult.Abort;
                        this.Close();
                        base.Dispose();
                        return;
                    }
                }
                // Collects the kept head models in the order they appear in the master file.
                List<Modello> list = new List<Modello>();
                // Only index 0 picks the rectangular master. Any other index, including no
                // selection, loads the circular master.
                if (this.BaseType.SelectedIndex == 0)
                {
                    // LeggiStepFile fills the assembly from the master file, so Parti[0] below
                    // refers to the master's first part.
                    assembly.LeggiStepFile(Path.Combine(OpenGLForm.DirDRARIRA, @"JalvoVo\MACHINES\Macchina_Master_Rect.stp"));
                }
                else
                {
                    assembly.LeggiStepFile(Path.Combine(OpenGLForm.DirDRARIRA, @"JalvoVo\MACHINES\Macchina_Master_Circ.stp"));
                }
                // Only the head model that matches headtype is kept from part 0. Every other model
                // in the master file is dropped. "Side" (index 2) keeps two heads.
                foreach (Modello modello in assembly.Parti[0].ML)
                {
                    if ((this.headtype.SelectedIndex == 2) && (modello.Nome == "HEAD_SIDEM"))
                    {
                        // The side heads sit on the X faces of the working area, centred in Y and
                        // Z. SIDEM goes at XMin and SIDEP at XMax.
                        modello.MuoviModello(new double[] { this.CubeA[0], (this.CubeA[2] + this.CubeA[3]) / 2.0, (this.CubeA[4] + this.CubeA[5]) / 2.0 });
                        list.Add(modello);
                        continue;
                    }
                    if ((this.headtype.SelectedIndex == 2) && (modello.Nome == "HEAD_SIDEP"))
                    {
                        // With the default area of -1000..1000 on every axis, SIDEM goes to
                        // (-1000, 0, 0) and SIDEP goes to (1000, 0, 0).
                        modello.MuoviModello(new double[] { this.CubeA[1], (this.CubeA[2] + this.CubeA[3]) / 2.0, (this.CubeA[4] + this.CubeA[5]) / 2.0 });
                        list.Add(modello);
                        continue;
                    }
                    if ((this.headtype.SelectedIndex == 0) && (modello.Nome == "HEAD_VERTICAL"))
                    {
                        // The vertical head sits at the top of the working area, centred in X and
                        // Y. With the default area of -1000..1000 on every axis, it goes to (0, 0,
                        // 1000).
                        modello.MuoviModello(new double[] { (this.CubeA[0] + this.CubeA[1]) / 2.0, (this.CubeA[2] + this.CubeA[3]) / 2.0, this.CubeA[5] });
                        list.Add(modello);
                        continue;
                    }
                    // With the default working area, the frontal head goes to (0, -1000, 0).
                    if ((this.headtype.SelectedIndex == 1) && (modello.Nome == "HEAD_FRONTAL"))
                    {
                        // The frontal head sits on the YMin face, centred in X and Z.
                        modello.MuoviModello(new double[] { (this.CubeA[0] + this.CubeA[1]) / 2.0, this.CubeA[2], (this.CubeA[4] + this.CubeA[5]) / 2.0 });
                        list.Add(modello);
                    }
                }
                // Part 0 is rebuilt so that it holds the kept heads followed by the new base
                // block.
                assembly.Parti[0].ML.Clear();
                foreach (Modello modello2 in list)
                {
                    assembly.Parti[0].ML.Add(modello2);
                }
                Modello item = new Modello();
                // The base block is BaseDimX by BaseDimY, with a fixed height of 100.
                item.AggiungiCubo((double) this.BaseDimX.Value, (double) this.BaseDimY.Value, 100.0);
                // Added after the heads, so the base block is always the last model of part 0.
                assembly.Parti[0].ML.Add(item);
                // Only part 0 has been rebuilt. Any other parts read from the master file go to
                // ScriviStep as they were loaded.
                assembly.ScriviStep(this.PathtoSave);
            }
            // OK is reported only after ScriviStep has returned.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Releases the designer container, which owns toolTip1, before the base Form disposes its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Decimal constructors whose last element is -2147483648 set the sign
        /// bit, so those bounds and defaults are negative. The working area defaults to -1000..1000
        /// on each axis. XMin ranges over ±100000 and the other five bounds over ±10000. BaseDimX
        /// spans 600..10000 with a default of 1200, and BaseDimY spans 400..10000 with a default of
        /// 1000. WI, LE and H go up to 2000, with defaults of 800, 800 and 30. CreateButton is the
        /// AcceptButton, so Enter triggers it once it is enabled.
        /// </summary>
        private void InitializeComponent()
        {
	    this.components = new System.ComponentModel.Container ();
	    this.headtype = new System.Windows.Forms.ComboBox ();
	    this.BaseDimX = new System.Windows.Forms.NumericUpDown ();
	    this.BaseDimY = new System.Windows.Forms.NumericUpDown ();
	    this.HeadTypeLabel = new System.Windows.Forms.Label ();
	    this.label13 = new System.Windows.Forms.Label ();
	    this.label12 = new System.Windows.Forms.Label ();
	    this.CreateMachineBox = new System.Windows.Forms.GroupBox ();
	    this.BaseType = new System.Windows.Forms.ComboBox ();
	    this.BaseTypeLabel = new System.Windows.Forms.Label ();
	    this.CreateTableBox = new System.Windows.Forms.GroupBox ();
	    this.LE = new System.Windows.Forms.NumericUpDown ();
	    this.H = new System.Windows.Forms.NumericUpDown ();
	    this.WI = new System.Windows.Forms.NumericUpDown ();
	    this.TableType = new System.Windows.Forms.ComboBox ();
	    this.label5 = new System.Windows.Forms.Label ();
	    this.label1 = new System.Windows.Forms.Label ();
	    this.label3 = new System.Windows.Forms.Label ();
	    this.label2 = new System.Windows.Forms.Label ();
	    this.CreateButton = new System.Windows.Forms.Button ();
	    this.label4 = new System.Windows.Forms.Label ();
	    this.Fname = new System.Windows.Forms.TextBox ();
	    this.toolTip1 = new System.Windows.Forms.ToolTip (this.components);
	    this.WABox = new System.Windows.Forms.GroupBox ();
	    this.XMin = new System.Windows.Forms.NumericUpDown ();
	    this.label11 = new System.Windows.Forms.Label ();
	    this.label8 = new System.Windows.Forms.Label ();
	    this.label10 = new System.Windows.Forms.Label ();
	    this.YMin = new System.Windows.Forms.NumericUpDown ();
	    this.label7 = new System.Windows.Forms.Label ();
	    this.XMax = new System.Windows.Forms.NumericUpDown ();
	    this.label9 = new System.Windows.Forms.Label ();
	    this.ZMin = new System.Windows.Forms.NumericUpDown ();
	    this.YMax = new System.Windows.Forms.NumericUpDown ();
	    this.ZMax = new System.Windows.Forms.NumericUpDown ();
	    this.label6 = new System.Windows.Forms.Label ();
	    this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker ();
	    ((System.ComponentModel.ISupportInitialize)(this.BaseDimX)).BeginInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.BaseDimY)).BeginInit ();
	    this.CreateMachineBox.SuspendLayout ();
	    this.CreateTableBox.SuspendLayout ();
	    ((System.ComponentModel.ISupportInitialize)(this.LE)).BeginInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.H)).BeginInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.WI)).BeginInit ();
	    this.WABox.SuspendLayout ();
	    ((System.ComponentModel.ISupportInitialize)(this.XMin)).BeginInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.YMin)).BeginInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.XMax)).BeginInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.ZMin)).BeginInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.YMax)).BeginInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.ZMax)).BeginInit ();
	    this.pictureBox1 = new System.Windows.Forms.PictureBox ();
	    ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit ();
	    this.SuspendLayout ();
	    // 
	    // headtype
	    // 
	    this.headtype.FormattingEnabled = true;
	    this.headtype.Items.AddRange (new object[] {
		"Vertical",
		"Frontal",
		"Side"});
	    this.headtype.Location = new System.Drawing.Point (100, 49);
	    this.headtype.Name = "headtype";
	    this.headtype.Size = new System.Drawing.Size (121, 21);
	    this.headtype.TabIndex = 10;
	    this.headtype.Text = "Vertical";
	    // 
	    // BaseDimX
	    // 
	    this.BaseDimX.Location = new System.Drawing.Point (115, 78);
	    this.BaseDimX.Maximum = new decimal (new int[] {
		    10000,
		    0,
		    0,
		    0});
	    this.BaseDimX.Minimum = new decimal (new int[] {
		    600,
		    0,
		    0,
		    0});
	    this.BaseDimX.Name = "BaseDimX";
	    this.BaseDimX.Size = new System.Drawing.Size (106, 20);
	    this.BaseDimX.TabIndex = 5;
	    this.BaseDimX.Value = new decimal (new int[] {
		    1200,
		    0,
		    0,
		    0});
	    // 
	    // BaseDimY
	    // 
	    this.BaseDimY.Location = new System.Drawing.Point (115, 103);
	    this.BaseDimY.Maximum = new decimal (new int[] {
		    10000,
		    0,
		    0,
		    0});
	    this.BaseDimY.Minimum = new decimal (new int[] {
		    400,
		    0,
		    0,
		    0});
	    this.BaseDimY.Name = "BaseDimY";
	    this.BaseDimY.Size = new System.Drawing.Size (106, 20);
	    this.BaseDimY.TabIndex = 4;
	    this.BaseDimY.Value = new decimal (new int[] {
		    1000,
		    0,
		    0,
		    0});
	    // 
	    // HeadTypeLabel
	    // 
	    this.HeadTypeLabel.AutoSize = true;
	    this.HeadTypeLabel.Location = new System.Drawing.Point (14, 52);
	    this.HeadTypeLabel.Name = "HeadTypeLabel";
	    this.HeadTypeLabel.Size = new System.Drawing.Size (60, 13);
	    this.HeadTypeLabel.TabIndex = 7;
	    this.HeadTypeLabel.Text = "Head Type";
	    // 
	    // label13
	    // 
	    this.label13.AutoSize = true;
	    this.label13.Location = new System.Drawing.Point (14, 105);
	    this.label13.Name = "label13";
	    this.label13.Size = new System.Drawing.Size (62, 13);
	    this.label13.TabIndex = 6;
	    this.label13.Text = "Base Dim Y";
	    // 
	    // label12
	    // 
	    this.label12.AutoSize = true;
	    this.label12.Location = new System.Drawing.Point (14, 80);
	    this.label12.Name = "label12";
	    this.label12.Size = new System.Drawing.Size (62, 13);
	    this.label12.TabIndex = 9;
	    this.label12.Text = "Base Dim X";
	    // 
	    // CreateMachineBox
	    // 
	    this.CreateMachineBox.Controls.Add (this.headtype);
	    this.CreateMachineBox.Controls.Add (this.label12);
	    this.CreateMachineBox.Controls.Add (this.BaseType);
	    this.CreateMachineBox.Controls.Add (this.label13);
	    this.CreateMachineBox.Controls.Add (this.HeadTypeLabel);
	    this.CreateMachineBox.Controls.Add (this.BaseDimX);
	    this.CreateMachineBox.Controls.Add (this.BaseDimY);
	    this.CreateMachineBox.Controls.Add (this.BaseTypeLabel);
	    this.CreateMachineBox.Location = new System.Drawing.Point (10, 96);
	    this.CreateMachineBox.Name = "CreateMachineBox";
	    this.CreateMachineBox.Size = new System.Drawing.Size (235, 143);
	    this.CreateMachineBox.TabIndex = 12;
	    this.CreateMachineBox.TabStop = false;
	    this.CreateMachineBox.Text = "Create Machine";
	    // 
	    // BaseType
	    // 
	    this.BaseType.FormattingEnabled = true;
	    this.BaseType.Items.AddRange (new object[] {
		"Rectangular"});
	    this.BaseType.Location = new System.Drawing.Point (100, 23);
	    this.BaseType.Name = "BaseType";
	    this.BaseType.Size = new System.Drawing.Size (121, 21);
	    this.BaseType.TabIndex = 11;
	    this.BaseType.Text = "Rectangular";
	    // 
	    // BaseTypeLabel
	    // 
	    this.BaseTypeLabel.AutoSize = true;
	    this.BaseTypeLabel.Location = new System.Drawing.Point (14, 26);
	    this.BaseTypeLabel.Name = "BaseTypeLabel";
	    this.BaseTypeLabel.Size = new System.Drawing.Size (58, 13);
	    this.BaseTypeLabel.TabIndex = 8;
	    this.BaseTypeLabel.Text = "Base Type";
	    // 
	    // CreateTableBox
	    // 
	    this.CreateTableBox.Controls.Add (this.LE);
	    this.CreateTableBox.Controls.Add (this.H);
	    this.CreateTableBox.Controls.Add (this.WI);
	    this.CreateTableBox.Controls.Add (this.TableType);
	    this.CreateTableBox.Controls.Add (this.label5);
	    this.CreateTableBox.Controls.Add (this.label1);
	    this.CreateTableBox.Controls.Add (this.label3);
	    this.CreateTableBox.Controls.Add (this.label2);
	    this.CreateTableBox.Location = new System.Drawing.Point (10, 98);
	    this.CreateTableBox.Name = "CreateTableBox";
	    this.CreateTableBox.Size = new System.Drawing.Size (235, 140);
	    this.CreateTableBox.TabIndex = 13;
	    this.CreateTableBox.TabStop = false;
	    this.CreateTableBox.Text = "Create Base Gauge";
	    this.CreateTableBox.Visible = false;
	    // 
	    // LE
	    // 
	    this.LE.Increment = new decimal (new int[] {
		    50,
		    0,
		    0,
		    0});
	    this.LE.Location = new System.Drawing.Point (125, 101);
	    this.LE.Maximum = new decimal (new int[] {
		    2000,
		    0,
		    0,
		    0});
	    this.LE.Name = "LE";
	    this.LE.Size = new System.Drawing.Size (59, 20);
	    this.LE.TabIndex = 9;
	    this.LE.Value = new decimal (new int[] {
		    800,
		    0,
		    0,
		    0});
	    // 
	    // H
	    // 
	    this.H.Increment = new decimal (new int[] {
		    5,
		    0,
		    0,
		    0});
	    this.H.Location = new System.Drawing.Point (125, 59);
	    this.H.Maximum = new decimal (new int[] {
		    2000,
		    0,
		    0,
		    0});
	    this.H.Name = "H";
	    this.H.Size = new System.Drawing.Size (59, 20);
	    this.H.TabIndex = 10;
	    this.H.Value = new decimal (new int[] {
		    30,
		    0,
		    0,
		    0});
	    // 
	    // WI
	    // 
	    this.WI.Increment = new decimal (new int[] {
		    50,
		    0,
		    0,
		    0});
	    this.WI.Location = new System.Drawing.Point (125, 80);
	    this.WI.Maximum = new decimal (new int[] {
		    2000,
		    0,
		    0,
		    0});
	    this.WI.Name = "WI";
	    this.WI.Size = new System.Drawing.Size (59, 20);
	    this.WI.TabIndex = 11;
	    this.WI.Value = new decimal (new int[] {
		    800,
		    0,
		    0,
		    0});
	    // 
	    // TableType
	    // 
	    this.TableType.DisplayMember = "TF";
	    this.TableType.FormattingEnabled = true;
	    this.TableType.Items.AddRange (new object[] {
		"TF",
		"TR",
		"Circular"});
	    this.TableType.Location = new System.Drawing.Point (84, 20);
	    this.TableType.Name = "TableType";
	    this.TableType.Size = new System.Drawing.Size (123, 21);
	    this.TableType.TabIndex = 4;
	    this.TableType.Text = "TF";
	    this.TableType.ValueMember = "TF";
	    // 
	    // label5
	    // 
	    this.label5.AutoSize = true;
	    this.label5.Location = new System.Drawing.Point (51, 66);
	    this.label5.Name = "label5";
	    this.label5.Size = new System.Drawing.Size (15, 13);
	    this.label5.TabIndex = 5;
	    this.label5.Text = "H";
	    // 
	    // label1
	    // 
	    this.label1.AutoSize = true;
	    this.label1.Location = new System.Drawing.Point (30, 26);
	    this.label1.Name = "label1";
	    this.label1.Size = new System.Drawing.Size (31, 13);
	    this.label1.TabIndex = 6;
	    this.label1.Text = "Type";
	    // 
	    // label3
	    // 
	    this.label3.AutoSize = true;
	    this.label3.Location = new System.Drawing.Point (51, 87);
	    this.label3.Name = "label3";
	    this.label3.Size = new System.Drawing.Size (51, 13);
	    this.label3.TabIndex = 7;
	    this.label3.Text = "Width (X)";
	    // 
	    // label2
	    // 
	    this.label2.AutoSize = true;
	    this.label2.Location = new System.Drawing.Point (51, 108);
	    this.label2.Name = "label2";
	    this.label2.Size = new System.Drawing.Size (56, 13);
	    this.label2.TabIndex = 8;
	    this.label2.Text = "Length (Y)";
	    // 
	    // CreateButton
	    // 
	    this.CreateButton.Enabled = false;
	    this.CreateButton.Location = new System.Drawing.Point (43, 370);
	    this.CreateButton.Name = "CreateButton";
	    this.CreateButton.Size = new System.Drawing.Size (161, 24);
	    this.CreateButton.TabIndex = 14;
	    this.CreateButton.Text = "Create and Import";
	    this.CreateButton.UseVisualStyleBackColor = true;
	    this.CreateButton.Click += new System.EventHandler (this.CreateButton_Click);
	    // 
	    // label4
	    // 
	    this.label4.AutoSize = true;
	    this.label4.Location = new System.Drawing.Point (11, 68);
	    this.label4.Name = "label4";
	    this.label4.Size = new System.Drawing.Size (51, 13);
	    this.label4.TabIndex = 15;
	    this.label4.Text = "FileName";
	    // 
	    // Fname
	    // 
	    this.Fname.Location = new System.Drawing.Point (68, 65);
	    this.Fname.Name = "Fname";
	    this.Fname.Size = new System.Drawing.Size (177, 20);
	    this.Fname.TabIndex = 16;
	    this.Fname.TextChanged += new System.EventHandler (this.Fname_TextChanged);
	    // 
	    // WABox
	    // 
	    this.WABox.Controls.Add (this.XMin);
	    this.WABox.Controls.Add (this.label11);
	    this.WABox.Controls.Add (this.label8);
	    this.WABox.Controls.Add (this.label10);
	    this.WABox.Controls.Add (this.YMin);
	    this.WABox.Controls.Add (this.label7);
	    this.WABox.Controls.Add (this.XMax);
	    this.WABox.Controls.Add (this.label9);
	    this.WABox.Controls.Add (this.ZMin);
	    this.WABox.Controls.Add (this.YMax);
	    this.WABox.Controls.Add (this.ZMax);
	    this.WABox.Controls.Add (this.label6);
	    this.WABox.Location = new System.Drawing.Point (10, 245);
	    this.WABox.Name = "WABox";
	    this.WABox.Size = new System.Drawing.Size (235, 116);
	    this.WABox.TabIndex = 17;
	    this.WABox.TabStop = false;
	    this.WABox.Text = "Machine Working Area";
	    this.WABox.Visible = false;
	    // 
	    // XMin
	    // 
	    this.XMin.Increment = new decimal (new int[] {
		    50,
		    0,
		    0,
		    0});
	    this.XMin.Location = new System.Drawing.Point (50, 26);
	    this.XMin.Maximum = new decimal (new int[] {
		    100000,
		    0,
		    0,
		    0});
	    this.XMin.Minimum = new decimal (new int[] {
		    100000,
		    0,
		    0,
		    -2147483648});
	    this.XMin.Name = "XMin";
	    this.XMin.Size = new System.Drawing.Size (62, 20);
	    this.XMin.TabIndex = 6;
	    this.XMin.Value = new decimal (new int[] {
		    1000,
		    0,
		    0,
		    -2147483648});
	    // 
	    // label11
	    // 
	    this.label11.AutoSize = true;
	    this.label11.Location = new System.Drawing.Point (118, 80);
	    this.label11.Name = "label11";
	    this.label11.Size = new System.Drawing.Size (37, 13);
	    this.label11.TabIndex = 11;
	    this.label11.Text = "Z Max";
	    // 
	    // label8
	    // 
	    this.label8.AutoSize = true;
	    this.label8.Location = new System.Drawing.Point (14, 80);
	    this.label8.Name = "label8";
	    this.label8.Size = new System.Drawing.Size (34, 13);
	    this.label8.TabIndex = 10;
	    this.label8.Text = "Z Min";
	    // 
	    // label10
	    // 
	    this.label10.AutoSize = true;
	    this.label10.Location = new System.Drawing.Point (119, 54);
	    this.label10.Name = "label10";
	    this.label10.Size = new System.Drawing.Size (37, 13);
	    this.label10.TabIndex = 13;
	    this.label10.Text = "Y Max";
	    // 
	    // YMin
	    // 
	    this.YMin.Increment = new decimal (new int[] {
		    50,
		    0,
		    0,
		    0});
	    this.YMin.Location = new System.Drawing.Point (50, 52);
	    this.YMin.Maximum = new decimal (new int[] {
		    10000,
		    0,
		    0,
		    0});
	    this.YMin.Minimum = new decimal (new int[] {
		    10000,
		    0,
		    0,
		    -2147483648});
	    this.YMin.Name = "YMin";
	    this.YMin.Size = new System.Drawing.Size (62, 20);
	    this.YMin.TabIndex = 2;
	    this.YMin.Value = new decimal (new int[] {
		    1000,
		    0,
		    0,
		    -2147483648});
	    // 
	    // label7
	    // 
	    this.label7.AutoSize = true;
	    this.label7.Location = new System.Drawing.Point (14, 54);
	    this.label7.Name = "label7";
	    this.label7.Size = new System.Drawing.Size (34, 13);
	    this.label7.TabIndex = 12;
	    this.label7.Text = "Y Min";
	    // 
	    // XMax
	    // 
	    this.XMax.Increment = new decimal (new int[] {
		    50,
		    0,
		    0,
		    0});
	    this.XMax.Location = new System.Drawing.Point (158, 25);
	    this.XMax.Maximum = new decimal (new int[] {
		    10000,
		    0,
		    0,
		    0});
	    this.XMax.Minimum = new decimal (new int[] {
		    10000,
		    0,
		    0,
		    -2147483648});
	    this.XMax.Name = "XMax";
	    this.XMax.Size = new System.Drawing.Size (62, 20);
	    this.XMax.TabIndex = 4;
	    this.XMax.Value = new decimal (new int[] {
		    1000,
		    0,
		    0,
		    0});
	    // 
	    // label9
	    // 
	    this.label9.AutoSize = true;
	    this.label9.Location = new System.Drawing.Point (119, 28);
	    this.label9.Name = "label9";
	    this.label9.Size = new System.Drawing.Size (37, 13);
	    this.label9.TabIndex = 9;
	    this.label9.Text = "X Max";
	    // 
	    // ZMin
	    // 
	    this.ZMin.Increment = new decimal (new int[] {
		    50,
		    0,
		    0,
		    0});
	    this.ZMin.Location = new System.Drawing.Point (50, 78);
	    this.ZMin.Maximum = new decimal (new int[] {
		    10000,
		    0,
		    0,
		    0});
	    this.ZMin.Minimum = new decimal (new int[] {
		    10000,
		    0,
		    0,
		    -2147483648});
	    this.ZMin.Name = "ZMin";
	    this.ZMin.Size = new System.Drawing.Size (62, 20);
	    this.ZMin.TabIndex = 3;
	    this.ZMin.Value = new decimal (new int[] {
		    1000,
		    0,
		    0,
		    -2147483648});
	    // 
	    // YMax
	    // 
	    this.YMax.Increment = new decimal (new int[] {
		    50,
		    0,
		    0,
		    0});
	    this.YMax.Location = new System.Drawing.Point (158, 51);
	    this.YMax.Maximum = new decimal (new int[] {
		    10000,
		    0,
		    0,
		    0});
	    this.YMax.Minimum = new decimal (new int[] {
		    10000,
		    0,
		    0,
		    -2147483648});
	    this.YMax.Name = "YMax";
	    this.YMax.Size = new System.Drawing.Size (62, 20);
	    this.YMax.TabIndex = 5;
	    this.YMax.Value = new decimal (new int[] {
		    1000,
		    0,
		    0,
		    0});
	    // 
	    // ZMax
	    // 
	    this.ZMax.Increment = new decimal (new int[] {
		    50,
		    0,
		    0,
		    0});
	    this.ZMax.Location = new System.Drawing.Point (158, 77);
	    this.ZMax.Maximum = new decimal (new int[] {
		    10000,
		    0,
		    0,
		    0});
	    this.ZMax.Minimum = new decimal (new int[] {
		    10000,
		    0,
		    0,
		    -2147483648});
	    this.ZMax.Name = "ZMax";
	    this.ZMax.Size = new System.Drawing.Size (62, 20);
	    this.ZMax.TabIndex = 7;
	    this.ZMax.Value = new decimal (new int[] {
		    1000,
		    0,
		    0,
		    0});
	    // 
	    // label6
	    // 
	    this.label6.AutoSize = true;
	    this.label6.Location = new System.Drawing.Point (14, 27);
	    this.label6.Name = "label6";
	    this.label6.Size = new System.Drawing.Size (34, 13);
	    this.label6.TabIndex = 8;
	    this.label6.Text = "X Min";
	    // 
	    // pictureBox1
	    // 
	    this.pictureBox1.BackgroundImage = global::JalvoVo.Properties.Resources.Top;
	    this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
	    this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
	    this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
	    this.pictureBox1.Location = new System.Drawing.Point (0, 0);
	    this.pictureBox1.Name = "pictureBox1";
	    this.pictureBox1.Size = new System.Drawing.Size (267, 56);
	    this.pictureBox1.TabIndex = 21;
	    this.pictureBox1.TabStop = false;
	    // 
	    // CreateItem
	    // 
	    this.AcceptButton = this.CreateButton;
	    this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
	    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	    this.AutoSize = true;
	    this.ClientSize = new System.Drawing.Size (267, 413);
	    this.Controls.Add (this.pictureBox1);
	    this.Controls.Add (this.WABox);
	    this.Controls.Add (this.Fname);
	    this.Controls.Add (this.label4);
	    this.Controls.Add (this.CreateButton);
	    this.Controls.Add (this.CreateMachineBox);
	    this.Controls.Add (this.CreateTableBox);
	    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
	    this.MaximizeBox = false;
	    this.MinimizeBox = false;
	    this.Name = "CreateItem";
	    this.ShowIcon = false;
	    this.ShowInTaskbar = false;
	    this.Text = "CreateItem";
	    ((System.ComponentModel.ISupportInitialize)(this.BaseDimX)).EndInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.BaseDimY)).EndInit ();
	    this.CreateMachineBox.ResumeLayout (false);
	    this.CreateMachineBox.PerformLayout ();
	    this.CreateTableBox.ResumeLayout (false);
	    this.CreateTableBox.PerformLayout ();
	    ((System.ComponentModel.ISupportInitialize)(this.LE)).EndInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.H)).EndInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.WI)).EndInit ();
	    this.WABox.ResumeLayout (false);
	    this.WABox.PerformLayout ();
	    ((System.ComponentModel.ISupportInitialize)(this.XMin)).EndInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.YMin)).EndInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.XMax)).EndInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.ZMin)).EndInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.YMax)).EndInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.ZMax)).EndInit ();
	    ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit ();
	    this.ResumeLayout (false);
	    this.PerformLayout ();

        }
    }
}
