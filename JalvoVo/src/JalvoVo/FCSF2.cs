/*
 * Shows clamp stack parts in one of two views, chosen by whether the caller runs PrepareBreilsConf
 * or PrepareOrderConf before the form loads, and by the Text the form is given. In the
 * configuration view each Ball of the current setup becomes a column of part buttons.
 * InsertEvmerel handles parts dragged in from the file panel or between columns, and ApplyMods
 * checks a column against the library's combinations through Pilefrom, CheckTemp and CheckTemp2
 * before replacing the Ball's stack. In the library view the same panel, also referenced as
 * OrderPanel, holds quantity rows built by OrderEvmerel. ModifyLibrary_Click writes those rows
 * into the library text file on size change or closing, ImportButton_Click merges counts from
 * another file, and SendOrder_Click mails them. Drags pass the dragged button through Bfrom2,
 * CurSize selects the size group the file panel and rows show, and FixFormLayout needs FilePanel
 * and EvmerelPanel to exist.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using MileLin;
using OpenTK;
namespace JalvoVo
{
    /// <summary>
    /// A fixed-border tool window without minimize or maximize boxes, kept out of the taskbar and
    /// owned by the OpenGLForm given to the constructor, so it stays above that form.
    /// </summary>
    public class FCSF2 : Form
    {
            /// <summary>
            /// The owning OpenGLForm, which the constructor also makes the Owner. Handlers read its
            /// buttonDim for sizing and call back into it for library reloads, tool updates and
            /// rendering.
            /// </summary>
            public OpenGLForm F1;
            /// <summary>
            /// One column per Ball found by PrepareBreilsConf, in the same order the columns are
            /// added to EvmerelPanel. It is replaced on every rebuild.
            /// </summary>
            public FlowLayoutPanel[] FLPA;
            /// <summary>
            /// Set only by PrepareOrderConf, where it is the very same object as EvmerelPanel.
            /// CleanOrderPanel, FillLibraryPanel, ModifyLibrary_Click and SendOrder_Click read it,
            /// so they depend on that view having been prepared.
            /// </summary>
            public FlowLayoutPanel OrderPanel;
            /// <summary>
            /// Holds one button per listed .bly file for the current size, each named "File;" plus
            /// its code and tagged with the full file path. It stays null until a Prepare method
            /// creates it, and FixFormLayout needs it non-null.
            /// </summary>
            public FlowLayoutPanel FilePanel ;
            /// <summary>
            /// In the configuration view this is a plain Panel of Ball columns; in the library view
            /// it is a FlowLayoutPanel of quantity rows. Drop handlers compare the sender with it
            /// to tell a drop on the empty area from a drop on a column or button.
            /// </summary>
            public Panel EvmerelPanel;
            /// <summary>
            /// Exists only in the library view, so FixFormLayout and OrderEvmerel test it for null
            /// before using it.
            /// </summary>
            public Button SendOrder;
            /// <summary>
            /// The selected size group, which FCSF2_Load treats as size 16 when null. SizeSet2 sets
            /// it from the radios, and InserisciPila overwrites it with each drawn part's size, so
            /// after a column rebuild it holds the size of the last part drawn.
            /// </summary>
            EvmerelM CurSize;
            /// <summary>
            /// Running maximum of the values InserisciPila returns across all columns.
            /// </summary>
            int nbmax;
            /// <summary>
            /// True in the configuration view, where FillFilePanel keeps only body, ring and a few
            /// other part files. False in the library view, where every file with a bitmap is
            /// listed.
            /// </summary>
            bool filter_file;
                public Button BBBB;
                /// <summary>
                /// The button being dragged. MouseDown sets it before a drag starts, and
                /// FillLibraryPanel sets it before calling OrderEvmerel directly; InsertEvmerel and
                /// OrderEvmerel read it instead of the drag data.
                /// </summary>
                public Button Bfrom2;
		        public ComboBox MachineCombo;
                 /// <summary>
                 /// Whether the library text file can be written, probed once in PrepareOrderConf.
                 /// When it is false, ModifyLibrary_Click returns at once, and the import button,
                 /// file panel, order panel and send button are disabled.
                 /// </summary>
                 bool writable;
                 private GroupBox groupBox1;
		/// <summary>
		/// The size radios and BigP all share SizeSet2, which maps the sender's Name to a size
		/// group, so these Names must stay as they are.
		/// </summary>
		public RadioButton M6;
		public RadioButton M8;
		public RadioButton M12;
		public RadioButton M10;
		public RadioButton M16;
		public RadioButton M24;
		public RadioButton M30;
        private ToolTip toolTip1;
        private CheckBox ShowComp;
        private ImageList imageList2;
        public RadioButton BigP;
        private OpenFileDialog openFileDialog1;
        private Button ImportButton;
        public CheckBox OnlyOwnedComp;
        private FlowLayoutPanel flowLayoutPanel1;
        private IContainer components;
        /// <summary>
        /// The column a drag last entered through one of its buttons, as recorded by DragEnter_.
        /// </summary>
        private FlowLayoutPanel StartFlow;
       
            /// <summary>
            /// FilePanel, EvmerelPanel and SendOrder start null. One of the Prepare methods must
            /// run before the form loads, because FixFormLayout uses FilePanel and EvmerelPanel's
            /// controls without a null check.
            /// </summary>
            public FCSF2(OpenGLForm f1)
            {

                this.F1 = f1;
                this.Owner = f1;
                this.FilePanel = null;
                this.EvmerelPanel = null;
                this.SendOrder = null;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);
            InitializeComponent();

            }
        /// <summary>
        /// Builds the fixed top strip: groupBox1 with the size radios, BigP, the import button, the
        /// owned-only box and the hidden ShowComp box, inside flowLayoutPanel1 docked at the top.
        /// Other methods index into imageList2: 0 and 1 are the locked and unlocked icons used by
        /// LockUnlock, 2 is the apply icon, and 3 and 4 are the rotation icons used by Rotate.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FCSF2));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.OnlyOwnedComp = new System.Windows.Forms.CheckBox();
            this.ImportButton = new System.Windows.Forms.Button();
            this.BigP = new System.Windows.Forms.RadioButton();
            this.ShowComp = new System.Windows.Forms.CheckBox();
            this.M6 = new System.Windows.Forms.RadioButton();
            this.M8 = new System.Windows.Forms.RadioButton();
            this.M12 = new System.Windows.Forms.RadioButton();
            this.M10 = new System.Windows.Forms.RadioButton();
            this.M16 = new System.Windows.Forms.RadioButton();
            this.M24 = new System.Windows.Forms.RadioButton();
            this.M30 = new System.Windows.Forms.RadioButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.groupBox1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.groupBox1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox1.Controls.Add(this.OnlyOwnedComp);
            this.groupBox1.Controls.Add(this.ImportButton);
            this.groupBox1.Controls.Add(this.BigP);
            this.groupBox1.Controls.Add(this.ShowComp);
            this.groupBox1.Controls.Add(this.M6);
            this.groupBox1.Controls.Add(this.M8);
            this.groupBox1.Controls.Add(this.M12);
            this.groupBox1.Controls.Add(this.M10);
            this.groupBox1.Controls.Add(this.M16);
            this.groupBox1.Controls.Add(this.M24);
            this.groupBox1.Controls.Add(this.M30);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(206, 116);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            // 
            // OnlyOwnedComp
            // 
            this.OnlyOwnedComp.AutoSize = true;
            this.OnlyOwnedComp.Location = new System.Drawing.Point(16, 93);
            this.OnlyOwnedComp.Name = "OnlyOwnedComp";
            this.OnlyOwnedComp.Size = new System.Drawing.Size(172, 17);
            this.OnlyOwnedComp.TabIndex = 24;
            this.OnlyOwnedComp.Text = "Build only owned Combinations";
            this.OnlyOwnedComp.UseVisualStyleBackColor = true;
            this.OnlyOwnedComp.CheckedChanged += new System.EventHandler(this.OnlyOwnedComp_CheckedChanged);
            // 
            // ImportButton
            // 
            this.ImportButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ImportButton.BackgroundImage")));
            this.ImportButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ImportButton.Location = new System.Drawing.Point(153, 66);
            this.ImportButton.Name = "ImportButton";
            this.ImportButton.Size = new System.Drawing.Size(38, 23);
            this.ImportButton.TabIndex = 23;
            this.toolTip1.SetToolTip(this.ImportButton, "Import Library from .txt");
            this.ImportButton.UseVisualStyleBackColor = true;
            this.ImportButton.Click += new System.EventHandler(this.ImportButton_Click);
            // 
            // BigP
            // 
            this.BigP.Appearance = System.Windows.Forms.Appearance.Button;
            this.BigP.Location = new System.Drawing.Point(12, 66);
            this.BigP.Name = "BigP";
            this.BigP.Size = new System.Drawing.Size(132, 23);
            this.BigP.TabIndex = 21;
            this.BigP.TabStop = true;
            this.BigP.Text = "Pallets\\Cubes\\Shoulders";
            this.BigP.UseVisualStyleBackColor = true;
            this.BigP.CheckedChanged += new System.EventHandler(this.SizeSet2);
            // 
            // ShowComp
            // 
            this.ShowComp.AutoSize = true;
            this.ShowComp.Enabled = false;
            this.ShowComp.Location = new System.Drawing.Point(33, 86);
            this.ShowComp.Name = "ShowComp";
            this.ShowComp.Size = new System.Drawing.Size(147, 17);
            this.ShowComp.TabIndex = 4;
            this.ShowComp.Text = "Show Component Clamps";
            this.ShowComp.UseVisualStyleBackColor = true;
            this.ShowComp.Visible = false;
            this.ShowComp.CheckedChanged += new System.EventHandler(this.ShowComp_CheckedChanged);
            // 
            // M6
            // 
            this.M6.Appearance = System.Windows.Forms.Appearance.Button;
            this.M6.Location = new System.Drawing.Point(153, 38);
            this.M6.Name = "M6";
            this.M6.Size = new System.Drawing.Size(38, 23);
            this.M6.TabIndex = 15;
            this.M6.TabStop = true;
            this.M6.Text = "M6";
            this.M6.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.M6.UseVisualStyleBackColor = true;
            this.M6.CheckedChanged += new System.EventHandler(this.SizeSet2);
            // 
            // M8
            // 
            this.M8.Appearance = System.Windows.Forms.Appearance.Button;
            this.M8.Location = new System.Drawing.Point(106, 38);
            this.M8.Name = "M8";
            this.M8.Size = new System.Drawing.Size(38, 23);
            this.M8.TabIndex = 16;
            this.M8.TabStop = true;
            this.M8.Text = "M8";
            this.M8.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.M8.UseVisualStyleBackColor = true;
            this.M8.CheckedChanged += new System.EventHandler(this.SizeSet2);
            // 
            // M12
            // 
            this.M12.Appearance = System.Windows.Forms.Appearance.Button;
            this.M12.AutoSize = true;
            this.M12.Location = new System.Drawing.Point(12, 38);
            this.M12.Name = "M12";
            this.M12.Size = new System.Drawing.Size(38, 23);
            this.M12.TabIndex = 17;
            this.M12.TabStop = true;
            this.M12.Text = "M12";
            this.M12.UseVisualStyleBackColor = true;
            this.M12.CheckedChanged += new System.EventHandler(this.SizeSet2);
            // 
            // M10
            // 
            this.M10.Appearance = System.Windows.Forms.Appearance.Button;
            this.M10.AutoSize = true;
            this.M10.Location = new System.Drawing.Point(59, 38);
            this.M10.Name = "M10";
            this.M10.Size = new System.Drawing.Size(38, 23);
            this.M10.TabIndex = 18;
            this.M10.TabStop = true;
            this.M10.Text = "M10";
            this.M10.UseVisualStyleBackColor = true;
            this.M10.CheckedChanged += new System.EventHandler(this.SizeSet2);
            // 
            // M16
            // 
            this.M16.Appearance = System.Windows.Forms.Appearance.Button;
            this.M16.AutoSize = true;
            this.M16.Location = new System.Drawing.Point(126, 11);
            this.M16.Name = "M16";
            this.M16.Size = new System.Drawing.Size(38, 23);
            this.M16.TabIndex = 13;
            this.M16.TabStop = true;
            this.M16.Text = "M16";
            this.M16.UseVisualStyleBackColor = true;
            this.M16.CheckedChanged += new System.EventHandler(this.SizeSet2);
            // 
            // M24
            // 
            this.M24.Appearance = System.Windows.Forms.Appearance.Button;
            this.M24.AutoSize = true;
            this.M24.Location = new System.Drawing.Point(79, 11);
            this.M24.Name = "M24";
            this.M24.Size = new System.Drawing.Size(38, 23);
            this.M24.TabIndex = 14;
            this.M24.TabStop = true;
            this.M24.Text = "M24";
            this.M24.UseVisualStyleBackColor = true;
            this.M24.CheckedChanged += new System.EventHandler(this.SizeSet2);
            // 
            // M30
            // 
            this.M30.Appearance = System.Windows.Forms.Appearance.Button;
            this.M30.AutoSize = true;
            this.M30.Location = new System.Drawing.Point(32, 11);
            this.M30.Name = "M30";
            this.M30.Size = new System.Drawing.Size(38, 23);
            this.M30.TabIndex = 12;
            this.M30.TabStop = true;
            this.M30.Text = "M30";
            this.M30.UseVisualStyleBackColor = true;
            this.M30.CheckedChanged += new System.EventHandler(this.SizeSet2);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.groupBox1);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(831, 122);
            this.flowLayoutPanel1.TabIndex = 3;
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "Lock.png");
            this.imageList2.Images.SetKeyName(1, "Unlocked.png");
            this.imageList2.Images.SetKeyName(2, "accept_item.png");
            this.imageList2.Images.SetKeyName(3, "Ver.png");
            this.imageList2.Images.SetKeyName(4, "hor.png");
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "txt";
            this.openFileDialog1.FileName = "Choose a Library file";
            this.openFileDialog1.Filter = "TXT Files|*.txt";
            // 
            // FCSF2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(831, 662);
            this.Controls.Add(this.flowLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FCSF2";
            this.ShowInTaskbar = false;
            this.Text = "FCSF2";
            this.Load += new System.EventHandler(this.FCSF2_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FCSF2_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Acts only in the manual configuration view. The rebuild there re-reads ShowComp.Checked,
        /// which decides whether the not-movable seats are listed as columns too.
        /// </summary>
        private void ShowComp_CheckedChanged(object sender, EventArgs e)
        {
            if(this.Text==" Manual Configuration")
                PrepareBreilsConf();
           
        }
        private void OnlyOwnedComp_CheckedChanged(object sender, EventArgs e)
        {
            // The form is disabled while the library reloads and the setting is saved, so no other
            // click can run against a half-loaded library.
            this.Enabled = false;
            // The choice is kept in a static on OpenGLForm, so LoadLib and the saved settings see
            // it, not only this form.
            OpenGLForm.onlyownedcomponent=OnlyOwnedComp.Checked;
            this.F1.LoadLib();
            ToolBarManager.SaveSettings(F1);
            this.Enabled = true; 
        }
        /// <summary>
        /// Checks the radio matching CurSize. Setting Checked raises SizeSet2, which loads the file
        /// panel for that size. A Size not listed here leaves every radio unchecked and the file
        /// panel as it was.
        /// </summary>
        private void FCSF2_Load(object sender, System.EventArgs e)
        {
            // Null takes the same branch as 16, so a form opened without a size starts on M16.
            if (this.CurSize==null || this.CurSize.Size==16)
            {
                M16.Checked = true;
            
            }
            else if (this.CurSize.Size == 6)
            {
                M6.Checked = true;
            }
            else if (this.CurSize.Size == 8)
            {
                M8.Checked = true;
            }
            else if (this.CurSize.Size == 10)
            {
                M10.Checked = true;
            }
             else if (this.CurSize.Size == 12)
            {
                M12.Checked = true;
            }
            else if (this.CurSize.Size == 24)
            {
                M24.Checked = true;
            
            }
            else if (this.CurSize.Size == 30)
            {
                M30.Checked = true;
                
            }
            // Layout is recalculated after the selection, so the width accounts for the file panel
            // just filled.
            FixFormLayout();
            this.Update();
        }
        /// <summary>
        /// Sizes the file panel to fit every button in one row at 1.1 x buttonDim each, with a
        /// minimum of 230, and sets the height to the rows needed at that width. The form width
        /// becomes the widest of the panels. EvmerelPanel must be non-null, because its controls are
        /// iterated unconditionally.
        /// </summary>
        public void FixFormLayout()
        {
            FilePanel.AutoScroll = true;
            FilePanel.Width = Math.Max((int)(F1.buttonDim * 1.1) * FilePanel.Controls.Count + F1.buttonDim / 10, 230);
            // Worked example with buttonDim 50: the step is (int)55. Ten buttons give 55*10+5 =
            // 555 wide, and 10 / (555/55 ≈ 10.09) rounds up to one row, 55 high. Three buttons
            // give 170, raised to 230, and 3 / (230/55 ≈ 4.18) still rounds up to one row.
            FilePanel.Height = (int)(F1.buttonDim * 1.1) * (int)(Math.Ceiling((double)FilePanel.Controls.Count / ((double)FilePanel.Width / (F1.buttonDim * 1.1))));
            // The form only widens here, taking the largest of its current width and the panel
            // widths.
            int newsize = this.Width;
            newsize = Math.Max(newsize, FilePanel.Width);
            if (groupBox1.Visible)
            {
                // A left margin of half the spare client width centers the group box in the
                // top-down flow panel.
                groupBox1.Margin = new Padding((ClientRectangle.Width - groupBox1.Width) / 2, 3, 3, 3);
                FilePanel.Top = groupBox1.Bottom + 3;
                newsize = Math.Max(newsize, groupBox1.Width);
            }
            if (EvmerelPanel != null)
            {
                // When EvmerelPanel exists this overrides the position under the group box, so the
                // file panel sits below the columns or order rows.
                FilePanel.Top = EvmerelPanel.Bottom + 3;
                newsize = Math.Max(newsize, EvmerelPanel.Width);
            }
            // The maximum is raised before Size is set, because Size is clamped to MaximumSize.
            // The 10000 cap leaves the height effectively free.
            MaximumSize = new Size(newsize, 10000);
            this.Update();
            Size = new Size(newsize, Height);
            // Centered using the new width; EvmerelPanel is centered the same way below.
            FilePanel.Left = (newsize - FilePanel.Width) / 2;
            if (EvmerelPanel != null)
                EvmerelPanel.Left = (newsize - EvmerelPanel.Width) / 2;
            if (SendOrder != null)
            {
                // The send button goes 10 pixels under the file panel and spans the client width,
                // so it follows the file panel whenever its row count changes.
                SendOrder.Location = new Point(0, FilePanel.Bottom + 10);
                SendOrder.Width = ClientRectangle.Width; ;
            }

            // Runs over every child on each call. In manual configuration each column gets at
            // least 50 wide and the panel height less 25 tall; elsewhere each order row gets at
            // least 60 by 60.
            foreach (Control c in EvmerelPanel.Controls)
            {
                if (this.Text == " Manual Configuration")
                    c.MinimumSize = new Size(50, this.EvmerelPanel.Height - 25);
                else
                    c.MinimumSize = new Size(60, 60);
            }
            // Resumes the layout that callers such as FillFilePanel, SizeSet2 and CleanOrderPanel
            // suspended, and lays out at once.
            ResumeLayout(true);
            
        }
        /// <summary>
        /// Merges quantities from a semicolon-separated text file into the library file under
        /// OpenGLForm.DirDRARIRA. Only lines before "PIASTRE" that hold "***" without "&lt;-&gt;"
        /// are touched. An import line matches when "C" plus its second field, with '-' turned into
        /// '_', equals the library line's ural_str. Its third field, read as a number and
        /// truncated, is then appended as "xQ" plus the count: fields "a;12-3;4.7" match "C12_3"
        /// and append "xQ4".
        /// </summary>
        public void ImportButton_Click(object sender, EventArgs e)
        {
            // Cancelling the dialog leaves everything untouched.
            if (openFileDialog1.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            int i,j;
            string beylib_path,size_str,side_str, chi_str, mat_str, h_str, eln_str, type_str, ural_str,m12_str;
            string[] lib, libtemp;
            List<string> libn = new List<string>();
            beylib_path = System.IO.Path.Combine(OpenGLForm.DirDRARIRA, "Misc\\JalvoVoLib.txt");
            lib = System.IO.File.ReadAllLines(beylib_path);
            libtemp = System.IO.File.ReadAllLines(openFileDialog1.FileName);

             // Copied into a list because matched lines are rewritten in place and the whole list
             // is written back.
             for (j = 0; j<lib.Length;j++)
                 libn.Add(lib[j]);
             bool changelib = false;
             for (j = 0; j < libn.Count; j++)
             {
                 if (libn[j].StartsWith("PIASTRE"))
                     break;
                 if (libn[j].Contains("***") && !libn[j].Contains("<->"))
                 {
                     BC.SplitEvmerelCode(libn[j].TrimStart(new char[]{'*'}), out size_str, out side_str, out chi_str, out h_str, out mat_str, out eln_str, out type_str,out ural_str, out m12_str);
                     // When the split yields an m12_str, "x" followed by it is cut out of the line
                     // before a new count is appended. FillLibraryPanel reads that same field as
                     // one leading character plus a number.
                     if (m12_str.Length > 0)
                         libn[j] = libn[j].Replace("x" + m12_str, "");

                     // Only the first matching import line is used for each library line, because
                     // of the break after a match; non-matching lines are skipped by continue.
                     for (i = 0; i < libtemp.Length; i++)
                     {
                         try
                         {
                             string[] tokenstemp = libtemp[i].Split(new char[] { ';' });
                             if ("C" +tokenstemp[1].Replace('-','_') != ural_str)
                                 continue;
                             int quantity = (int)Convert.ToDouble(tokenstemp[2]);
                             libn[j] = libn[j] + "xQ" + quantity.ToString();
                             changelib = true;
                         }
                         catch (Exception ex)
                         {
                             // A line with fewer than three fields, or whose third field is not a
                             // number, throws here. The method then returns, and since writing
                             // happens only after the loops, nothing from this import reaches the
                             // file.
                             MessageBox.Show("Not a valid Library file", "Error");
                             return;
                         }
                         break;
                     }
                 }

             }

             FileInfo f=new FileInfo(beylib_path);
             // Writes only when at least one line changed and the file is not read-only; a failed
             // write is silently ignored. After a write, the library is reloaded and the order
             // rows are rebuilt from the new quantities.
             if (changelib && !f.IsReadOnly)
             {
                 try
                 {
                     System.IO.File.WriteAllLines(beylib_path, libn.ToArray());
                     libn = null;
                     F1.LoadLib();
                     CleanOrderPanel(null, null);
                 }
                 catch (Exception ex)
                 { 
                 
                 }
             }
        }
        /// <summary>
        /// Rebuilds the order rows from the quantities in CurSize.EL. Each part with a suffix
        /// longer than one character adds its file button once per unit of quantity, which goes
        /// through OrderEvmerel.
        /// </summary>
        private void FillLibraryPanel()
        {
            // Layout is suspended while rows are added one by one, and resumed before the form
            // layout is recalculated.
            OrderPanel.SuspendLayout();
            int k, j, q, i;
            string size_str, side_str, chi_str, mat_str, h_str, eln_str, type_str, ural_str,m12_str;
            List<Button> clist = new List<Button>();
            for (j = 0; j < CurSize.EL.Count; j++)
            {
                BC.SplitEvmerelCode(CurSize.EL[j], out size_str, out side_str, out chi_str, out h_str, out mat_str, out eln_str, out type_str,out ural_str,out m12_str);
                // Only parts with a count are ordered. For a field like "Q3", the text after the
                // first character gives 3 units, while a field of one character or none adds
                // nothing.
                if (m12_str.Length > 1)
                {
                    int coppie = Convert.ToInt32(m12_str.Substring(1));
                    for (i = 0; i < FilePanel.Controls.Count; i++)
                    {
                        Button b = (Button)FilePanel.Controls[i];
                        // A file button matches when its name contains the size or the chi field,
                        // and also the ural field. Only the first match is taken, so one part
                        // yields at most one button.
                        if (b.Name.Contains(size_str) || b.Name.Contains(chi_str))
                            if (b.Name.Contains(ural_str))
                            {
                                for (q = 0; q < coppie; q++)
                                {
                                    clist.Add(b);
                                }
                                break;
                            }

                    }
                }

            }
            // Each entry is replayed as if dropped onto OrderPanel. OrderEvmerel reads Bfrom2 and
            // the sender, ignores the null event data, and either adds a row at 1 or raises the
            // existing row by one. Three entries for one button therefore give one row showing 3.
            for (i = 0; i < clist.Count; i++)
            {
                Bfrom2 = clist[i];
                OrderEvmerel(OrderPanel, null);
            }
            
                
            OrderPanel.ResumeLayout(true);
            FixFormLayout();
            this.Update();
        }
        private void InsertPosCheckBoxes()
        {

        }

        private void SetButtonProps(Button a)
        {
            SetButtonProps(a, true);
            
        }
        /// <summary>
        /// Sizes a stack button to buttonDim square and hooks hover highlighting. With allowdrop it
        /// also becomes a drop target and a drag source; InserisciPila withholds this from TP and
        /// TPEXT parts so they cannot be moved.
        /// </summary>
        private void SetButtonProps(Button a, bool allowdrop)
        {
           
            if (allowdrop)
            {
                a.AllowDrop = true;
                a.DragDrop += new DragEventHandler(InsertEvmerel);
                a.DragEnter += new DragEventHandler(DragEnter_);
                a.MouseDown += new MouseEventHandler(MouseDown);
            }
            a.Width = F1.buttonDim;
            a.Height = F1.buttonDim;
            a.MouseEnter += new System.EventHandler(HighLightEvmerel);
            a.MouseLeave += new System.EventHandler(UnhighLightEvmerel);
            
        }
        /// <summary>
        /// Fills one column with a button for each element of B.Pila and sets its height label.
        /// Elements are added from last to first, so the first stack element ends up lowest in the
        /// column, below the header and label; ApplyMods reads them back from the bottom to keep
        /// that order. The loop has no break, so the returned i is -1 whenever the method returns
        /// normally.
        /// </summary>
        public int InserisciPila(FlowLayoutPanel Flow, Ball B)
        {
            // The label is the first child of the column's second control, so the caller must add
            // the header panel and the label panel before calling.
            Label l = ((Label)(Flow.Controls[1].Controls[0]));
            int Htot = 0;
            Button c;
            Button tpeb=null;
            int i;
            for (i = B.Pila.Count - 1; i >= 0; i--)
            {
                c = new Button();

                string size_str, side_str, chi_str, mat_str, h_str,eln_str, type_str, m12_str;

                string clampname = null;
                BC.SplitEvmerelCode(B.Pila[i].Code, out size_str, out side_str, out chi_str, out h_str, out mat_str, out eln_str, out type_str, out m12_str);
                // File names join the fields with '_' and then collapse doubled '_', so with an
                // empty mat_str, "S_C__H" becomes "S_C_H". Codes without an m12_str just swap
                // every 'x' for '_'.
                if (m12_str.Length > 0)
                    clampname = side_str + "_" + chi_str + "_" + mat_str + "_" + h_str+ "_" + m12_str.Substring(1);
                else
                    clampname = B.Pila[i].Code.Replace('x', '_');
                clampname = clampname.Replace("__", "_");
                                     
                // CurSize follows each part's size so that part's bitmap folder is used, which
                // leaves CurSize at the last part's size once the column is built. An unknown size
                // keeps the previous CurSize.
                if (size_str.Equals("M6"))
                    CurSize = OpenGLForm.BL.M6;
                else if (size_str.Equals("M8"))
                    CurSize = OpenGLForm.BL.M8;
                else if (size_str.Equals("M10"))
                    CurSize = OpenGLForm.BL.M10;
                else if (size_str.Equals("M12"))
                    CurSize = OpenGLForm.BL.M12;
                else if (size_str.Equals("M16"))
                    CurSize = OpenGLForm.BL.M16;
                else if (size_str.Equals("M24"))
                    CurSize = OpenGLForm.BL.M24;
                else if (size_str.Equals("M30"))
                    CurSize = OpenGLForm.BL.M30;
                else if (size_str.Equals("M5"))
                    CurSize = OpenGLForm.BL.M5;
                else if (size_str.Equals("M4"))
                    CurSize = OpenGLForm.BL.M4;
                bool movable = true;
                // Third-point parts are shown as one fixed button. The first TP element in a run
                // gets a button named side_TP, later TP elements add nothing, and when the run
                // reaches the first stack element that button is moved to the end of the column.
                if(chi_str=="TP")
                {
                    movable=false;                    
                    if(tpeb==null)
                    {
                        tpeb=c;
                        clampname=side_str+"_"+chi_str;
                    }
                    else if(i==0 && tpeb!=null)
                    {
                        Flow.Controls.Remove(tpeb);
                        Flow.Controls.Add(tpeb);
                        continue;
                    }
                    else
                        continue;
                }
                else
                {
                    // TPEXT parts are fixed as well. Any other part that ends a TP run moves the
                    // TP button to the end before the part is added, and clearing tpeb lets a
                    // later TP run get its own button.
                    if (chi_str == "TPEXT")
                        movable = false;
                    else if (tpeb != null)
                    {
                        Flow.Controls.Remove(tpeb);
                        Flow.Controls.Add(tpeb);
                        tpeb = null;
                    }
                }
                try
                {
                    
                    // A missing bitmap, or a height field that is not a number, throws and is
                    // swallowed, leaving a plain button whose height is not counted. A height
                    // field like "H40" adds 40 to the label total.
                    Bitmap imm = new Bitmap((System.IO.Path.Combine(CurSize.Path,clampname+".bmp")));

                    c.BackgroundImage = imm;
                    c.BackgroundImageLayout = ImageLayout.Stretch;
                    c.BackColor = Color.LightGray;
                    c.ForeColor = Color.LightGray;
                    Htot += Convert.ToInt32(h_str.Substring(1));
                }
                catch (Exception e) { };
                // ApplyMods and AggiornaH turn this ".melnotor" name back into a code, and the
                // tooltip shows it.
                c.Name = clampname+".melnotor";
                this.toolTip1.SetToolTip(c, c.Name);
                
                SetButtonProps(c, movable);
                c.Margin = new Padding(5, 3, 5, 3);
                c.Left = Flow.Width / 2 - F1.buttonDim / 2;
                Flow.Controls.Add(c);
            }
            // Third-point columns show "TP"; others show the summed height, such as "65 mm" for
            // parts of 40 and 25.
            if (B.isThirdPoint)
                l.Text = "TP";
            else
                l.Text = Htot.ToString() + " mm";
            return i;
        }
        /// <summary>
        /// Builds the manual configuration view: one column per Ball of the current setup that has
        /// a stack, each with lock, apply and rotate controls above a height label and the stack
        /// buttons, plus a file panel to drag parts from. Dragged edits stay on screen until the
        /// column's apply button runs ApplyMods.
        /// </summary>
        public void PrepareBreilsConf()
        {
            // Library-only controls are hidden, and the file list is filtered to the kinds of
            // parts a stack can be built from.
            filter_file = true;
            ShowComp.Visible = true;
            BigP.Visible = false;
            ImportButton.Visible = false;
            OnlyOwnedComp.Visible = false;
            if(flowLayoutPanel1.Controls.Count==0)
                InsertPosCheckBoxes();
            int i, j;

            List<Ball> BL = new List<Ball>();
            BL.Clear();
            // Every cube except machine-phase ones lists its outer surfaces' possible seats that
            // have a visible, non-empty stack, plus the not-movable seats when ShowComp is
            // checked. Machine-phase cubes instead list every visible, non-empty seat of their
            // inner surfaces.
            for (int k = 0; k < F1.cubelist[(int)F1.currentST].Count; k++)
            {
                if (F1.cubelist[(int)F1.currentST][k].Type != TableType.FASE_MACCHINA)
                    foreach (ListOfHoles srf in F1.cubelist[(int)F1.currentST][k].Out)
                    {
                        for (int l = 0; l < srf.possSedi.possibleSedi.Count; l++)
                        {
                            if (srf.possSedi.possibleSedi[l].Pila.Count > 0 && srf.possSedi.possibleSedi[l].isVisible())
                                BL.Add(srf.possSedi.possibleSedi[l]);
                        }
                        if (ShowComp.Checked)
                        {
                            for (int l = 0; l < srf.NotMovableSedi.Count; l++)
                            {
                                if (srf.NotMovableSedi[l].Pila.Count > 0)
                                    BL.Add(srf.NotMovableSedi[l]);
                            }
                        } 
                    }
                else
                {
                    foreach (ListOfHoles srf in F1.cubelist[(int)F1.currentST][k].In)
                    {
                        for (int l = 0; l < srf.TutteLeSedi.Count; l++)
                        {
                            if (srf.TutteLeSedi[l].Pila.Count > 0 && srf.TutteLeSedi[l].isVisible())
                                BL.Add(srf.TutteLeSedi[l]);
                        }
                    }
                }
            }
            if (BL.Count <= 0)
            {
               
                // With ShowComp already checked there is nothing left to show, so the form is
                // disposed and F1.MC is cleared.
                if (ShowComp.Checked)
                {
                    MessageBox.Show("There's no Evmerel in the current Clamping Environment", "Error");
                    this.Dispose();
                    F1.MC = null;
                    return;
                }
                else if(FilePanel==null)
                {
                    // First open with nothing movable: ShowComp is forced on and locked. Setting
                    // Checked raises ShowComp_CheckedChanged, which in this view already reruns
                    // this method, and the F1.MC test stops the second run when that nested run
                    // has disposed the form.
                    ShowComp.Enabled = false;
                    ShowComp.Checked = true;
                    if (F1.MC == null)
                        return;
                    PrepareBreilsConf();
                    return;
                }
            }
            else
                ShowComp.Enabled = true;
            // The column panel is built once, at 500 by 400 with scrolling, and accepts drops of
            // new parts. Later rebuilds only clear its columns.
            if (EvmerelPanel == null)
            {
                EvmerelPanel = new Panel();
                EvmerelPanel.Name = "EvmerelPanel";
                EvmerelPanel.BorderStyle = BorderStyle.Fixed3D;
                EvmerelPanel.BackColor = Color.RoyalBlue;
                EvmerelPanel.Location = new System.Drawing.Point(0, flowLayoutPanel1.Bottom +5);
               
                EvmerelPanel.AutoSize = false;
                EvmerelPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                EvmerelPanel.AutoScroll = true;
                EvmerelPanel.MaximumSize = new Size(500, 400);
                EvmerelPanel.MinimumSize = new Size(500, 400);
                EvmerelPanel.AllowDrop = true;
                EvmerelPanel.DragDrop += new DragEventHandler(InsertEvmerel);
                EvmerelPanel.DragEnter += new DragEventHandler(DragEnter_);
                Controls.Add(EvmerelPanel);
            }
            else
                EvmerelPanel.Controls.Clear();
            FLPA = new FlowLayoutPanel[BL.Count];
            FlowLayoutPanel f,d,StoreFlow;
            CheckBox incheck;
            CheckBox rotcheck;

            // Each column keeps a fixed child order that other methods index into: 0 is the header
            // with lock, apply and rotate, 1 holds the height label, and 2 onward are the stack
            // buttons. Its Tag is the Ball, which the header handlers reach through Parent.Parent.
            for (j = 0; j < BL.Count; j++)
            {
                f = new FlowLayoutPanel();
                f.Name = "Flow" + j.ToString();
                f.Tag = BL[j];
               
                f.AllowDrop = true;
                f.AutoSize = true;
                f.MaximumSize = new System.Drawing.Size(80, 0);
                f.Margin = new Padding(3, 3, 3, 3);
                FLPA[j] = f;
                
                f.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                // Columns are placed 83 pixels apart, their 80-pixel maximum width plus margin, so
                // column 2 starts at x = 169.
                f.Location = new System.Drawing.Point(j * 83 + 3, 3);
                f.FlowDirection = FlowDirection.TopDown;
                // Columns for required Balls take no drops on their own area.
                if (!BL[j].isRequired)
                {
                    f.DragDrop += new DragEventHandler(InsertEvmerel);
                    f.DragEnter += new DragEventHandler(DragEnter_);
                }
                d = new FlowLayoutPanel();
                d.AutoSize = true;
                d.MaximumSize = new System.Drawing.Size(80, 25);
                StoreFlow = new FlowLayoutPanel();
                StoreFlow.AutoSize = false;
                StoreFlow.MaximumSize = new System.Drawing.Size(80, 15);
                incheck = new CheckBox();
                incheck.Name = "Lock_" + j.ToString();
                incheck.Appearance = Appearance.Button;
                // Header buttons are a third of buttonDim less 3, for example 17 pixels when
                // buttonDim is 60.
                incheck.Width = F1.buttonDim/3-3;
                incheck.Height = incheck.Width;
                
                incheck.BackColor = Color.LightGray;
                incheck.BackgroundImageLayout = ImageLayout.Center;
                incheck.Enabled = !BL[j].isRequired;
                if (BL[j].Locked)
                    incheck.BackgroundImage = this.imageList2.Images[0];
                else
                    incheck.BackgroundImage = this.imageList2.Images[1];
                // Checked is set before LockUnlock is attached, so building the column does not
                // fire it.
                incheck.Checked = BL[j].Locked;
                incheck.CheckedChanged += new System.EventHandler(LockUnlock);
                d.Controls.Add(incheck);
                Button accept_button = new Button();

                accept_button.Name = "Apply_" + j.ToString();
                accept_button.Width = incheck.Width;
                accept_button.Height = incheck.Width; 
                accept_button.BackgroundImage = this.imageList2.Images[2];
                accept_button.BackColor = Color.LightGray;
                accept_button.BackgroundImageLayout = ImageLayout.Center;
                accept_button.Click += new EventHandler(ApplyMods);
                d.Controls.Add(accept_button);

                rotcheck = new CheckBox();
                rotcheck.Name = "Rot_" + j.ToString();
                rotcheck.Appearance= Appearance.Button;
                rotcheck.Width = incheck.Width;
                rotcheck.Height = incheck.Width; 
                rotcheck.ImageList = this.imageList2;
                rotcheck.BackColor = Color.LightGray;
                rotcheck.BackgroundImageLayout = ImageLayout.Center;
                // Rotation is offered only for Balls that are not vertical, not an extra step and
                // not a third point. Checked is set before Rotate is attached, which matters
                // because Rotate flips B.rotated instead of copying the box.
                if (BL[j].LoH.Vertical || BL[j].isExtraStep || BL[j].isThirdPoint)
                    rotcheck.Enabled = false;
                else
                {
                    if (BL[j].rotated)
                    {
                        rotcheck.Checked = true;
                        rotcheck.BackgroundImage = this.imageList2.Images[3];
                    }
                    else
                    {
                        rotcheck.Checked = false;
                        rotcheck.BackgroundImage = this.imageList2.Images[4];
                    }
                   
                    rotcheck.CheckedChanged += new System.EventHandler(Rotate);
                }
                d.Controls.Add(rotcheck);
                Label l = new Label();

                l.Size = new System.Drawing.Size(f.Size.Width, 15);
                l.Location = new System.Drawing.Point(0, 0);
                l.MaximumSize = StoreFlow.MaximumSize;
                l.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                    ((byte)(0)));
                l.TextAlign = ContentAlignment.MiddleCenter;
                StoreFlow.Controls.Add(l);
                d.Margin = new Padding(0, 3, 0, 3);
                StoreFlow.Margin = new Padding(0, 0, 0, 0);
                f.Controls.Add(d);
                f.Controls.Add(StoreFlow);
                // The stack buttons go in after the header and the label, keeping the child order
                // the other methods expect.
                i = InserisciPila(f, BL[j]);
                nbmax = Math.Max(i, nbmax);
                EvmerelPanel.Controls.Add(f);


            }
            // The file panel is created only once and only when at least one column exists,
            // because its width depends on EvmerelPanel.
            if (FilePanel == null && BL.Count > 0)
            {
                FilePanel = new FlowLayoutPanel();
                FilePanel.Name = "FilePanel";
                // The panel is at least 320 wide and at most 360 tall; FixFormLayout later sets
                // its actual size.
                FilePanel.MaximumSize = new System.Drawing.Size(Math.Max(320,EvmerelPanel.Width), 360);
                Controls.Add(FilePanel);
                // Without a size yet, the panel stays empty until a size radio fills it.
                if (this.CurSize != null)
                    FillFilePanel(CurSize.Path, "Config");
            }

            FixFormLayout();
            this.Update();
        }

        /// <summary>
        /// Colors a column's height label red when the stack is lower than its seat needs. Required
        /// Balls are always black. Non-vertical seats with isNMS of 0 or less compare against
        /// HminPilainSede plus min_distance rounded to 2 places: 40 + 5.004 gives 45.0, so 44 is
        /// red. Seats with a positive isNMS compare against distanceCubeParent of the cube at that
        /// index in the current setup.
        /// </summary>
        private void CheckH(Ball B, Label L, double Hpila)
        {
            if (B.isRequired)
            {
                L.ForeColor = Color.Black;
                return;
            }
            if (Hpila < Math.Round((B.HminPilainSede + B.LoH.min_distance),2) &&!B.LoH.Vertical && B.isNMS <= 0)
            {
                L.ForeColor = Color.Red;
                return;
            }
            else if (B.isNMS > 0 && Hpila < Math.Round((F1.cubelist[(int)F1.currentST][B.isNMS].distanceCubeParent),2))
            {
                L.ForeColor = Color.Red;
                return;
            }
            L.ForeColor = Color.Black;            
        }
        /// <summary>
        /// Puts a column back to what its Ball's stack holds, discarding unapplied drags. Columns
        /// are matched by their Tag being this Ball, every button from child 2 up is removed, and
        /// InserisciPila redraws from B.Pila. Heights and layout are recomputed afterwards.
        /// </summary>
        private void RestoreEvmerel(Ball BL)
        {
            for (int i = 0; i < EvmerelPanel.Controls.Count; i++)
            {
                if ((Ball)EvmerelPanel.Controls[i].Tag == BL)
                {
                    FlowLayoutPanel Flow = (FlowLayoutPanel)EvmerelPanel.Controls[i];
                    for (int j = Flow.Controls.Count - 1; j > 1; j--)
                        Flow.Controls.RemoveAt(j);
                    InserisciPila(Flow, BL);
                }
            }
            AggiornaH();
            FixFormLayout();
            this.Update();
        }
        /// <summary>
        /// Builds the library view: the column panel becomes the drop target for quantity rows and
        /// is also referenced as OrderPanel, alongside the file panel and a send button. Edits
        /// reach the library file only through ModifyLibrary_Click, on size change or on closing.
        /// </summary>
        public void PrepareOrderConf()
        {
            writable = false;
            string beylib_path=System.IO.Path.Combine(OpenGLForm.DirDRARIRA,"Misc\\JalvoVoLib.txt");
            // Writability is probed by opening the file for writing and closing it at once;
            // File.OpenWrite does not truncate an existing file, so its content is kept. A
            // read-only attribute or any open failure leaves writable false.
            if ((File.GetAttributes(beylib_path) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
            {
                try
                {
                    System.IO.FileStream f = File.OpenWrite(beylib_path);                   
                    f.Close();
                    writable = true;
                   
                }
                catch (Exception e)
                {
                    writable = false;
                }
            }
            if (!writable)
            {
                MessageBox.Show("The Libray path seem to be a read only file, you will not able to modify the Library", "Warning");
            }
            this.ImportButton.Enabled = writable;
            filter_file = false;
            // Docked at the top with a fixed 500 by 400 size and scrolling. Drops are wired only
            // when the file can be written; otherwise the panel is disabled.
            EvmerelPanel = new FlowLayoutPanel();
            EvmerelPanel.BorderStyle = BorderStyle.Fixed3D;
            EvmerelPanel.BackColor = Color.LightSeaGreen;
            EvmerelPanel.Location = new System.Drawing.Point(0, 200);
            EvmerelPanel.AllowDrop = true;
            EvmerelPanel.AutoSize=false;
            EvmerelPanel.Size = new Size(500, 400);
            EvmerelPanel.MinimumSize = new Size(500, 400);
            EvmerelPanel.MaximumSize = new Size(500, 400);
            EvmerelPanel.AutoScroll=true;
            EvmerelPanel.Dock = System.Windows.Forms.DockStyle.Top;
            if (writable)
            {
                EvmerelPanel.DragDrop += new DragEventHandler(OrderEvmerel);
                EvmerelPanel.DragEnter += new DragEventHandler(DragEnter_);
                EvmerelPanel.Enabled = true;
            }
            else
                EvmerelPanel.Enabled = false;
            Controls.Add(EvmerelPanel);

           
            EvmerelPanel.BringToFront();
            FilePanel = new FlowLayoutPanel();
            FilePanel.Name = "FilePanel";
            // The minimum height keeps room for one row of buttons even before any are loaded.
            FilePanel.MinimumSize = new Size(0, (int)(F1.buttonDim * 1.1));
            FilePanel.MaximumSize = new System.Drawing.Size(443, 360);
            
            FilePanel.AutoScroll = true;
            FilePanel.Enabled = writable;
            Controls.Add(FilePanel);
            // OrderPanel and EvmerelPanel are the same object in this view, so clearing one clears
            // the other.
            OrderPanel = (FlowLayoutPanel)EvmerelPanel;
            // Starts enabled only when writable; OrderEvmerel and OrderPiece_ValueChanged update
            // it as rows come and go.
            SendOrder = new Button();
            SendOrder.Text = "Send Order";
            SendOrder.Size = new Size(ClientRectangle.Width, 50);
            SendOrder.Left = 3;
            SendOrder.Enabled=writable;
            SendOrder.Click += new EventHandler(SendOrder_Click);
            Controls.Add(SendOrder);
            SendOrder.BringToFront();
            
            flowLayoutPanel1.Visible = true;
            flowLayoutPanel1.Dock = DockStyle.Top;

          

        }
        /// <summary>
        /// Writes the current rows to a randomly named text file in the TEMP folder, then opens a
        /// mail popup with fixed recipients and that file attached, through SendFileTo.MAPI. The
        /// first line is the current date and time, followed by one line per row: the button name,
        /// "Q" and the quantity, so a row named ABC with 3 gives "ABCQ3".
        /// </summary>
        public void SendOrder_Click(object sender, EventArgs e)
        {
            List<string> temp = new List<string>();
            string fileName = System.IO.Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "JalvoVo" + System.IO.Path.GetRandomFileName() + ".txt");
            temp.Add(System.Convert.ToString(DateTime.Now));
            for (int i = 0; i < OrderPanel.Controls.Count; i++)
            {
                // Each row's child 0 is the part button and child 1 is its NumericUpDown, as
                // OrderEvmerel builds them.
                temp.Add(OrderPanel.Controls[i].Controls[0].Name + "Q" + ((NumericUpDown)OrderPanel.Controls[i].Controls[1]).Value);               
            }

            System.IO.File.WriteAllLines(fileName,temp.ToArray());
            global::SendFileTo.MAPI M = new global::SendFileTo.MAPI();

           
            M.AddRecipientTo("orders@northbeam.example");
            M.AddRecipientCC("sales@northbeam.example");
            M.AddAttachment(fileName);
                M.SendMailPopup("Northbeam Order", "Please Write Your Data Here");
                temp = null;
                
        }
        /// <summary>
        /// In the library view the quantities for CurSize are saved and F1.F2 is cleared; passing
        /// CurSize with no event data makes ModifyLibrary_Click take the size from it rather than
        /// from the radios. In the configuration view F1.MC is cleared. Closing is not cancelled in
        /// either case.
        /// </summary>
        private void FCSF2_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.Text.Equals (" Manage Library"))
            {
                        ModifyLibrary_Click(this.CurSize, null);
                        F1.F2 = null;
                        return;
            }
            else if(this.Text.Equals(" Manual Configuration"))
                F1.MC=null;
           
        }
        private void MouseDown(object sender, MouseEventArgs e)
        {
            // Bfrom2 must be set first, because DoDragDrop blocks until the drop ends and the drop
            // handlers take the dragged button from Bfrom2.
            Bfrom2 = (Button)sender;
            DoDragDrop(sender, DragDropEffects.All);


        }
        public void OrderPiece_ValueChanged(object sender, EventArgs e)
        {
            NumericUpDown n = (NumericUpDown)sender;
            // A count of zero removes the whole row, which is the NumericUpDown's parent panel,
            // and the send button stays enabled only while rows remain.
            if (n.Value == 0)
            {
                OrderPanel.Controls.Remove(n.Parent);
            }
            this.SendOrder.Enabled = OrderPanel.Controls.Count > 0;
        }
        /// <summary>
        /// Handles drops in the configuration view. Nothing is written to the Ball here; a column
        /// changes only on screen until ApplyMods runs.
        /// </summary>
        public void InsertEvmerel(object sender, DragEventArgs e)
        {
            Button b = null;

            // A drag from the file panel makes a new stack button with the file's image, named
            // after the full file path kept in its Tag. A drag of an existing stack button uses
            // that button itself.
            if (Bfrom2.Name.Contains("File"))
            {
                
                b = new Button();
                b.BackgroundImage = Bfrom2.BackgroundImage;
                b.BackColor = Color.LightGray;
                b.ForeColor = Color.LightGray;
                b.BackgroundImageLayout = ImageLayout.Stretch;
                b.Name = Bfrom2.Tag.ToString();
                b.Margin = new Padding(5, 3, 5, 3);
                this.toolTip1.SetToolTip(b, b.Name);
            
                SetButtonProps(b);
                
            }
            FlowLayoutPanel par;
            // Dropping on a button in a column inserts before it, or after it when the cursor is
            // more than half a button below its top: with buttonDim 60, a drop 40 pixels down puts
            // the part after.
            if (sender is Button && ((Button)sender).Parent.Name.Contains("Flow"))
            {
                par = (FlowLayoutPanel)((Button)sender).Parent;
                int dif=par.PointToClient(System.Windows.Forms.Cursor.Position).Y - ((Button)sender).Top;
                if (b != null)
                    par.Controls.Add(b);
                else
                    b = Bfrom2;
                if (dif > F1.buttonDim / 2)
                    par.Controls.SetChildIndex(b, 
                        par.Controls.GetChildIndex((Button)sender) + 1);
                else
                    par.Controls.SetChildIndex(b, par.Controls.GetChildIndex((Button)sender));
            }
            else if (sender is FlowLayoutPanel)
            {
                // Dropping on a column's free area appends a new button at the bottom; an existing
                // button is left where it is.
                par = (FlowLayoutPanel)sender;
                if (b != null)
                    par.Controls.Add(b);
                else
                    b = Bfrom2;
             
            }
            else if (sender is Button && ((Button)sender).Name.Contains("File") && Bfrom2.Parent.Name.Contains("Flow"))
            {

                // Dragging a stack button back onto a file button removes it from its column.
                Bfrom2.Parent.Controls.Remove(Bfrom2);
            }
            else if (b!=null && sender == this.EvmerelPanel)
            {
                // A new part dropped on the empty panel area is added to each column whose Left is
                // less than the drop point converted to form coordinates. Each Add moves the same
                // button, so it ends in the last such column.
                for (int k = 0; k < EvmerelPanel.Controls.Count; k++)
                {
                    if (((FlowLayoutPanel)EvmerelPanel.Controls[k]).Left < this.PointToClient(new System.Drawing.Point(e.X,e.Y)).X)
                        ((FlowLayoutPanel)EvmerelPanel.Controls[k]).Controls.Add(b);
                }
            }

            
            // Layout and every column's height label are refreshed after any drop.
            FixFormLayout();
            AggiornaH();
            this.Update();
        }
        private void DragEnter_(object sender, DragEventArgs e)
        {
            // Every drop target accepts the drag as a move, whatever was dragged.
            e.Effect = DragDropEffects.Move;
            // Entering a button inside a column records that column in StartFlow.
            if (sender.ToString().Contains("Button") && ((Button)sender).Parent.Name.Contains("Flow"))
                StartFlow = (FlowLayoutPanel)((Button)sender).Parent;


        }
        /// <summary>
        /// Drops all order rows and rebuilds them from the quantities stored in CurSize.EL, so
        /// unsaved on-screen counts are lost.
        /// </summary>
        public void CleanOrderPanel(object sender, EventArgs e)
        {
            this.SuspendLayout();
            OrderPanel.Controls.Clear();
            FillLibraryPanel();
            this.ResumeLayout(true);
        }
        public void SizeSet2(object sender, EventArgs e)
        {
            // The group box is hidden in the configuration view, so size changes are ignored
            // there.
            if (!groupBox1.Visible)
                return;
            this.SuspendLayout();
            int oldsize=0;
            if(CurSize!=null)
                oldsize=CurSize.Size;
           
            EvmerelM oldbreilm=CurSize;
            string name = ((RadioButton)sender).Name;
            // Names not listed leave CurSize as it was.
            if (string.Compare(name, "M6") == 0)
                CurSize = OpenGLForm.BL.M6;
            else if (string.Compare(name, "M8") == 0)
                CurSize = OpenGLForm.BL.M8;
            else if (string.Compare(name, "M10") == 0)
                CurSize = OpenGLForm.BL.M10;
            else if (string.Compare(name, "M12") == 0)
                CurSize = OpenGLForm.BL.M12;
            else if (string.Compare(name, "M16") == 0)
                CurSize = OpenGLForm.BL.M16;
            else if (string.Compare(name, "M24") == 0)
                CurSize = OpenGLForm.BL.M24;
            else if (string.Compare(name, "M30") == 0)
                CurSize = OpenGLForm.BL.M30;
            else if (string.Compare(name, "M5") == 0)
                CurSize = OpenGLForm.BL.M5;
            else if (string.Compare(name, "BigP") == 0)
                CurSize = OpenGLForm.BL.BIGP;
            
            // Nothing happens unless the size actually changes, for example from M16 to M24. The
            // file panel is refilled first because FillLibraryPanel matches rows against its
            // buttons. In the library view, the rows still on screen are saved for the old size
            // before CleanOrderPanel replaces them with the new size's quantities.
            if (oldsize != CurSize.Size)
            {
               
                FillFilePanel(CurSize.Path, "Config");
                if (this.Text.Equals(" Manage Library"))
                {
                    ModifyLibrary_Click(oldbreilm, null);
                    CleanOrderPanel(null, null);
                }
                this.ResumeLayout(true);
                FixFormLayout();
                this.Update();

            }
        }
        /// <summary>
        /// Mirrors the lock box into its Ball and the scene: the icon follows the state, the Ball
        /// is found through the column that owns the header panel, tools are updated, and the view
        /// is re-rendered only outside 3D mode.
        /// </summary>
        private void LockUnlock(object sender, EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;

            if (cb.Checked)
                cb.BackgroundImage = this.imageList2.Images[0];
            else
                cb.BackgroundImage = this.imageList2.Images[1];

            Ball B = (Ball)cb.Parent.Parent.Tag;
            B.Locked = cb.Checked;
            F1.UpdateTools(false, true, B);
            if(!F1._3Dmode)
                F1.RenC.Render();
        }
        private void Rotate(object sender,EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            if (cb.Checked)
                cb.BackgroundImage = this.imageList2.Images[3];
            else
                cb.BackgroundImage = this.imageList2.Images[4];
            Ball B = (Ball)cb.Parent.Parent.Tag;
            // Flips the Ball's flag rather than copying the box, relying on both having started
            // equal when the column was built.
            B.rotated = !B.rotated;
            F1.UpdateTools(true, true, B);
            if(!F1._3Dmode)
                F1.RenC.Render();
        }


        /// <summary>
        /// Splits a stack into groups at adapter entries, those starting with one of the five
        /// two-size prefixes tested below, and each adapter forms a one-item group. With no adapter
        /// the whole list comes back as one group, so [A, B, C] gives [[A, B, C]]; an empty list
        /// comes back as one empty group, which CheckTemp accepts.
        /// </summary>
        private List<List<string>> Pilefrom(List<string> tempPila)
        {
            List<List<string>> ret = new List<List<string>>();
            int i = 0, j=-1;
            while (i < tempPila.Count)
            {
                // Each scan starts one past where the previous scan stopped, and the entries
                // scanned before an adapter form the group placed before it.
                int start = ++i;
                for (; i < tempPila.Count; i++)
                {
                    if (!tempPila[i].StartsWith("M10xM12") && !tempPila[i].StartsWith("M8xM10") && !tempPila[i].StartsWith("M12xM16") && !tempPila[i].StartsWith("M16xM24") && !tempPila[i].StartsWith("M24xM30"))
                        continue;
                    List<string> newret=new List<string>();
                    for(int k=start;k<i;k++)
                    {
                        newret.Add(tempPila[k]);
                    }
                    if (newret.Count > 0 )
                    {
                        ret.Add(newret);
                    }
                    List<string> onlym12=new List<string>();
                    onlym12.Add(tempPila[i]);
                    ret.Add(onlym12);
                    // j remembers the last adapter, so the tail after it can be collected once
                    // scanning ends.
                    j = i;
                    break;
                }           
            }
            if (j < tempPila.Count - 1)
            {
                List<string> last = new List<string>();
                for (int k = j+1; k < tempPila.Count; k++)
                {
                    last.Add(tempPila[k]);
                }
                if (last.Count > 0)
                {
                    ret.Add(last);
                }
                else
                    Macro.g_f_f("RRR");
            }
            // In that case the input list itself is returned, not a copy.
            if(ret.Count==0)
                ret.Add(tempPila);
            return ret;
        }
        /// <summary>
        /// Compares sizes by the number after the first character when both parse, so "M8" sorts
        /// before "M16", unlike plain string order. Otherwise, as with "BIGP", it falls back to
        /// string comparison.
        /// </summary>
        private static int CompareSizes(string a, string b)
        {
            int x, y;
            if (a.Length > 1 && b.Length > 1 && int.TryParse(a.Substring(1), out x) && int.TryParse(b.Substring(1), out y))
                return x.CompareTo(y);
            return a.CompareTo(b);
        }
        /// <summary>
        /// Gives a code the same .melnotor file name that InserisciPila and ApplyMods build, so
        /// codes and button names can be compared.
        /// </summary>
        private static string CodeToFileName(string code)
        {
            string size_str, side_str, chi_str, mat_str, h_str, eln_str, type_str, m12_str;
            BC.SplitEvmerelCode(code, out size_str, out side_str, out chi_str, out h_str, out mat_str, out eln_str, out type_str, out m12_str);
            if (m12_str.Length > 0)
                return (side_str + "_" + chi_str + "_" + mat_str + "_" + h_str + "_" + m12_str.Substring(1) + ".melnotor").Replace("__", "_");
            return code.Replace('x', '_') + ".melnotor";
        }
        /// <summary>
        /// Accepts a stack only when every adapter-separated group matches some known combination.
        /// Group sizes must also never increase from one group to the next, and that is compared by
        /// the number after the leading character of the size.
        /// </summary>
        private bool CheckTemp(Ball sd, List<string> tempPila, List<string> found2)
        {
            bool found = false;
            List<List<string>> tp = Pilefrom(tempPila);
            string size_str="", side_str="", chi_str="", mat_str="", h_str="",eln_str="", type_str="", m12_str="";
            string lastsizecheck=null;
            foreach (List<string> newtp in tp)
            {
                
                // An empty group counts as a match.
                if (newtp.Count == 0)
                {
                    found = true;
                    continue;
                }
                BC.SplitEvmerelCode(newtp[0], out size_str, out side_str, out chi_str, out h_str, out mat_str, out eln_str, out type_str, out m12_str);
                // Sizes must not grow from one group to the next: a group of M24 after M16 is
                // rejected, while M16 after M24 passes.
                if(lastsizecheck!=null)
                    if(CompareSizes(size_str, lastsizecheck)>0)
                        return false;
                lastsizecheck = size_str;
                // Every group must match on its own, and the first failure rejects the whole
                // stack.
                found = CheckTemp2(sd, newtp, found2);
                if (!found)
                    return false;
            }
            return found;
        }
        /// <summary>
        /// Looks for a combination of exactly the same length whose parts, turned into .melnotor file
        /// names, equal found2 position by position. Sizes with Size &lt;= 0 are skipped.
        /// </summary>
        private bool CheckTemp2(Ball sd, List<string> tempPila, List<string> found2)
        {
            bool found = false;
            string size_str, side_str, chi_str, mat_str, h_str, eln_str, type_str, m12_str;
            string tempname="";
            List<EvmerelM> BLM2 = new List<EvmerelM>();
            // Only size groups with a Size above zero are searched, in OpenGLForm.BL.BLL order,
            // and the search stops at the first match.
            foreach (EvmerelM BLM in OpenGLForm.BL.BLL)
            {
                if(BLM.Size>0)
                    BLM2.Add(BLM);
            }

            foreach (EvmerelM BLM in BLM2)
            {
                if (found)
                    break;
                foreach (Combination set in BLM.Combs)
                {
                    if (found)
                        break;
                    if (set.Pila.Count != tempPila.Count)
                        continue;
                    // A combination is skipped when checkM12 returns true for the seat's parent
                    // cube and that size.
                    if (set.checkM12(sd.LoH.parentCube, BLM.Size))
                        continue;

                    int i = 0;
                    for (i = 0; i < set.Pila.Count; i++)
                    {
                        BC.SplitEvmerelCode(set.Pila[i], out size_str, out side_str, out chi_str, out h_str, out mat_str, out eln_str, out type_str, out m12_str);
                        if (m12_str.Length > 0)
                        {
                            tempname = side_str + "_" + chi_str + "_" + mat_str + "_" + h_str +"_" + m12_str.Substring(1) + ".melnotor";
                            tempname = tempname.Replace("__", "_");
                            
                        }
                        else
                            tempname = set.Pila[i].Replace('x', '_') + ".melnotor";

                        // Only the names without their extensions are compared, so a ".melnotor" on
                        // either side does not matter. Each part is compared with the part at the
                        // same position of the group being checked.
                        if (System.IO.Path.GetFileNameWithoutExtension(tempname) != 
                                System.IO.Path.GetFileNameWithoutExtension(CodeToFileName(tempPila[i]))) { break; }
                    } 
                    // i reaches the count only when no part differed.
                    if (i == set.Pila.Count)
                    {
                        found = true;
                        break;
                    }

                }
            }//cerca nella lista tutti gli allineamenti del evmerel dato
            return found; 
        }
        
        /// <summary>
        /// Commits a column as edited on screen into its Ball, after checking it against the
        /// library's known combinations. On rejection the column is redrawn from the Ball and
        /// nothing changes. On success the stack is replaced, and the tools, saved state, any open
        /// bill of materials and the view are refreshed.
        /// </summary>
        private void ApplyMods(object sender, EventArgs e)
        {
            Button bg=(Button) sender;
            int hh=0;
            FlowLayoutPanel flock = (FlowLayoutPanel)bg.Parent.Parent;
            Ball b =(Ball) flock.Tag;
            // Required stacks can be edited only when they are third-point stacks.
            if (b.isRequired && !b.isThirdPoint)
            {
                RestoreEvmerel(b);
                MessageBox.Show("Cannot modify Stack in this module", "Error");
                return;
            }
            
            // With only the header and label left, a normal seat's stack is cleared, saved and
            // drawn at once; the checks below then run on an empty list.
            if (flock.Controls.Count <= 2 && b.isNMS==0)
            {
                b.Pila.Clear();
                F1.SaveState();
                if(!F1._3Dmode)
                    F1.RenC.Render();
            }
            
            List<string> codeList = new List<string>();
            int besidesHowMuch=0;
            // Stack buttons are read from the bottom up, starting at child 2, which restores the
            // order of B.Pila because InserisciPila drew it last to first. Each name goes through
            // FilenameToCode and RemovexQ to become a plain code.
            for (int i =flock.Controls.Count-1; i > 1; i--)//ignora il check lock e il label
            {
                string i_str = OpenGLForm.FilenameToCode(flock.Controls[i].Name, ref hh);
                codeList.Add(F1.RemovexQ(i_str));              
                besidesHowMuch++;
            }
            // For a third-point stack only the parts before the first "_TPx" entry are kept, so
            // [A, B_TPx1, C] becomes [A]. With no such entry nothing is removed.
            if (b.isThirdPoint)
            {
                int i = 0;
                for(i=0;i<codeList.Count;i++)
                {
                    if (codeList[i].Contains("_TPx"))
                        break;                   
                }
                codeList.RemoveRange(i, codeList.Count - i);
                besidesHowMuch = codeList.Count;
            }
            // Builds the file-name form of each code with the same rules as CodeToFileName.
            List<string> code2 = new List<string>();
            code2.Clear();
            string size_str, side_str, chi_str, mat_str, h_str, eln_str, type_str, m12_str;
            for (int i = 0; i < codeList.Count; i++)
            {
                BC.SplitEvmerelCode(codeList[i], out size_str, out side_str, out chi_str, out h_str, out mat_str, out eln_str, out type_str, out m12_str);
                if (m12_str.Length > 0)
                {
                    string clampname = side_str + "_" + chi_str + "_" + mat_str + "_" + h_str + "_" + m12_str.Substring(1);
                    clampname = clampname.Replace("__", "_");
                    code2.Add(clampname + ".melnotor");
                }
                else
                    code2.Add(codeList[i].Replace('x', '_') + ".melnotor");
                
               
            }

            bool found = false;
            String rod=null;
            // When the last three file names are equal and contain the tested code fragment, the
            // last one is set aside before the combination check. It is added back afterwards with
            // a warning and marked red in the stack. This needs at least three parts.
            if (besidesHowMuch>2 && code2[besidesHowMuch-1].Contains("0001_00540") && code2[besidesHowMuch-1]==code2[besidesHowMuch-2] &&code2[besidesHowMuch-2]==code2[besidesHowMuch-3])
            {
                found=true;
                rod=codeList[besidesHowMuch-1];
                codeList.RemoveAt(besidesHowMuch-1);
                
            }

            if (!CheckTemp(b, codeList, code2))
            {
                // An empty third-point list is accepted without a message.
                if (b.isThirdPoint && codeList.Count==0)
                {
                }
                else
                {
                    // Chooses between two rejection messages. The softer one appears when the
                    // first code starts with M6, M8 or M10, contains "xO", and every other code
                    // shares its text up to that point; any other failure gets "Wrong
                    // Combination". Both restore the column and return.
                    bool broken = true;
                    int len=codeList[0].IndexOf("xO");
                    if (len >= 0)
                    {
                        if (codeList[0].StartsWith("M6") || codeList[0].StartsWith("M8") || codeList[0].StartsWith("M10"))
                        {
                            for (int i = 1; i < codeList.Count; i++)
                            {
                                if (codeList[i].Substring(0, len) != codeList[0].Substring(0, len))
                                {
                                    broken=false;
                                    break;
                                }
                            }
                        }
                        else
                            broken = false;
                    }
                    else
                        broken = false;

                    if (broken)
                    {
                        MessageBox.Show("This combinatin could be possible, please contact Northbeam for further information");
                    }
                    else
                        MessageBox.Show("Wrong Combination");
                    RestoreEvmerel(b);
                    return;
                }
            }
            
            if (found)
            {
                codeList.Add(rod);
                MessageBox.Show("Please be sure to have the right ROD to mount 3x25mm M16 Ring (Code:0002_01310)", "Warning");
            }

            if (!b.isThirdPoint)
            {
                // Heights add the number after the first character of each height field, so parts
                // of H30 and H20 give 50. A stack lower than the seat needs can still be applied
                // after answering Yes.
                double newHpila = 0;
                for (int i = 0; i < codeList.Count; i++)
                {
                    BC.SplitEvmerelCode(codeList[i], out size_str, out side_str, out chi_str, out h_str, out mat_str, out eln_str, out type_str, out m12_str);
                    newHpila += Convert.ToDouble(h_str.Substring(1));
                }
                if (!b.CheckH(F1, newHpila))
                {
                    if (MessageBox.Show("This Evmerel's combination is not high enough. Is this correct ?", "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        RestoreEvmerel(b);
                        return;
                    }
                }

                // The stack is rebuilt in codeList order and flagged as custom, and HPila is
                // recomputed from it.
                b.Pila.Clear();
                for (int i = 0; i < codeList.Count; i++)
                {
                    b.Pila.Add(new PilaElement(codeList[i]));
                    if (i == codeList.Count - 1 & found)
                        b.Pila[i].redMarked = true;
                }
                b.hascustombreil = true;
                b.HPila=b.ObtainHPila();
            }
            else
            {
                // Each third-point element records the height below it as offset and the height at
                // its top as H: heights 30 and 20 give offsets 0 and 30, with H 30 and 50. The
                // count of TPEXT parts in the old stack goes to CreaPilaTP together with the new
                // elements.
                double H=0;
                List<PilaElement> TPPila = new List<PilaElement>();
                for (int i = 0; i < codeList.Count; i++)
                {
                    PilaElement p = new PilaElement(codeList[i]);
                    p.offset = H;
                    TPPila.Add(p);
                    BC.SplitEvmerelCode(codeList[i], out size_str, out side_str, out chi_str, out h_str, out mat_str, out eln_str, out type_str, out m12_str);
                    H += Convert.ToDouble(h_str.Substring(1));
                    p.H = H;
                }
                int doubleTPEXT=0;
                for(int i=0;i<b.Pila.Count;i++)
                {
                    if(b.Pila[i].Code.Contains("TPEXT"))
                        doubleTPEXT+=1;
                }
                F1.CreaPilaTP(b, b.Pila,doubleTPEXT, TPPila);
                b.hascustombreil=true;
            }
            // A stack whose first element is a BODYES part becomes an extra step, with its first
            // four deltas reset to zero.
            if (b.Pila.Count>0 && b.Pila[0].Code.Contains("BODYES"))
            {
                b.isExtraStep = true;
                for (int i = 0; i < 4; i++)
                    b.ExtraStepDelta[i] = 0;
            }
            
              
            // The refresh runs in this order: pocket check, tool update, stack information, saved
            // state, the bill of materials if it is open, a second tool update, then a render
            // outside 3D mode.
            b.CheckPocket(F1.interferenceclearance);
            F1.UpdateTools(false, true, b);
            b.FillPilaElementInformation();
            F1.SaveState();
            if (F1.bom != null)
                F1.bom.FillBom(null, null);
            F1.UpdateTools(true, true,b);
            if(!F1._3Dmode)
                F1.RenC.Render();
        }
       
        public void HighLightEvmerel(object sender, EventArgs e) 
        {
            // The hovered stack button's column Tag gives the Ball whose component is preselected
            // and highlighted in the view, so the button must sit in a column when hovered.
            Ball B = (Ball)((FlowLayoutPanel)((Button)sender).Parent).Tag;
            F1.RenC.PreSelectedObject = (BlyDisplayO)B.Compo;
            ((BlyDisplayO)B.Compo).HighLight = true;
            if(!F1._3Dmode)
                F1.RenC.Render();

        }
        public void UnhighLightEvmerel(object sender, EventArgs e)
        {
            // Clears only the preselection, and re-renders outside 3D mode.
            F1.RenC.PreSelectedObject = null;
            if(!F1._3Dmode)
                F1.RenC.Render();
        }
        /// <summary>
        /// Adds a dragged file part to the order rows in the library view. Only drags from the file
        /// panel count, and only drops on a row button, OrderPanel or EvmerelPanel.
        /// </summary>
        public void OrderEvmerel(object sender, DragEventArgs e)
        {
            if (Bfrom2.Name.Contains("File"))
            {
                if ((sender.ToString().Contains("Button") && ((Button)sender).Parent == this.OrderPanel) || (sender == OrderPanel || sender == EvmerelPanel))
                {
                    // A row matches when its button name is contained in the dragged button's
                    // name. The first match has its count raised by one, which also raises
                    // OrderPiece_ValueChanged.
                    int i = 0; for (; i < OrderPanel.Controls.Count; i++)
                        if (Bfrom2.Name.Contains(OrderPanel.Controls[i].Controls[0].Name))
                            break;
                    if (i < OrderPanel.Controls.Count)
                    {
                        ((NumericUpDown)OrderPanel.Controls[i].Controls[1]).Value += 1;
                    }
                    else
                    {
                        // A new row holds the part button at child 0 and a NumericUpDown starting
                        // at 1 at child 1, an order other methods depend on. The button takes the
                        // dragged name without the "File;" prefix and accepts further drops of the
                        // same kind.
                        FlowLayoutPanel p = new FlowLayoutPanel();
                        p.AutoSize = true;
                        p.Margin = new Padding(20, p.Margin.Top, p.Margin.Right, p.Margin.Bottom);

                        Button b = new Button();
                        b.Width = F1.buttonDim;
                        b.Height = b.Width;
                        b.BackgroundImage = Bfrom2.BackgroundImage;
                        b.BackColor = Color.LightGray;
                        b.ForeColor = Color.LightGray;
                        b.BackgroundImageLayout = ImageLayout.Stretch;
                        b.Name = Bfrom2.Name.Replace("File;","");
                        b.DragDrop += new DragEventHandler(OrderEvmerel);
                        b.DragEnter += new DragEventHandler(DragEnter_);
                        string s=this.toolTip1.GetToolTip(Bfrom2);
                        this.toolTip1.SetToolTip(b, s);
                        NumericUpDown n = new NumericUpDown();
                        n.AutoSize = true;
                        n.Maximum = int.MaxValue;
                        n.Value = 1;
                        n.ValueChanged += new EventHandler(OrderPiece_ValueChanged);
                        n.Margin = new Padding(n.Margin.Left, 40, n.Margin.Right, n.Margin.Bottom);
                        p.Controls.Add(b);
                        p.Controls.Add(n);
                        OrderPanel.Controls.Add(p);
                    }
                }
            }
            // The send button is enabled after any call, except in the library view when the file
            // cannot be written.
            if (this.Text != " Manage Library" || writable)
                if (this.SendOrder != null)
                    SendOrder.Enabled = true;
        }
       
        
        
        /// <summary>
        /// Recomputes each column's height label from its stack buttons and recolors it through
        /// CheckH; third-point columns and columns without a Ball are left alone. H is passed by
        /// ref to every FilenameToCode call and then shown as the total, so the sum is whatever
        /// those calls write into it. GetFileName strips the folder from buttons named after a full
        /// file path.
        /// </summary>
        private void AggiornaH()
        {
            for (int i = 0; i < EvmerelPanel.Controls.Count; i++)
            {
                Ball B = (Ball)EvmerelPanel.Controls[i].Tag;
                if (B != null && ! B.isThirdPoint)
                {
                    FlowLayoutPanel p = (FlowLayoutPanel)EvmerelPanel.Controls[i];
                    Label l = (Label)p.Controls[1].Controls[0];
                    int H = 0;
                    for (int j = p.Controls.Count - 1; j > 1; j--)
                    {
                        OpenGLForm.FilenameToCode(Path.GetFileName(((Button)p.Controls[j]).Name), ref H);
                    }
                    l.Text = H.ToString() + " mm";
                    CheckH(B, (Label)p.Controls[1].Controls[0], H);
                }
            }
            this.Update();
        }

        /// <summary>
        /// Writes the on-screen quantities into the library for one size section. sender must be a
        /// EvmerelM when e is null, which is how the closing and size-change paths call it. The
        /// section runs from a line starting with the size name to the next line starting with "M"
        /// or "BIGP", and it stops at "PIASTRE".
        /// </summary>
        public void ModifyLibrary_Click(object sender, EventArgs e)
        {
            // Does nothing without write access or a sender.
            if (!writable || sender==null)
                return;
            string beylib_path;
            beylib_path = System.IO.Path.Combine(OpenGLForm.DirDRARIRA, "Misc\\JalvoVoLib.txt");
            bool found = false;
            string[] lib = System.IO.File.ReadAllLines(beylib_path);
            string size_str="M16", side_str, chi_str, mat_str, h_str,eln_str, type_str, ural_str,m12_str;
            List<string> libn = new List<string>();
            List<int> q_line = new List<int>();
            for (int j = 0; j < lib.Length; j++)
                libn.Add(lib[j]);
                       
            // From a click, the size comes from the checked radio and defaults to M16. From the
            // closing or size-change paths, it comes from the EvmerelM, so Size 24 gives "M24".
            if (e != null)
            {
                if (M6.Checked)
                    size_str = "M6";
                else if (M8.Checked)
                    size_str = "M8";
                else if (M10.Checked)
                    size_str = "M10";
                else if (M12.Checked)
                    size_str = "M12";
                else if (M16.Checked)
                    size_str = "M16";
                else if (M24.Checked)
                    size_str = "M24";
                else if (M30.Checked)
                    size_str = "M30";
                else if (BigP.Checked)
                    size_str = "BIGP";
            }
            else
            {
                EvmerelM BL=(EvmerelM)sender;
                if (BL == OpenGLForm.BL.BIGP)
                    size_str = "BIGP";
                else
                    size_str = "M" + BL.Size;
            }
            // Collects the quantity lines ("***" without "<->") after the size's header line,
            // until a line starting with "M" or "BIGP" ends the section.
            for (int i = 0; i < libn.Count; i++)
            {
                if (libn[i].StartsWith("PIASTRE"))
                    break;
                if (libn[i].StartsWith(size_str))
                {
                    
                    found = true;
                    i++;
                }
                if (found)
                {
                    if (libn[i].StartsWith("M") || (libn[i].StartsWith("BIGP")))
                    { 
                        found = false;
                    }
                    else
                    {
                        if (libn[i].Contains("***") && !libn[i].Contains("<->"))
                            q_line.Add(i);
                    }
                }
            }
            bool changelib = false;
            // With no rows on screen every quantity in the section is removed, so "***AxBxQ5"
            // becomes "***AxB".
            if (OrderPanel.Controls.Count == 0)//e' una semplice visualizzazione
            {
                foreach (int li in q_line)
                {

                    int j1 = libn[li].IndexOf("xQ");
                    if (j1 > 0)
                    {
                        libn[li] = libn[li].Substring(0, j1);
                        changelib=true;
                    }
                }
            }
            else
            {
                // Each row becomes the line prefix it should match: "***" and its fields joined
                // with 'x', with mat included only when longer than one character. The value is
                // the new "xQ" count, and two rows giving the same prefix make Add throw.
                Dictionary<string, string> ToinsertDic = new Dictionary<string, string>();
                for (int j = 0; j < OrderPanel.Controls.Count; j++)
                {

                    BC.SplitEvmerelCode(OrderPanel.Controls[j].Controls[0].Name, out size_str, out side_str, out chi_str, out h_str, out mat_str, out eln_str, out type_str, out ural_str, out m12_str);
                    string fsstring;
                    if (mat_str.Length > 1)
                        fsstring = "***" + side_str.Replace("_","x") + "x" + chi_str + "x" + mat_str + "x" + h_str + "x" + ural_str ;
                    else
                        fsstring = "***" +  side_str.Replace("_","x") + "x" + chi_str + "x" + h_str + "x" + ural_str ;
                    fsstring = fsstring.Replace("xx", "x");
                    ToinsertDic.Add(fsstring, "xQ" + ((NumericUpDown)OrderPanel.Controls[j].Controls[1]).Value);
                }
                
                // Each section line takes the first prefix it starts with: its count is replaced
                // or appended if different, and that prefix is used up. Lines matched by no row
                // lose their count, and rows matching no line are not added to the file.
                foreach (int li in q_line)
                {
                    bool preche = false;
                    foreach (KeyValuePair<string, string> valp in ToinsertDic)
                    {
                        if (libn[li].StartsWith(valp.Key))
                        {
                            preche = true;
                            if (!libn[li].EndsWith(valp.Value))
                            {
                                int j1 = libn[li].IndexOf("xQ");
                                if (j1 > 0)
                                    libn[li] = libn[li].Substring(0, j1) + valp.Value;
                                else
                                    libn[li] = libn[li] + valp.Value;
                                changelib = true;

                            }
                            // Break follows the Remove at once, so the dictionary is never
                            // enumerated further after it changes.
                            ToinsertDic.Remove(valp.Key);
                            break;
                        }

                    }
                    if (!preche)
                    {
                        int j1 = libn[li].IndexOf("xQ");
                        if (j1 > 0)
                        {
                            libn[li] = libn[li].Substring(0, j1);
                            changelib = true;
                        }
                    }
                }

              
            }
            FileInfo f = new FileInfo(beylib_path);
            // Writes only on change and when the file is not read-only. A failed write is ignored,
            // and a successful one reloads the library.
            if (changelib && !f.IsReadOnly)
            {
                try
                {
                    System.IO.File.WriteAllLines(beylib_path, libn.ToArray());
                    libn = null;
                    F1.LoadLib();
                }
                catch (Exception ex)
                {
                }
            }
            
            
        }
            /// <summary>
            /// Refills the file panel with one draggable button per part file of a folder.
            /// "BIGPPATH" selects the cube, shoulder, pallet and rail folders together, and a path
            /// ending in M5 or M4 loads both of those folders.
            /// </summary>
            private void FillFilePanel(string Path_, string Type)
            {
                FilePanel.Controls.Clear();
                int i;
                Button b;
                string[] FilesNames;
                if (Path_ == "BIGPPATH")
                {
                    string[][] AAppo = new string[][]{System.IO.Directory.GetFiles(System.IO.Path.Combine(OpenGLForm.DirDRARIRA,"JalvoVo\\CUBES"), "*.bly"),
                                                      System.IO.Directory.GetFiles(System.IO.Path.Combine(OpenGLForm.DirDRARIRA,"JalvoVo\\SHOULDERS"), "*.bly"),
                                                      System.IO.Directory.GetFiles(System.IO.Path.Combine(OpenGLForm.DirDRARIRA,"JalvoVo\\PALLETS"), "*.bly"),
                                                      System.IO.Directory.GetFiles(System.IO.Path.Combine(OpenGLForm.DirDRARIRA,"JalvoVo\\MOBILE_RAILS"), "*.bly"),
                                                      System.IO.Directory.GetFiles(System.IO.Path.Combine(OpenGLForm.DirDRARIRA,"JalvoVo\\FIXED_RAILS"), "*.bly")};
                    int k = 0;
                    int l = 0;
                    for (int i1 = 0; i1 < AAppo.Length; i1++)
                        k += AAppo[i1].Length;
                    FilesNames = new string[k];
                    for (int i1 = 0; i1 < AAppo.Length; i1++)
                        for (int i2 = 0; i2 < AAppo[i1].Length; i2++)
                            FilesNames[l++] = AAppo[i1][i2];
                  
                }
                else if(Path_.EndsWith("M5")||Path_.EndsWith("M4"))
                {
                    string[][] AAppo = new string[][] { System.IO.Directory.GetFiles(System.IO.Path.Combine(OpenGLForm.DirDRARIRA,"JalvoVo\\M4"), "*.bly"),
                                                      System.IO.Directory.GetFiles(System.IO.Path.Combine(OpenGLForm.DirDRARIRA,"JalvoVo\\M5"), "*.bly")};
                    FilesNames = new string[AAppo[0].Length + AAppo[1].Length];
                    int l = 0;
                    for (int i1 = 0; i1 < 2; i1++)
                        for (int i2 = 0; i2 < AAppo[i1].Length; i2++)
                            FilesNames[l++] = AAppo[i1][i2];
                }
                else
                    FilesNames = System.IO.Directory.GetFiles(Path_, "*.bly");

                // With no files the panel stays cleared and layout is not recalculated.
                if (FilesNames.Length == 0)
                    return;   


                SuspendLayout();
                if (groupBox1.Visible)
                    FilePanel.Location = new Point(3, groupBox1.Bottom + 3);
                else
                    FilePanel.Location = new System.Drawing.Point(3, 3);
                FilePanel.AutoSize = true;
                FilePanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
                FilePanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                FilePanel.MinimumSize=new Size(10,10);
                FilePanel.Margin = new Padding(5, 10, 5, 5);
                // Sorted by full path, so files group by folder first.
                Array.Sort(FilesNames);
                
                for (i = 0; i < FilesNames.Length; i++)
                {
                    // Tool files, Master and TPEXT parts, and files without a matching .bmp are
                    // never listed. In the configuration view only body files, ring files other
                    // than RING_W, M30 extension files and M4 rod files remain.
                    if (FilesNames[i].ToLower().EndsWith("_tool.bly"))
                        continue;
                    string fileToTest = Path.GetFileNameWithoutExtension(FilesNames[i]);
                    if (filter_file 
                        && !fileToTest.Contains("BODY") && !fileToTest.Contains("RING") 
                                && !(fileToTest.Contains("M30") && fileToTest.Contains("EXTENSION"))
                                && !(fileToTest.Contains("M4") && fileToTest.Contains("ROD"))
                        )
                        continue;
                    if (filter_file && fileToTest.Contains("RING_W"))
                        continue;
                    if (fileToTest.Contains("Master") || fileToTest.Contains("TPEXT"))
                        continue;
                    if (!System.IO.File.Exists(System.IO.Path.ChangeExtension(FilesNames[i], ".bmp")))
                        continue;
                    
                    
                    b = new Button();

                    int typeClamp = 0;
                    // Drop handlers test the "File;" prefix to tell a new part from a moved stack
                    // button, and the Tag keeps the full path used to name new stack buttons.
                    b.Name = "File;"+OpenGLForm.FilenameToCode(fileToTest,ref typeClamp);
                    b.Tag = FilesNames[i];
                    this.toolTip1.SetToolTip(b, fileToTest);


                    b.AllowDrop = true;
                    b.Width = F1.buttonDim;
                    b.Height = F1.buttonDim;
                    Bitmap imm = new Bitmap((System.IO.Path.ChangeExtension(FilesNames[i], ".bmp")));

                    b.BackgroundImage = imm;
                    
                    b.BackgroundImageLayout = ImageLayout.Stretch;

                    // Drag handlers are attached for "Config" and any type string that orders
                    // before it; both calls in this class pass "Config".
                    if (Type.CompareTo("Config") <=0 )
                    {
                        b.MouseDown += new MouseEventHandler(MouseDown);

                        b.DragEnter += new DragEventHandler(DragEnter_);
                        b.DragDrop += new DragEventHandler(InsertEvmerel);
                        
                    }
                    FilePanel.Controls.Add(b);
                 
                }
                ResumeLayout(false);
                PerformLayout();

                FixFormLayout();
                     this.Update();

                 
                     // Once a vertical scroll bar appears, the panel keeps at least 240 pixels of
                     // width.
                     if (FilePanel.VerticalScroll.Visible)
                     {
                         FilePanel.MinimumSize = new Size(240, 0);
                     }
            }

    }
}
