/*
 * Models a surface swept by moving the curve CBly along extrudeDir, where the point at (u, v) is
 * the curve point at u plus v·extrudeDir. For curves of type 9, treated as NurbsCurve, the point
 * is also pushed along the normal by offset. The normal is the unitized cross product of the curve
 * tangent with extrudeDir, flipped when foro is set. evaluateUV takes a first guess from
 * CBly.evaluateT and, for type 9, refines it with the iterative search in evaluateUV4.
 * InitEvaluator must run first so InitData can copy the curve's u periodicity and type 9 curves
 * get their evaluator; evaluateUV does this lazily.
 */
using System;

namespace MileLin
{
    public class ExtrudeSurface : Surf
    {
        public double[] extrudeDir = new double[3];
        public MELNOTORCurve CBly;
        public double offset;

        public ExtrudeSurface(
            double[] extrudeDir_,
            MELNOTORCurve CBly_,
            bool foro_ )
            : base(20)
        {
            foro = foro_;
            extrudeDir = (double[])extrudeDir_.Clone();

            CBly = CBly_;
            // Only type 9 curves give a non-zero offset. It is negated for foro so the shift
            // follows the flipped normal; otherwise offset stays 0.
            if (CBly.type == 9)
            {
                if (foro)
                {
                    offset = -((NurbsCurve)(object)CBly).offset;
                }
                else
                {
                    offset = ((NurbsCurve)(object)CBly).offset;
                }
            }
            
        }

        public override void InitData()
        {
            CBly.InitDataCurve();
            // Periodicity is taken only for u, from the curve; the v direction is left as is.
            periodic[0] = CBly.periodicCurve;
            fullyperiodic[0] = CBly.fullyperiodicCurve;

            if (periodic[0])
            {
                period = new [] { CBly.period };
            }
        }

        public override void InitEvaluator()
        {
            InitData();
            if (CBly.type == 9)
            {
                ((NurbsCurve)(object)CBly).InitEvaluatorCurve();
            }

            evaluated = true;
        }

        internal override void DisposeEvaluateData()
        { }

        public override void evaluatePoint(double u, double v, double[] point, double[] normale)
        {
            // Scratch tangent, because the curve evaluation writes one even when the caller only
            // wants point and normal.
            double[] tangente=new double[3];
            evaluatePoint(  u,  v, point, tangente,normale);
        }

        public void evaluatePoint(double u, double v, double[] point, double[] tangente, double[] normale)
        {
            int i;

            CBly.evaluateCurvePoint(u, point, tangente);
            
            for (i = 0; i < 3; i++)
            {
                point[i] += extrudeDir[i] * v;
            }

            // Offsetting needs the normal, so a local buffer is made when the caller passed none.
            if (offset != 0 && normale == null)
            {
                normale = new double[3];
            }
            if (normale != null)
            {
                MELNOTORMath.Vec3Cross(tangente, extrudeDir, normale);
                if (foro)
                {
                    MELNOTORMath.Negate(normale, normale);
                }

                MELNOTORMath.Vec3Unitize(normale);
            }
            if (offset != 0)
            {
                // The normal is unitized before this, so the point moves along the unit normal
                // scaled by offset.
                MELNOTORMath.Vec3SubScaled(point, -offset, normale, point);
            }
        }

        public override bool evaluateUV(
             double[] point,
             ref double u, ref double v, double[] normale)
        {
            if (!evaluated)
            {
                InitEvaluator();
            }

            double[] tangente=null;

			double Dist;
            double[] pointTemp = new double[3];
            double[] pointTemp_=pointTemp;
            double[] normTemp=new double[3];
            double[] normTemp_=normTemp;

            if(normale!=null)
            {
                tangente = new double[3];
            }

            // u comes from the curve point that evaluateT finds for point along extrudeDir, and v
            // from the leftover displacement projected on extrudeDir.
            u=CBly.evaluateT(point,extrudeDir,pointTemp_,tangente);

			MELNOTORMath.Vec3Sub(point,pointTemp_,normTemp_);
			v=MELNOTORMath.Vec3Dot(normTemp_,extrudeDir);

            if (normale != null)
            {
                MELNOTORMath.Vec3Cross(tangente, extrudeDir, normale);
                MELNOTORMath.Vec3Unitize(normale);

                if (foro)
                {
                    MELNOTORMath.Negate(normale, normale);
                }
            }

            if (CBly.type == 9)
            {
                Dist = double.MaxValue;
                // With an offset, projecting onto the curve alone need not give the surface point,
                // so evaluateUV4 starts from these values and its best pair replaces u and v.
                evaluateUV4(point, u, v, out Dist, out u, out v,normale);
            }

            return true;
        }

