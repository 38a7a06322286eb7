/*
 * An infinite plane given by a point and a normal, parameterized linearly so that (u, v) are
 * coordinates along two in-plane axes starting from pointOnPlane. The constructor sets only the
 * normal Axis[2]. InitData derives Axis[0] and Axis[1] once through MELNOTORMath.AxisFromZ, and
 * both evaluatePoint and evaluateUV read those axes. Scale and TransformFace act on the stored
 * point and normal.
 */
using System;

namespace MileLin
{
    public class PlaneSurface : Surf
    {
        public double [][] Axis = new double[3][];
        public double[] pointOnPlane;// punto sul piano
        /// <summary>
        /// Stops InitData from rebuilding the axes on repeated calls.
        /// </summary>
        public bool AlreadyDoneInit=false;
        /// <summary>
        /// Scratch vector reused by every evaluateUV call.
        /// </summary>
        double[] sub = new double[3];
        public PlaneSurface(double[] point,double[] norm_):base((int)IDENTITY.PLANE)
        {
            pointOnPlane = (double[])point.Clone();
            Axis[2] = (double[])norm_.Clone();
        }

        public override void InitData()
        {
            if(AlreadyDoneInit)
                return;
            AlreadyDoneInit = true;
            MELNOTORMath.AxisFromZ(Axis);
        }

        public override void InitEvaluator()
        {
            InitData();
            evaluated = true;
        }

        internal override void DisposeEvaluateData()
        {
        }

        public override void evaluatePoint(double u, double v, double[] point, double[] normale)
        {
            for (int j = 0; j < 3; j++)
                point[j] = pointOnPlane[j] + u * Axis[0][j] + v * Axis[1][j];
            if (normale != null)
                Array.Copy(Axis[2], normale, 3);
        }
        /// <summary>
        /// Projects the offset from pointOnPlane onto Axis[0] and Axis[1]; the offset along the
        /// normal is not used, and the method always returns true.
        /// </summary>
        public override bool evaluateUV(double[] point, ref double u, ref double v,double [] norm)
        {
            MELNOTORMath.Vec3Sub(point, pointOnPlane, sub);
            u = MELNOTORMath.Vec3Dot(sub, Axis[0]);
            v = MELNOTORMath.Vec3Dot(sub, Axis[1]);
            if (norm != null)
                Array.Copy(Axis[2], norm, 3);
            return true;
        }
        internal override void CompilaSingolarita()
        {
        }
        public override void EvaluatTextureCoords(double u1, double v1, double u2, double v2, out double dist, out double ang)
        {  //ANG IN [0, 2Pi] ANTIORARIO
            // ang is the direction of the (du, dv) step, counterclockwise from the u axis. For
            // example, du = 0, dv = -1 gives acos(0) = π/2, mirrored to 3π/2 because dv < 0.
            double[] UV = { u2 - u1, v2 - v1, 0.0 };

            dist = MELNOTORMath.Vec3Unitize(UV);

            if (dist == 0.0)
            {
                ang = 0.0;
                return;
            }
            ang = Math.Acos(MELNOTORMath.Vec3Dot(UV, new double[] { 1.0, 0.0, 0.0 }));
            if (MELNOTORMath.Vec3Dot(UV, new double[] { 0.0, 1.0, 0.0 }) < 0.0)
                ang = 2.0 * Math.PI - ang;

            return;
        }

        internal override void Scale(double scale)
        {
            for (int i = 0; i < 3; i++)
            {
                // Only the point moves; the axis directions stay as they are.
                pointOnPlane[i] *= scale;
            }
            return;
        }
        internal override void TransformFace(double[] Mat)
        {
            MELNOTORMath.TransformPoint(pointOnPlane, Mat, pointOnPlane);
            MELNOTORMath.TransformVector(Axis[2], Mat, Axis[2]);
            // The in-plane axes are rebuilt from the transformed normal only if InitData has
            // already produced them.
            if (Axis[0] != null)
                MELNOTORMath.AxisFromZ(Axis);
            return;
        }

        /// <summary>
        /// Diagnostic dump of the plane's data through Macro.test.
        /// </summary>
        internal override void print()
        {
            Macro.test("XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX");
            Macro.test("Tipo=Plane");
            Macro.test("Foro=" + foro.ToString());
            Macro.test("pointOnPlane=", pointOnPlane);
            Macro.test("Axis[0]=", Axis[0]);
            Macro.test("Axis[1]=", Axis[1]);
            Macro.test("Axis[2]=", Axis[2]);
            return;
        }


        internal override Surf Clone()
        {
            return null;
        }
        public override void Dispose()
        {
            if (Axis != null)
            {
                for (int j = 0; j < 3; j++)
                    Axis[j] = null;
            }
            Axis = null;
            pointOnPlane = null;
            sub = null;
        }

    }
}
