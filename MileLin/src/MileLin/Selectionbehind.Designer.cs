namespace MileLin
{
    partial class Selectionbehind
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Selectionbehind));
            this.selectComponentsC = new System.Windows.Forms.CheckBox();
            this.selectFacesC = new System.Windows.Forms.CheckBox();
            this.selectModelsC = new System.Windows.Forms.CheckBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SBflowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.selectCurveC = new MyCheckBox();
            this.flowLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // selectComponentsC
            // 
            this.selectComponentsC.BackgroundImage = global::MileLin.Properties.Resources.assy;
            this.selectComponentsC.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.selectComponentsC.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.selectComponentsC.ImageAlign = System.Drawing.ContentAlignment.BottomRight;
            this.selectComponentsC.ImageKey = "ButtonTree@2x.png";
            this.selectComponentsC.Location = new System.Drawing.Point(3, 3);
            this.selectComponentsC.Name = "selectComponentsC";
            this.selectComponentsC.Size = new System.Drawing.Size(40, 25);
            this.selectComponentsC.TabIndex = 0;
            this.selectComponentsC.UseVisualStyleBackColor = true;
            this.selectComponentsC.CheckedChanged += new System.EventHandler(this.SelectionCheckBox_CheckedChanged);
            // 
            // selectFacesC
            // 
            this.selectFacesC.BackgroundImage = global::MileLin.Properties.Resources.face;
            this.selectFacesC.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.selectFacesC.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.selectFacesC.ImageAlign = System.Drawing.ContentAlignment.BottomRight;
            this.selectFacesC.ImageKey = "Face.bmp";
            this.selectFacesC.Location = new System.Drawing.Point(95, 3);
            this.selectFacesC.Name = "selectFacesC";
            this.selectFacesC.Size = new System.Drawing.Size(40, 25);
            this.selectFacesC.TabIndex = 0;
            this.selectFacesC.UseVisualStyleBackColor = true;
            this.selectFacesC.CheckedChanged += new System.EventHandler(this.SelectionCheckBox_CheckedChanged);
            // 
            // selectModelsC
            // 
            this.selectModelsC.BackgroundImage = global::MileLin.Properties.Resources.Body;
            this.selectModelsC.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.selectModelsC.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.selectModelsC.ImageAlign = System.Drawing.ContentAlignment.BottomRight;
            this.selectModelsC.ImageKey = "part.JPG";
            this.selectModelsC.Location = new System.Drawing.Point(49, 3);
            this.selectModelsC.Name = "selectModelsC";
            this.selectModelsC.Size = new System.Drawing.Size(40, 25);
            this.selectModelsC.TabIndex = 0;
            this.selectModelsC.UseVisualStyleBackColor = true;
            this.selectModelsC.CheckedChanged += new System.EventHandler(this.SelectionCheckBox_CheckedChanged);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 3000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // SBflowLayoutPanel
            // 
            this.SBflowLayoutPanel.AutoScroll = true;
            this.SBflowLayoutPanel.AutoSize = true;
            this.SBflowLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.SBflowLayoutPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.SBflowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.SBflowLayoutPanel.Location = new System.Drawing.Point(0, 33);
            this.SBflowLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.SBflowLayoutPanel.Name = "SBflowLayoutPanel";
            this.SBflowLayoutPanel.Size = new System.Drawing.Size(203, 2);
            this.SBflowLayoutPanel.TabIndex = 1;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.AutoSize = true;
            this.flowLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.flowLayoutPanel2.Controls.Add(this.selectComponentsC);
            this.flowLayoutPanel2.Controls.Add(this.selectModelsC);
            this.flowLayoutPanel2.Controls.Add(this.selectFacesC);
            this.flowLayoutPanel2.Controls.Add(this.selectCurveC);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel2.MinimumSize = new System.Drawing.Size(20, 20);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(203, 33);
            this.flowLayoutPanel2.TabIndex = 2;
            this.flowLayoutPanel2.WrapContents = false;
            this.flowLayoutPanel2.MouseEnter += new System.EventHandler(this.flowLayoutPanel2_MouseEnter);
            // 
            // selectCurveC
            // 
            this.selectCurveC.BackgroundImage = global::MileLin.Properties.Resources.curve4;
            this.selectCurveC.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.selectCurveC.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.selectCurveC.ImageAlign = System.Drawing.ContentAlignment.BottomRight;
            this.selectCurveC.ImageKey = "curve.bmp";
            this.selectCurveC.Location = new System.Drawing.Point(141, 3);
            this.selectCurveC.Name = "selectCurveC";
            this.selectCurveC.Size = new System.Drawing.Size(40, 25);
            this.selectCurveC.TabIndex = 0;
            this.selectCurveC.UseVisualStyleBackColor = true;
            this.selectCurveC.CheckedChanged += new System.EventHandler(this.SelectionCheckBox_CheckedChanged);
            // 
            // Selectionbehind
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(203, 61);
            this.Controls.Add(this.SBflowLayoutPanel);
            this.Controls.Add(this.flowLayoutPanel2);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(800, 200);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(219, 72);
            this.Name = "Selectionbehind";
            this.Text = "Selectionbehind";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Selectionbehind_FormClosing);
            this.Load += new System.EventHandler(this.Selectionbehind_Load);
            this.Shown += new System.EventHandler(this.Selectionbehind_Shown);
            this.flowLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox selectComponentsC;
        private System.Windows.Forms.CheckBox selectFacesC;
        private System.Windows.Forms.CheckBox selectModelsC;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.FlowLayoutPanel SBflowLayoutPanel;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private MyCheckBox selectCurveC;
    }
}
