namespace MileLin
{
    partial class AxisSelection
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AxisSelection));
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.ZC = new System.Windows.Forms.TextBox();
            this.YC = new System.Windows.Forms.TextBox();
            this.XC = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.CurveCheckBox = new System.Windows.Forms.CheckBox();
            this.FaceCheckBox = new System.Windows.Forms.CheckBox();
            this.ReverseB = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.ApplyB = new System.Windows.Forms.Button();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(227, 55);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(17, 171);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(14, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "Z";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(17, 147);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(14, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Y";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(18, 121);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(14, 13);
            this.label4.TabIndex = 7;
            this.label4.Text = "X";
            // 
            // ZC
            // 
            this.ZC.Location = new System.Drawing.Point(58, 168);
            this.ZC.Name = "ZC";
            this.ZC.Size = new System.Drawing.Size(113, 20);
            this.ZC.TabIndex = 2;
            // 
            // YC
            // 
            this.YC.Location = new System.Drawing.Point(58, 144);
            this.YC.Name = "YC";
            this.YC.Size = new System.Drawing.Size(113, 20);
            this.YC.TabIndex = 3;
            // 
            // XC
            // 
            this.XC.Location = new System.Drawing.Point(59, 118);
            this.XC.Name = "XC";
            this.XC.Size = new System.Drawing.Size(112, 20);
            this.XC.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(18, 206);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Reverse Axis";
            // 
            // CurveCheckBox
            // 
            this.CurveCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.CurveCheckBox.BackgroundImage = global::MileLin.Properties.Resources.curve4;
            this.CurveCheckBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.CurveCheckBox.ImageKey = "curve.bmp";
            this.CurveCheckBox.Location = new System.Drawing.Point(12, 61);
            this.CurveCheckBox.Name = "CurveCheckBox";
            this.CurveCheckBox.Size = new System.Drawing.Size(45, 32);
            this.CurveCheckBox.TabIndex = 12;
            this.toolTip1.SetToolTip(this.CurveCheckBox, "Curve\\Edges");
            this.CurveCheckBox.UseVisualStyleBackColor = true;
            this.CurveCheckBox.Click += new System.EventHandler(this.SelectionCheckBox_CheckedChanged);
            // 
            // FaceCheckBox
            // 
            this.FaceCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.FaceCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("FaceCheckBox.BackgroundImage")));
            this.FaceCheckBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.FaceCheckBox.ImageKey = "Face.bmp";
            this.FaceCheckBox.Location = new System.Drawing.Point(63, 61);
            this.FaceCheckBox.Name = "FaceCheckBox";
            this.FaceCheckBox.Size = new System.Drawing.Size(45, 32);
            this.FaceCheckBox.TabIndex = 11;
            this.toolTip1.SetToolTip(this.FaceCheckBox, "Faces");
            this.FaceCheckBox.UseVisualStyleBackColor = true;
            this.FaceCheckBox.Click += new System.EventHandler(this.SelectionCheckBox_CheckedChanged);
            // 
            // ReverseB
            // 
            this.ReverseB.BackgroundImage = global::MileLin.Properties.Resources.reverse;
            this.ReverseB.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ReverseB.Location = new System.Drawing.Point(135, 201);
            this.ReverseB.Name = "ReverseB";
            this.ReverseB.Size = new System.Drawing.Size(36, 23);
            this.ReverseB.TabIndex = 0;
            this.toolTip1.SetToolTip(this.ReverseB, "Reverse Current Axis");
            this.ReverseB.UseVisualStyleBackColor = true;
            this.ReverseB.Click += new System.EventHandler(this.ReverseB_Click);
            // 
            // button5
            // 
            this.button5.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.button5.Location = new System.Drawing.Point(166, 235);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(53, 34);
            this.button5.TabIndex = 8;
            this.button5.Text = "Cancel";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // button6
            // 
            this.button6.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.button6.Location = new System.Drawing.Point(48, 235);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(53, 34);
            this.button6.TabIndex = 8;
            this.button6.Text = "Ok";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button6_Click);
            // 
            // ApplyB
            // 
            this.ApplyB.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.ApplyB.Location = new System.Drawing.Point(107, 235);
            this.ApplyB.Name = "ApplyB";
            this.ApplyB.Size = new System.Drawing.Size(53, 34);
            this.ApplyB.TabIndex = 13;
            this.ApplyB.Text = "Apply";
            this.ApplyB.UseVisualStyleBackColor = true;
            this.ApplyB.Click += new System.EventHandler(this.ApplyB_Click);
            // 
            // comboBox1
            // 
            this.comboBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "X+",
            "Y+",
            "Z+",
            "X-",
            "Y-",
            "Z-"});
            this.comboBox1.Location = new System.Drawing.Point(165, 66);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(53, 24);
            this.comboBox1.TabIndex = 18;
            this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // AxisSelection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(227, 281);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.ApplyB);
            this.Controls.Add(this.CurveCheckBox);
            this.Controls.Add(this.FaceCheckBox);
            this.Controls.Add(this.button6);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.ZC);
            this.Controls.Add(this.YC);
            this.Controls.Add(this.XC);
            this.Controls.Add(this.ReverseB);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AxisSelection";
            this.Text = "AxisSelection";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AxisSelection_FormClosing);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.ReverseB, 0);
            this.Controls.SetChildIndex(this.XC, 0);
            this.Controls.SetChildIndex(this.YC, 0);
            this.Controls.SetChildIndex(this.ZC, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.button5, 0);
            this.Controls.SetChildIndex(this.button6, 0);
            this.Controls.SetChildIndex(this.FaceCheckBox, 0);
            this.Controls.SetChildIndex(this.CurveCheckBox, 0);
            this.Controls.SetChildIndex(this.ApplyB, 0);
            this.Controls.SetChildIndex(this.comboBox1, 0);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.TextBox ZC;
        public System.Windows.Forms.TextBox YC;
        public System.Windows.Forms.TextBox XC;
        private System.Windows.Forms.ToolTip toolTip1;
        public System.Windows.Forms.Label label6;
        public System.Windows.Forms.Label label5;
        public System.Windows.Forms.Label label4;
        public System.Windows.Forms.Label label1;
        public System.Windows.Forms.Button button5;
        public System.Windows.Forms.Button button6;
        public System.Windows.Forms.Button ReverseB;
        public System.Windows.Forms.CheckBox CurveCheckBox;
        public System.Windows.Forms.CheckBox FaceCheckBox;
        public System.Windows.Forms.Button ApplyB;
        public System.Windows.Forms.ComboBox comboBox1;
    }
}
