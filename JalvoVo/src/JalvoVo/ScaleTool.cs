/*
 * Provides a small form that changes the model's scale factor and reads and writes the owner
 * OpenGLForm's state. Both text boxes are filled from F1.scalefactor, and every edit of the new
 * value is checked as an en-US number above zero. Apply rescales the main part and its child parts
 * by the ratio of the new factor to the old one, drops the root component's render lists and has
 * the owner refresh. Closing or finalizing clears the owner's F1.ST reference. Also holds a Line
 * segment type and Gen vector helpers, including closest-approach math between two lines.
 */
using System;
using MileLin;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace JalvoVo
{
	/// <summary>
	/// Summary description for ScaleTool.
	/// </summary>
	public class ScaleTool : BlySmallBase
	{

		public TextBox CurrentText;
		private TextBox NewText;
		private Label label1;
		private Label label2;
		
		private System.Windows.Forms.Button ConversionButton;

		private System.Windows.Forms.Button ApplyButton;

		private System.Windows.Forms.ToolTip toolTip1;
		private System.ComponentModel.IContainer components;

        public System.Windows.Forms.ProgressBar ProgressBar;
		/// <summary>
		/// Owner form. Apply reads and changes its scalefactor, doclist and RenC.
		/// </summary>
		OpenGLForm F1;

        

        /// <summary>
        /// Owner is set before InitializeComponent. Both boxes use en-US formatting so CheckInput,
        /// which parses with the same culture, accepts them: 2.5 shows as "2.5", not "2,5". Filling
        /// NewText fires TextChanged, so CheckInput sets Apply's enabled state at once.
        /// </summary>
        public ScaleTool(OpenGLForm F1_)
        {
			F1 =  F1_;
            Owner = F1_;            
            InitializeComponent();

            CurrentText.Text = Convert.ToString(F1.scalefactor, new System.Globalization.CultureInfo("en-US"));
			CurrentText.Enabled = false;
			NewText.Text = Convert.ToString(F1.scalefactor, new System.Globalization.CultureInfo("en-US"));
			this.FormClosing += new FormClosingEventHandler(ScaleTool_Closing);
		}

		/// <summary>
		/// Clears the owner's reference even if the form is collected without a FormClosing event.
		/// </summary>
		~ScaleTool()
		{
			F1.ST = null;
		}
		void ScaleTool_Closing(object sender, FormClosingEventArgs e)
		{
			F1.ST = null;
		}



		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScaleTool));
            this.CurrentText = new System.Windows.Forms.TextBox();
            this.NewText = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ConversionButton = new System.Windows.Forms.Button();
            this.ApplyButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.ProgressBar = new System.Windows.Forms.ProgressBar();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Size = new System.Drawing.Size(248, 55);
            // 
            // CurrentText
            // 
            this.CurrentText.Location = new System.Drawing.Point(129, 69);
            this.CurrentText.Name = "CurrentText";
            this.CurrentText.Size = new System.Drawing.Size(100, 20);
            this.CurrentText.TabIndex = 0;
            // 
            // NewText
            // 
            this.NewText.Location = new System.Drawing.Point(129, 112);
            this.NewText.Name = "NewText";
            this.NewText.Size = new System.Drawing.Size(100, 20);
            this.NewText.TabIndex = 1;
            this.NewText.TextChanged += new System.EventHandler(this.CheckInput);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 72);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(104, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Current Scale Factor";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 115);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(111, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Set New Scale Factor";
            // 
            // ConversionButton
            // 
            this.ConversionButton.Location = new System.Drawing.Point(15, 159);
            this.ConversionButton.Name = "ConversionButton";
            this.ConversionButton.Size = new System.Drawing.Size(221, 23);
            this.ConversionButton.TabIndex = 4;
            this.ConversionButton.Text = "Inch to mm (25.4)";
            this.ConversionButton.UseVisualStyleBackColor = true;
            this.ConversionButton.Click += new System.EventHandler(this.ConversionButton_Click);
            // 
            // ApplyButton
            // 
            this.ApplyButton.Location = new System.Drawing.Point(15, 196);
            this.ApplyButton.Name = "ApplyButton";
            this.ApplyButton.Size = new System.Drawing.Size(221, 23);
            this.ApplyButton.TabIndex = 5;
            this.ApplyButton.Text = "Apply";
            this.ApplyButton.UseVisualStyleBackColor = true;
            this.ApplyButton.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // ProgressBar
            // 
            this.ProgressBar.Location = new System.Drawing.Point(15, 235);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(221, 23);
            this.ProgressBar.Step = 1;
            this.ProgressBar.TabIndex = 6;
            // 
            // ScaleTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(248, 278);
            this.Controls.Add(this.ProgressBar);
            this.Controls.Add(this.ApplyButton);
            this.Controls.Add(this.ConversionButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.NewText);
            this.Controls.Add(this.CurrentText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "ScaleTool";
            this.ShowInTaskbar = false;
            this.Text = " Scale Tool";
            this.Controls.SetChildIndex(this.CurrentText, 0);
            this.Controls.SetChildIndex(this.NewText, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.ConversionButton, 0);
            this.Controls.SetChildIndex(this.ApplyButton, 0);
            this.Controls.SetChildIndex(this.ProgressBar, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		/// <summary>
		/// Runs on each NewText change. Text that fails to parse turns the box coral and disables
		/// Apply. "0" or "-1" also shows a three-second tooltip. "1.5" turns it white and enables
		/// Apply.
		/// </summary>
		private void CheckInput(object sender, EventArgs e)
		{
			TextBox T1 = (TextBox)sender;
			if (T1.Text.Equals(""))
			{
				// Setting Text raises TextChanged again, so a nested call checks "0.00" and fails
				// the above-zero test. Empty input therefore always ends with Apply disabled.
				T1.Text = "0.00";
			}
			System.Globalization.CultureInfo info = new System.Globalization.CultureInfo("en-US");

			try
			{
				Convert.ToDouble(T1.Text, info.NumberFormat);
			}
			catch (Exception)
			{
				T1.BackColor = Color.LightCoral;
				ApplyButton.Enabled = false;
				return;
			}

			if (Convert.ToDouble(T1.Text, info.NumberFormat)<= 0)
			{
				T1.BackColor = Color.LightCoral;
				ApplyButton.Enabled = false;
				toolTip1.Show("Scale must be higher than 0", this, T1.Location, 3000);
				return;
			}

			else
			{
				T1.BackColor = Color.White;
				ApplyButton.Enabled = true;
			}
		}

		/// <summary>
		/// Only fills NewText. CheckInput validates it, and Apply must still be pressed to take
		/// effect.
		/// </summary>
		private void ConversionButton_Click(object sender, EventArgs e)
		{
			NewText.Text = "25.4";
		}

       /// <summary>
       /// Resets the alreadyscaled flag on each model and on each edge's CBly before P.Scale, so no
       /// flag from an earlier scaling is carried into this call. Models with a null MEL skip the
       /// edge loop.
       /// </summary>
       void ScalePart(ParteBly P,double newscale)
        {
            foreach (ModelloBly M in P.MB)
            {
                M.alreadyscaled = false;
                if (M.MEL != null)
                    foreach (EdgeBly E in M.MEL)
                        E.CBly.alreadyscaled = false;
            }
            P.Scale(newscale);           
        }


		/// <summary>
		/// Geometry already sits at the old factor, so parts are scaled by new divided by old. From
		/// 1 to 25.4 the ratio is 25.4; from 25.4 to 50.8 it is 2. Expects doclist[0][0] to exist.
		/// </summary>
		private void ApplyButton_Click(object sender, EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			System.Globalization.CultureInfo info = new System.Globalization.CultureInfo("en-US");
			double newscale = Convert.ToDouble(NewText.Text, info.NumberFormat);

            double oldscale = this.F1.scalefactor;
            double scalefactor = newscale / oldscale;

            // Stored before scaling, so the owner holds the new factor during the rescale and the
            // redraw.
            this.F1.scalefactor = newscale;
            this.F1.Cursor = Cursors.WaitCursor;
            
             ScalePart(F1.doclist[0][0].Compo.Part, scalefactor);
             
             F1.doclist[0][0].Compo.Part.Scale(scalefactor);
             foreach (ComponenteBly C1 in F1.doclist[0][0].Compo.Part.ChildrenBly)
             {
                 ScalePart(C1.Part, scalefactor);
                 
             }


             // Deletes the root's display lists and clears Ftrans, so the refresh below does not
             // reuse drawing data built at the old size.
             ComponenteBlyR R1 = F1.RenC.Assy.RootCompo;
      
			for (int i =0;i<R1.RenderModelsPieni.Count;i++)
		    {
				R1.RenderModelsPieni[i].DeleteList(true);
						
			}
					
			for (int i =0;i<R1.RenderModelsTrans.Count;i++)
			{
				R1.RenderModelsTrans[i].DeleteList(true);

			}
					
			F1.RenC.Assy.RootCompo.Ftrans = null;



			this.F1.AfterMove(this.F1.SphereChecked, true, true);
			F1.Cursor = Cursors.Default;
			// CurrentText now shows the factor the next Apply will divide by.
			this.CurrentText.Text = NewText.Text;
			ProgressBar.Value = 0;
			this.Cursor = Cursors.Default;
			

		}

		

		/// <summary>
		/// Return calls the Apply handler directly with null args, which it never reads. Escape
		/// destroys the window handle.
		/// </summary>
		private void key_press(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				//calls the event handler(plus args for good formality)
                ApplyButton_Click(this, null);
			}
			if (e.KeyCode == Keys.Escape)
			{
				this.DestroyHandle();
			}
		}
		#endregion
	}


	/// <summary>
	/// Segment from (x1,y1,z1) to (x2,y2,z2). The fields are public and writable.
	/// </summary>
	public class Line
	{
    
       public double x1;  
	   public double y1;
	   public double z1; 
	   public double x2;
	   public double y2;
	   public double z2;

	   public Line(double X, double Y, double Z, double X1, double Y1, double Z1)
	   {
          this.x1 = X;  
	      this.y1 = Y;
	      this.z1 = Z; 
	      this.x2 = X1;
	      this.y2 = Y1;
	      this.z2 = Z1;
	   }

     /// <summary>
     /// Compares the Euclidean length to the tolerance. (0,0,0)-(3,4,0) has length 5, so it counts
     /// as a point with tolerance 6 but not 5.
     /// </summary>
     public static bool ispoint(ref Line L, double tolerance)

     //check if the line is short enough to be considered a single point
       {
          double[] count = new double[3];
		  count[0] = Math.Abs(L.x2-L.x1);
		  count[1] = Math.Abs(L.y2-L.y1);
		  count[2] = Math.Abs(L.z2-L.z1);
   
		  if (Math.Sqrt((count[0]*count[0])+(count[1]*count[1])+(count[2]*count[2])) < tolerance)
		  {
			  return true;
		  }
		  
		return false;
       }
     /// <summary>
     /// Treats A and B as infinite lines A1+s·u and B1+t·v and finds the parameters sc and tc of
     /// their closest points. It returns the segment from A1+sc·u (via B1+w) to B1+tc·v. D is zero
     /// for parallel lines; then sc is 0 and tc comes from a projection. Parameters are not
     /// clamped: for A (0,0,0)-(1,0,0) and B (0,1,1)-(0,1,2), sc=0 and tc=-1, giving
     /// (0,0,0)-(0,1,0), outside B's ends.
     /// </summary>
     public static Line shortesLinebetween(Line A, Line B)
       {

          double SMALL_NUM = 0.000000000000000222044604925031;
           CVector3d u = new CVector3d(A.x2 - A.x1, A.y2 - A.y1, A.z2 - A.z1);
           CVector3d v = new CVector3d(B.x2 - B.x1, B.y2 - B.y1, B.z2 - B.z1);
           CVector3d w = new CVector3d(A.x1 - B.x1, A.y1 - B.y1, A.z1 - B.z1);
          
           double a = Gen.dotProduct(u, u);     
           double b = Gen.dotProduct(u, v);
           double c = Gen.dotProduct(v, v);         
		   double d = Gen.dotProduct(u, w);
           double e = Gen.dotProduct(v, w);        
           double D = (a * c) - (b * b);     
          
           double sc, tc;
           if (D < SMALL_NUM)
           {     
               sc = 0.0;
               tc = (b > c ? d / b : e / c);   
           }
           else 
           {                               
               sc = ((b * e) - (c * d)) / D;
               tc = ((a * e) - (b * d)) / D;
           }
          
           u *= sc;                        
           v *= tc;                        
           w += u;
          
           double[] L1 = new double[3];
           double[] L2 = new double[3];

           L1[0] = B.x1 + w.x();
           L1[1] = B.y1 + w.y();
           L1[2] = B.z1 + w.z();

           L2[0] = B.x1 + v.x();
           L2[1] = B.y1 + v.y();
           L2[2] = B.z1 + v.z();
       
           Line L = new Line(L1[0], L1[1], L1[2], L2[0], L2[1], L2[2]);
		   return L;

       }  


	}
    /// <summary>
    /// Stateless vector tests on three-element arrays, plus the line distance built on dotProduct.
    /// </summary>
    public static class Gen
    {

	    public static double dotProduct(CVector3d u, CVector3d v)
	    {
	  
		    return (u.x()*v.x()+u.y()*v.y()+u.z()*v.z());
	    }

	    /// <summary>
	    /// For unit vectors, a dot product below 0.1 in size means an angle of about 84 to 96
	    /// degrees.
	    /// </summary>
	    public static bool IsMyPerpendicular(double[] asse1, double[] asse2)
	    {
    
 
		    if(Math.Abs(asse1[0]*asse2[0]+ asse1[1]*asse2[1]+ asse1[2]*asse2[2]) < 0.1)
		
		    {
			    return true;
		    }
		    else
		    {
			    return false;
		    }

	    }
	    /// <summary>
	    /// Tests x, then y, then z, and stops at the first component differing by under 0.01.
	    /// (0.5,0.3,0.1) and (0.505,0.9,0.1) give axis 0 although z also matches. On false, axis
	    /// keeps its old value.
	    /// </summary>
	    public static bool CanBeCylinder(ref double[] asse1, ref double[] asse2,ref int axis)
       {


           if (Math.Abs(asse1[0] - asse2[0]) < .01)
           {
               axis = 0;
               return true;

           }
           else if (Math.Abs(asse1[1] - asse2[1]) < .01)
           {
               axis = 1;
               return true;

           }
           else if (Math.Abs(asse1[2] - asse2[2]) < .01)
           {
               axis = 2;
               return true;
           }
           else return false;

       }
	    /// <summary>
	    /// For unit vectors, a dot product below -0.9 means an angle above about 154 degrees.
	    /// </summary>
	    public static bool IsOpposite(double[] asse1, double[] asse2)
	      {
    
  
              if(asse1[0] * asse2[0]+ 
				 asse1[1] * asse2[1]+ 
                 asse1[2] * asse2[2] < -0.9)
		        {return true;}
		
              else 
              {return false;}
	      }

        /// <summary>
        /// Same closest-approach computation as Line.shortesLinebetween, but returns only the
        /// length. That method's example gives 1.
        /// </summary>
        public static double distancebetweenlines(Line A, Line B)
        {

            double SMALL_NUM = 0.000000000000000222044604925031;
            CVector3d u = new CVector3d(A.x2 - A.x1, A.y2 - A.y1, A.z2 - A.z1);
            CVector3d v = new CVector3d(B.x2 - B.x1, B.y2 - B.y1, B.z2 - B.z1);
            CVector3d w = new CVector3d(A.x1 - B.x1, A.y1 - B.y1, A.z1 - B.z1);

            double a = dotProduct(u, u);
            double b = dotProduct(u, v);
            double c = dotProduct(v, v);
            double d = dotProduct(u, w);
            double e = dotProduct(v, w);
            double D = (a * c) - (b * b);

            double sc, tc;
            if (D < SMALL_NUM)
            {
                sc = 0.0;
                tc = (b > c ? d / b : e / c);
            }
            else
            {
                sc = ((b * e) - (c * d)) / D;
                tc = ((a * e) - (b * d)) / D;
            }

            u *= sc;
            v *= tc;
            w += u;

            double[] L1 = new double[3];
            double[] L2 = new double[3];

            L1[0] = B.x1 + w.x();
            L1[1] = B.y1 + w.y();
            L1[2] = B.z1 + w.z();

            L2[0] = B.x1 + v.x();
            L2[1] = B.y1 + v.y();
            L2[2] = B.z1 + v.z();

            return Math.Sqrt(
                (L2[0] - L1[0]) * (L2[0] - L1[0]) +
                (L2[1] - L1[1]) * (L2[1] - L1[1]) +
                (L2[2] - L1[2]) * (L2[2] - L1[2]));

        }  

    }

}
