/*
 * A small fixed dialog that edits an offset and an angle and writes both back into the array the
 * caller passed. On entry, Distances[1] is read as the largest offset allowed. OK stores the
 * offset in slot 0 and the angle in slot 1, overwriting that limit, while Cancel leaves the array
 * as it was. The caller learns which button was pressed from DialogResult.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MileLin.Properties;
using System.Windows.Forms.VisualStyles;
using System.Resources;
using Microsoft.Win32;
using StepLib;

namespace JalvoVo
{
	public class TerraceMenu : MileLin.BlySmallBase
	{
		/// <summary>
		/// This is the same array object as the caller's, so writes through it are seen by the
		/// caller; it needs at least two slots.
		/// </summary>
		private double [] DD;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown StockValue;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown AngleNum;

		public TerraceMenu (ref double [] Distances, ListOfHoles L)
		{
			DD = Distances;
			InitializeComponent ();
			// Value is set to 0 before the limits change, which lies inside the designer range of
			// 0 to 200.
			StockValue.Value = 0;
			StockValue.Minimum = 0;
			// Replaces the designer's limit of 200; a Distances[1] of 35.5 lets the offset run
			// from 0 to 35.5 mm.
			StockValue.Maximum = (decimal)(Distances [1]);
			AngleNum.Minimum = 0;
			// The angle limit of 10 matches label4's text and replaces the designer's 200.
			AngleNum.Maximum = 10;
			// This runs after Maximum is set, so the label shows the new limit, for example
			// "Offset from Stock ( Max 35.5mm )".
			label2.Text += " ( Max " + StockValue.Maximum.ToString () + "mm )";
		}

		void Button1Click (object sender, EventArgs e)
		{
			DD [0] = (double)StockValue.Value;
			// Slot 1 held the limit read in the constructor; it now takes the angle.
			DD [1] = (double)AngleNum.Value;
			// DialogResult is set before Close, so a ShowDialog caller sees OK.
			DialogResult = DialogResult.OK;
			Close ();
		}

		void Button2Click (object sender, EventArgs e)
		{
			// The array is not touched here, so the caller's values stay as they were.
			DialogResult = DialogResult.Cancel;
			Close ();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose ();
				}
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent ()
		{
			this.button1 = new System.Windows.Forms.Button ();
			this.label2 = new System.Windows.Forms.Label ();
			this.StockValue = new System.Windows.Forms.NumericUpDown ();
			this.button2 = new System.Windows.Forms.Button ();
			this.label1 = new System.Windows.Forms.Label ();
			this.label3 = new System.Windows.Forms.Label ();
			this.label4 = new System.Windows.Forms.Label ();
			this.AngleNum = new System.Windows.Forms.NumericUpDown ();
			// panel1 comes from the BlySmallBase base class; here it is only resized and
			// reordered.
			this.panel1.SuspendLayout ();
			( (System.ComponentModel.ISupportInitialize)( this.StockValue ) ).BeginInit ();
			( (System.ComponentModel.ISupportInitialize)( this.AngleNum ) ).BeginInit ();
			this.SuspendLayout ();
			// 
			// panel1
			// 
			this.panel1.Size = new System.Drawing.Size( 152, 55 );
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point( 3, 190 );
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size( 147, 23 );
			this.button1.TabIndex = 25;
			this.button1.Text = "OK";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler( this.Button1Click );
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point( 3, 68 );
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size( 89, 13 );
			this.label2.TabIndex = 29;
			this.label2.Text = "Offset from Stock";
			// 
			// StockValue
			// 
			this.StockValue.DecimalPlaces = 2;
			this.StockValue.Location = new System.Drawing.Point( 6, 84 );
			// Designer maximum of 200, which the constructor narrows.
			this.StockValue.Maximum = new decimal( new int[] {
            200,
            0,
            0,
            0} );
			this.StockValue.Name = "StockValue";
			this.StockValue.Size = new System.Drawing.Size( 52, 20 );
			this.StockValue.TabIndex = 28;
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point( 3, 163 );
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size( 147, 23 );
			this.button2.TabIndex = 30;
			this.button2.Text = "Cancel";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler( this.Button2Click );
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point( 62, 86 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 23, 13 );
			this.label1.TabIndex = 31;
			this.label1.Text = "mm";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point( 187, 86 );
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size( 11, 13 );
			this.label3.TabIndex = 34;
			this.label3.Text = "°";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point( 3, 113 );
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size( 74, 13 );
			this.label4.TabIndex = 33;
			this.label4.Text = "Angle (0 - 10°)";
			// 
			// AngleNum
			// 
			this.AngleNum.DecimalPlaces = 2;
			this.AngleNum.Location = new System.Drawing.Point( 5, 129 );
			// Designer maximum of 200, which the constructor narrows to 10.
			this.AngleNum.Maximum = new decimal( new int[] {
            200,
            0,
            0,
            0} );
			this.AngleNum.Name = "AngleNum";
			this.AngleNum.Size = new System.Drawing.Size( 52, 20 );
			this.AngleNum.TabIndex = 32;
			// 
			// TerraceMenu
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 152, 218 );
			// Hides the title-bar buttons, leaving OK and Cancel as the visible ways to close.
			this.ControlBox = false;
			this.Controls.Add( this.label3 );
			this.Controls.Add( this.label4 );
			this.Controls.Add( this.AngleNum );
			this.Controls.Add( this.label1 );
			this.Controls.Add( this.button2 );
			this.Controls.Add( this.label2 );
			this.Controls.Add( this.StockValue );
			this.Controls.Add( this.button1 );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "TerraceMenu";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Terrace Menu";
			// Each call moves a control to the front, so label3, set last, ends up in front of all
			// the others.
			this.Controls.SetChildIndex( this.button1, 0 );
			this.Controls.SetChildIndex( this.StockValue, 0 );
			this.Controls.SetChildIndex( this.label2, 0 );
			this.Controls.SetChildIndex( this.button2, 0 );
			this.Controls.SetChildIndex( this.panel1, 0 );
			this.Controls.SetChildIndex( this.label1, 0 );
			this.Controls.SetChildIndex( this.AngleNum, 0 );
			this.Controls.SetChildIndex( this.label4, 0 );
			this.Controls.SetChildIndex( this.label3, 0 );
			this.panel1.ResumeLayout( false );
			( (System.ComponentModel.ISupportInitialize)( this.StockValue ) ).EndInit ();
			( (System.ComponentModel.ISupportInitialize)( this.AngleNum ) ).EndInit ();
			this.ResumeLayout( false );
			// Layout suspended at the start is resumed here, after all controls and sizes are in
			// place.
			this.PerformLayout();

		}
	}
}
