namespace MileLin
{
    partial class Angle 
    {
        private System.ComponentModel.IContainer components;
       

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        

        private void InitializeComponent()
        {
            this.radioButtonAxis1 = new System.Windows.Forms.RadioButton();
            this.radioButtonAxis2 = new System.Windows.Forms.RadioButton();
            this.angleTextBox = new System.Windows.Forms.TextBox();
            this.angleLabel = new System.Windows.Forms.Label();
            this.radioAxis1 = new System.Windows.Forms.RadioButton();
            this.radioAxis2 = new System.Windows.Forms.RadioButton();
            this.nomralOnFaceCheck = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ZC
            // 
            this.ZC.Location = new System.Drawing.Point(87, 345);
            this.ZC.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            // 
            // YC
            // 
            this.YC.Location = new System.Drawing.Point(87, 308);
            this.YC.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            // 
            // XC
            // 
            this.XC.Location = new System.Drawing.Point(88, 268);
            this.XC.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(26, 349);
            this.label6.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(26, 312);
            this.label5.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(27, 272);
            this.label4.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(27, 403);
            this.label1.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(183, 491);
            this.button5.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            // 
            // button6
            // 
            this.button6.Location = new System.Drawing.Point(6, 491);
            this.button6.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            // 
            // ReverseB
            // 
            this.ReverseB.Location = new System.Drawing.Point(202, 395);
            this.ReverseB.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            // 
            // CurveCheckBox
            // 
            this.CurveCheckBox.Location = new System.Drawing.Point(18, 166);
            this.CurveCheckBox.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            // 
            // FaceCheckBox
            // 
            this.FaceCheckBox.Location = new System.Drawing.Point(94, 166);
            this.FaceCheckBox.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            // 
            // ApplyB
            // 
            this.ApplyB.Location = new System.Drawing.Point(94, 491);
            this.ApplyB.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            // 
            // comboBox1
            // 
            this.comboBox1.Location = new System.Drawing.Point(183, 174);
            this.comboBox1.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            // 
            // panel1
            // 
            this.panel1.Margin = new System.Windows.Forms.Padding(9, 12, 9, 12);
            this.panel1.Size = new System.Drawing.Size(274, 85);
            // 
            // radioButtonAxis1
            // 
            this.radioButtonAxis1.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonAxis1.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.radioButtonAxis1.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.radioButtonAxis1.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.radioButtonAxis1.Image = global::MileLin.Properties.Resources.conoverde;
            this.radioButtonAxis1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.radioButtonAxis1.Location = new System.Drawing.Point(6, 94);
            this.radioButtonAxis1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.radioButtonAxis1.Name = "radioButtonAxis1";
            this.radioButtonAxis1.Size = new System.Drawing.Size(124, 58);
            this.radioButtonAxis1.TabIndex = 14;
            this.radioButtonAxis1.Text = "Axis 1";
            this.radioButtonAxis1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.radioButtonAxis1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioButtonAxis1.UseVisualStyleBackColor = true;
            this.radioButtonAxis1.Click += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButtonAxis2
            // 
            this.radioButtonAxis2.Appearance = System.Windows.Forms.Appearance.Button;
            this.radioButtonAxis2.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.radioButtonAxis2.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.radioButtonAxis2.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.radioButtonAxis2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.radioButtonAxis2.Image = global::MileLin.Properties.Resources.conorosso;
            this.radioButtonAxis2.Location = new System.Drawing.Point(140, 94);
            this.radioButtonAxis2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.radioButtonAxis2.Name = "radioButtonAxis2";
            this.radioButtonAxis2.Size = new System.Drawing.Size(124, 58);
            this.radioButtonAxis2.TabIndex = 14;
            this.radioButtonAxis2.Text = "Axis 2";
            this.radioButtonAxis2.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.radioButtonAxis2.UseVisualStyleBackColor = true;
            this.radioButtonAxis2.Click += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // angleTextBox
            // 
            this.angleTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.angleTextBox.BackColor = System.Drawing.SystemColors.Control;
            this.angleTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.angleTextBox.Location = new System.Drawing.Point(88, 440);
            this.angleTextBox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.angleTextBox.Name = "angleTextBox";
            this.angleTextBox.ReadOnly = true;
            this.angleTextBox.Size = new System.Drawing.Size(168, 26);
            this.angleTextBox.TabIndex = 15;
            // 
            // angleLabel
            // 
            this.angleLabel.AutoSize = true;
            this.angleLabel.Location = new System.Drawing.Point(18, 440);
            this.angleLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.angleLabel.Name = "angleLabel";
            this.angleLabel.Size = new System.Drawing.Size(50, 20);
            this.angleLabel.TabIndex = 16;
            this.angleLabel.Text = "Angle";
            // 
            // radioAxis1
            // 
            this.radioAxis1.AutoSize = true;
            this.radioAxis1.Checked = true;
            this.radioAxis1.Location = new System.Drawing.Point(102, 100);
            this.radioAxis1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.radioAxis1.Name = "radioAxis1";
            this.radioAxis1.Size = new System.Drawing.Size(21, 20);
            this.radioAxis1.TabIndex = 18;
            this.radioAxis1.TabStop = true;
            this.radioAxis1.UseVisualStyleBackColor = true;
            // 
            // radioAxis2
            // 
            this.radioAxis2.AutoSize = true;
            this.radioAxis2.Location = new System.Drawing.Point(236, 100);
            this.radioAxis2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.radioAxis2.Name = "radioAxis2";
            this.radioAxis2.Size = new System.Drawing.Size(21, 20);
            this.radioAxis2.TabIndex = 19;
            this.radioAxis2.UseVisualStyleBackColor = true;
            // 
            // nomralOnFaceCheck
            // 
            this.nomralOnFaceCheck.AutoSize = true;
            this.nomralOnFaceCheck.Checked = true;
            this.nomralOnFaceCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.nomralOnFaceCheck.Location = new System.Drawing.Point(22, 225);
            this.nomralOnFaceCheck.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.nomralOnFaceCheck.Name = "nomralOnFaceCheck";
            this.nomralOnFaceCheck.Size = new System.Drawing.Size(187, 24);
            this.nomralOnFaceCheck.TabIndex = 20;
            this.nomralOnFaceCheck.Text = "Normal on Face Point";
            this.nomralOnFaceCheck.UseVisualStyleBackColor = true;
            this.nomralOnFaceCheck.CheckedChanged += new System.EventHandler(this.nomralOnFaceCheck_CheckedChanged);
            // 
            // Angle
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(274, 562);
            this.Controls.Add(this.nomralOnFaceCheck);
            this.Controls.Add(this.radioAxis2);
            this.Controls.Add(this.radioAxis1);
            this.Controls.Add(this.angleTextBox);
            this.Controls.Add(this.angleLabel);
            this.Controls.Add(this.radioButtonAxis1);
            this.Controls.Add(this.radioButtonAxis2);
            this.Margin = new System.Windows.Forms.Padding(9, 12, 9, 12);
            this.Name = "Angle";
            this.Text = "Angle";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Angle_FormClosing);
            this.Controls.SetChildIndex(this.radioButtonAxis2, 0);
            this.Controls.SetChildIndex(this.comboBox1, 0);
            this.Controls.SetChildIndex(this.radioButtonAxis1, 0);
            this.Controls.SetChildIndex(this.angleLabel, 0);
            this.Controls.SetChildIndex(this.angleTextBox, 0);
            this.Controls.SetChildIndex(this.FaceCheckBox, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.ZC, 0);
            this.Controls.SetChildIndex(this.YC, 0);
            this.Controls.SetChildIndex(this.XC, 0);
            this.Controls.SetChildIndex(this.ReverseB, 0);
            this.Controls.SetChildIndex(this.CurveCheckBox, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.button5, 0);
            this.Controls.SetChildIndex(this.button6, 0);
            this.Controls.SetChildIndex(this.ApplyB, 0);
            this.Controls.SetChildIndex(this.radioAxis1, 0);
            this.Controls.SetChildIndex(this.radioAxis2, 0);
            this.Controls.SetChildIndex(this.nomralOnFaceCheck, 0);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.RadioButton radioButtonAxis1;
        private System.Windows.Forms.RadioButton radioButtonAxis2;
        private System.Windows.Forms.TextBox angleTextBox;
        private System.Windows.Forms.Label angleLabel;
        private System.Windows.Forms.RadioButton radioAxis1;
        private System.Windows.Forms.RadioButton radioAxis2;
        private System.Windows.Forms.CheckBox nomralOnFaceCheck;
    }
}
