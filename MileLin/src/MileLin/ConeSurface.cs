/*
 * Models a cone whose apex is at pointOnAxis and which opens along Axis[2]. It maps parameters (u,
 * v) to points and unit normals and back again. u is the angle around the axis, measured from
 * Axis[0] toward Axis[1]. v is the signed distance from the apex along Axis[2], so the circle at v
 * has radius |v|·tan(halfAngle), and negative v gives the opposite nappe. The constructor sets
 * only Axis[2], so InitEvaluator must run InitData before evaluation to let AxisFromZ supply
 * Axis[0] and Axis[1] and to cache the trigonometric values. When foro is set, every returned
 * normal is flipped.
 */
using System.Collections.Generic;

namespace MileLin
{
    public class ConeSurface : Surf
    {
        public double[] pointOnAxis;
        public double[][] Axis = new double[3][];

        /// <summary>
        /// Cached radial and axial weights of the unit normal, cos(halfAngle) and sin(halfAngle);
        /// xNorm is derived from zNorm as sqrt(1 − zNorm²), so it is the absolute cosine.
        /// </summary>
        public double xNorm;
        public double zNorm;

        public double tanHalf;
        public double halfAngle;

        public ConeSurface( double halfAngle_,double[] pointOnAxis_,double[] Axis_,bool foro_):base(17)
        {
            foro = foro_;        
            pointOnAxis = (double[])pointOnAxis_.Clone();
            Axis[2] = (double[]) Axis_.Clone();            
            halfAngle= halfAngle_;
        }

        public override void InitData()
        {
            MELNOTORMath.AxisFromZ(Axis);

            // Example: halfAngle = π/4 gives tanHalf = 1 and zNorm = xNorm ≈ 0.7071.
            tanHalf = System.Math.Tan(halfAngle);
            zNorm = System.Math.Sin(halfAngle);
            xNorm = System.Math.Sqrt(1 - zNorm * zNorm);
        }

        public override void InitEvaluator()
        {   
            InitData();

            evaluated = true;
        }

        internal override void DisposeEvaluateData()
        {}

        public override void evaluatePoint(double u, double v, double[] point, double[] normale)
        {
            int i;
            // At the apex the radius is zero and the radial direction is undefined, so the apex
            // itself is returned with a normal along the axis, against Axis[2] unless foro is set.
            if (System.Math.Abs(v) < 1e-7)
            {
                for (i = 0; i < 3; i++)
                {                    
                    point[i] = pointOnAxis[i];
                    if (!foro)
                    {
                        normale[i] = -Axis[2][i];
                    }
                    else
                    {
                        normale[i] = Axis[2][i];
                    }
                }
                return ;
            }

            double cosu = System.Math.Cos(u);
            double sinu = System.Math.Sin(u);
            // Circle radius at height v; the absolute value keeps it positive on the negative-v
            // nappe.
            double ApVtanHalfByV = System.Math.Abs(v * tanHalf);

            for (i = 0; i < 3; i++)
            {
                // normale briefly holds the axis point at height v; point is built from it, then
                // normale is overwritten with the normal.
                normale[i] = pointOnAxis[i] + v * Axis[2][i];
                point[i] = normale[i] + Axis[0][i] * cosu * ApVtanHalfByV + Axis[1][i] * sinu * ApVtanHalfByV;
                if (v > 0)
                {
                    // The unit radial vector times cos(halfAngle), minus sin(halfAngle) along the
                    // axis, is already unit length and perpendicular to the generator. Example
                    // with halfAngle = π/4, v = 2, u = 0: point = pointOnAxis + 2·Axis[2] +
                    // 2·Axis[0], and the normal is 0.7071·Axis[0] − 0.7071·Axis[2].
                    normale[i] = (point[i] - normale[i]) / ApVtanHalfByV * xNorm
                        - zNorm * Axis[2][i];
                }
                else
                {
                    // On the negative-v nappe the generator runs the other way along the axis, so
                    // the axial term changes sign for the normal to stay perpendicular and
                    // radially outward.
                    normale[i] = (point[i] - normale[i]) / ApVtanHalfByV * xNorm
                        + zNorm * Axis[2][i];
                }
            }

            if (foro)
            {
                MELNOTORMath.Negate(normale,normale);
            }
        }
        public override bool evaluateUV(double[] point, ref double u, ref double v,double []normale)
        {
            double[] vcp = new double[3];
            double[] vcp_ = vcp;

            MELNOTORMath.Vec3Sub(point, pointOnAxis, vcp_);
            v = MELNOTORMath.Vec3Dot(vcp_, Axis[2]);
            if (System.Math.Abs(v) < 1e-7)
            {
                // At the apex every u gives the same point, so π is returned as a fixed choice.
                u = System.Math.PI;
                if (normale != null)
                {
                    if (!foro)
                    {
                        MELNOTORMath.Negate(Axis[2], normale);
                    }
                    else
                    {
                        System.Array.Copy(Axis[2], normale, 3);
                    }
                }
                return true;
            }   

            int i;
            for (i = 0; i < 3; i++)
            {
                vcp_[i] -= v * Axis[2][i];
            }
            MELNOTORMath.Vec3Unitize(vcp_);

            double costheta = MELNOTORMath.Vec3Dot(vcp_, Axis[0]);
            // Rounding can push a dot product of unit vectors just past ±1, where Acos gives NaN,
            // so those cases are set directly to 0 or π.
            if (System.Math.Abs(costheta) >= 1)
            {
                if (costheta > 0)
                {
                    u = 0;
                }
                else
                {
                    u = System.Math.PI;
                }
            }
            else
            {
                u = System.Math.Acos(costheta);
                if (MELNOTORMath.Vec3Dot(vcp_, Axis[1]) < 0)
                {
                    // Acos only covers [0, π]; a negative Axis[1] component means the other half
                    // turn, so u ends in [0, 2π). Example: radial direction −Axis[1] gives Acos =
                    // π/2, which is mapped to 3π/2.
                    u = 2 * System.Math.PI - u;
                }
            }

            if (normale != null)
            {
                double cosu = System.Math.Cos(u);
                double sinu = System.Math.Sin(u);
                double ApVtan = System.Math.Abs(v * tanHalf);

                for (i = 0; i < 3; i++)
                {
                    normale[i] = pointOnAxis[i] + v * Axis[2][i];

                    if (v > 0)
                    {
                        // Same formula as evaluatePoint, but built from the given point, whose
                        // radial offset equals |v·tanHalf| only when it lies on the cone; the
                        // unitize below handles points off the surface.
                        normale[i] = (point[i] - normale[i]) / ApVtan * xNorm
                            - zNorm * Axis[2][i];
                    }
                    else
                    {
                        normale[i] = (point[i] - normale[i]) / ApVtan * xNorm
                            + zNorm * Axis[2][i];
                    }
                }

                MELNOTORMath.Vec3Unitize(normale);

                if (foro)
                {
                    MELNOTORMath.Negate(normale, normale);
                }
            }

            return true;
        }

