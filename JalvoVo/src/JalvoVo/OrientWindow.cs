/*
 * Lets the user re-orient one part shown in an OpenGLForm (F1) by rewriting the rotation part of
 * that part's mview matrix. comboBox1 picks a mode and sets how many face picks it needs. Update
 * stores each picked normal in Box1 or Box2, and once enough picks are in it calls
 * ApplyButton_Click, which builds a new basis with RotateAxistoAxis and writes it into mview.
 * Fixed 90° turns and the absolute Z turn from DegreeBar or DegreeBox go through Rotate instead.
 * The Round group shows the picked normals as direction angles, lets them be rounded or edited,
 * and re-applies them. F1.OW points to this window from construction until OW_FormClosing clears
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using OpenTK;
using System.Globalization;
using MileLin;

namespace JalvoVo
{
    /// <summary>
    /// panel1, which InitializeComponent lays out, is not declared in this class and so comes from
    /// BlySmallBase.
    /// </summary>
    public class OrientWindow : BlySmallBase
    {
        private System.Windows.Forms.ComboBox comboBox1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label HelpLabel;
        private System.Windows.Forms.Button ResetButton;
        /// <summary>
        /// clickneeded is the number of face picks the current mode needs (0, 1 or 2). clickmade
        /// counts the picks made so far and goes back to 0 after each apply or reset.
        /// </summary>
        int clickneeded, clickmade;
        /// <summary>
        /// The first picked normal, stored by Update or rebuilt from the shown angles by
        /// RoundButton_Click.
        /// </summary>
        double Box1X, Box1Y, Box1Z;
        /// <summary>
        /// The second picked normal, read only when clickneeded is 2.
        /// </summary>
        double Box2X, Box2Y, Box2Z;
        /// <summary>
        /// The owning form. Nearly every handler here reads or changes its doclist, currentST,
        /// oldrotate, sphere state or renderer.
        /// </summary>
        public OpenGLForm F1;
        private System.Windows.Forms.GroupBox Options1;
        private System.Windows.Forms.TextBox DegreeBox;
        private System.Windows.Forms.TrackBar DegreeBar;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Button ApplyButton;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button RotateYButton;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button RotateXButton;
        public System.Windows.Forms.CheckBox Planes;
        public System.Windows.Forms.CheckBox Cones;
        public System.Windows.Forms.CheckBox Cylinders;
        private System.Windows.Forms.GroupBox RoundBox;
        private System.Windows.Forms.Button RoundButton;
        private System.Windows.Forms.Label RoundText1;
        private System.Windows.Forms.TextBox ZAngle;
        private System.Windows.Forms.TextBox YAngle;
        private System.Windows.Forms.TextBox XAngle;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox ZAngle2;
        private System.Windows.Forms.TextBox YAngle2;
        private System.Windows.Forms.TextBox XAngle2;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.NumericUpDown DecimalRound;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Button ApplyZButton;
        private System.Windows.Forms.Button cXp;
        private System.Windows.Forms.Button cXm;
        private System.Windows.Forms.Button cYp;
        private System.Windows.Forms.Button cYm;
        private System.Windows.Forms.Button cZp;
        private System.Windows.Forms.Button cZm;
        /// <summary>
        /// The en-US culture that RoundButton_Click uses to parse the angle boxes.
        /// </summary>
        public CultureInfo culture;
        /// <summary>
        /// The DegreeBar value captured at MouseDown, so MouseUp can tell whether the bar actually
        /// moved.
        /// </summary>
        int valueatstart;
        /// <summary>
        /// Index into F1.doclist[F1.currentST]. Every GetMatrix call and every mview read or write
        /// in this window uses it.
        /// </summary>
        int num; // serve a capire chi è il pezzo su cui lavoro

        /// <summary>
        /// Creates, places and wires all the controls. DegreeBar spans -180..180 and starts at 90,
        /// DecimalRound spans 1..5 and starts at 3, and RoundBox and ApplyButton start hidden.
        /// RoundButton and button1 share one Click handler, and only the Vector 1 boxes raise
        /// Vector1_TextChanged. The order of the comboBox1 items matters, because the handlers
        /// branch on index values 0 to 5.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrientWindow));
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.HelpLabel = new System.Windows.Forms.Label();
            this.ResetButton = new System.Windows.Forms.Button();
            this.Options1 = new System.Windows.Forms.GroupBox();
            this.ApplyZButton = new System.Windows.Forms.Button();
            this.label13 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.RotateYButton = new System.Windows.Forms.Button();
            this.RotateXButton = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.DegreeBar = new System.Windows.Forms.TrackBar();
            this.DegreeBox = new System.Windows.Forms.TextBox();
            this.ApplyButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.cXp = new System.Windows.Forms.Button();
            this.cXm = new System.Windows.Forms.Button();
            this.cYp = new System.Windows.Forms.Button();
            this.cYm = new System.Windows.Forms.Button();
            this.cZp = new System.Windows.Forms.Button();
            this.cZm = new System.Windows.Forms.Button();
            this.Planes = new System.Windows.Forms.CheckBox();
            this.Cones = new System.Windows.Forms.CheckBox();
            this.Cylinders = new System.Windows.Forms.CheckBox();
            this.RoundBox = new System.Windows.Forms.GroupBox();
            this.button1 = new System.Windows.Forms.Button();
            this.DecimalRound = new System.Windows.Forms.NumericUpDown();
            this.label12 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.ZAngle2 = new System.Windows.Forms.TextBox();
            this.YAngle2 = new System.Windows.Forms.TextBox();
            this.XAngle2 = new System.Windows.Forms.TextBox();
            this.ZAngle = new System.Windows.Forms.TextBox();
            this.YAngle = new System.Windows.Forms.TextBox();
            this.XAngle = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.RoundButton = new System.Windows.Forms.Button();
            this.RoundText1 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.Options1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DegreeBar)).BeginInit();
            this.RoundBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DecimalRound)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "One Axis",
            "Two Axis( First click determines the new X axis)",
            "Two axis( First click determines the new Y axis)",
            "View Axis",
            "Rotate Around Z (Click to Set X)",
            "Rotate Around Z (Click to Set Y)"});
            this.comboBox1.Location = new System.Drawing.Point(17, 106);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(259, 21);
            this.comboBox1.TabIndex = 0;
            this.comboBox1.Text = "One Axis";
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // HelpLabel
            // 
            this.HelpLabel.AutoSize = true;
            this.HelpLabel.Location = new System.Drawing.Point(67, 155);
            this.HelpLabel.Name = "HelpLabel";
            this.HelpLabel.Size = new System.Drawing.Size(146, 26);
            this.HelpLabel.TabIndex = 1;
            this.HelpLabel.Text = "Please choose an Orientation\r\nMethod or an Option";
            this.HelpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ResetButton
            // 
            this.ResetButton.Enabled = false;
            this.ResetButton.Location = new System.Drawing.Point(109, 544);
            this.ResetButton.Name = "ResetButton";
            this.ResetButton.Size = new System.Drawing.Size(75, 23);
            this.ResetButton.TabIndex = 4;
            this.ResetButton.Text = "Reset";
            this.ResetButton.UseVisualStyleBackColor = true;
            this.ResetButton.Click += new System.EventHandler(this.ResetButton_Click);
            // 
            // Options1
            // 
            this.Options1.Controls.Add(this.ApplyZButton);
            this.Options1.Controls.Add(this.label13);
            this.Options1.Controls.Add(this.label9);
            this.Options1.Controls.Add(this.RotateYButton);
            this.Options1.Controls.Add(this.RotateXButton);
            this.Options1.Controls.Add(this.label8);
            this.Options1.Controls.Add(this.label7);
            this.Options1.Controls.Add(this.DegreeBar);
            this.Options1.Controls.Add(this.DegreeBox);
            this.Options1.Location = new System.Drawing.Point(17, 349);
            this.Options1.Name = "Options1";
            this.Options1.Size = new System.Drawing.Size(258, 189);
            this.Options1.TabIndex = 9;
            this.Options1.TabStop = false;
            this.Options1.Text = "Options";
            // 
            // ApplyZButton
            // 
            this.ApplyZButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ApplyZButton.Location = new System.Drawing.Point(78, 155);
            this.ApplyZButton.Name = "ApplyZButton";
            this.ApplyZButton.Size = new System.Drawing.Size(89, 20);
            this.ApplyZButton.TabIndex = 16;
            this.ApplyZButton.Text = "Apply Rotation";
            this.ApplyZButton.UseVisualStyleBackColor = true;
            this.ApplyZButton.Click += new System.EventHandler(this.ApplyZButton_Click);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(89, 65);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(86, 13);
            this.label13.TabIndex = 15;
            this.label13.Text = "Rotate Around Z";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(121, 133);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(42, 13);
            this.label9.TabIndex = 14;
            this.label9.Text = "Degree";
            // 
            // RotateYButton
            // 
            this.RotateYButton.Location = new System.Drawing.Point(138, 19);
            this.RotateYButton.Name = "RotateYButton";
            this.RotateYButton.Size = new System.Drawing.Size(106, 35);
            this.RotateYButton.TabIndex = 13;
            this.RotateYButton.Text = "Rotate 90° Around Y Axis";
            this.toolTip1.SetToolTip(this.RotateYButton, "Rotate 90° Around Y Axis");
            this.RotateYButton.UseVisualStyleBackColor = true;
            this.RotateYButton.Click += new System.EventHandler(this.RotateYButton_Click);
            // 
            // RotateXButton
            // 
            this.RotateXButton.Location = new System.Drawing.Point(15, 19);
            this.RotateXButton.Name = "RotateXButton";
            this.RotateXButton.Size = new System.Drawing.Size(106, 35);
            this.RotateXButton.TabIndex = 12;
            this.RotateXButton.Text = "Rotate 90° Around X Axis";
            this.toolTip1.SetToolTip(this.RotateXButton, "Rotate 90° Around X Axis");
            this.RotateXButton.UseVisualStyleBackColor = true;
            this.RotateXButton.Click += new System.EventHandler(this.RotateXButton_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(204, 120);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(29, 13);
            this.label8.TabIndex = 10;
            this.label8.Text = "180°";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(15, 120);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(32, 13);
            this.label7.TabIndex = 9;
            this.label7.Text = "-180°";
            // 
            // DegreeBar
            // 
            this.DegreeBar.LargeChange = 1;
            this.DegreeBar.Location = new System.Drawing.Point(15, 81);
            this.DegreeBar.Maximum = 180;
            this.DegreeBar.Minimum = -180;
            this.DegreeBar.Name = "DegreeBar";
            this.DegreeBar.Size = new System.Drawing.Size(221, 45);
            this.DegreeBar.TabIndex = 8;
            this.DegreeBar.TickFrequency = 10;
            this.toolTip1.SetToolTip(this.DegreeBar, "Rotate Around Z Axis");
            this.DegreeBar.Value = 90;
            this.DegreeBar.Scroll += new System.EventHandler(this.DegreeBar_Scroll);
            this.DegreeBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DegreeBar_MouseDown);
            this.DegreeBar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DegreeBar_MouseUp);
            // 
            // DegreeBox
            // 
            this.DegreeBox.Location = new System.Drawing.Point(83, 130);
            this.DegreeBox.Name = "DegreeBox";
            this.DegreeBox.Size = new System.Drawing.Size(34, 20);
            this.DegreeBox.TabIndex = 7;
            this.DegreeBox.Text = "90";
            this.DegreeBox.TextChanged += new System.EventHandler(this.DegreeBox_TextChanged);
            // 
            // ApplyButton
            // 
            this.ApplyButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ApplyButton.Location = new System.Drawing.Point(200, 544);
            this.ApplyButton.Name = "ApplyButton";
            this.ApplyButton.Size = new System.Drawing.Size(75, 23);
            this.ApplyButton.TabIndex = 6;
            this.ApplyButton.Text = "Apply";
            this.ApplyButton.UseVisualStyleBackColor = true;
            this.ApplyButton.Visible = false;
            this.ApplyButton.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // cXp
            // 
            this.cXp.BackColor = System.Drawing.SystemColors.Control;
            this.cXp.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cXp.BackgroundImage")));
            this.cXp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.cXp.FlatAppearance.BorderSize = 0;
            this.cXp.Location = new System.Drawing.Point(18, 67);
            this.cXp.Name = "cXp";
            this.cXp.Size = new System.Drawing.Size(30, 30);
            this.cXp.TabIndex = 14;
            this.toolTip1.SetToolTip(this.cXp, "Clamp Side X+");
            this.cXp.UseVisualStyleBackColor = false;
            this.cXp.Click += new System.EventHandler(this.Xplusbutton_Click);
            // 
            // cXm
            // 
            this.cXm.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cXm.BackgroundImage")));
            this.cXm.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.cXm.Location = new System.Drawing.Point(63, 67);
            this.cXm.Name = "cXm";
            this.cXm.Size = new System.Drawing.Size(30, 30);
            this.cXm.TabIndex = 15;
            this.toolTip1.SetToolTip(this.cXm, "Clamp Side X-");
            this.cXm.UseVisualStyleBackColor = true;
            this.cXm.Click += new System.EventHandler(this.Xminusbutton_Click);
            // 
            // cYp
            // 
            this.cYp.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cYp.BackgroundImage")));
            this.cYp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.cYp.Location = new System.Drawing.Point(108, 67);
            this.cYp.Name = "cYp";
            this.cYp.Size = new System.Drawing.Size(30, 30);
            this.cYp.TabIndex = 16;
            this.toolTip1.SetToolTip(this.cYp, "Clamp Side Y+");
            this.cYp.UseVisualStyleBackColor = true;
            this.cYp.Click += new System.EventHandler(this.Yplusbutton_Click);
            // 
            // cYm
            // 
            this.cYm.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cYm.BackgroundImage")));
            this.cYm.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.cYm.Location = new System.Drawing.Point(153, 67);
            this.cYm.Name = "cYm";
            this.cYm.Size = new System.Drawing.Size(30, 30);
            this.cYm.TabIndex = 17;
            this.toolTip1.SetToolTip(this.cYm, "Clamp Side Y-");
            this.cYm.UseVisualStyleBackColor = true;
            this.cYm.Click += new System.EventHandler(this.Yminusbutton_Click);
            // 
            // cZp
            // 
            this.cZp.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cZp.BackgroundImage")));
            this.cZp.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.cZp.Location = new System.Drawing.Point(198, 67);
            this.cZp.Name = "cZp";
            this.cZp.Size = new System.Drawing.Size(30, 30);
            this.cZp.TabIndex = 18;
            this.toolTip1.SetToolTip(this.cZp, "Clamp Side Z+");
            this.cZp.UseVisualStyleBackColor = true;
            this.cZp.Click += new System.EventHandler(this.Zplusbutton_Click);
            // 
            // cZm
            // 
            this.cZm.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cZm.BackgroundImage")));
            this.cZm.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.cZm.Location = new System.Drawing.Point(243, 67);
            this.cZm.Name = "cZm";
            this.cZm.Size = new System.Drawing.Size(30, 30);
            this.cZm.TabIndex = 19;
            this.toolTip1.SetToolTip(this.cZm, "Clamp Side Z-");
            this.cZm.UseVisualStyleBackColor = true;
            this.cZm.Click += new System.EventHandler(this.Zminusbutton_Click);
            // 
            // Planes
            // 
            this.Planes.AutoSize = true;
            this.Planes.Checked = true;
            this.Planes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Planes.Location = new System.Drawing.Point(17, 134);
            this.Planes.Name = "Planes";
            this.Planes.Size = new System.Drawing.Size(58, 17);
            this.Planes.TabIndex = 10;
            this.Planes.Text = "Planes";
            this.Planes.UseVisualStyleBackColor = true;
            this.Planes.CheckedChanged += new System.EventHandler(this.Topology_CheckedChanged);
            // 
            // Cones
            // 
            this.Cones.AutoSize = true;
            this.Cones.Checked = true;
            this.Cones.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Cones.Location = new System.Drawing.Point(113, 133);
            this.Cones.Name = "Cones";
            this.Cones.Size = new System.Drawing.Size(56, 17);
            this.Cones.TabIndex = 11;
            this.Cones.Text = "Cones";
            this.Cones.UseVisualStyleBackColor = true;
            this.Cones.CheckedChanged += new System.EventHandler(this.Topology_CheckedChanged);
            // 
            // Cylinders
            // 
            this.Cylinders.AutoSize = true;
            this.Cylinders.Checked = true;
            this.Cylinders.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Cylinders.Location = new System.Drawing.Point(208, 134);
            this.Cylinders.Name = "Cylinders";
            this.Cylinders.Size = new System.Drawing.Size(68, 17);
            this.Cylinders.TabIndex = 12;
            this.Cylinders.Text = "Cylinders";
            this.Cylinders.UseVisualStyleBackColor = true;
            this.Cylinders.CheckedChanged += new System.EventHandler(this.Topology_CheckedChanged);
            // 
            // RoundBox
            // 
            this.RoundBox.Controls.Add(this.button1);
            this.RoundBox.Controls.Add(this.DecimalRound);
            this.RoundBox.Controls.Add(this.label12);
            this.RoundBox.Controls.Add(this.label6);
            this.RoundBox.Controls.Add(this.label10);
            this.RoundBox.Controls.Add(this.label11);
            this.RoundBox.Controls.Add(this.label5);
            this.RoundBox.Controls.Add(this.label4);
            this.RoundBox.Controls.Add(this.label3);
            this.RoundBox.Controls.Add(this.ZAngle2);
            this.RoundBox.Controls.Add(this.YAngle2);
            this.RoundBox.Controls.Add(this.XAngle2);
            this.RoundBox.Controls.Add(this.ZAngle);
            this.RoundBox.Controls.Add(this.YAngle);
            this.RoundBox.Controls.Add(this.XAngle);
            this.RoundBox.Controls.Add(this.label2);
            this.RoundBox.Controls.Add(this.label1);
            this.RoundBox.Controls.Add(this.RoundButton);
            this.RoundBox.Controls.Add(this.RoundText1);
            this.RoundBox.Location = new System.Drawing.Point(17, 189);
            this.RoundBox.Name = "RoundBox";
            this.RoundBox.Size = new System.Drawing.Size(258, 147);
            this.RoundBox.TabIndex = 13;
            this.RoundBox.TabStop = false;
            this.RoundBox.Text = "Round ";
            this.RoundBox.Visible = false;
            // 
            // button1
            // 
            this.button1.Enabled = false;
            this.button1.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button1.Location = new System.Drawing.Point(144, 115);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(102, 20);
            this.button1.TabIndex = 18;
            this.button1.Text = "Apply with no Round";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.RoundButton_Click);
            // 
            // DecimalRound
            // 
            this.DecimalRound.Location = new System.Drawing.Point(11, 115);
            this.DecimalRound.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.DecimalRound.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.DecimalRound.Name = "DecimalRound";
            this.DecimalRound.Size = new System.Drawing.Size(36, 20);
            this.DecimalRound.TabIndex = 17;
            this.DecimalRound.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(82, 15);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(135, 13);
            this.label12.TabIndex = 16;
            this.label12.Text = "Vector 1                Vector 2";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(141, 87);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(11, 13);
            this.label6.TabIndex = 15;
            this.label6.Text = "°";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(141, 62);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(11, 13);
            this.label10.TabIndex = 14;
            this.label10.Text = "°";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(141, 37);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(11, 13);
            this.label11.TabIndex = 13;
            this.label11.Text = "°";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(235, 87);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(11, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "°";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(235, 62);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(11, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "°";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(235, 37);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(11, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "°";
            // 
            // ZAngle2
            // 
            this.ZAngle2.Location = new System.Drawing.Point(155, 84);
            this.ZAngle2.Name = "ZAngle2";
            this.ZAngle2.Size = new System.Drawing.Size(78, 20);
            this.ZAngle2.TabIndex = 9;
            // 
            // YAngle2
            // 
            this.YAngle2.Location = new System.Drawing.Point(155, 59);
            this.YAngle2.Name = "YAngle2";
            this.YAngle2.Size = new System.Drawing.Size(78, 20);
            this.YAngle2.TabIndex = 8;
            // 
            // XAngle2
            // 
            this.XAngle2.Location = new System.Drawing.Point(155, 34);
            this.XAngle2.Name = "XAngle2";
            this.XAngle2.Size = new System.Drawing.Size(78, 20);
            this.XAngle2.TabIndex = 7;
            // 
            // ZAngle
            // 
            this.ZAngle.Location = new System.Drawing.Point(63, 84);
            this.ZAngle.Name = "ZAngle";
            this.ZAngle.Size = new System.Drawing.Size(78, 20);
            this.ZAngle.TabIndex = 6;
            this.ZAngle.TextChanged += new System.EventHandler(this.Vector1_TextChanged);
            // 
            // YAngle
            // 
            this.YAngle.Location = new System.Drawing.Point(63, 59);
            this.YAngle.Name = "YAngle";
            this.YAngle.Size = new System.Drawing.Size(78, 20);
            this.YAngle.TabIndex = 5;
            this.YAngle.TextChanged += new System.EventHandler(this.Vector1_TextChanged);
            // 
            // XAngle
            // 
            this.XAngle.Location = new System.Drawing.Point(63, 34);
            this.XAngle.Name = "XAngle";
            this.XAngle.Size = new System.Drawing.Size(78, 20);
            this.XAngle.TabIndex = 4;
            this.XAngle.TextChanged += new System.EventHandler(this.Vector1_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 87);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Z Angle:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 63);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Y Angle:";
            // 
            // RoundButton
            // 
            this.RoundButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RoundButton.Location = new System.Drawing.Point(53, 115);
            this.RoundButton.Name = "RoundButton";
            this.RoundButton.Size = new System.Drawing.Size(88, 20);
            this.RoundButton.TabIndex = 1;
            this.RoundButton.Text = "Round and Apply";
            this.RoundButton.UseVisualStyleBackColor = true;
            this.RoundButton.Click += new System.EventHandler(this.RoundButton_Click);
            // 
            // RoundText1
            // 
            this.RoundText1.AutoSize = true;
            this.RoundText1.Location = new System.Drawing.Point(11, 37);
            this.RoundText1.Name = "RoundText1";
            this.RoundText1.Size = new System.Drawing.Size(47, 13);
            this.RoundText1.TabIndex = 0;
            this.RoundText1.Text = "X Angle:";
            // 
            // OrientWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(292, 572);
            this.Controls.Add(this.cZm);
            this.Controls.Add(this.cZp);
            this.Controls.Add(this.cYm);
            this.Controls.Add(this.cYp);
            this.Controls.Add(this.cXm);
            this.Controls.Add(this.cXp);
            this.Controls.Add(this.RoundBox);
            this.Controls.Add(this.Cylinders);
            this.Controls.Add(this.Cones);
            this.Controls.Add(this.Planes);
            this.Controls.Add(this.Options1);
            this.Controls.Add(this.ApplyButton);
            this.Controls.Add(this.ResetButton);
            this.Controls.Add(this.HelpLabel);
            this.Controls.Add(this.comboBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "OrientWindow";
            this.ShowInTaskbar = false;
            this.Text = "Set Orientation";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OW_FormClosing);
            this.Controls.SetChildIndex(this.comboBox1, 0);
            this.Controls.SetChildIndex(this.HelpLabel, 0);
            this.Controls.SetChildIndex(this.ResetButton, 0);
            this.Controls.SetChildIndex(this.ApplyButton, 0);
            this.Controls.SetChildIndex(this.Options1, 0);
            this.Controls.SetChildIndex(this.Planes, 0);
            this.Controls.SetChildIndex(this.Cones, 0);
            this.Controls.SetChildIndex(this.Cylinders, 0);
            this.Controls.SetChildIndex(this.RoundBox, 0);
            this.Controls.SetChildIndex(this.cXp, 0);
            this.Controls.SetChildIndex(this.cXm, 0);
            this.Controls.SetChildIndex(this.cYp, 0);
            this.Controls.SetChildIndex(this.cYm, 0);
            this.Controls.SetChildIndex(this.cZp, 0);
            this.Controls.SetChildIndex(this.cZm, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.panel1.ResumeLayout(false);
            this.Options1.ResumeLayout(false);
            this.Options1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DegreeBar)).EndInit();
            this.RoundBox.ResumeLayout(false);
            this.RoundBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DecimalRound)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        private void DegreeBar_MouseUp(object sender, MouseEventArgs e)
        {
            // Applies only on release, and only if the bar moved since MouseDown. Scroll alone
            // just updates the text.
            if (DegreeBar.Value != valueatstart)
            {
                // Setting the text first runs DegreeBox_TextChanged. ApplyZButton_Click then reads
                // this same text.
                DegreeBox.Text = DegreeBar.Value.ToString();
                // Called with null arguments, which the handler never reads.
                this.ApplyZButton_Click(null, null);
            }
        }

        /// <summary>
        /// Keyboard moves raise Scroll but not these mouse events. Such moves only update
        /// DegreeBox, until ApplyZButton is pressed.
        /// </summary>
        private void DegreeBar_MouseDown(object sender, MouseEventArgs e)
        {
            valueatstart = DegreeBar.Value;
        }

        private void DegreeBox_TextChanged(object sender, EventArgs e)
        {
            // Only DegreeBox is wired to this handler, so the cast holds.
            TextBox tb = (TextBox)sender;
            // An emptied box is refilled from the bar. This assignment raises TextChanged again,
            // and that call does the validation.
            if (tb.Text.Equals(String.Empty))
            {
                tb.Text = DegreeBar.Value.ToString();
            }
            // Values are always parsed with '.' as the decimal separator, matching the thread
            // culture set in the constructor.
            CultureInfo culture = new System.Globalization.CultureInfo("en-US");
            try
            {                
                // The parsed value is discarded. A thrown exception is what marks the text as not
                // a number.
                Convert.ToDouble(tb.Text, culture.NumberFormat);
            }
            catch (Exception)
            {                
                // The box turns red and a tooltip shows for 3 seconds below it. Apply stays
                // disabled until a valid value is typed or the bar is moved.
                tb.BackColor = Color.LightCoral;
                toolTip1.Show("Value must be a number", this, tb.Left, tb.Bottom, 3000);
                ApplyZButton.Enabled = false;
                return;
            }
            // A range check on the parsed value. For example, "200" or "-181" is rejected, while
            // "-180" and "180" pass.
            if (Convert.ToDouble(tb.Text, culture.NumberFormat) < -180 || Convert.ToDouble(tb.Text, culture.NumberFormat) > 180)
            {
                tb.BackColor = Color.LightCoral;
                toolTip1.Show("Value must be between -180° and 180°", this, tb.Left, tb.Bottom, 3000);
                ApplyZButton.Enabled = false;
                return;
            }
            tb.BackColor = Color.White;
            ApplyZButton.Enabled = true;
        }

        private void ApplyZButton_Click(object sender, EventArgs e)
        {
            // A local en-US culture, the same parse rule that DegreeBox_TextChanged checks.
            CultureInfo culture = new System.Globalization.CultureInfo("en-US");
            double z = 0;
            try
            {
                     // Text that cannot be parsed makes the handler return without rotating.
                     z = Convert.ToDouble(DegreeBox.Text, culture.NumberFormat);                
            }
            catch (Exception)
            { return; }
            // oldrotate holds the absolute Z turn already applied, in whole degrees, so only the
            // difference is rotated. For example, oldrotate = 30 and a box value of 90 rotate by
            // 60°. A value of 45.7 is stored and compared as 45.
            if (F1.oldrotate == (int)z)
                return;
            // The difference between the new absolute angle and the one already applied.
            double angle = (double)(z - F1.oldrotate);
            // Stored before rotating, so a repeat call with the same value returns early.
            F1.oldrotate = (int)z;
            // Keeps the bar in step with a typed value. The cast is in range because
            // DegreeBox_TextChanged only enables this button for -180..180.
            DegreeBar.Value = (int)z;
            // Degrees to radians. For example, 60° becomes π/3, about 1.047.
            angle *= Math.PI / 180;
            // A turn about +Z, placed on the left of the current mview by Rotate.
            this.Rotate(angle, new Vector3d(0, 0, 1));
        }        

        //Passa i vari click ai metodi di OpenGLForm
        private void Xplusbutton_Click(object sender, EventArgs e)
        {
            // Bound to cXp, whose tooltip reads "Clamp Side X+". The five handlers below follow
            // the same pattern for the X-, Y+, Y-, Z- and Z+ buttons.
            F1.Xplusbutton_Click();
            this.UpdateFaces();
        }        

        private void Xminusbutton_Click(object sender, EventArgs e)
        {
            F1.Xminusbutton_Click();
            this.UpdateFaces();
        }

        private void Yplusbutton_Click(object sender, EventArgs e)
        {
            F1.Yplusbutton_Click();
            this.UpdateFaces();
        }

        private void Yminusbutton_Click(object sender, EventArgs e)
        {
            F1.Yminusbutton_Click();
            this.UpdateFaces();
        }

        private void Zminusbutton_Click(object sender, EventArgs e)
        {
            F1.Zminusbutton_Click();
            this.UpdateFaces();
        }

        private void Zplusbutton_Click(object sender, EventArgs e)
        {
            F1.Zplusbutton_Click();
            this.UpdateFaces();
        }       

        private void UpdateFaces()
        {
        }

        /// <summary>
        /// oldrotate seeds DegreeBar, so it must lie in -180..180 or the TrackBar throws. F1 must
        /// already have its sphere state and document list ready.
        /// </summary>
        public OrientWindow(OpenGLForm _F1, int oldrotate)
        {            
            // Sets the UI thread's culture so that the ToString calls here write '.' decimals,
            // which the en-US parsing in this window reads back.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
            F1 = _F1;
            // Making F1 the owner keeps this window above it and ties the two together when
            // minimised.
            this.Owner = F1;
            // vuol dire che non è ancora stato cliccato nulla
            clickneeded = clickmade = 0;           

            // Used by RoundButton_Click. The handlers that parse DegreeBox make their own en-US
            // instance.
            culture = new CultureInfo("en-US");
            // Creates the controls. DegreeBar and comboBox1 are touched only after this call.
            InitializeComponent();
                
            DegreeBar.Value = oldrotate; 
             
            // The compact layout, because RoundBox starts hidden.
            this.ShrinkSize(160);
            // F1 keeps this reference until OW_FormClosing sets it back to null.
            F1.OW = this;
            this.UpdateFaces();
                
            // Remembers the sphere setting so OW_FormClosing can restore it. The spheres are
            // switched off while orienting.
            F1.oldSphereChecked = F1.SphereChecked;
            if (F1.SphereChecked)
                F1.MostraSphereChange(null, null);
            num = 0;
            // num picks which entry of the current document list is oriented. It is 3 when
            // F1.FaseMacchinaOn is set.
            if (F1.FaseMacchinaOn)
            {
               num = 3; // solo fasi di macchinaggio on matrix
            }
            comboBox1.SelectedIndex = 0;
            // An explicit call, so the one-face mode is set up (clickneeded = 1, face list on)
            // even if the index assignment raised no event.
            comboBox1_SelectedIndexChanged(null, null);
        }

        /// <summary>
        /// Clears F1's link back to this window, restores the sphere display if it was changed, and
        /// drops the face list before the final render.
        /// </summary>
        private void OW_FormClosing(object sender, FormClosingEventArgs e)
        {
            F1.OW = null;
            // Only when the current sphere setting differs from the one saved at construction is
            // the toggle undone.
            if (F1.SphereChecked != F1.oldSphereChecked)
            {
                F1.MostraSphereChange(null, null);
                F1.AfterMove(F1.SphereChecked, false, false);
            }
            // The face list and its flag are dropped before rendering, so the view stops using
            // face picking.
            F1.OUTPMList.Clear();
            F1.useFaceList = false;
            F1.RenC.Render();
        }
    
        /// <summary>
        /// axis is the picked face normal. The first pick fills Box1, the second fills Box2. Once
        /// clickneeded picks are in, the orientation is applied and the counter restarts at 0.
        /// </summary>
        public void Update(double[] axis )
        {
            // axis must hold at least three components (x, y, z).
            if (clickmade == 0)
            {
                Box1X = axis[0];
                Box1Y = axis[1];
                Box1Z = axis[2];
                HelpLabel.Text = "Please chose another one face";
                // The rotation controls stay off while a pick sequence is incomplete, so mview
                // cannot be turned between two picks.
                RotateXButton.Enabled = false;
                RotateYButton.Enabled = false;
                DegreeBar.Enabled = false ;
                // Shows direction angles: the acos of each component of the normal. A unit normal
                // (0, 0, 1) shows 90, 90, 0.
                XAngle.Text = (Math.Acos(axis[0])*180/Math.PI).ToString() ;
                YAngle.Text = (Math.Acos(axis[1])*180/Math.PI).ToString() ;
                ZAngle.Text = (Math.Acos(axis[2])*180/Math.PI).ToString() ;
                // Placeholders. RoundButton_Click parses these boxes only when clickneeded is 2,
                // and in that mode the second pick overwrites them.
                XAngle2.Text = "N/A";
                YAngle2.Text = "N/A";
                ZAngle2.Text = "N/A";
            }
            else if (clickmade == 1)
            {
                // The second pick. It is reached only in two-face modes, because one-face modes
                // apply and reset on the first pick.
                Box2X = axis[0];
                Box2Y = axis[1];
                Box2Z = axis[2];
                XAngle2.Text = (Math.Acos(axis[0])*180/Math.PI).ToString(); 
                YAngle2.Text = (Math.Acos(axis[1])*180/Math.PI).ToString() ;
                ZAngle2.Text = (Math.Acos(axis[2])*180/Math.PI).ToString();
                HelpLabel.Text = "Please chose two faces from the item";
            }
            clickmade++;
            if (clickmade > 0) ResetButton.Enabled = true;

            // For one-face modes this is reached on the first pick, for two-face modes on the
            // second.
            if (clickmade >= clickneeded)
            {
                RotateXButton.Enabled = true;
                RotateYButton.Enabled = true;
                DegreeBar.Enabled = true;           
                // Reset before applying, so the next pick starts a new sequence.
                clickmade = 0;
                ApplyButton.Enabled = true;
                // ApplyButton_Click reads Box1, Box2 and clickneeded to build the new basis.
                ApplyButton_Click(null, null);
                RoundBox.Visible = true;
                // Disabled after the angle boxes were filled, because those writes raise
                // Vector1_TextChanged and would leave button1 enabled.
                button1.Enabled = false ;
                RoundBox.Text = "Round";
                RoundButton.Enabled = true;

                // Grows the window to make room for RoundBox.
                this.ShrinkSize(0);
                F1.RenC.Render();
             }
        }

        /// <summary>
        /// Returns the window to its "choose a method" state. The caller then sets up the chosen
        /// mode.
        /// </summary>
        void HideAll()
        {
            this.HelpLabel.Text = "Please choose an Orientation\r\nMethod or an Option";
            ResetButton.Enabled = false;
            // Apply is left enabled but hidden. Only the View Axis mode shows it again.
            ApplyButton.Enabled = true;
            ApplyButton.Visible = false;
            RoundBox.Visible = false;
            // Only the face modes turn this back on. View Axis (index 3) leaves it false.
            F1.useFaceList  = false;
        }

        //resetta le selezioni
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Resets the help text, buttons, RoundBox and face list before the chosen mode is set
            // up.
            HideAll();
            // Indices 0, 4 and 5 each need a single face. Index 3 needs no face and waits for
            // Apply.
            if (comboBox1.SelectedIndex == 0 || comboBox1.SelectedIndex == 4 || comboBox1.SelectedIndex == 5)
            {
                this.ShrinkSize(160);
                
                HelpLabel.Text = "Please chose one face from the item";
                HelpLabel.Visible = true;                
                ResetButton.Visible = false;
                // Indices 4 and 5 share this set-up. They differ from 0 only in the target axis
                // chosen in ApplyButton_Click.
                clickneeded = 1;
                F1.useFaceList = true;
            }
            else if (comboBox1.SelectedIndex == 1)
            {
                // The same set-up as index 2. The two differ only in how ApplyButton_Click
                // computes Alfa.
                this.ShrinkSize(160);
                HelpLabel.Text = "Please chose two faces from the item";
                HelpLabel.Visible = true;
                ResetButton.Visible = false;
                clickneeded = 2;
                F1.useFaceList = true;
            }
            else if (comboBox1.SelectedIndex == 2 )
            {
                this.ShrinkSize(160);
                HelpLabel.Text = "Please chose two faces from the item";
                HelpLabel.Visible = true;
                ResetButton.Visible = false;
                clickneeded = 2;
                F1.useFaceList = true;
            }
            else if (comboBox1.SelectedIndex == 3)
            {
                this.ShrinkSize(160);
                HelpLabel.Text = "Please click on apply button to\n select the current View Axis";
                HelpLabel.Visible = true;
                ResetButton.Visible = true;
                ApplyButton.Visible = true;
                // With clickneeded at 0, ApplyButton_Click takes its view branch.
                clickneeded = 0;
            }
            RotateXButton.Enabled = true;
            RotateYButton.Enabled = true;
            DegreeBar.Enabled = true;
            // Changing mode discards any half-finished pick sequence.
            clickmade = 0;
            F1.RenC.Render();
        }

        //resetta le selezioni
        private void ResetButton_Click(object sender, EventArgs e)
        {
            // Only the pick counter is cleared. Box values stay until they are overwritten by new
            // picks.
            if (clickmade > 0)
            {
                clickmade = 0;
            }
            F1.RenC.Render();
            // Both buttons go off until a new pick sequence or a mode change turns them back on.
            ApplyButton.Enabled = false;
            ResetButton.Enabled = false ;
        }

        //applica le modifiche fatte
        private void ApplyButton_Click(object sender, EventArgs e)
        {
            // Each branch below fills all three entries, and the mview writes after the branches
            // read them.
            CVector3d[] Vects = new CVector3d[3];
            double[] OO, V1, V2, V3;
            // This branch does not set clickneeded, so neither the 1 nor the 2 branch below runs,
            // and the view-derived Vects are written straight into mview.
            if (clickneeded == 0)
            {
                double[] MLM = new double[16];
                // The part's current matrix is read into MLM so the view rows can be expressed in
                // the part's frame.
                F1.doclist[F1.currentST][num].GetMatrix(MLM);
                HelpLabel.Text = "Please click on apply button to\n select the current View Axis";
                // Each vector combines row i of the projection's upper 3x3 with the rotation part
                // of the part's matrix. Vects[2] is the view axis expressed in the part's frame.
                Vects[0] = new CVector3d(F1.proj[0 + 0] * MLM[0] + F1.proj[0 + 4] * MLM[1] + F1.proj[0 + 8] * MLM[2], F1.proj[0 + 0] * MLM[4] + F1.proj[0 + 4] * MLM[5] + F1.proj[0 + 8] * MLM[6], F1.proj[0 + 0] * MLM[8] + F1.proj[0 + 4] * MLM[9] + F1.proj[0 + 8] * MLM[10]);
                Vects[1] = new CVector3d(F1.proj[1 + 0] * MLM[0] + F1.proj[1 + 4] * MLM[1] + F1.proj[1 + 8] * MLM[2], F1.proj[1 + 0] * MLM[4] + F1.proj[1 + 4] * MLM[5] + F1.proj[1 + 8] * MLM[6], F1.proj[1 + 0] * MLM[8] + F1.proj[1 + 4] * MLM[9] + F1.proj[1 + 8] * MLM[10]);
                Vects[2] = new CVector3d(F1.proj[2 + 0] * MLM[0] + F1.proj[2 + 4] * MLM[1] + F1.proj[2 + 8] * MLM[2], F1.proj[2 + 0] * MLM[4] + F1.proj[2 + 4] * MLM[5] + F1.proj[2 + 8] * MLM[6], F1.proj[2 + 0] * MLM[8] + F1.proj[2 + 4] * MLM[9] + F1.proj[2 + 8] * MLM[10]);
                // The view axis is shown as direction angles, in the same form Update uses for a
                // picked normal.
                XAngle.Text = (Math.Acos(Vects[2].x()) * 180 / Math.PI).ToString();
                YAngle.Text = (Math.Acos(Vects[2].y()) * 180 / Math.PI).ToString();
                ZAngle.Text = (Math.Acos(Vects[2].z()) * 180 / Math.PI).ToString();
                XAngle2.Text = "N/A";
                YAngle2.Text = "N/A";
                ZAngle2.Text = "N/A";
                RotateXButton.Enabled = true;
                RotateYButton.Enabled = true;
                DegreeBar.Enabled = true;
                clickmade = 0;
                ApplyButton.Enabled = true;
                RoundBox.Visible = true;
                // Turned off after the angle boxes were written above, because those writes enable
                // it through Vector1_TextChanged.
                button1.Enabled = false;
                RoundBox.Text = "Round";
                RoundButton.Enabled = true;
                this.ShrinkSize(0);
            }
            if (clickneeded == 1)
            {
                HelpLabel.Text = "Please chose one face from the item";
                // Vect1 starts as the negated first normal. Each branch below transforms it by MLM
                // and hands it to RotateAxistoAxis.
                CVector3d Vect1 = new CVector3d(-Box1X, -Box1Y, -Box1Z);
                double[] MLM = new double[16];
                F1.doclist[F1.currentST][num].GetMatrix(MLM);
                // Stays the identity if no branch below matches.
                Matrix4d RR = OpenTK.Matrix4d.Identity;
                // Index 3 arrives here only after RoundButton_Click has switched clickneeded to 1.
                // It is then handled like One Axis, with +Z as the target.
                if (comboBox1.SelectedIndex == 0 || comboBox1.SelectedIndex == 3)
                {
                    Utility.TransformVector(Vect1, MLM, Vect1);
                    RR = RotateAxistoAxis(ref Vect1, 0, 0, 1);
                }
                else if (comboBox1.SelectedIndex == 4)
                {
                    // Only the horizontal part of the normal matters for a turn about Z. A
                    // vertical normal has no heading, so nothing is applied.
                    Utility.TransformVector(Vect1, MLM, Vect1);// questa riporta il vettore dal sistema macchina al sistema assoluto
                    if (Vect1.m_coords[0] == 0 && Vect1.m_coords[1] == 0)
                        return;
                    Vect1.m_coords[2] = 0;
                    Vect1.NormalizeL2();
                    // After projecting and normalising, the sign is flipped back, because Vect1
                    // was built from the negated face normal.
                    for (int p = 0; p < 3; p++)
                        Vect1.m_coords[p] = -Vect1.m_coords[p];
                    // The target is +X for index 4.
                    RR = RotateAxistoAxis(ref Vect1, 1, 0, 0);
                }
                else if (comboBox1.SelectedIndex == 5)
                {
                    Utility.TransformVector(Vect1, MLM, Vect1);// questa riporta il vettore dal sistema macchina al sistema assoluto
                    if (Vect1.m_coords[0] == 0 && Vect1.m_coords[1] == 0)
                        return;
                    Vect1.m_coords[2] = 0;
                    Vect1.NormalizeL2();
                    for (int p = 0; p < 3; p++)
                        Vect1.m_coords[p] = -Vect1.m_coords[p];
                    // Index 5 mirrors index 4, but the target is +Y.
                    RR = RotateAxistoAxis(ref Vect1, 0, 1, 0);
                }
                // The columns of RR become the new basis vectors.
                Vects[0] = new CVector3d(RR.Column0.X, RR.Column0.Y, RR.Column0.Z);
                Vects[1] = new CVector3d(RR.Column1.X, RR.Column1.Y, RR.Column1.Z);
                Vects[2] = new CVector3d(RR.Column2.X, RR.Column2.Y, RR.Column2.Z);
            }
            else if (clickneeded == 2)
            {
                HelpLabel.Text = "Please chose two faces from the item";

                CVector3d[] Vect2 = new CVector3d[2];
                // The raw normals are used here, unlike the negated Vect1 of the one-face case.
                Vect2[0] = new CVector3d(Box1X, Box1Y, Box1Z);
                Vect2[1] = new CVector3d(Box2X, Box2Y, Box2Z);
                // A scalar product above 0.99 (about 8° apart for unit normals) means the faces
                // give no usable second direction. The selection is reset and nothing is applied.
                if (Math.Abs(Utility.Scalar(Vect2[0], Vect2[1])) > 0.99)
                {
                    MessageBox.Show("The selected faces cant'be parallel", "Error");
                    this.ResetButton_Click(null, null);
                    return;
                }
                // The Inner of the two normals becomes the new Z. The first face then fixes how
                // the part is turned about that Z.
                CVector3d Vectlead = Utility.Inner(Vect2[0], Vect2[1]);
                double[] MLM = new double[16];
                F1.doclist[F1.currentST][num].GetMatrix(MLM);
                // Put through the part's matrix before alignment, as in the one-face branches.
                Utility.TransformVector(Vectlead, MLM, Vectlead);
                // Aligns Vectlead with +Z. RR is then used to express the first normal in that
                // frame.
                OpenTK.Matrix4d RR = RotateAxistoAxis(ref Vectlead, 0, 0, 1);
                double Alfa = 0;
                if (comboBox1.SelectedIndex == 1)
                {
                    CVector3d lead2 = new CVector3d(Box1X, Box1Y, Box1Z);
                    Utility.TransformVector(lead2, RR, lead2);//usa il nuovo sistema x  e determina l'angolo
                    // Alfa is the heading of the first normal in the new frame. For example, lead2
                    // = (0, 1, 0) gives Alfa = π/2, and turning by -Alfa brings that normal onto
                    // X.
                    Alfa = Math.Atan2(lead2.y(), lead2.x());
                }
                else if (comboBox1.SelectedIndex == 2 )
                {
                    CVector3d lead2 = new CVector3d(Box1X, Box1Y, Box1Z);
                    Utility.TransformVector(lead2, RR, lead2);//usa il nuovo sistema  y e determina l'angolo
                    // The atan2 arguments are swapped and negated so the first normal lands on Y
                    // instead of X. For example, lead2 = (-1, 0, 0) gives Alfa = π/2.
                    Alfa = Math.Atan2(-lead2.x(), lead2.y());
                }
                // A turn of -Alfa about Z, which puts the first normal on X (index 1) or Y (index
                // 2).
                OpenTK.Matrix4d Rotoz = Matrix4d.Rotate(new OpenTK.Vector3d(0, 0, 1), -Alfa);
                // OpenTK's Mult(left, right) gives RR times Rotoz. Its columns become the basis.
                OpenTK.Matrix4d RT = OpenTK.Matrix4d.Mult(RR, Rotoz);
                Vects[0] = new CVector3d(RT.Column0.X, RT.Column0.Y, RT.Column0.Z);
                Vects[1] = new CVector3d(RT.Column1.X, RT.Column1.Y, RT.Column1.Z);
                Vects[2] = new CVector3d(RT.Column2.X, RT.Column2.Y, RT.Column2.Z);
            }


            // OO stays all zeros, so the subtractions below leave each component unchanged.
            OO = new double[3];
            V1 = new double[] { Vects[0].x(), Vects[0].y(), Vects[0].z() };
            V2 = new double[] { Vects[1].x(), Vects[1].y(), Vects[1].z() };
            V3 = new double[] { Vects[2].x(), Vects[2].y(), Vects[2].z() };

            // The three basis vectors go in as rows of the upper 3x3 of the column-major mview: V1
            // fills indices 0, 4, 8, and so on. OO is all zeros here, so each entry is just the
            // vector component.
            F1.doclist[F1.currentST][num].mview[0] = V1[0] - OO[0];
            F1.doclist[F1.currentST][num].mview[4] = V1[1] - OO[1];
            F1.doclist[F1.currentST][num].mview[8] = V1[2] - OO[2];

            F1.doclist[F1.currentST][num].mview[1] = V2[0] - OO[0];
            F1.doclist[F1.currentST][num].mview[5] = V2[1] - OO[1];
            F1.doclist[F1.currentST][num].mview[9] = V2[2] - OO[2];

            F1.doclist[F1.currentST][num].mview[2] = V3[0] - OO[0];
            F1.doclist[F1.currentST][num].mview[6] = V3[1] - OO[1];
            F1.doclist[F1.currentST][num].mview[10] = V3[2] - OO[2];

            // The translation is cleared so the part is only rotated. F1.Centra_Pezzo below then
            // re-positions it.
            F1.doclist[F1.currentST][num].mview[12] = 0;
            F1.doclist[F1.currentST][num].mview[13] = 0;
            F1.doclist[F1.currentST][num].mview[14] = 0;

            // Re-centres the part after its translation was cleared.
            F1.Centra_Pezzo();
            // Redraws with the new matrix, keeping the current sphere setting.
            F1.AfterMove(F1.SphereChecked, true, true);
            
            UpdateFaces();
        }

       
        /// <summary>
        /// size 160 compacts the window while RoundBox is hidden, giving a client height of 494 -
        /// 160 = 334. size 0 makes room for it. Options1 always sits 10 pixels below RoundBox,
        /// minus the same offset.
        /// </summary>
        private void ShrinkSize(int size)
        {
            // The buttons sit at y 426 when size is 0, and at y 266 when it is 160.
            ApplyButton.Location = new Point(200, 426 - size);
            ResetButton.Location = new Point(109, 426 - size);            
            // With RoundBox at y 189 and 147 high, Options1 goes to y 346 when size is 0, or to y
            // 186 when size is 160.
            Options1.Location = new Point(17, RoundBox.Location.Y +RoundBox.Height +10 - size);
            this.MinimumSize = new Size(292, 494 - size);
            this.ClientSize = new Size(292, 494 - size);
        }

        private void Topology_CheckedChanged(object sender, EventArgs e)
        {
            UpdateFaces();
        }

        private void DegreeBar_Scroll(object sender, EventArgs e)
        {
            // Setting the text runs DegreeBox_TextChanged, which validates the bar value.
            DegreeBox.Text = this.DegreeBar.Value.ToString();
            // Moving the bar gives a valid value, so Apply is re-enabled even if the typed text
            // had been rejected.
            if (!ApplyZButton.Enabled)
                ApplyZButton.Enabled = true; 
            
        }

        private void RotateXButton_Click(object sender, EventArgs e)
        {
            // A quarter turn (π/2) about X. F1.oldrotate is not changed, so it tracks only the
            // turns made through DegreeBox and DegreeBar.
            this.Rotate(Math.PI / 2, new Vector3d(1, 0, 0));
        }

        /// <summary>
        /// The new rotation is applied on the left of the current mview, then M14, M24 and M34 are
        /// cleared so no translation builds up.
        /// </summary>
        private void Rotate(double angle_rad, Vector3d axis)
        {
             //aggiorno la mview

            OpenTK.Matrix4d newrot = OpenTK.Matrix4d.Rotate(axis, angle_rad);
            
            // The part's mview array is turned into an OpenTK matrix so the two matrices can be
            // multiplied.
            OpenTK.Matrix4d oldnew = Wrlm.Trasform_double_to_Matrix4d(F1.doclist[F1.currentST][num].mview);
            // OpenTK's Mult(left, right) places newrot on the left of the current matrix.
            OpenTK.Matrix4d pos = OpenTK.Matrix4d.Mult(newrot, oldnew);
            pos.M14 = 0;
            pos.M24 = 0;
            pos.M34 = 0;
            // The result is written back into the same mview array the part holds.
            Wrlm.Trasform_Matrix4d_to_double(ref pos, F1.doclist[F1.currentST][num].mview);

            //repaint e ricalcolo delle facce
            F1.AfterMove(F1.SphereChecked, true, true);
            
            UpdateFaces();
        }

        private void RotateYButton_Click(object sender, EventArgs e)
        {
            // A quarter turn about Y, with the same rules as the X button.
            this.Rotate(Math.PI / 2, new Vector3d(0, 1, 0));
        }

        /// <summary>
        /// Handles the Click event of the RoundButton control.
        /// </summary>
        private void RoundButton_Click(object sender, EventArgs e)
        {
            double[] angles = new double[3];
            double tmp;
            NumberStyles styles = NumberStyles.Float | NumberStyles.AllowThousands;
            // Any Vector 1 box that does not parse, such as "N/A", makes the handler return
            // without applying.
            if (!double.TryParse(XAngle.Text, styles, culture, out tmp) || !double.TryParse(YAngle.Text, styles, culture, out tmp) || !double.TryParse(ZAngle.Text, styles, culture, out tmp))
                return;
            // The second vector is checked only in the two-face modes.
            if (clickneeded == 2 && (!double.TryParse(XAngle2.Text, styles, culture, out tmp) || !double.TryParse(YAngle2.Text, styles, culture, out tmp) || !double.TryParse(ZAngle2.Text, styles, culture, out tmp)))
                return;
            // Both buttons share this handler. RoundButton rounds to DecimalRound places (1..5),
            // while button1 applies the typed values as they are.
            if ((Button)sender == RoundButton)
            {
                // Rounds to DecimalRound digits. For example, 45.12345 with 3 digits becomes
                // 45.123.
                angles[0] = Math.Round(Convert.ToDouble(XAngle.Text, culture), (int)DecimalRound.Value);
                angles[1] = Math.Round(Convert.ToDouble(YAngle.Text, culture), (int)DecimalRound.Value);
                angles[2] = Math.Round(Convert.ToDouble(ZAngle.Text, culture), (int)DecimalRound.Value);
                // Writing the rounded text raises Vector1_TextChanged, which enables button1.
                XAngle.Text = angles[0].ToString();
                YAngle.Text = angles[1].ToString();
                ZAngle.Text = angles[2].ToString();
            }
            else
                if ((Button)sender == button1)
                {
                    angles[0] = Convert.ToDouble(XAngle.Text, culture);
                    angles[1] = Convert.ToDouble(YAngle.Text, culture);
                    angles[2] = Convert.ToDouble(ZAngle.Text, culture);
                    // button1 stays off until a Vector 1 angle is edited again.
                    button1.Enabled = false;
                }
            // The shown angles are turned back into components with cos. For example, 89.9996
            // rounded to 3 decimals becomes 90, so Box1X becomes cos(90°), about 6e-17, instead of
            // a small tilt.
            Box1X = Math.Cos(angles[0] * Math.PI / 180);
            Box1Y = Math.Cos(angles[1] * Math.PI / 180);
            Box1Z = Math.Cos(angles[2] * Math.PI / 180);
            // The second vector is rounded whenever two faces are used, whichever button was
            // pressed.
            if (clickneeded == 2)
            {
                angles[0] = Math.Round(Convert.ToDouble(XAngle2.Text,culture), (int)DecimalRound.Value);
                angles[1] = Math.Round(Convert.ToDouble(YAngle2.Text, culture), (int)DecimalRound.Value);
                angles[2] = Math.Round(Convert.ToDouble(ZAngle2.Text, culture), (int)DecimalRound.Value);
                XAngle2.Text = angles[0].ToString();
                YAngle2.Text = angles[1].ToString();
                ZAngle2.Text = angles[2].ToString();
                Box2X = Math.Cos(angles[0] * Math.PI / 180);
                Box2Y = Math.Cos(angles[1] * Math.PI / 180);
                Box2Z = Math.Cos(angles[2] * Math.PI / 180);
            }
            // In view mode, switching to one-face handling makes ApplyButton_Click use the edited
            // Box1 vector as the new Z.
            if (comboBox1.SelectedIndex == 3)
                clickneeded = 1;
            // Builds the new basis from the updated Box values and writes it to mview.
            this.ApplyButton_Click(null, null);
        }

       
        //applica il nuovo sistema di riferimento
        //NewZ vettore normale alla nuova faccia in riferimento assoluto
        private OpenTK.Matrix4d RotateAxistoAxis(ref CVector3d NewZ, double XX, double YY, double ZZ)
        {
            // NewZ is normalised in place, and because it is passed by ref the caller sees the
            // change. The returned matrix is the current part matrix times a turn of the angle
            // returned by Utility.Angle about the Inner of NewZ and the target axis.
            NewZ.NormalizeL2();            
            // NewX holds the target axis given by XX, YY and ZZ, whatever that axis is.
            CVector3d NewX = new CVector3d(XX, YY, ZZ);            
            // The normalised Inner of NewZ and the target becomes the rotation axis.
            CVector3d NewY = Utility.Inner(NewZ, NewX);            
            NewY.NormalizeL2();
            // Despite its name, this holds the angle that Utility.Angle returns. It is checked in
            // radians against 0 and 2π below.
            double anglecos = Utility.Angle(NewZ, NewX); 
            //il valore di ritorno se non si deve fare una modifica
            double[] olddou = new double[16];
            // The part's current matrix is read here. It is both the base for the result and the
            // value returned when nothing changes.
            F1.doclist[F1.currentST][num].GetMatrix(olddou);
            // The 16 values are copied into the OpenTK matrix in array order.
            OpenTK.Matrix4d olddoub = new Matrix4d(olddou[0], olddou[1], olddou[2], olddou[3],
                                                   olddou[4], olddou[5], olddou[6], olddou[7],
                                                   olddou[8], olddou[9], olddou[10], olddou[11],
                                                   olddou[12], olddou[13], olddou[14], olddou[15]);
            // If there is no angle, the current matrix is returned unchanged.
            if (anglecos <= 0 || anglecos >= 2 * Math.PI) //se sono paralleli non è una modifica
                return olddoub;
            OpenTK.Vector3d lazza = new Vector3d(NewY.x(), NewY.y(), NewY.z()); // prodotto vettoriale X e Z
            // A zero axis cannot be rotated about, so the current matrix is kept.
            if (lazza.X == 0 && lazza.Y == 0 && lazza.Z == 0) // nel caso va in errore se sono paralleli e la ignora
                return olddoub;
            // A turn of that angle about lazza.
            OpenTK.Matrix4d newdou = OpenTK.Matrix4d.Rotate(lazza, anglecos);
            OpenTK.Matrix4d retu;
            // retu is the current matrix times the turn, in OpenTK's left-to-right order.
            OpenTK.Matrix4d.Mult(ref olddoub, ref newdou, out retu);
            return retu;
        }

        /// <summary>
        /// Handles the TextChanged event of the Vector1 control.
        /// </summary>
        private void Vector1_TextChanged(object sender, EventArgs e)
        {
            // Editing a Vector 1 angle enables applying it without rounding.
            button1.Enabled = true;
        }
    }
}