        public void FixUV(double u, double v, out double up, out double vp)
        {           
            if (periodic[0])
            {
                // Periodic u lives in [0, 1]: values beyond ±2 snap to an end, then one wrap is
                // applied. Examples: 1.3 → 0.3, −0.2 → 0.8, 2.5 → 1.0.
                if (u > 2.0)
                {
                    u = 1.0;
                }
                else if (u < -2.0)
                {
                    u = 0;
                }

                if (u > 1.0)
                {
                    u = 0.0 + (u - 1.0);
                }

                if (u < 0.0)
                {
                    u = 1.0 + u;
                }

                up = u;
            }
            else
            {
                // A non-periodic u is clamped to [0, 1]; v is passed through unchanged.
                up = Math.Max(Math.Min(u, 1.0), 0.0);
            }

            vp = v;
        }

        public bool evaluateUV4(double[] point, double u, double v, out double MinDist, out double bestu, out double bestv,double []n)
        {
            double[] vectToCurvePoint;
            vectToCurvePoint = new double[3];
            double[] np;
            np = new double[3];

            MinDist = double.MaxValue;
            bestu = 0;
            bestv = 0;

            int numIterazioni = 0;

			double[] tg1; tg1 = new double[3];
            double old_u = u;
            double old_v = v;
            double Dist_;

			// The loop condition compares against the starting u and v, so unless a step lands
			// back on them it ends only at the tolerance or the iteration cap.
			do
			{
				evaluatePoint(u,v,np,tg1,n);
				MELNOTORMath.Vec3Sub(point,np,vectToCurvePoint);
                // Only improvements update the best pair, so the result is the closest point
                // evaluated, not the last one.
                if (MinDist > MELNOTORMath.Vec3ModNoSqtr(vectToCurvePoint))
                {
                    bestu = u;
                    bestv = v;
                    MinDist = MELNOTORMath.Vec3ModNoSqtr(vectToCurvePoint);
                    
                    if (MinDist < 0.00001)
                    {
                       return true;
                    }
                }

                // The post-increment allows at most 51 evaluations before returning false, with
                // the best values found so far still in the outputs.
                if (numIterazioni++ >= 50)
                {
                    return false;
                }

                Dist_ = MELNOTORMath.Vec3ModNoSqtr(tg1);
                Dist_ *= 1.05;

                // Damped step: the residual projected on the tangent, divided by Vec3ModNoSqtr of
                // the tangent enlarged by 5%, moves u; the residual along extrudeDir moves v.
                u += MELNOTORMath.Vec3Dot(vectToCurvePoint,tg1) / Dist_;
				v += MELNOTORMath.Vec3Dot(vectToCurvePoint,extrudeDir);

                FixUV(u,v,out u,out v);
				
			} while (old_u != u || old_v != v);
            
            return false;
        }

        internal override  void CompilaSingolarita()
        {}

        public override void EvaluatTextureCoords(double u1, double v1, 
            double u2, double v2, 
            out double dist, out double ang)
        {
            // Only u2 and v2 are used: the curve length up to u2 and v2 form a 2D displacement,
            // dist is Vec3Unitize's return value, and ang is its direction from the first axis in
            // [0, 2π). Example: length 3 and v2 = 4 give ang = acos(0.6) ≈ 0.927; v2 = −4 gives ≈
            // 5.356.
            double lun = CBly.LengthP(u2);
            double[] V0 = new[] { 1d, 0, 0 };
            double[] V1 = new[] { 0, 1d, 0 };
            double[] Disp = new[] { lun, v2, 0 };
            dist = MELNOTORMath.Vec3Unitize(Disp);
            if (dist == 0)
            {
                ang = 0;
            }
            else
            {
                ang = Math.Acos(MELNOTORMath.Vec3Dot(Disp, V0));

                if (MELNOTORMath.Vec3Dot(Disp, V1) < 0)
                {
                    ang = 2 * Math.PI - ang;
                }
            }
        }
		
        internal override void Scale(double scale)
        {
            // extrudeDir is a direction, so only the offset and the curve are scaled.
            offset *= scale;
            CBly.Scale(scale);
        }

        internal override void TransformFace(double[] Mat)
        {
            MELNOTORMath.TransformVector(extrudeDir,Mat,extrudeDir);
            CBly.TransformCurve(Mat);
        }
		
        internal override void print()
		{
			Macro.g_f_f("FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF");
			Macro.g_f_f("Type=" + type);
            Macro.g_f_f("extrudeDir=",extrudeDir);
			Macro.g_f_f("Periodic=" + periodic[0] + "   " + periodic[1]);

			CBly.print();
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
