namespace MileLin
{
    partial class LabelForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label Label;
        private System.Windows.Forms.RichTextBox richTextBox1;
        protected System.Windows.Forms.Button quoteB;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LabelForm));
            this.Label = new System.Windows.Forms.Label();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.quoteB = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // endPoints
            //
            this.endPoints.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.endPoints.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            //
            // controlPoints
            //
            this.controlPoints.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.controlPoints.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            //
            // arcCenter
            //
            this.arcCenter.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.arcCenter.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            //
            // pointOnCurve
            //
            this.pointOnCurve.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.pointOnCurve.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            //
            // label4
            //
            this.label4.Location = new System.Drawing.Point(17, 121);
            //
            // CancelB
            //
            this.CancelB.Location = new System.Drawing.Point(145, 296);
            this.CancelB.Size = new System.Drawing.Size(49, 34);
            //
            // OkB
            //
            this.OkB.Location = new System.Drawing.Point(195, 189);
            this.OkB.Size = new System.Drawing.Size(10, 22);
            this.OkB.Text = "Insert Label";
            this.OkB.Visible = false;
            this.OkB.Click += new System.EventHandler(this.OkB_Click);
            //
            // ApplyB
            //
            this.ApplyB.Location = new System.Drawing.Point(60, 296);
            this.ApplyB.Size = new System.Drawing.Size(79, 34);
            this.ApplyB.Text = "Insert Label";
            this.ApplyB.Click += new System.EventHandler(this.OkB_Click);
            //
            // pointOnFace
            //
            this.pointOnFace.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.pointOnFace.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            //
            // Label
            //
            this.Label.AutoSize = true;
            this.Label.Location = new System.Drawing.Point(22, 197);
            this.Label.Name = "Label";
            this.Label.Size = new System.Drawing.Size(33, 13);
            this.Label.TabIndex = 12;
            this.Label.Text = "Label";
            //
            // richTextBox1
            //
            this.richTextBox1.Location = new System.Drawing.Point(20, 223);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(174, 58);
            this.richTextBox1.TabIndex = 13;
            this.richTextBox1.Text = "";
            //
            // quoteB
            //
            this.quoteB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.quoteB.BackgroundImage = (System.Drawing.Image)(resources.GetObject("quoteB.BackgroundImage"));
            this.quoteB.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.quoteB.ImageKey = "boxIngombro.bmp";
            this.quoteB.Location = new System.Drawing.Point(20, 296);
            this.quoteB.Margin = new System.Windows.Forms.Padding(0);
            this.quoteB.Name = "quoteB";
            this.quoteB.Size = new System.Drawing.Size(35, 34);
            this.quoteB.TabIndex = 27;
            this.quoteB.Tag = "BLY6";
            this.quoteB.UseVisualStyleBackColor = true;
            this.quoteB.Click += new System.EventHandler(this.quoteB_Click);
            //
            // LabelForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(217, 342);
            this.Controls.Add(this.quoteB);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.Label);
            this.Name = "LabelForm";
            this.Text = "LabelForm";
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.endPoints, 0);
            this.Controls.SetChildIndex(this.controlPoints, 0);
            this.Controls.SetChildIndex(this.arcCenter, 0);
            this.Controls.SetChildIndex(this.pointOnCurve, 0);
            this.Controls.SetChildIndex(this.pointOnFace, 0);
            this.Controls.SetChildIndex(this.XC, 0);
            this.Controls.SetChildIndex(this.YC, 0);
            this.Controls.SetChildIndex(this.ZC, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.CancelB, 0);
            this.Controls.SetChildIndex(this.OkB, 0);
            this.Controls.SetChildIndex(this.ApplyB, 0);
            this.Controls.SetChildIndex(this.Label, 0);
            this.Controls.SetChildIndex(this.richTextBox1, 0);
            this.Controls.SetChildIndex(this.quoteB, 0);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
