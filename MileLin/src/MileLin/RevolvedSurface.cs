/*
 * A surface swept by turning the profile curve CBly about an axis through center along Axis[2]. u
 * is the curve parameter and v the turning angle in radians, measured from Axis[0] toward Axis[1].
 * InitData or InitEvaluator must run before evaluation, because they build Axis[0], Axis[1] and
 * axisLine, the axis as a LineCurve that gives distances and feet on the axis. evaluateUV takes u
 * from the curve and v from the point's angle around the axis, then calls evaluatePoint for the
 * normal. CompilaSingolarita marks curve ends lying on the axis as singular.
 */
using System;
using System.Collections.Generic;

namespace MileLin
{
    public class RevolvedSurface : Surf
    {
        public MELNOTORCurve CBly;
        internal LineCurve axisLine;
        public double[][] Axis = new double[3][];
        public double[] center  =new double[3];
        

        public RevolvedSurface(double[] center_, double[] zAxis_,
                       MELNOTORCurve curva_, bool foro_):base((int)IDENTITY.REVOLVED)
        {
            center = (double[])center_.Clone();
            Axis[2] = (double[])zAxis_.Clone();

            CBly = curva_;

            foro = foro_;
            return;
        }
        public override void InitData()
        {

            CBly.InitDataCurve();
            MELNOTORMath.AxisFromZ(Axis);
            axisLine = new LineCurve(center, Axis[2], 100);
            axisLine.InitDataCurve();

        }

        public override void InitEvaluator()
        {
            MELNOTORMath.AxisFromZ(Axis);
            axisLine = new LineCurve(center, Axis[2], 100);
            axisLine.InitDataCurve();

            // Periodicity of the profile becomes periodicity in u (index 0); the turning direction
            // is not flagged here.
            if (CBly.periodicCurve)
            {
                periodic[0] = true;
                fullyperiodic[0] = CBly.fullyperiodicCurve;
                period[0] = CBly.period;
            }

            // Curves of type 9 are cast to NurbsCurve and get its evaluator set-up; all other
            // curves get InitDataCurve.
            if (CBly.type == 9)
                ((NurbsCurve)CBly).InitEvaluatorCurve();
            else
                CBly.InitDataCurve();

            evaluated = true;

        }

        internal override void DisposeEvaluateData()
        {
        }

