/*
 * A dialog that lets the user choose which mouse button and modifier key combination drives
 * rotate, pan and zoom on an OpenGLForm. The constructor reads the form's current button/modifier
 * pair for each of the three functions and selects the matching entry in one of three combo boxes,
 * which all share the same ten-entry list. OK checks that the three selections differ, and if they
 * do not it colors the clashing boxes and shows a message. Otherwise it writes each selection back
 * to the OpenGLForm, saves settings through ToolBarManager, calls SetMouseButtonsRenderC, clears
 * F1.MBC and closes. Cancel only clears F1.MBC and closes.
 */
namespace JalvoVo
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using StepLib;

    /// <summary>
    /// Modal-style settings form whose whole state lives in the three combo boxes; nothing is
    /// stored on this class apart from the controls and the F1 reference.
    /// </summary>
    public class MouseButtonConfiguration : System.Windows.Forms.Form
    {
        /// <summary>
        /// The OpenGLForm whose mouse settings are read when the dialog is built and written back
        /// on OK; its MBC field is set to null whenever this dialog closes through OK or Cancel.
        /// </summary>
        private OpenGLForm F1;
        /// <summary>
        /// Designer container; it stays null unless designer code adds components, which is why
        /// Dispose checks it before disposing.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.ComboBox comboBox3;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelButton2;

        public MouseButtonConfiguration(OpenGLForm F1_)
        {
            // Must run before the selection code below, because that code sets SelectedIndex on
            // combo boxes that InitializeComponent creates; without it they would still be null.
            this.InitializeComponent();
            // Each test below needs both an exact MouseButtons value and an exact modifier, so
            // Right with Ctrl gives index 7 while Right with no modifier gives index 9. Combined
            // flags must match exactly: Left|Middle matches only index 1, not index 0. If the
            // stored pair matches no entry, SelectedIndex keeps the ComboBox default of -1.
            this.F1 = F1_;
            //To set rotate combination
            if (F1.MouseRotateCombination == MouseButtons.Middle && F1_.MouseRotateCombinationmodifier == Keys.None)
                comboBox1.SelectedIndex = 0;
            // The index order here follows the order of the Items added in InitializeComponent;
            // reordering those items without changing these tests would select the wrong text.
            if (F1.MouseRotateCombination == (MouseButtons.Left | MouseButtons.Middle) && F1_.MouseRotateCombinationmodifier == Keys.None)
                comboBox1.SelectedIndex = 1;
            if (F1.MouseRotateCombination == (MouseButtons.Right | MouseButtons.Middle) && F1_.MouseRotateCombinationmodifier == Keys.None)
                comboBox1.SelectedIndex = 2;
            if (F1.MouseRotateCombination == (MouseButtons.Left | MouseButtons.Right) && F1_.MouseRotateCombinationmodifier == Keys.None)
                comboBox1.SelectedIndex = 3;
            if (F1.MouseRotateCombination == (MouseButtons.Left | MouseButtons.Right | MouseButtons.Middle) && F1_.MouseRotateCombinationmodifier == Keys.None)
                comboBox1.SelectedIndex = 4;
            if (F1.MouseRotateCombination == MouseButtons.Left && F1_.MouseRotateCombinationmodifier == Keys.Control)
                comboBox1.SelectedIndex = 5;
            if (F1.MouseRotateCombination == MouseButtons.Left && F1_.MouseRotateCombinationmodifier == Keys.Shift)
                comboBox1.SelectedIndex = 6;
            if (F1.MouseRotateCombination == MouseButtons.Right && F1_.MouseRotateCombinationmodifier == Keys.Control)
                comboBox1.SelectedIndex = 7;
            if (F1.MouseRotateCombination == MouseButtons.Right && F1_.MouseRotateCombinationmodifier == Keys.Shift)
                comboBox1.SelectedIndex = 8;
            if (F1.MouseRotateCombination == MouseButtons.Right && F1_.MouseRotateCombinationmodifier == Keys.None)
                comboBox1.SelectedIndex = 9;
            //To set pan combination
            if (F1.MousePanCombination == MouseButtons.Middle && F1_.MousePanCombinationModifier == Keys.None)
                comboBox2.SelectedIndex = 0;
            // Pan uses the same index-to-combination table as rotate, checked against the pan
            // buttons and pan modifier.
            if (F1.MousePanCombination == (MouseButtons.Left | MouseButtons.Middle) && F1_.MousePanCombinationModifier == Keys.None)
                comboBox2.SelectedIndex = 1;
            if (F1.MousePanCombination == (MouseButtons.Right | MouseButtons.Middle) && F1_.MousePanCombinationModifier == Keys.None)
                comboBox2.SelectedIndex = 2;
            if (F1.MousePanCombination == (MouseButtons.Left | MouseButtons.Right) && F1_.MousePanCombinationModifier == Keys.None)
                comboBox2.SelectedIndex = 3;
            if (F1.MousePanCombination == (MouseButtons.Left | MouseButtons.Right | MouseButtons.Middle) && F1_.MousePanCombinationModifier == Keys.None)
                comboBox2.SelectedIndex = 4;
            if (F1.MousePanCombination == MouseButtons.Left && F1_.MousePanCombinationModifier == Keys.Control)
                comboBox2.SelectedIndex = 5;
            if (F1.MousePanCombination == MouseButtons.Left && F1_.MousePanCombinationModifier == Keys.Shift)
                comboBox2.SelectedIndex = 6;
            if (F1.MousePanCombination == MouseButtons.Right && F1_.MousePanCombinationModifier == Keys.Control)
                comboBox2.SelectedIndex = 7;
            if (F1.MousePanCombination == MouseButtons.Right && F1_.MousePanCombinationModifier == Keys.Shift)
                comboBox2.SelectedIndex = 8;
            if (F1.MousePanCombination == MouseButtons.Right && F1_.MousePanCombinationModifier == Keys.None)
                comboBox2.SelectedIndex = 9;
            //To set zoom combination
            if (F1.MouseZoomCombination == MouseButtons.Middle && F1_.MouseZoomCombinationmodifier == Keys.None)
                comboBox3.SelectedIndex = 0;
            // Zoom uses the same table again, checked against the zoom buttons and zoom modifier.
            if (F1.MouseZoomCombination == (MouseButtons.Left | MouseButtons.Middle) && F1_.MouseZoomCombinationmodifier == Keys.None)
                comboBox3.SelectedIndex = 1;
            if (F1.MouseZoomCombination == (MouseButtons.Right | MouseButtons.Middle) && F1_.MouseZoomCombinationmodifier == Keys.None)
                comboBox3.SelectedIndex = 2;
            if (F1.MouseZoomCombination == (MouseButtons.Left | MouseButtons.Right) && F1_.MouseZoomCombinationmodifier == Keys.None)
                comboBox3.SelectedIndex = 3;
            if (F1.MouseZoomCombination == (MouseButtons.Left | MouseButtons.Right | MouseButtons.Middle) && F1_.MouseZoomCombinationmodifier == Keys.None)
                comboBox3.SelectedIndex = 4;
            if (F1.MouseZoomCombination == MouseButtons.Left && F1_.MouseZoomCombinationmodifier == Keys.Control)
                comboBox3.SelectedIndex = 5;
            if (F1.MouseZoomCombination == MouseButtons.Left && F1_.MouseZoomCombinationmodifier == Keys.Shift)
                comboBox3.SelectedIndex = 6;
            if (F1.MouseZoomCombination == MouseButtons.Right && F1_.MouseZoomCombinationmodifier == Keys.Control)
                comboBox3.SelectedIndex = 7;
            if (F1.MouseZoomCombination == MouseButtons.Right && F1_.MouseZoomCombinationmodifier == Keys.Shift)
                comboBox3.SelectedIndex = 8;
            if (F1.MouseZoomCombination == MouseButtons.Right && F1_.MouseZoomCombinationmodifier == Keys.None)
                comboBox3.SelectedIndex = 9;

        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            // Stays true only if all three selected indices are distinct from one another.
            bool flag = true;
            // All three pairwise checks run instead of stopping at the first clash, so every box
            // involved in a clash is colored. For example, rotate 0, pan 0 and zoom 3 colors boxes
            // 1 and 2 and clears the flag. Two boxes left at -1 because nothing matched also count
            // as equal and are flagged.
            if (comboBox1.SelectedIndex == comboBox2.SelectedIndex)
            {
                comboBox1.BackColor = System.Drawing.Color.LightCoral;
                comboBox2.BackColor = System.Drawing.Color.LightCoral;
                flag = false;
            }
            if (comboBox1.SelectedIndex == comboBox3.SelectedIndex)
            {
                comboBox1.BackColor = System.Drawing.Color.LightCoral;
                comboBox3.BackColor = System.Drawing.Color.LightCoral;
                flag = false;
            }
            if (comboBox2.SelectedIndex == comboBox3.SelectedIndex)
            {
                comboBox2.BackColor = System.Drawing.Color.LightCoral;
                comboBox3.BackColor = System.Drawing.Color.LightCoral;
                flag = false;
            }

            // On a clash nothing is written to F1 and the dialog stays open, so the user can
            // change a selection and press OK again.
            if (!flag)
            {
                MessageBox.Show("Each function have to be paired with a unique buttons combination");

            }
            else
            {
                // Each index sets three things on F1: the buttons, a numeric value and a modifier.
                // The value is 0 for index 0 (Middle only), 2 for indices 3 and 4 (Left|Right and
                // Left|Right|Middle), and 1 for every other index. For example, index 6 gives
                // Left, 1 and Shift. A box still at -1 matches no branch, so that function's
                // settings on F1 stay as they were.
                if (comboBox1.SelectedIndex == 0)
                {
                    F1.MouseRotateCombination = MouseButtons.Middle;
                    F1.MouseRotateCombinationValue = 0;
                    F1.MouseRotateCombinationmodifier = Keys.None;
                }
                if (comboBox1.SelectedIndex == 1)
                {
                    F1.MouseRotateCombination = MouseButtons.Left | MouseButtons.Middle;
                    F1.MouseRotateCombinationValue = 1;
                    F1.MouseRotateCombinationmodifier = Keys.None;
                }
                // Index 2 stores the value 1, the same as index 1.
                if (comboBox1.SelectedIndex ==2)
                {
                    F1.MouseRotateCombination = MouseButtons.Right | MouseButtons.Middle;
                    F1.MouseRotateCombinationValue = 1;
                    F1.MouseRotateCombinationmodifier = Keys.None;
                }
                if (comboBox1.SelectedIndex == 3)
                {
                    F1.MouseRotateCombination = MouseButtons.Left | MouseButtons.Right;
                    F1.MouseRotateCombinationValue = 2;
                    F1.MouseRotateCombinationmodifier = Keys.None;
                }
                if (comboBox1.SelectedIndex == 4)
                {
                    F1.MouseRotateCombination = MouseButtons.Left | MouseButtons.Right | MouseButtons.Middle;
                    F1.MouseRotateCombinationValue = 2;
                    F1.MouseRotateCombinationmodifier = Keys.None;
                }
                // Indices 5 to 8 pair a single button with Ctrl or Shift; they differ from index 9
                // only in the modifier, which is Keys.None for 9.
                if (comboBox1.SelectedIndex == 5)
                {
                    F1.MouseRotateCombination = MouseButtons.Left;
                    F1.MouseRotateCombinationValue = 1;
                    F1.MouseRotateCombinationmodifier = Keys.Control;
                }
                if (comboBox1.SelectedIndex == 6)
                {
                    F1.MouseRotateCombination = MouseButtons.Left;
                    F1.MouseRotateCombinationValue = 1;
                    F1.MouseRotateCombinationmodifier = Keys.Shift;
                }
                if (comboBox1.SelectedIndex == 7)
                {
                    F1.MouseRotateCombination = MouseButtons.Right;
                    F1.MouseRotateCombinationValue = 1;
                    F1.MouseRotateCombinationmodifier = Keys.Control;
                }
                if (comboBox1.SelectedIndex == 8)
                {
                    F1.MouseRotateCombination = MouseButtons.Right;
                    F1.MouseRotateCombinationValue = 1;
                    F1.MouseRotateCombinationmodifier = Keys.Shift;
                }
                if (comboBox1.SelectedIndex == 9)
                {
                    F1.MouseRotateCombination = MouseButtons.Right;
                    F1.MouseRotateCombinationValue = 1;
                    F1.MouseRotateCombinationmodifier = Keys.None;
                }
                // Pan and then zoom are written from the same table as rotate, each into its own
                // set of three properties on F1.
                if (comboBox2.SelectedIndex == 0)
                {
                    F1.MousePanCombination = MouseButtons.Middle;
                    F1.MousePanCombinationValue = 0;
                    F1.MousePanCombinationModifier = Keys.None;
                }
                if (comboBox2.SelectedIndex == 1)
                {
                    F1.MousePanCombination = MouseButtons.Left | MouseButtons.Middle;
                    F1.MousePanCombinationValue = 1;
                    F1.MousePanCombinationModifier = Keys.None;
                }
                if (comboBox2.SelectedIndex == 2)
                {
                    F1.MousePanCombination = MouseButtons.Right | MouseButtons.Middle;
                    F1.MousePanCombinationValue = 1;
                    F1.MousePanCombinationModifier = Keys.None;
                }
                if (comboBox2.SelectedIndex == 3)
                {
                    F1.MousePanCombination = MouseButtons.Left | MouseButtons.Right;
                    F1.MousePanCombinationValue = 2;
                    F1.MousePanCombinationModifier = Keys.None;
                }
                if (comboBox2.SelectedIndex == 4)
                {
                    F1.MousePanCombination = MouseButtons.Left | MouseButtons.Right | MouseButtons.Middle;
                    F1.MousePanCombinationValue = 2;
                    F1.MousePanCombinationModifier = Keys.None;
                }
                if (comboBox2.SelectedIndex == 5)
                {
                    F1.MousePanCombination = MouseButtons.Left;
                    F1.MousePanCombinationValue = 1;
                    F1.MousePanCombinationModifier = Keys.Control;
                }
                if (comboBox2.SelectedIndex == 6)
                {
                    F1.MousePanCombination = MouseButtons.Left;
                    F1.MousePanCombinationValue = 1;
                    F1.MousePanCombinationModifier = Keys.Shift;
                }
                if (comboBox2.SelectedIndex == 7)
                {
                    F1.MousePanCombination = MouseButtons.Right;
                    F1.MousePanCombinationValue = 1;
                    F1.MousePanCombinationModifier = Keys.Control;
                }
                if (comboBox2.SelectedIndex == 8)
                {
                    F1.MousePanCombination = MouseButtons.Right;
                    F1.MousePanCombinationValue = 1;
                    F1.MousePanCombinationModifier = Keys.Shift;
                }
                if (comboBox2.SelectedIndex == 9)
                {
                    F1.MousePanCombination = MouseButtons.Right;
                    F1.MousePanCombinationValue = 1;
                    F1.MousePanCombinationModifier = Keys.None;
                }
                //zoom
                if (comboBox3.SelectedIndex == 0)
                {
                    F1.MouseZoomCombination = MouseButtons.Middle;
                    F1.MouseZoomCombinationValue = 0;
                    F1.MouseZoomCombinationmodifier = Keys.None;
                }
                // Zoom indices 1 and 2 both store the value 1, the same as for rotate and pan.
                if (comboBox3.SelectedIndex == 1)
                {
                    F1.MouseZoomCombination = MouseButtons.Left | MouseButtons.Middle;
                    F1.MouseZoomCombinationValue = 1;
                    F1.MouseZoomCombinationmodifier = Keys.None;
                }
                if (comboBox3.SelectedIndex == 2)
                {
                    F1.MouseZoomCombination = MouseButtons.Right | MouseButtons.Middle;
                    F1.MouseZoomCombinationValue = 1;
                    F1.MouseZoomCombinationmodifier = Keys.None;
                }
                if (comboBox3.SelectedIndex == 3)
                {
                    F1.MouseZoomCombination = MouseButtons.Left | MouseButtons.Right;
                    F1.MouseZoomCombinationValue = 2;
                    F1.MouseZoomCombinationmodifier = Keys.None;
                }
                if (comboBox3.SelectedIndex == 4)
                {
                    F1.MouseZoomCombination = MouseButtons.Left | MouseButtons.Right | MouseButtons.Middle;
                    F1.MouseZoomCombinationValue = 2;
                    F1.MouseZoomCombinationmodifier = Keys.None;
                }
                if (comboBox3.SelectedIndex == 5)
                {
                    F1.MouseZoomCombination = MouseButtons.Left;
                    F1.MouseZoomCombinationValue = 1;
                    F1.MouseZoomCombinationmodifier = Keys.Control;
                }
                if (comboBox3.SelectedIndex == 6)
                {
                    F1.MouseZoomCombination = MouseButtons.Left;
                    F1.MouseZoomCombinationValue = 1;
                    F1.MouseZoomCombinationmodifier = Keys.Shift;
                }
                if (comboBox3.SelectedIndex == 7)
                {
                    F1.MouseZoomCombination = MouseButtons.Right;
                    F1.MouseZoomCombinationValue = 1;
                    F1.MouseZoomCombinationmodifier = Keys.Control;
                }
                if (comboBox3.SelectedIndex == 8)
                {
                    F1.MouseZoomCombination = MouseButtons.Right;
                    F1.MouseZoomCombinationValue = 1;
                    F1.MouseZoomCombinationmodifier = Keys.Shift;
                }
                if (comboBox3.SelectedIndex == 9)
                {
                    F1.MouseZoomCombination = MouseButtons.Right;
                    F1.MouseZoomCombinationValue = 1;
                    F1.MouseZoomCombinationmodifier = Keys.None;
                }
                
                // Runs only after all three functions have been written to F1, so the saved
                // settings and SetMouseButtonsRenderC both see the new selections together.
                ToolBarManager.SaveSettings(F1);             
                F1.SetMouseButtonsRenderC();
                // Clears F1's reference to this dialog before the form closes, so F1 no longer
                // holds the closed instance.
                F1.MBC = null;
                this.Close();
            }
        }

        /// <summary>
        /// Leaves every mouse setting on F1 unchanged. Because CancelButton2 is the form's
        /// CancelButton, pressing Escape also runs this handler.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            F1.MBC = null;
            this.Close();
        }
        /// <summary>
        /// When disposing is true, disposes the designer container if it exists, then lets the base
        /// Form release the controls and the window.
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
        /// Builds the three labels, the three combo boxes with identical ten-item lists, and the OK
        /// and Cancel buttons. The item order defines the indices used by the constructor and by
        /// OKButton_Click. AcceptButton is set to OK, so Enter runs the uniqueness check. The fixed
        /// border and the disabled minimize and maximize buttons keep the dialog at its designed
        /// size, and the icon is loaded from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MouseButtonConfiguration));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.comboBox3 = new System.Windows.Forms.ComboBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelButton2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(28, 38);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Rotate Combination";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(28, 73);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(87, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Pan Combination";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(28, 108);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(95, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Zoom Combination";
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "Middle Button",
            "Middle Button + Left Button",
            "Middle Button + Right Button",
            "Left Button + Right Button",
            "Left Button + Right Button + Middle Button",
            "Left Button + Ctrl",
            "Left Button + Shif",
            "Right Button + Ctrl",
            "Right Button + Shift",
            "Right Button"});
            this.comboBox1.Location = new System.Drawing.Point(145, 30);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(235, 21);
            this.comboBox1.TabIndex = 3;
            // 
            // comboBox2
            // 
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Items.AddRange(new object[] {
            "Middle Button",
            "Middle Button + Left Button",
            "Middle Button + Right Button",
            "Left Button + Right Button",
            "Left Button + Right Button + Middle Button",
            "Left Button + Ctrl",
            "Left Button + Shif",
            "Right Button + Ctrl",
            "Right Button + Shift",
            "Right Button"});
            this.comboBox2.Location = new System.Drawing.Point(145, 65);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(235, 21);
            this.comboBox2.TabIndex = 4;
            // 
            // comboBox3
            // 
            this.comboBox3.FormattingEnabled = true;
            this.comboBox3.Items.AddRange(new object[] {
            "Middle Button",
            "Middle Button + Left Button",
            "Middle Button + Right Button",
            "Left Button + Right Button",
            "Left Button + Right Button + Middle Button",
            "Left Button + Ctrl",
            "Left Button + Shif",
            "Right Button + Ctrl",
            "Right Button + Shift",
            "Right Button"});
            this.comboBox3.Location = new System.Drawing.Point(145, 100);
            this.comboBox3.Name = "comboBox3";
            this.comboBox3.Size = new System.Drawing.Size(235, 21);
            this.comboBox3.TabIndex = 5;
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(296, 145);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 6;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CancelButton2
            // 
            this.CancelButton2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton2.Location = new System.Drawing.Point(197, 145);
            this.CancelButton2.Name = "CancelButton2";
            this.CancelButton2.Size = new System.Drawing.Size(75, 23);
            this.CancelButton2.TabIndex = 7;
            this.CancelButton2.Text = "Cancel";
            this.CancelButton2.UseVisualStyleBackColor = true;
            this.CancelButton2.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // MouseButtonConfiguration
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelButton2;
            this.ClientSize = new System.Drawing.Size(414, 189);
            this.Controls.Add(this.CancelButton2);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.comboBox3);
            this.Controls.Add(this.comboBox2);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MouseButtonConfiguration";
            this.Text = "Mouse Button Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