        internal override void CompilaSingolarita()
        {
            // Only the second list gets a value, 0, the v of the apex where all u collapse to one
            // point.
            Singularity=new List<double>[2];
            
            Singularity[0]=new List<double>();
            Singularity[1]=new List<double>();

            Singularity[1].Add(0);
        }

        internal override void Scale(double scale)
        {
            for (int i = 0; i < 3; i++)
            {
                pointOnAxis[i] *= scale;
            }
        }

        internal override void TransformFace(double[] Mat)
        {
            MELNOTORMath.TransformPoint(pointOnAxis, Mat, pointOnAxis);
            MELNOTORMath.TransformVector(Axis[2],Mat,Axis[2]);

            // Axis[0] is non-null only after InitData has run, so the perpendicular axes are
            // rebuilt from the transformed Axis[2] only if they already existed.
            if (Axis[0] != null)
            {
                MELNOTORMath.AxisFromZ(Axis);
            }
        }

        public override void EvaluatTextureCoords(double u1,  double v1, 
                                                  double u2,  double v2,
                                                  out double dist,out double ang) 
        {
            // This surface reports zero distance and zero angle for every input.
            dist=0;
            ang=0;
        }

        internal override void print()
        {
            Macro.g_f_f("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX");
            Macro.g_f_f("Tipo=Cone");
            Macro.g_f_f("Foro=" + foro.ToString());
            Macro.g_f_f("pointOnPlane=", pointOnAxis);
            Macro.g_f_f("Axis[0]=", Axis[0]);
            Macro.g_f_f("Axis[1]=", Axis[1]);			
            Macro.g_f_f("Axis[2]=", Axis[2]);			
            Macro.g_f_f("halfAngle=" + halfAngle);
        }

        internal override Surf Clone()
        {
            return null;
        }

        public override void Dispose()
        {
            // After Dispose the axes and apex are null, so any later evaluation call dereferences
            // null.
            if (Axis != null)
            {
                for (int i1 = 0; i1 < 3; i1++)
                {
                    Axis[i1] = null;
                }
            }
            Axis = null;
            pointOnAxis=null;
        }
    }//Class ConeSurface
}//NameSpace