        public override void evaluatePoint(double u, double v, double[] point, double[] normale)
        {
            double a, b;
            // SIVp holds cos v and COVp holds sin v, so v = 0 lies along Axis[0] and v = π/2 along
            // Axis[1].
            double SIVp = Math.Cos(v);
            double COVp = Math.Sin(v);
            double dist;
            double[] uu, Z, V;
            int i, j;

            double[] vett = new double[3]; uu = vett;
            double[] vett1 = new double[3]; V = vett1;

            // point first receives the profile point at u and V its tangent; point is overwritten
            // below with the rotated point.
            CBly.evaluateCurvePoint(u, point, V);

            MELNOTORMath.Vec3Unitize(V);

            // dist is the profile radius and uu its foot on the axis; a and b are the tangent's
            // components along the axis and along the inward direction Z toward uu.
            dist = axisLine.distanceLineToPoint(point, uu);
            a = MELNOTORMath.Vec3Dot(Axis[2], V);
            Z = MELNOTORMath.Vec3Sub(uu, point);
            MELNOTORMath.Vec3Unitize(Z);

            b = MELNOTORMath.Vec3Dot(V, Z);

            // The point is turned to angle v around the axis, keeping the same foot and radius.
            for (i = 0; i < 3; i++)
                point[i] = uu[i] + dist * (Axis[0][i] * SIVp + Axis[1][i] * COVp);

            Z = MELNOTORMath.Vec3Sub(point, uu);
            MELNOTORMath.Vec3Unitize(Z);

            // With Z now the outward radial direction at v, b * Axis[2] + a * Z is perpendicular
            // to the turned tangent a * Axis[2] − b * Z.
            if (normale == null)
                return;
            // A profile point on the axis has no radial direction, so the axis direction is used
            // as the normal.
            if (dist < 0.00000001)
                Array.Copy(axisLine.dir, normale, 3);
            else
                for (j = 0; j < 3; j++)
                    normale[j] = b * Axis[2][j] + a * Z[j];

            // The normal is flipped unless foro is set.
            if (!foro)
                MELNOTORMath.Negate(normale, normale);

            return;
        }
        /// <summary>
        /// Returns the angle in [0, 2π) of the profile point at curve parameter 0.5 around the
        /// axis, measured from Axis[0] toward Axis[1]; the cosine is clamped before Math.Acos.
        /// </summary>
        internal double FirstPointAngle()
        {
            double[] point;
            double[] Z;
            double[] qq;
            double[] ver;

            double[] vett = new double[3]; point = vett;
            double[] vett1 = new double[3]; qq = vett1;
            double[] vett2 = new double[3]; Z = vett2;
            double[] vett3 = new double[3]; ver = vett3;
            double ang, v;

            this.InitData();

            for (v = 0.1; v < 1.0; v += 0.01)
            {

                CBly.evaluateCurvePoint(0.5, point, ver);
                if (axisLine.distanceLineToPoint(point, qq) != 0.0)
                    break;
            }

            MELNOTORMath.Vec3Sub(point, qq, Z);
            MELNOTORMath.Vec3Unitize(Z);

            ang = Math.Acos(Math.Max(Math.Min(MELNOTORMath.Vec3Dot(Z, Axis[0]), 1.0), -1.0));
            if (MELNOTORMath.Vec3Dot(Z, Axis[1]) < 0)
                ang = 2 * Math.PI - ang;
            return ang;
        }
        public override bool evaluateUV(double[] point, ref double u, ref double v, double [] normale)
        {
            double[] P1;//punto sulla curva
            double[] V;
            double[] VA;
            double[] VTemp2;
            double[] P2;//punto su axisLine

            double[] vett1 = new double[3]; P1 = vett1;
            double[] vett2 = new double[3]; V = vett2;
            double[] vett3 = new double[3]; VA = vett3;
            double[] vett4 = new double[3]; VTemp2 = vett4;
            double[] vett5 = new double[3]; P2 = vett5;

            // u and P2 come from the profile's evaluateTSect against the axis; V then receives the
            // foot of point on the axis.
            CBly.evaluateTSect(point, axisLine, out u, out P2, P1);

            axisLine.distanceLineToPoint(point, V);

            // If a subtraction throws, diagnostic values are printed and v stays 0, and the method
            // still returns true.
            try
            {
                MELNOTORMath.Vec3Sub(point, V, VA);
                MELNOTORMath.Vec3Sub(P2, V, VTemp2);
            }
            catch (Exception)
            {
                v = 0;
                Macro.test("DDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDD");
                if (CBly.type == (int)IDENTITY.CONIC)
                {
                    ConicCurve ff = (ConicCurve)CBly;
                    Macro.test(Axis[2]);
                    Macro.test(MELNOTORMath.Vec3Dot(Axis[2], ff.Axis[2]));
                    Macro.test(ff.Axis[0]);
                    Macro.test(ff.Axis[1]);
                    Macro.test(ff.Axis[2]);
                }
                return true;
            }
            // v is the angle of the radial vector from the foot to point. For example, a radial
            // direction equal to −Axis[0] gives acos(−1) = π, which is not mirrored because its
            // dot with Axis[1] is 0.
            MELNOTORMath.Vec3Unitize(VA);
            v = Math.Acos(Math.Max(Math.Min(MELNOTORMath.Vec3Dot(VA, Axis[0]), 1.0), -1.0));
            if (MELNOTORMath.Vec3Dot(VA, Axis[1]) < 0)
                v = 2 * Math.PI - v;
            // VA is only scratch output here; the call is made for the normal it writes into
            // normale.
            this.evaluatePoint(u, v, VA, normale);

            return true;
        }


