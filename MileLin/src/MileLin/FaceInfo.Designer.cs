namespace MileLin
{
    partial class FaceInfo
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox Info;
        private System.Windows.Forms.Button ClearButton;
        private System.Windows.Forms.CheckBox ClearBox;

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
            this.Info = new System.Windows.Forms.TextBox();
            this.ClearButton = new System.Windows.Forms.Button();
            this.ClearBox = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // endPoints
            //
            this.endPoints.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.endPoints.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.endPoints.Location = new System.Drawing.Point(45, 82);
            //
            // controlPoints
            //
            this.controlPoints.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.controlPoints.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.controlPoints.Location = new System.Drawing.Point(87, 82);
            //
            // arcCenter
            //
            this.arcCenter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.arcCenter.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.arcCenter.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.arcCenter.Location = new System.Drawing.Point(12, 297);
            //
            // pointOnCurve
            //
            this.pointOnCurve.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.pointOnCurve.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.pointOnCurve.Location = new System.Drawing.Point(171, 82);
            //
            // CancelB
            //
            this.CancelB.Location = new System.Drawing.Point(177, 194);
            //
            // OkB
            //
            this.OkB.Location = new System.Drawing.Point(482, 288);
            this.OkB.Click += new System.EventHandler(this.OkB_Click);
            //
            // ApplyB
            //
            this.ApplyB.Location = new System.Drawing.Point(177, 230);
            //
            // pointOnFace
            //
            this.pointOnFace.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pointOnFace.FlatAppearance.BorderColor = System.Drawing.SystemColors.Control;
            this.pointOnFace.FlatAppearance.CheckedBackColor = System.Drawing.SystemColors.Control;
            this.pointOnFace.Location = new System.Drawing.Point(54, 297);
            //
            // panel1
            //
            this.panel1.Size = new System.Drawing.Size(547, 55);
            //
            // Info
            //
            this.Info.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Info.Location = new System.Drawing.Point(12, 68);
            this.Info.Multiline = true;
            this.Info.Name = "Info";
            this.Info.Size = new System.Drawing.Size(523, 212);
            this.Info.TabIndex = 11;
            //
            // ClearButton
            //
            this.ClearButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ClearButton.Location = new System.Drawing.Point(427, 288);
            this.ClearButton.Name = "ClearButton";
            this.ClearButton.Size = new System.Drawing.Size(49, 34);
            this.ClearButton.TabIndex = 12;
            this.ClearButton.Text = "Clear";
            this.ClearButton.UseVisualStyleBackColor = true;
            this.ClearButton.Click += new System.EventHandler(this.ClearButton_Click);
            //
            // ClearBox
            //
            this.ClearBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ClearBox.AutoSize = true;
            this.ClearBox.Location = new System.Drawing.Point(293, 305);
            this.ClearBox.Name = "ClearBox";
            this.ClearBox.Size = new System.Drawing.Size(112, 17);
            this.ClearBox.TabIndex = 13;
            this.ClearBox.Text = "Clear on Selection";
            this.ClearBox.UseVisualStyleBackColor = true;
            //
            // FaceInfo
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(547, 334);
            this.Controls.Add(this.ClearBox);
            this.Controls.Add(this.ClearButton);
            this.Controls.Add(this.Info);
            this.Name = "FaceInfo";
            this.Text = "FaceInfo";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FaceInfo_FormClosing);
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
            this.Controls.SetChildIndex(this.Info, 0);
            this.Controls.SetChildIndex(this.ClearButton, 0);
            this.Controls.SetChildIndex(this.ClearBox, 0);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
