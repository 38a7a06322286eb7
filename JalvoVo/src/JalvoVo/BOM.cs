/*
 * Builds a bill of materials for the configurations held by the owning OpenGLForm, shows it in a
 * grid, and exports it or passes it to an order form. The constructor builds one toggle button per
 * configuration with FillTablePanel, wires each button to FillBom, and calls FillBom once. FillBom
 * walks the cubes and stacked seats of each checked configuration and expands each stack into
 * codes and add-ons through AddExtras. It then adds one grid row per distinct code, with a
 * quantity equal to the highest count in any single configuration. Each row keeps its full code in
 * Tag, and PathList keeps an image path and a label per row for the delayed image tooltip. The
 * order, select-missing and export handlers read the rows back, except the position export, which
 * walks the model again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using JalvoVo;
using MileLin;
using StepLib;
using System.Globalization;
using System.Threading;
using OpenTK.Graphics.OpenGL4;
using System.IO;
using System.Security;

namespace JalvoVo
{
    public class BOM: System.Windows.Forms.Form 
    {

        /// <summary>
        /// Owning main form; supplies the configuration model (cubelist, doclist), the mode flags
        /// and rendering, and is told through bom when this window closes.
        /// </summary>
        public OpenGLForm F1; 
        /// <summary>
        /// Add-on lookup built on F1; AddExtras asks it for the parts that go between two adjacent
        /// stack codes.
        /// </summary>
        private ADDON ao;

        /// <summary>
        /// One row per distinct code; each row's Tag holds the full unsplit code, which
        /// SelectMissing_Click and OrderAll_Click split again.
        /// </summary>
        private DataGridView BreilsBOM;
        private Button ExportBom;
        private Button OrderAll;
        public FlowLayoutPanel flowLayoutPanel1;
        private DataGridViewTextBoxColumn Size;
        private DataGridViewTextBoxColumn Description;
        private DataGridViewTextBoxColumn Code;
        private DataGridViewTextBoxColumn Qty;


        private SaveFileDialog saveFileDialog1;
        private Button OrderSelected;
        private Button SelectMissing;
        private Button ExportPosFile;
        private System.ComponentModel.IContainer components;
        private ImageList imageList1;
        private ToolTip ToolTipDesc;


        /// <summary>
        /// Raw code lists, one per configuration button, rebuilt by each FillBom call; duplicates
        /// are kept so CountOf can count them into quantities.
        /// </summary>
        public List<string>[] BB;
        /// <summary>
        /// Floating image tooltip owned by this form; it is hidden with FadeOut on each grid click
        /// and shown with FadeIn when the timer fires.
        /// </summary>
        private OpaqueForm TTip;
        /// <summary>
        /// Cursor position at the last click that requested a tooltip; BOM_MouseMove measures
        /// distance from it.
        /// </summary>
        private Point PtStart;
        private System.Windows.Forms.Timer TTipTimer;
        /// <summary>
        /// Two entries per grid row, in row order: the image path and then the label, or "NONE"
        /// twice when no bitmap exists, so row r uses indices 2r and 2r + 1.
        /// </summary>
        private List<string> PathList;
        private Button OrderButton;

        /// <summary>
        /// OrderAll and OrderSelected share OrderAll_Click, which tells them apart by Name.
        /// imageList1 holds 18 images: FillBom shows index f for a checked configuration and f + 9
        /// for an unchecked one. TTipTimer waits 2000 ms before the tooltip appears.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BOM));
            this.BreilsBOM = new System.Windows.Forms.DataGridView();
            this.Size = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Code = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Qty = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ExportBom = new System.Windows.Forms.Button();
            this.OrderAll = new System.Windows.Forms.Button();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.OrderSelected = new System.Windows.Forms.Button();
            this.SelectMissing = new System.Windows.Forms.Button();
            this.ExportPosFile = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.ToolTipDesc = new System.Windows.Forms.ToolTip(this.components);
            this.TTipTimer = new System.Windows.Forms.Timer(this.components);
            this.OrderButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.BreilsBOM)).BeginInit();
            this.SuspendLayout();
            // 
            // BreilsBOM
            // 
            this.BreilsBOM.AllowUserToAddRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.BreilsBOM.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.BreilsBOM.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.BreilsBOM.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Size,
            this.Description,
            this.Code,
            this.Qty});
            this.BreilsBOM.Location = new System.Drawing.Point(3, 101);
            this.BreilsBOM.Name = "BreilsBOM";
            this.BreilsBOM.RowHeadersWidth = 25;
            this.BreilsBOM.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.BreilsBOM.Size = new System.Drawing.Size(544, 346);
            this.BreilsBOM.TabIndex = 0;
            this.BreilsBOM.MouseClick += new System.Windows.Forms.MouseEventHandler(this.BreilsBOM_MouseClick);
            this.BreilsBOM.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BOM_MouseMove);
            // 
            // Size
            // 
            this.Size.HeaderText = "Size";
            this.Size.Name = "Size";
            // 
            // Description
            // 
            this.Description.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Description.HeaderText = "Description";
            this.Description.Name = "Description";
            // 
            // Code
            // 
            this.Code.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Code.HeaderText = "Code";
            this.Code.Name = "Code";
            this.Code.Width = 57;
            // 
            // Qty
            // 
            this.Qty.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.Qty.HeaderText = "Qty";
            this.Qty.Name = "Qty";
            this.Qty.Width = 48;
            // 
            // ExportBom
            // 
            this.ExportBom.Location = new System.Drawing.Point(3, 452);
            this.ExportBom.Name = "ExportBom";
            this.ExportBom.Size = new System.Drawing.Size(87, 29);
            this.ExportBom.TabIndex = 1;
            this.ExportBom.Text = "Export Bom";
            this.ExportBom.UseVisualStyleBackColor = true;
            this.ExportBom.Click += new System.EventHandler(this.ExportBom_Click);
            // 
            // OrderAll
            // 
            this.OrderAll.Location = new System.Drawing.Point(460, 452);
            this.OrderAll.Name = "OrderAll";
            this.OrderAll.Size = new System.Drawing.Size(87, 29);
            this.OrderAll.TabIndex = 1;
            this.OrderAll.Text = "Order All";
            this.OrderAll.UseVisualStyleBackColor = true;
            this.OrderAll.Click += new System.EventHandler(this.OrderAll_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(121, 80);
            this.flowLayoutPanel1.TabIndex = 2;
            // 
            // OrderSelected
            // 
            this.OrderSelected.Location = new System.Drawing.Point(367, 452);
            this.OrderSelected.Name = "OrderSelected";
            this.OrderSelected.Size = new System.Drawing.Size(87, 29);
            this.OrderSelected.TabIndex = 1;
            this.OrderSelected.Text = "Order Selected";
            this.OrderSelected.UseVisualStyleBackColor = true;
            this.OrderSelected.Click += new System.EventHandler(this.OrderAll_Click);
            // 
            // SelectMissing
            // 
            this.SelectMissing.Location = new System.Drawing.Point(203, 452);
            this.SelectMissing.Name = "SelectMissing";
            this.SelectMissing.Size = new System.Drawing.Size(158, 29);
            this.SelectMissing.TabIndex = 1;
            this.SelectMissing.Text = "Select Missing Component";
            this.SelectMissing.UseVisualStyleBackColor = true;
            this.SelectMissing.Click += new System.EventHandler(this.SelectMissing_Click);
            // 
            // ExportPosFile
            // 
            this.ExportPosFile.Location = new System.Drawing.Point(96, 452);
            this.ExportPosFile.Name = "ExportPosFile";
            this.ExportPosFile.Size = new System.Drawing.Size(101, 29);
            this.ExportPosFile.TabIndex = 1;
            this.ExportPosFile.Text = "BOM/Pos-Clamp";
            this.ExportPosFile.UseVisualStyleBackColor = true;
            this.ExportPosFile.Click += new System.EventHandler(this.ExportPosFile_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "1.jpg");
            this.imageList1.Images.SetKeyName(1, "2.jpg");
            this.imageList1.Images.SetKeyName(2, "3.jpg");
            this.imageList1.Images.SetKeyName(3, "4.jpg");
            this.imageList1.Images.SetKeyName(4, "5.jpg");
            this.imageList1.Images.SetKeyName(5, "6.jpg");
            this.imageList1.Images.SetKeyName(6, "7.jpg");
            this.imageList1.Images.SetKeyName(7, "8.jpg");
            this.imageList1.Images.SetKeyName(8, "9.jpg");
            this.imageList1.Images.SetKeyName(9, "1n.png");
            this.imageList1.Images.SetKeyName(10, "2n.png");
            this.imageList1.Images.SetKeyName(11, "3n.png");
            this.imageList1.Images.SetKeyName(12, "4n.png");
            this.imageList1.Images.SetKeyName(13, "5n.png");
            this.imageList1.Images.SetKeyName(14, "6n.png");
            this.imageList1.Images.SetKeyName(15, "7n.png");
            this.imageList1.Images.SetKeyName(16, "8n.png");
            this.imageList1.Images.SetKeyName(17, "9n.png");
            // 
            // TTipTimer
            // 
            this.TTipTimer.Interval = 2000;
            this.TTipTimer.Tick += new System.EventHandler(this.TTipTimer_Tick);
            // 
            // OrderButton
            // 
            this.OrderButton.Location = new System.Drawing.Point(203, 487);
            this.OrderButton.Name = "OrderButton";
            this.OrderButton.Size = new System.Drawing.Size(158, 20);
            this.OrderButton.TabIndex = 3;
            this.OrderButton.Text = "Visit DRARIRA Order WebSite";
            this.OrderButton.UseVisualStyleBackColor = true;
            this.OrderButton.Click += new System.EventHandler(this.OrderButton_Click);
            // 
            // BOM
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(552, 525);
            this.Controls.Add(this.OrderButton);
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.SelectMissing);
            this.Controls.Add(this.OrderSelected);
            this.Controls.Add(this.OrderAll);
            this.Controls.Add(this.ExportPosFile);
            this.Controls.Add(this.ExportBom);
            this.Controls.Add(this.BreilsBOM);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(558, 553);
            this.MinimizeBox = false;
            this.Name = "BOM";
            this.ShowInTaskbar = false;
            this.Text = " BOM";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BOM_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.BreilsBOM)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Cancels a pending tooltip once the cursor is more than 5 pixels in straight-line
        /// distance from the click point. For example, a move of 3 right and 4 down is exactly 5
        /// and does not cancel. A tooltip that is already visible is not hidden here.
        /// </summary>
        private void BOM_MouseMove(object sender, MouseEventArgs e)
        {
            //ho mosso il cursore tenendo premuto il mouse: annullo il tooltip
            if (Math.Sqrt((Cursor.Position.X - PtStart.X)* (Cursor.Position.X - PtStart.X) + (Cursor.Position.Y - PtStart.Y) * (Cursor.Position.Y - PtStart.Y)) > 5)
            {
                TTipTimer.Enabled = false;
            }
        }


        /// <summary>
        /// Hides any tooltip that is showing. Then, when exactly one row is selected and that row
        /// has an image, it schedules the tooltip to appear after the timer interval.
        /// </summary>
        private void BreilsBOM_MouseClick(object sender, MouseEventArgs e)
        {
            DataGridView X = (DataGridView)sender;
            TTip.FadeOut(X);

            // PathList holds two entries per grid row, so an empty list means the grid has no
            // rows.
            if (PathList.Count == 0)
                return;

            DataGridView DGV = (DataGridView)sender;
            // Clicking with no row or with several rows selected shows nothing.
            if (DGV.SelectedRows.Count != 1)
                return;

            //richiesta da visualizzare il tooltip, imposta front back
            int idx = DGV.SelectedRows[0].Index*2;

            // The index is the row number doubled, so row 3 reads PathList[6] (image path) and
            // PathList[7] (label); "NONE" means FillBom found no bitmap for that row.
            if (PathList[idx] == "NONE")
                return;

            // The click point is stored so that BOM_MouseMove can cancel the tooltip if the cursor
            // drifts.
            PtStart = new Point(Cursor.Position.X, Cursor.Position.Y);

            // The label is passed first and the image path second.
            TTip.UpdateInfo(PathList[idx + 1], PathList[idx ], (DataGridView)sender);


            // Stop followed by Start restarts the 2000 ms countdown, so a second click within the
            // interval delays the tooltip again instead of letting it fire early.
            TTipTimer.Enabled = true;
            TTipTimer.Stop();
            TTipTimer.Start();
        }




        /// <summary>
        /// Shows the tooltip prepared by the last click, then disables the timer so that it fires
        /// once per click and not every 2 seconds.
        /// </summary>
        private void TTipTimer_Tick(object sender, EventArgs e)
        {
            //mostro il tooltip
            TTip.FadeIn();

            TTipTimer.Enabled = false;
        }

        /// <summary>
        /// Forwards to the main form's handler as if the main form's own OrderButton had been
        /// clicked, with null event arguments.
        /// </summary>
        private void OrderButton_Click(object sender, EventArgs e)
        {
            F1.TipsButton_Click(F1.OrderButton, null);
        }


        /// <summary>
        /// FillTablePanel must run before FillBom, because FillBom reads the checkbox inside each
        /// configuration panel. The checkboxes' Click handler is FillBom itself, so toggling a
        /// configuration rebuilds the grid.
        /// </summary>
        public BOM(OpenGLForm f1)
        {
            F1 = f1;
            Owner = f1;
            TTip = new OpaqueForm();
            PathList = new List<string>();

            TTip.Owner = this;
            TTip.Show();

            ao = new ADDON(F1);

            // Sets the culture for the whole UI thread, not only this form. Under en-US, later
            // number formatting such as the H: labels and the coordinates in the position export
            // uses a dot as the decimal separator.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);
            InitializeComponent();

            // The panel spans the client width minus 6 px, which matches its left offset of 3 on
            // each side; the height of 10 is only a start value, since AutoSize grows the panel.
            flowLayoutPanel1.Width = ClientRectangle.Width - 6;
            flowLayoutPanel1.Height = 10;

            FillTablePanel(F1, this, flowLayoutPanel1, new EventHandler(FillBom), 1);
            FillBom(null, null);
  
        }



        /// <summary>
        /// Appends to BB the codes for one joint between two adjacent stack entries. It first adds
        /// the lower part, mapped through BL.FindEL on its class and material when a match exists,
        /// and then any add-ons ADDON lists for the pair. Each code is repeated by its piece count.
        /// A Lower of one character, such as the "T" sentinel FillBom passes for the bottom of a
        /// stack, adds no part and only looks up add-ons.
        /// </summary>
        private void AddExtras(ref List<string> BB, string Lower, string Higher)
        {
            string[] AddonFound;
            string Cd, BD, Class, Type, TipologiaAccessorio, Size, LD, LU, Rid, Mat, Pz;

            //prima aggiungiamo la vite
            if (Lower.Length > 1)
            {

                // The nine-part split returns the piece count field last, as Pz.
                BC.SplitEvmerelCode(Lower, out Class, out Type, out TipologiaAccessorio, out Size, out LD, out LU, out Rid, out Mat, out Pz);
                BD = OpenGLForm.BL.FindEL(Class, Mat);
                if (BD == null)
                    BD = Lower;

                BB.Add(BD);
                //se vi sono pià viti
                if (Pz.Length > 0)
                {
                    // Pz is parsed after dropping its first character, and n - 1 more copies are
                    // added, so the code appears n times in total. A count of 3 gives three
                    // entries, while a count of 0 or 1 leaves the single one. An empty Pz skips
                    // this step, and non-numeric text makes Convert.ToInt32 throw.
                    int n = System.Convert.ToInt32(Pz.Substring(1));
                    for (int k = 0; k < n - 1; k++)
                    {
                        BB.Add(BD);
                    }
                }
            }

            // Add-ons are looked up for the pair in the given order first, and in reverse order
            // only if the first lookup returns null; the two results are never combined.
            AddonFound = ao.FindAddOn(Lower, Higher);
            if (AddonFound == null) //ho invertito l'ordine
                AddonFound = ao.FindAddOn(Higher, Lower);

            if (AddonFound == null)
                return;

            foreach (string Ad in AddonFound)
            {
                BB.Add(Ad);
                // This split also puts the piece count ninth, so each add-on is repeated by its
                // own count in the same way as the lower part.
                BC.SplitEvmerelCode(Ad, out Cd, out BD, out Type, out Size, out LD, out LU, out Rid, out Mat, out Pz);
                //se vi sono pià Addon
                if (Pz.Length > 0)
                {
                    int n = System.Convert.ToInt32(Pz.Substring(1));
                    for (int k = 0; k < n - 1; k++)
                    {
                        BB.Add(Ad);
                    }
                }
            }
        }

        /// <summary>
        /// Counts the entries equal to EL using string.CompareTo, a culture-aware comparison under
        /// the thread's en-US culture; FillBom uses the result as the per-configuration quantity of
        /// one code.
        /// </summary>
        private int CountOf(ref List<string> BB, string EL)
        {
            int ret = 0;
            for (int i = 0; i < BB.Count; i++)
            {
                if (BB[i].CompareTo(EL) == 0)
                    ret++;
            }

            return ret;
        }

        /// <summary>
        /// Rebuilds BB, PathList and the grid from scratch. The first pass gathers, for each
        /// checked configuration, the codes of its cubes and the codes produced by walking each
        /// stacked seat. The second pass merges the distinct codes and adds one grid row for each,
        /// appending the image path and label to PathList in the same order as the rows.
        /// </summary>
        public void FillBom(object sender, EventArgs e)
        {
            EvmerelM BE = null;

            int n;
            int Pid;
            int NumberMax = -1;
            string codeB, canaleB, spessore1B, class1B, thicknessB, zModB, apertureB, free1B, codeM, BD, AddOnCode, TipologiaAk;

            uint numbertoGenerate = 0;

            // In machine-phase mode, the configuration count comes from numberFaseMacchina, and
            // cubelist entries are read 9 slots further on (see idCnfCT below).
            if (!F1.FaseMacchinaOn)
                numbertoGenerate = F1.numberST;
            else
                numbertoGenerate = F1.numberFaseMacchina;

            // Every list is allocated, so an unchecked configuration leaves an empty list rather
            // than null.
            BB = new List<string>[numbertoGenerate];
            PathList.Clear();




            DataGridViewRow R;
            CheckBox MyCheck;
            int idCnf;
            int idCnfCT;

            for (int BBI = 0; BBI < (uint)numbertoGenerate; BBI++)
            {
                BB[BBI] = new List<string>();
            }

            BreilsBOM.Rows.Clear();
            idCnf = 0;

            for (int f = 0; f < flowLayoutPanel1.Controls.Count; f++)
            {
                // Each child of flowLayoutPanel1 is a panel built by FillTablePanel with its
                // checkbox at index 0, so panel f stands for configuration f.
                MyCheck = (CheckBox)flowLayoutPanel1.Controls[f].Controls[0];

                if (!MyCheck.Checked)
                {
                    // Unchecked buttons switch to image f + 9 and contribute nothing; checked
                    // buttons show image f.
                    MyCheck.ImageIndex = f + 9;
                    continue;
                }



                System.Collections.Generic.List<Ball> SE = new System.Collections.Generic.List<Ball>();
                SE.Clear();


                MyCheck.ImageIndex = f;

                idCnfCT = f;
                if (F1.FaseMacchinaOn) 
                    idCnfCT += 9;


                // Cube 0 and machine-phase cubes are skipped when adding a cube's own code. Every
                // other cube's model file name is turned into a code by FilenameToCode, which also
                // updates idCnf by reference.
                for (int esp = 0; esp < F1.cubelist[idCnfCT].Count; esp++)
                {
                    if (esp>0 && F1.cubelist[idCnfCT][esp].Type != TableType.FASE_MACCHINA)
                        BB[f].Add(OpenGLForm.FilenameToCode(F1.cubelist[idCnfCT][esp].CDoc.wrmlFilename, ref idCnf));

                    foreach (ListOfHoles LoF in F1.cubelist[idCnfCT][esp].Out)
                    {
                        for (int po = 0; po < LoF.possSedi.possibleSedi.Count; po++)
                        {
                            // A movable seat counts only when it carries a stack, has isNMS <= 0
                            // and is visible; a seat in NotMovableSedi counts when it carries a
                            // stack and has isNMS > 0.
                            if (LoF.possSedi.possibleSedi[po].Pila.Count > 0 && LoF.possSedi.possibleSedi[po].isNMS <= 0 && LoF.possSedi.possibleSedi[po].isVisible())
                                SE.Add(LoF.possSedi.possibleSedi[po]);
                        }

                        for (int po = 0; po < LoF.NotMovableSedi.Count; po++)
                        {
                            if (LoF.NotMovableSedi[po].Pila.Count > 0 && LoF.NotMovableSedi[po].isNMS>0)
                                SE.Add(LoF.NotMovableSedi[po]);
                        }
                    }

                    // Machine-phase cubes also contribute the input-side seats that carry a stack
                    // and are marked required.
                    if (F1.FaseMacchinaOn && F1.cubelist[idCnfCT][esp].Type == TableType.FASE_MACCHINA)
                    {
                        foreach (ListOfHoles LoF in F1.cubelist[idCnfCT][esp].In)
                        {
                            for (int po = 0; po < LoF.TutteLeSedi.Count; po++)
                            {
                                if (LoF.TutteLeSedi[po].Pila.Count > 0 && LoF.TutteLeSedi[po].isRequired)
                                    SE.Add(LoF.TutteLeSedi[po]);
                            }
                        }
                    }
                }


                for (int s = 0; s < SE.Count; s++)
                {
                    // Pid is the index of the top stack entry, which is used in the final call
                    // with the "P" sentinel.
                    Pid = SE[s].Pila.Count - 1;

                    // In machine-phase mode, RemovexQ's result is assigned back to the stack
                    // entry's Code, so building the BOM changes the codes stored in the model.
                    if (F1.FaseMacchinaOn)
                        SE[s].Pila[0].Code = F1.RemovexQ(SE[s].Pila[0].Code);

                    // The "T" sentinel is one character long, so this call adds only the add-ons
                    // found between it and the bottom entry.
                    AddExtras(ref BB[f], "T", SE[s].Pila[0].Code);
                    AddOnCode = "";

                    // A RING at the bottom starts AddOnCode as "xQ1", and that value stays when
                    // the stack has no other entry.
                    if (SE[s].Pila[0].Code.Contains("RING"))
                        AddOnCode = "xQ1";
                    // Example with the four-entry stack A, B, RING, D: at p = 1 the joint A-B is
                    // added; at p = 2 RING is found, AddOnCode becomes "xQ2" (4 - 2), the joint B
                    // with RINGxQ2 is added, and the loop stops. The final call then uses DxQ2
                    // with "P". If the bottom entry is a RING, p = 1 takes the first branch and
                    // appends the stack count.
                    for (int p = 1; p < SE[s].Pila.Count; p++)
                    {

                        if (F1.FaseMacchinaOn)
                            SE[s].Pila[p].Code =F1.RemovexQ( SE[s].Pila[p].Code);
                        //se precendente è ring p non fare nulla, già fatto
                        if (SE[s].Pila[p - 1].Code.Contains("RING"))
                        {
                            AddOnCode = "xQ" + (SE[s].Pila.Count - p + 1).ToString();
                            break;
                        }

                        if (SE[s].Pila[p].Code.Contains("RING"))
                        {
                            AddOnCode = "xQ" + (SE[s].Pila.Count - p).ToString();
                            AddExtras(ref BB[f], SE[s].Pila[p - 1].Code, SE[s].Pila[p].Code + AddOnCode);
                            break;
                        }
                        AddExtras(ref BB[f], SE[s].Pila[p - 1].Code, SE[s].Pila[p].Code);
                    }

                    // The top entry, with the current AddOnCode appended, is passed as the lower
                    // part, so it is added to BB along with any add-ons between it and the "P"
                    // sentinel.
                    AddExtras(ref BB[f], SE[s].Pila[Pid].Code + AddOnCode, "P");
                }

            }

            NumberMax = -1;
            List<string> localAllCode = new List<string>();

            for (int f = 0; f < flowLayoutPanel1.Controls.Count; f++)
            {
                if (BB[f] != null)
                {
                    // Sorting orders each configuration's list. localAllCode then takes the codes
                    // in first-seen order across configurations, which is sorted within each one.
                    BB[f].Sort();
                    for (int k = 0; k < BB[f].Count; k++)
                    {
                        if (!localAllCode.Contains(BB[f][k]))
                        {
                            localAllCode.Add(BB[f][k]);
                        }
                    }
                }
            }


            // Qty is the largest count of the code in any one checked configuration, not the sum:
            // 4 in configuration 1 and 6 in configuration 2 give 6.
            for (int k = 0; k < localAllCode.Count; k++)
            {
                n = 0;
                for (int f = 0; f < flowLayoutPanel1.Controls.Count; f++)
                {
                    if (BB[f] != null)
                    {
                        n = Math.Max(n, CountOf(ref BB[f], localAllCode[k]));
                    }
                }

                // NumberMax starts at -1 and is incremented before each add, so it equals the
                // index of the row just added. The row is then fetched back from the grid so its
                // cells can be set by column name.
                NumberMax++;
                R = new DataGridViewRow();
                // Tag keeps the full unsplit code for the select-missing and order handlers.
                R.Tag = localAllCode[k];
                BreilsBOM.Rows.Add(R);

                R = BreilsBOM.Rows[NumberMax];

                // codeB selects the size library entry below, and free1B loses its first character
                // to become the Code column. The other fields build the image name, the tooltip
                // label and the Size and Description cells.
                BC.SplitEvmerelCode(localAllCode[k], out codeB, out canaleB, out class1B, out thicknessB, out zModB, out spessore1B, out apertureB, out free1B);

                if (free1B.Length > 0)
                    free1B = free1B.Substring(1);
                class1B = class1B.Replace(' ', '_');

                // When canaleB is set, the image name is canale_class_zMod_thickness_free and the
                // label omits free; otherwise they are class_thickness_free and class_free. Empty
                // fields leave doubled underscores. The two passes on codeM reduce a run of up to
                // four to one ("A____B" becomes "A__B", then "A_B"), while BD gets a single pass.
                if (canaleB != "")
                {
                    codeM = canaleB + "_" + class1B + "_" + zModB + "_" + thicknessB + "_" + free1B; 
                    BD = canaleB + "_" + class1B + "_" + zModB + "_" + thicknessB;
                }
                else
                {
                    codeM = class1B + "_" + thicknessB + "_" + free1B;
                    BD = class1B + "_" + free1B;
                }
                codeM = codeM.Replace("__", "_");
                codeM = codeM.Replace("__", "_");
                BD = BD.Replace("__", "_");

                // The size code picks the library entry whose Path is the default image folder;
                // any size not listed falls back to M16's entry.
                if (codeB.Equals("M6"))
                    BE = OpenGLForm.BL.M6;
                else
                if (codeB.Equals("M8"))
                    BE = OpenGLForm.BL.M8;
                else
                if (codeB.Equals("M10"))
                    BE = OpenGLForm.BL.M10;
                else
                if (codeB.Equals("M12"))
                    BE = OpenGLForm.BL.M12;
                else
                if (codeB.Equals("M16"))
                    BE = OpenGLForm.BL.M16;
                else
                if (codeB.Equals("M24"))
                    BE = OpenGLForm.BL.M24;
                else
                if (codeB.Equals("M30"))
                    BE = OpenGLForm.BL.M30;
                else
                    BE = OpenGLForm.BL.M16;

                string PathBOM = BE.Path;

                // Structural parts use fixed image folders under DirDRARIRA instead of the
                // per-size library path.
                if (class1B.StartsWith("CUBE")) PathBOM = Path.Combine(OpenGLForm.DirDRARIRA, "JalvoVo\\CUBES");
                else if (class1B.StartsWith("SHOULDER")) PathBOM = Path.Combine(OpenGLForm.DirDRARIRA, "JalvoVo\\SHOULDERS");
                else if (class1B == "PALLET") PathBOM = Path.Combine(OpenGLForm.DirDRARIRA , "JalvoVo\\PALLETS");
                else if (class1B.StartsWith("MOBILE_RAIL")) PathBOM = Path.Combine(OpenGLForm.DirDRARIRA, "JalvoVo\\MOBILE_RAILS");
                else if (class1B.StartsWith("FIXED_RAIL")) PathBOM = Path.Combine(OpenGLForm.DirDRARIRA, "JalvoVo\\FIXED_RAILS");


                // The bitmap is looked up under the built name, and a real path and label pair is
                // added only when that file exists.
                codeM = Path.Combine(PathBOM, codeM + ".bmp");
                if (File.Exists(codeM))
                {

                    PathList.Add(codeM);
                    PathList.Add(BD);
                }
                else
                {
                    PathList.Add("NONE");
                    PathList.Add("NONE");
                }


                // The Size column shows canaleB with underscores turned into x, so "40_60" appears
                // as "40x60".
                R.Cells["Size"].Value = canaleB.Replace("_", "x");

                // Removes a " x D0" suffix and a dangling " x " left by an empty zModB: class
                // "CUBE" with thickness "50" gives "CUBE 50" whether zModB is "D0" or empty.
                TipologiaAk = (class1B + " " + thicknessB + " x " + zModB).Replace(" x D0", "");
                if (TipologiaAk.EndsWith(" x "))
                    TipologiaAk = TipologiaAk.Substring(0, TipologiaAk.Length - 3).Trim();

                R.Cells["Description"].Value = TipologiaAk;


                R.Cells["Code"].Value = free1B;
                R.Cells["Qty"].Value = n.ToString();


            }
        }


        /// <summary>
        /// Clears the main form's reference to this window so it does not keep pointing at a closed
        /// form.
        /// </summary>
        private void BOM_FormClosing(object sender, FormClosingEventArgs e)
        {
            F1.bom = null;
        }

        /// <summary>
        /// Switches the main form to the configuration index stored in the panel's Tag and redraws
        /// at once unless the main form is in 3D mode; MouseEnt2 does the same using a checkbox's
        /// Tag.
        /// </summary>
        private void MouseEnt(object sender, MouseEventArgs e)
        {
            uint i = Convert.ToUInt32(((FlowLayoutPanel)sender).Tag);
            F1.ChangeToST(i);
            if (!F1._3Dmode)
                F1.RenC.Render();
        }

        private void MouseEnt2(object sender, MouseEventArgs e)
        {
            uint i = Convert.ToUInt32(((CheckBox)sender).Tag);
            F1.ChangeToST(i);
            if (!F1._3Dmode)
                F1.RenC.Render();
        }

        /// <summary>
        /// Moves a configuration's first hole list to the distance typed into the control, then
        /// rebuilds the BOM and redraws.
        /// </summary>
        private void BOM_TablePieceDist_ValueChanged(object sender, EventArgs e)
        {
            NumericUpDown myNumbericUpDown = (NumericUpDown)sender;


            int z;
            uint i = Convert.ToUInt32(myNumbericUpDown.Tag);
            // The cast truncates the current distance: 120.7 becomes 120, so a new value of 130
            // moves the item by ds = 10.
            z = (int)F1.cubelist[(int)i][0].Out[0].min_distance;

            int l = (int)myNumbericUpDown.Value;
            F1.ChangeToST(i);
            double ds = l - z;
            F1.Move_item_to_a_distance(F1.cubelist[(int)i][0].Out[0], ds);
            FillBom(null, null);
            F1.RenC.Render();
        }

        /// <summary>
        /// Every row is selected first, so a row whose code finds no library match through FindEL
        /// stays selected. When there is a match, the count after the first character of the
        /// library code's ninth field is compared with Qty. For example, 4 against a Qty of 6 keeps
        /// the row selected, while 6 against 6 clears it. A ninth field shorter than two characters
        /// counts as 0.
        /// </summary>
        private void SelectMissing_Click(object sender, EventArgs e)
        {
            {
                for (int r = 0; r < BreilsBOM.RowCount; r++)
                {
                    BreilsBOM.Rows[r].Selected = true;


                    //string EvmerelCode = Designation in Class Type TipologiaAccessorio Size DimLD DimLU Rid Mat Pz
                    //40007313   Ancoranti Inox K2  M8x30 - - - 10/35 AISI304 AISI304 1

                    BC.SplitEvmerelCode(BreilsBOM.Rows[r].Tag.ToString(), out string BD1, out string BD2, out string BD3, out string BD4, out string BD5, out string BD6, out string BD7, out string BD8, out string BD9);
                    BD3 = BD3.Replace(" ", "_");

                    string accessoriofoundMyClass = OpenGLForm.BL.FindEL(BD1, BD8);
                    if (accessoriofoundMyClass == null)
                        continue;

                    // The matched library code is split again, and its ninth field replaces the
                    // one from the row's own code.
                    BC.SplitEvmerelCode(accessoriofoundMyClass, out BD1, out BD2, out BD3, out BD4, out BD5, out BD6, out BD7, out BD8, out BD9);

                    int x = 0;
                    if (BD9.Length > 1)
                        x = Convert.ToInt32(BD9.Substring(1));

                    BreilsBOM.Rows[r].Selected = (x < Convert.ToInt32(BreilsBOM.Rows[r].Cells["Qty"].Value));
                }

            }
        }

        /// <summary>
        /// Rebuilds TablePanel with one toggle button per configuration. With type 1 or 2, each
        /// button shares a bordered panel with a disabled H: box showing the first hole list's
        /// min_distance rounded to one decimal. With type 0, the bare button is followed by a small
        /// panel holding a 16 px checkbox. Only type 2 buttons get no context menu.
        /// </summary>
        public void FillTablePanel(OpenGLForm F1, Form b, FlowLayoutPanel TablePanel, EventHandler Click_eve, int type)
        {
            //type = 0 for the small panel
            //type = 1 for the bottom tab
            //type = 2 for the menu
            uint i;
            CheckBox x, q;

            FlowLayoutPanel myPanel = new FlowLayoutPanel();
            FlowLayoutPanel myPanelP = new FlowLayoutPanel();
            TextBox ht = new TextBox();


            // A null panel returns before anything is cleared.
            if (TablePanel == null)
                return;

            TablePanel.Controls.Clear();

            uint numbertoGenerate = F1.numberST;
            if (F1.FaseMacchinaOn)
                numbertoGenerate = F1.numberFaseMacchina;


            for (i = 0; i < numbertoGenerate; i++)
            {
                if (type != 0)
                {
                    if (type > 0)
                    {
                        myPanel = new FlowLayoutPanel();
                        myPanel.FlowDirection = FlowDirection.TopDown;
                        myPanel.AutoSize = true;
                        myPanel.BorderStyle = BorderStyle.FixedSingle;
                        myPanel.Tag = i;

                        ht = new TextBox();
                        ht.Tag = i;
                        ht.AutoSize = true;
                        ht.MaximumSize = new Size(50, 0);
                        // Machine-phase configurations are read from cubelist 9 slots further on,
                        // which matches FillBom.
                        if (F1.FaseMacchinaOn)
                            ht.Text = "H:" + Convert.ToString(Math.Round(F1.cubelist[(int)i + 9][0].Out[0].min_distance, 1));
                        else
                            ht.Text = "H:" + Convert.ToString(Math.Round(F1.cubelist[(int)i][0].Out[0].min_distance, 1));

                        ht.Enabled = false;
                    }

                    x = new CheckBox();
                    x.Tag = i;
                    if (type == 0)
                        x.Checked = false;
                    else
                        x.Checked = true;

                    // This overrides the type-based value above, so in every mode the only checked
                    // button is the configuration currently shown in the main form (currentST,
                    // minus 9 in machine-phase mode).
                    if (F1.FaseMacchinaOn)
                    {
                        if (i == F1.currentST - 9)
                            x.Checked = true;
                        else
                            x.Checked = false;
                    }
                    else
                    {
                        if (i == F1.currentST)
                            x.Checked = true;
                        else
                            x.Checked = false;

                    }

                    ToolTipDesc.SetToolTip(x, "Configuration Nr " + (i + 1).ToString());


                    x.TextAlign = ContentAlignment.MiddleCenter;
                    x.Size = new Size(30, 30);


                    x.ImageList = imageList1;
                    x.Margin = new Padding(1);
                    // Image i is the checked look; FillBom switches the button to i + 9 while it
                    // is unchecked.
                    x.ImageIndex = (int)i;


                    x.Appearance = Appearance.Button;

                    // Click_eve runs on every toggle; the BOM passes FillBom so that the grid
                    // follows the selection.
                    x.Click += Click_eve;

                    if (type == 0)
                    {
                        x.Margin = new Padding(2);
                        TablePanel.Controls.Add(x);

                        myPanelP = new FlowLayoutPanel();
                        myPanelP.AutoSize = true;
                        myPanelP.FlowDirection = FlowDirection.TopDown;
                        q = new CheckBox();
                        q.Appearance = Appearance.Button;
                        q.Size = new Size(16, 16);
                        q.ImageIndex = 0;
                        myPanelP.Controls.Add(q);

                        TablePanel.Controls.Add(myPanelP);
                    }
                    else
                    {
                        myPanel.Controls.Add(x);
                        myPanel.Controls.Add(ht);
                        TablePanel.Controls.Add(myPanel);
                    }
                    if (type != 2)
                        x.ContextMenuStrip = F1.contextMenuStrip1;
                }
            }
        }

        /// <summary>
        /// Shared by Order All and Order Selected: when the sender's Name contains "Selected",
        /// unselected rows are skipped. For each row it checks the box for that row's size, or BigP
        /// for any other size, on a fresh order form. It then orders the row quantity through the
        /// first matching file button. FixFormLayout runs once, after all rows are done.
        /// </summary>
        private void OrderAll_Click(object sender, EventArgs e)
        {

            FCSF2 F2 = new FCSF2(F1);
            F2.Text = "Order Creation";
            F2.PrepareOrderConf();
            F2.M16.Checked = false;
            F2.Show();
            // Owner is set after Show, and to the main form rather than to this window.
            F2.Owner = F1;

            Button s = (Button)sender;

            for (int r = 0; r < BreilsBOM.RowCount; r++)
            {
                if (s.Name.Contains("Selected"))
                    if (!BreilsBOM.Rows[r].Selected )
                        continue;

                // In this eight-part split, BD1 is the size code, BD3 has spaces replaced by
                // underscores for name matching, and BD8 is the last field, which FillBom shows as
                // Code after dropping its first character.
                BC.SplitEvmerelCode(BreilsBOM.Rows[r].Tag.ToString(), out string BD1, out string BD2, out string BD3, out string BD4, out string BD5, out string BD6, out string BD7, out string BD8);
                BD3 = BD3.Replace(" ", "_");

                if (BD1.CompareTo("M6") == 0)
                {
                    F2.M6.Checked = true;
                }
                else
                if (BD1.CompareTo("M8") == 0)
                {
                    F2.M8.Checked = true;
                }
                else
                if (BD1.CompareTo("M10") == 0)
                {
                    F2.M10.Checked = true;
                }
                else
                if (BD1.CompareTo("M12") == 0)
                {
                    F2.M12.Checked = true;
                }
                else
                if (BD1.CompareTo("M16") == 0)
                {
                    F2.M16.Checked = true;
                }
                else
                if (BD1.CompareTo("M24") == 0)
                {
                    F2.M24.Checked = true;
                }
                else
                if (BD1.CompareTo("M30") == 0)
                {
                    F2.M30.Checked = true;
                }
                else
                {
                    F2.BigP.Checked = true;
                }

                for (int r2 = 0; r2 < F2.FilePanel.Controls.Count; r2++)
                {
                    // Bfrom2 is set to each button before it is tested, so during the OrderEvmerel
                    // calls it holds the matched button.
                    F2.Bfrom2 = (Button)F2.FilePanel.Controls[r2];
                    // The first file button whose name matches the size or class and also the code
                    // is used. OrderEvmerel runs once per unit of quantity.
                    if (F2.Bfrom2.Name.Contains(BD1) || F2.Bfrom2.Name.Contains(BD3))
                    {
                        if (F2.Bfrom2.Name.Contains(BD8))
                        {
                            // The Qty cell is parsed on every pass, so a Qty of 3 calls
                            // OrderEvmerel three times.
                            for (int k = 0; k < Convert.ToInt32(BreilsBOM.Rows[r].Cells["Qty"].Value); k++)
                            {
                                F2.OrderEvmerel(F2.OrderPanel, null);
                            }

                            break;
                        }
                    }
                }





            }
            F2.FixFormLayout();
        }

        /// <summary>
        /// FilterIndex is 1-based, so 2 preselects CSV; RestoreDirectory restores the process's
        /// current directory after the dialog closes.
        /// </summary>
        private void ExportBom_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Filter = "txt files (*.txt)|*.txt|Csv files (*.csv)|*.csv";
            saveFileDialog1.FilterIndex = 2;
            saveFileDialog1.RestoreDirectory = true;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                ExportBomCSV(saveFileDialog1.FileName);
            }
        }
        /// <summary>
        /// Uses the same dialog settings, but writes the position file instead of the grid.
        /// </summary>
        private void ExportPosFile_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Filter = "txt files (*.txt)|*.txt|Csv files (*.csv)|*.csv";
            saveFileDialog1.FilterIndex = 2;
            saveFileDialog1.RestoreDirectory = true;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                ExportBomPosCSV(saveFileDialog1.FileName);
            }
        }



        /// <summary>
        /// Writes the grid as comma-separated text: first a header line of the column headers, then
        /// one line per row with the cell values in column order. The last column ends each line
        /// without a trailing comma, for example "40x60,CUBE 50,AB12,6".
        /// </summary>
        public void ExportBomCSV(string path)
        {
            StreamWriter sw;
            if ((sw = File.CreateText(path)) != null)
            {
                for (int c = 0; c < BreilsBOM.ColumnCount - 1; c++)
                {
                    sw.Write(BreilsBOM.Columns[c].HeaderText + ",");
                }
                sw.WriteLine(BreilsBOM.Columns[BreilsBOM.ColumnCount - 1].HeaderText);            //intestazione...

                for (int r = 0; r < BreilsBOM.RowCount; r++)
                {
                    for (int c = 0; c < BreilsBOM.ColumnCount - 1; c++)
                    {
                        sw.Write(BreilsBOM.Rows[r].Cells[c].Value + ","); ;
                    }
                    sw.WriteLine(BreilsBOM.Rows[r].Cells[BreilsBOM.ColumnCount - 1].Value);
                }
                sw.Close();
            }
        }
        /// <summary>
        /// Writes one line per selected seat in every checked configuration, giving orientation,
        /// seat size, seat centre X and Y, a Z from the view matrix, and the stack's codes. For
        /// example: "Z+,M16,X=12.5,Y=-3.25,Z=40,Breils:codeA,codeB". Numbers are rounded to three
        /// decimals and printed under the en-US culture set in the constructor.
        /// </summary>
        public void ExportBomPosCSV(string Path)
        {
            StreamWriter sw;
            double[] ctr = new double[3];
            if ((sw = File.CreateText(Path)) != null)
            {
                for (UInt32 q = 0; q < flowLayoutPanel1.Controls.Count; q++)
                {
                    CheckBox MyCheck = (CheckBox)flowLayoutPanel1.Controls[(int)q].Controls[0];
                    if (MyCheck.Checked)
                    {
                        string L1, L2;

                        UInt32 idCnfCT = q;
                        if (F1.FaseMacchinaOn)
                            idCnfCT += 9;

                        // Orientation indices 0 to 5 map to the six signed axes. Any other value
                        // writes entries 0, 4, 8 as AX, 1, 5, 9 as AY and 2, 6, 10 as AZ from the
                        // first document's mview, each triple joined by " - " and ended with a
                        // dot.
                        int a = F1.FindOrientIndex(idCnfCT);

                        if (a == 0) L2 = "X+";
                        else if (a == 1) L2 = "X-";
                        else if (a == 2) L2 = "Y+";
                        else if (a == 3) L2 = "Y-";
                        else if (a == 4) L2 = "Z+";
                        else if (a == 5) L2 = "Z-";
                        else
                            L2 = "AX=" + Convert.ToString(F1.doclist[(int)idCnfCT][0].mview[0]) + " - " + Convert.ToString(F1.doclist[(int)idCnfCT][0].mview[4]) + " - " + Convert.ToString(F1.doclist[(int)idCnfCT][0].mview[8]) + "." +
                                 "AY=" + Convert.ToString(F1.doclist[(int)idCnfCT][0].mview[1]) + " - " + Convert.ToString(F1.doclist[(int)idCnfCT][0].mview[5]) + " - " + Convert.ToString(F1.doclist[(int)idCnfCT][0].mview[9]) + "." +
                                 "AZ=" + Convert.ToString(F1.doclist[(int)idCnfCT][0].mview[2]) + " - " + Convert.ToString(F1.doclist[(int)idCnfCT][0].mview[6]) + " - " + Convert.ToString(F1.doclist[(int)idCnfCT][0].mview[10]) + ".";

                        foreach (Cube cb in F1.cubelist[(int)idCnfCT])
                        {
                            foreach (ListOfHoles LoF in cb.Out)
                            {
                                foreach (Ball sede in LoF.possSedi.possibleSedi)
                                {
                                    if (sede.isselected)
                                    {
                                        L1 = "";

                                        // Each stack entry joins its fields in the same order
                                        // FillBom uses for its image name, ending with the last
                                        // field minus its first character, and gets one
                                        // underscore-collapsing pass. Every entry is prefixed with
                                        // a comma, and the Trim below removes the leading one.
                                        for (int y = 0; y < sede.Pila.Count; y++)
                                        {
                                            BC.SplitEvmerelCode(sede.Pila[y].Code, out string Cd, out string BD22, out string BD23, out string BD26, out string BD24, out string BD25, out string BD28, out string BD29);
                                            // An empty BD29 contributes nothing, because
                                            // Substring(1) throws on an empty string.
                                            string BD30 = BD22 + "_" + BD23 + "_" + BD24 + "_" + BD26 + "_" + (BD29.Length > 0 ? BD29.Substring(1) : "");
                                            BD30 = BD30.Replace("__", "_");
                                            L1 = L1 + "," + BD30; ;
                                        }
                                        L1 = L1.Trim(',');

                                        ctr[0] = sede.ct.X;
                                        ctr[1] = sede.ct.Y;
                                        // X and Y come from the seat centre. Z is element 14 of
                                        // the mview of the configuration's third document, so it
                                        // is the same for every seat in that configuration.
                                        ctr[2] = F1.doclist[(int)idCnfCT][2].mview[14];

                                        sw.WriteLine(L2 + "," + "M" + sede.sizeInSede.Size.ToString() + ",X=" + Convert.ToString(Math.Round(ctr[0], 3)) + ",Y=" + Convert.ToString(Math.Round(ctr[1], 3)) + ",Z=" + Convert.ToString(Math.Round(ctr[2], 3)) + ",Breils:" + L1 );
                                    }
                                }
                            }
                        }
                    }
                }
                sw.Close();
            }
        }


    }

}