        internal override void CompilaSingolarita()
        {
            Singularity = new List<double>[2] { new List<double>(), 
                                                    new List<double>() };
            double [] p;
            double[] V;
            double[] Vf = { 0.0, 1.0 };


            double[] vett = new double[3]; p = vett;
            double[] vett1 = new double[3]; V = vett1;

            // Conic profiles are checked at the ends of their angle range startA..endA; all other
            // profiles are checked at 0 and 1.
            if (CBly.type == (int)IDENTITY.CONIC)
            {
                Vf[0] = ((ConicCurve)CBly).startA;
                Vf[1] = ((ConicCurve)CBly).endA;
            }

            CBly.evaluateCurvePoint(Vf[0], p,null);
            // An end within 0.00001 of the axis collapses to a pole of the surface, so its u is
            // recorded and u stops being periodic.
            if (UtilityDistance.DistanceVertexToLine(p, axisLine.start, axisLine.end, V) < 0.00001)
            {
                Singularity[0].Add(Vf[0]); periodic[0] = false;
            }

            CBly.evaluateCurvePoint(Vf[1], p,null);
            if (UtilityDistance.DistanceVertexToLine(p, axisLine.start, axisLine.end, V) < 0.00001)
            {
                Singularity[0].Add(Vf[1]); periodic[0] = false;
            }
            return;
        }
        public override void EvaluatTextureCoords(double u1, double v1, double u2, double v2, out double dist, out double ang)
        {  //ANG IN [0, 2Pi] ANTIORARIO

            // v is divided by 2π so that a full turn counts as 1, like the u range. For example,
            // u1 = u2, v1 = 0, v2 = π gives the step (0, 0.5) and ang π/2.
            v1 = v1 / (2 * Math.PI);
            v2 = v2 / (2 * Math.PI);
            double[] uprimo = { 1.0, 0.0, 0.0 };
            double[] vprimo = { 0.0, 1.0, 0.0 };
            double[] UV = { u2 - u1, v2 - v1, 0.0 };

            dist = MELNOTORMath.Vec3Unitize(UV);

            if (dist == 0.0)
            {
                ang = 0.0;
                return;
            }
            ang = Math.Acos(MELNOTORMath.Vec3Dot(UV, uprimo));

            if (MELNOTORMath.Vec3Dot(UV, vprimo) < 0)
                ang = 2 * Math.PI - ang;

            return;
        }

        internal override void Scale(double scale)
        {
            for (int i = 0; i < 3; i++)
            {
                center[i] *= scale;
            }
            // axisLine is rebuilt from the scaled center only if it already exists; the profile
            // curve is scaled as well.
            if (axisLine != null)
            {
                axisLine = new LineCurve(center, Axis[2], 100);
                axisLine.InitDataCurve();
            }
            CBly.Scale(scale);
            return;
        }

        internal override void TransformFace(double[] Mat)
        {
            MELNOTORMath.TransformPoint(center, Mat, center);
            MELNOTORMath.TransformVector(Axis[2], Mat, Axis[2]);
            // The frame is rebuilt only if it already exists, and axisLine and the profile are
            // moved by the same matrix.
            if (Axis[0] != null)
                MELNOTORMath.AxisFromZ(Axis);
            if (axisLine != null)
            {
                axisLine.TransformCurve(Mat);
            }
            CBly.TransformCurve(Mat);
            return;
        }


        internal override void print()
        {

            Macro.test("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF");
            Macro.test("Type=" + type);
            Macro.test("Periodic=" + periodic[0] + "   " + periodic[1]);
            Macro.test("pointOnAxis=", center);
            Macro.test("Dir=", Axis[2]);
            CBly.print();
            return;
        }
        internal override Surf Clone()
        {
            return null;
        }
        public override void Dispose()
        {
       }

    }
    
}
