/*
 * Models a cylinder of radius R around the line through pointOnAxis along Axis[2]. u is the angle
 * around the axis, measured from Axis[0] toward Axis[1], and v is the distance along Axis[2].
 * evaluatePoint and evaluateUV convert between (u, v) and points with their unit radial normals,
 * which are flipped when foro is set. InitEvaluator must run first so AxisFromZ fills Axis[0] and
 * Axis[1], which the constructor leaves null.
 */
using System;

namespace MileLin
{
    public class CylinderSurface : Surf
    {
        public double[] pointOnAxis;
        public double R;
        public double[][] Axis = new double[3][];

        public CylinderSurface(
            double R_, 
            double[] pointOnAxis_, 
            double[] Axis_,bool foro_ )
            : base(16)
        {
            foro = foro_;
            pointOnAxis = (double[])pointOnAxis_.Clone();
            Axis[2] = (double[]) Axis_.Clone();            
            R = R_;
        }

        public override void InitData()
        {
            MELNOTORMath.AxisFromZ(Axis);            
        }

        public override void InitEvaluator()
        {
            InitData();
            evaluated = true;
        }

        internal override void DisposeEvaluateData()
        { }

    	public override void evaluatePoint(double u, double v, double[] point, double[] normale)
		{
            double costheta = System.Math.Cos(u);
            double sintheta = System.Math.Sin(u);
            int i;

            if (normale == null)
            {
                // The radial direction is needed to place the point, so a local buffer is used
                // when the caller wants no normal.
                normale = new double[3];
            }

            for(i = 0; i < 3; i++)
            {
                normale[i] = Axis[0][i]*costheta+Axis[1][i]*sintheta;
                // Example: R = 2, u = π/2, v = 3 gives point = pointOnAxis + 3·Axis[2] +
                // 2·Axis[1], with normal Axis[1].
                point[i] = pointOnAxis[i]+v*Axis[2][i]+normale[i]*R;
            }

            if (foro)
            {
                MELNOTORMath.Negate(normale, normale);
            }
		}

    	public override bool evaluateUV(double[] point,ref double u, ref double v,double[] norm)
		{
            double[] vcp = new double[3];
            double[] vcp_ = vcp;
                        
			MELNOTORMath.Vec3Sub(point,pointOnAxis,vcp_);
			v=MELNOTORMath.Vec3Dot(vcp_,Axis[2]);
            
            for (int i = 0; i < 3; i++)
            {
                vcp_[i] -= v * Axis[2][i];
            }
            
			MELNOTORMath.Vec3Unitize(vcp_);

            // The clamp stops rounding past ±1 from producing NaN; Convert.ToSingle rounds the
            // angle to float precision before it is stored as a double.
            u = Convert.ToSingle(Math.Acos(Math.Max(Math.Min(MELNOTORMath.Vec3Dot(vcp_, Axis[0]), 1), -1)));
			if (MELNOTORMath.Vec3Dot(vcp_,Axis[1])<0)
            {
				u=2*System.Math.PI-u;
            }
			
            if (norm != null)
            {
                if (!foro)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        // The unit radial direction is already the outward normal, so it is copied
                        // directly.
                        norm[i] = vcp_[i];
                    }
                }
                else
                {
                    for (int i = 0; i < 3; i++)
                    {
                        norm[i] = -vcp_[i];
                    }
                }
            }
       
            return true;
        }

    	internal override void CompilaSingolarita()
		{}

		public override void EvaluatTextureCoords(double u1, double v1, 
                                           double u2, double v2, 
                                           out double dist,out double ang)
		{
			// Both u values are scaled by π/2, so one unit of u counts as a quarter turn.
			u1 *= (System.Math.PI/2);
			u2 *= (System.Math.PI/2);
			double deltaAngle = u2-u1;
			
			if(deltaAngle < 0)
            {
				// A negative span is wrapped by a single 2π, so a span below −2π stays negative.
				deltaAngle += 2 * System.Math.PI;
            }

			// dist is the straight length on the unrolled cylinder, combining the axial change
			// with the arc length. Example: u1 = 3, u2 = 1, R = 1 and equal v give deltaAngle = π,
			// dist = π and ang = 0.
			dist = System.Math.Sqrt(System.Math.Pow(v2-v1, 2)+System.Math.Pow(deltaAngle*R, 2));

            if (dist==0)
            {
                ang=0;    
            }
            else
            {
                // ang is measured from the circumferential direction; when deltaAngle and R are
                // non-negative it lies in [0, π/2].
                ang = System.Math.Acos(System.Math.Max(System.Math.Min((deltaAngle*R)/dist, 1), -1));
            }
            
            // A NaN angle, for example from NaN inputs, is logged together with its inputs and
            // still returned.
            if(double.IsNaN(ang))
            {
                Macro.g_f_f(deltaAngle + "  " + dist);
            }
		}
		
        internal override void Scale(double scale)
        {
            // Radius and axis point scale; the axis direction does not.
            R *= scale;

            for (int i = 0; i < 3; i++)
            {
                pointOnAxis[i] *= scale;
            }
        }
		
        internal override void TransformFace(double[] Mat)
        {
            MELNOTORMath.TransformPoint(pointOnAxis, Mat, pointOnAxis);
            MELNOTORMath.TransformVector(Axis[2],Mat,Axis[2]);

            // The perpendicular axes are rebuilt only if InitData has already created them.
            if (Axis[0] != null)
            {
                MELNOTORMath.AxisFromZ(Axis); 
            }
        }
		
        internal override void print()
		{
			Macro.g_f_f("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX");
            Macro.g_f_f("Tipo=Cilindro");
			Macro.g_f_f("Foro=" + foro.ToString());
			Macro.g_f_f("R=" + R);
            Macro.g_f_f("pointOnAxis=",pointOnAxis);
            Macro.g_f_f("Axis[2]=", Axis[2]);
		}

        internal override Surf Clone()
        {
            return null;
        }

        public override void Dispose()
        {
            if (Axis != null)
            {
                for (int i = 0; i < 3; i++)
                {
                    Axis[i] = null;
                }
            }

            Axis = null;
            pointOnAxis = null;
        }
    }
}
