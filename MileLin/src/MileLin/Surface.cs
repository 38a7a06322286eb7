/*
 * Base type for surfaces that map parameters (u, v) to points and normals, and points back to (u,
 * v). The constructor gives each surface the next ID and, for certain type codes, marks parameter
 * directions as periodic and sets their periods. Subclasses supply evaluation, setup (InitData,
 * InitEvaluator), transforms and disposal. OffsetSurface wraps another surface, delegates almost
 * every call to it and moves evaluated points along the base normal by Delta.
 */
using System;
using System.Collections.Generic;

namespace MileLin
{
    public abstract class Surf
    {
        public static int IDC = 0;
        /// <summary>
        /// Type codes taken from the IDENTITY enum, so they can be compared against type.
        /// </summary>
        public const int CYLINDER = (int)IDENTITY.CYLINDER, CONE = (int)IDENTITY.CONE, SPHERE = (int)IDENTITY.SPHERE, TORUS = (int)IDENTITY.TORUS,
            EXTRUDE = (int)IDENTITY.EXTRUDE, REVOLVE = (int)IDENTITY.REVOLVED, PLANE = (int)IDENTITY.PLANE, NURBS = (int)IDENTITY.NURBS;
        
        public int ID;
        public int type;
        public bool foro;
        /// <summary>
        /// Indexed by parameter direction: 0 for u, 1 for v; period[d] is only meaningful where
        /// periodic[d] is true.
        /// </summary>
        public bool[] periodic = new bool[2];
        public bool[] fullyperiodic = new bool[2];
        internal double[] limits = null;
        public double[] period = null;
        /// <summary>
        /// Per-direction lists of parameter values; LoopBly.CheckFullPeriodicity looks up segment
        /// ends rounded to 3 decimals in these lists.
        /// </summary>
        internal System.Collections.Generic.List<double>[] Singularity = null;
        internal bool singPoint=false;
        internal bool singPoint2 = false;
        internal bool evaluated = false;
        internal bool initialized = false;
        public abstract void evaluatePoint(double u, double v, double[] point, double[] normale);

        public abstract bool evaluateUV(double[] point, ref double u, ref double v, double[] norm);


        internal abstract void print();
        internal abstract void Scale(double scale);
        public Surf(int type_)
        {
            ID = IDC++;
            type = type_;
            // These codes make u periodic with period 2π; period has length 1, so only period[0]
            // exists. Other unlisted codes leave period null and both directions non-periodic.
            if (type == 16 || type == 17 ||type == 18)
            {//quadratiche
                periodic[0] = fullyperiodic[0] = true;
                period = new double[1] { Math.PI * 2 };
            }
            else if (type == 21)
            {//esponenziali
                periodic[1] = fullyperiodic[1] = true;
                // Only v is periodic here; period[0] is 0 just to fill the slot so period[1] can
                // hold 2π.
                period = new double[2] { 0, Math.PI * 2 };
            }
            else if(type==19)
            {//torus
                periodic[0] = fullyperiodic[0] = true;
                periodic[1] = fullyperiodic[1] = true;
                period = new double[2] { Math.PI * 2, Math.PI * 2 };
            }

        }

        public abstract void InitData();
        public abstract void InitEvaluator();
        internal abstract void DisposeEvaluateData();
        public abstract void Dispose();

        public abstract void EvaluatTextureCoords(double u1, double v1, double u2, double v2, out double dist, out double ang);
        internal abstract void TransformFace(double[] Mat);
        internal abstract void CompilaSingolarita();
        internal abstract Surf Clone();
    }
    public class OffsetSurface : Surf
    {
        internal Surf BaseSurf;
        internal double Delta;
        public OffsetSurface(Surf BaseSurf_, double Delta_)
            : base(BaseSurf_.type)
        {
            BaseSurf = BaseSurf_;
            Delta = Delta_;
        }
        public override void InitData()
        {
            BaseSurf.InitData();
        }
        public override void InitEvaluator()
        {
            BaseSurf.InitEvaluator();
            // The base surface's own flag lives on BaseSurf, so this wrapper marks itself
            // separately.
            evaluated = true;
        }
        internal override void DisposeEvaluateData()
        {
            BaseSurf.DisposeEvaluateData();
        }
        public override void evaluatePoint(double u, double v, double[] point, double[] normale)
        {
            // The offset needs the base normal even when the caller does not want it, so a scratch
            // array is made.
            if (normale == null) normale = new double[3];
            BaseSurf.evaluatePoint(u, v, point, normale);
            // Shifts the base point along the base normal by a distance set by Delta, writing the
            // result into point.
            MELNOTORMath.Vec3SubScaled(point, -Delta, normale, point);
        }
        public override bool evaluateUV(double[] point, ref double u, ref double v, double[] normale)
        {
            return true;
        }
        public override void EvaluatTextureCoords(double u1, double v1, double u2, double v2, out double dist, out double ang)
        {
            BaseSurf.EvaluatTextureCoords(u1, v1, u2, v2, out dist, out ang);
        }
        internal override void CompilaSingolarita()
        {

        }
        internal override void Scale(double scale)
        {
            // The offset distance is scaled together with the base surface so the offset stays
            // proportional.
            Delta *= scale;
            BaseSurf.Scale(scale);
        }
        internal override void TransformFace(double[] Mat)
        {
            BaseSurf.TransformFace(Mat);
        }
        internal override void print()
        {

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
