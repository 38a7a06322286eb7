/*
 * A sphere of radius R about center, parameterized by longitude u and latitude v in radians, with
 * v = ±π/2 at the poles. The first constructor builds Matrix and InvMatrix from center and a frame
 * whose z is Axis[2]; the second leaves both null and works in world axes. evaluatePoint turns
 * local directions to world through Matrix. evaluateUV reads (u, v) back using InvMatrix or,
 * without a frame, the offset from center. Scale and TransformFace keep the matrices in step with
 * center and the axes.
 */
using System;
using System.Collections.Generic;

namespace MileLin
{
    public class SphereSurface : Surf
    {
        public double[] center;
        public double R ;
        public double[][] Axis;
        public double[] Matrix;
        public double[] InvMatrix;
        public SphereSurface(double R_, double[] center_,
                        double[] ZAxis_, double[] XAxis_,
                        bool foro_):base((int)IDENTITY.SPHERE)
        {
            R = R_;
            center = (double[])center_.Clone();
            Axis = new double[3][];
            Axis[2] = (double[])ZAxis_.Clone();
            Axis[0] = (double[])XAxis_.Clone();
            // Axis[1] is Axis[2] × Axis[0], which completes the frame.
            Axis[1] = MELNOTORMath.Vec3Cross(Axis[2], Axis[0]);

            this.Matrix = new double[16];
            this.InvMatrix = new double[16];

            MELNOTORMath.ObjectMatrix(center, Axis, Matrix);
            MELNOTORMath.invertMatrix(Matrix, InvMatrix);
            foro = foro_;
            return;
        }
        public SphereSurface(double R_, double[] center_,bool foro_):base((int)IDENTITY.SPHERE)
        {
            R = R_;
            center = (double[])center_.Clone();
            foro = foro_;
            return;
        }

        public override void InitData()
        {
        }

        public override void InitEvaluator()
        { 
            evaluated = true;
        }

        internal override void DisposeEvaluateData()
        {
        }
        public override void evaluatePoint(double u, double v, double[] point, double[] normale)
        {
            // normale must not be null: it first holds the unit direction (cos u cos v, sin u cos
            // v, sin v) in the local frame and then becomes the normal. For example, u = 0, v = 0
            // gives (1, 0, 0), so the point lies R along it from center.
            double c = Math.Cos(v);
            normale[0] = Math.Cos(u) * c;
            normale[1] = Math.Sin(u) * c;
            normale[2] = Math.Sin(v);
            if (Matrix != null)
                MELNOTORMath.TransformVector(normale, Matrix, normale);
            for (int i = 0; i < 3; i++)
                point[i] = center[i]+R*normale[i];

            // The outward direction is flipped when foro is set.
            if(foro)
                MELNOTORMath.Negate(normale, normale);
            return;
        }
        public override bool evaluateUV(double[] point, ref double u, ref double v, double [] norm)
        {
            double[] p;
            double[] V= new double[3]; p = V;


            if (InvMatrix != null)
                MELNOTORMath.TransformPoint(point, InvMatrix, p);
            else
                MELNOTORMath.Vec3Sub(point, center, p);
            if (norm != null)
            {
                // The normal is the local offset divided by R, negated when foro is set, then
                // turned to world axes when a frame exists.
                if (foro)
                    MELNOTORMath.Vec3Scale(p, 1 / -R, norm);
                else
                    MELNOTORMath.Vec3Scale(p, 1 / R, norm);
                if (Matrix != null)
                    MELNOTORMath.TransformVector(norm, Matrix, norm);
            }
            // Within 0.1 % of the radius from a pole, v snaps to ±π/2 and u is fixed at π, since
            // longitude has no meaning there.
            if (Math.Abs(p[2]) >= R*0.999)
            {
                if (p[2] < 0)
                    v = -Math.PI / 2;
                else
                    v = +Math.PI / 2;
                u = +Math.PI;
                return true;
            }
            v = Math.Asin(p[2] / R);
            // When p[0] == 0 the division is avoided: u is π/2 for p[1] > 0 and 3π/2 otherwise.
            if (p[0] == 0)
            {
                if (p[1] > 0)
                    u = +Math.PI / 2;
                else
                    u = -Math.PI / 2 + 2 * Math.PI;
                return true;
            }
            // Math.Atan returns values in (−π/2, π/2); adding π when p[0] < 0 and 2π to negatives
            // puts u in [0, 2π). For example, p = (−1, −1, 0) gives π/4 + π = 5π/4.
            u = Math.Atan(p[1] / p[0]);
            if (p[0] < 0)
                u = Math.PI + u;

            if (u < 0)
                u += 2 * Math.PI;

            return true;

        }
        /// <summary>
        /// The file keeps centre and radius only, so a sphere with its own frame maps the (u,v) of
        /// the face vertices without it, as the sphere read back evaluates them; the frame is dropped.
        /// </summary>
        internal void FixUVPoints(int start_vertexx3, int num_vertex, float[] vertici, float[] normali, float[] verticiuv)
        {
            if (Matrix == null || verticiuv == null)
                return;
            // With both matrices null, evaluateUV uses the offset from center from now on,
            // including in every later call on this object.
            Matrix = InvMatrix = null;
            double u = 0, v = 0;
            double[] p = new double[3];
            for (int i = 0; i < num_vertex; i++)
            {
                // Positions are read starting at start_vertexx3, while uv pairs are written
                // starting at index 0. For example, start_vertexx3 = 6 and i = 1 read
                // vertici[9..11] and write verticiuv[2] and verticiuv[3].
                for (int k = 0; k < 3; k++)
                    p[k] = vertici[start_vertexx3 + i * 3 + k];
                evaluateUV(p, ref u, ref v, null);
                verticiuv[i * 2] = (float)u;
                verticiuv[i * 2 + 1] = (float)v;
            }
        }

        internal override void CompilaSingolarita()
        {
            Singularity = new List<double>[2] { new List<double>(), 
                                                new  List<double>() };
            // The two poles, v = ±π/2 rounded to three decimals (±1.571), are the singular values
            // of v.
            Singularity[1].Add(Math.Round(-Math.PI / 2, 3));
            Singularity[1].Add(Math.Round(Math.PI / 2, 3));
        }
        public override void EvaluatTextureCoords(double u1, double v1, double u2, double v2, out double dist, out double ang)
        {
            // No texture step is computed for a sphere; both outputs are 0.
            dist = 0;
            ang = 0;
            return ;
        }

        internal override void Scale(double scale)
        {
            R *= scale;
            for (int i = 0; i < 3; i++)
            {
                center[i] *= scale;
            }
            // The frame matrices are rebuilt from the scaled center only when the sphere has a
            // frame.
            if (Matrix != null)
            {
                MELNOTORMath.ObjectMatrix(center, Axis, Matrix);
                MELNOTORMath.invertMatrix(Matrix, this.InvMatrix);
            }
            return;
        }

        internal override void TransformFace(double[] Mat)
        {
            MELNOTORMath.TransformPoint(center, Mat, center);

            if (Axis != null)
                for (int i = 0; i < 3; i++)
                    if (Axis[i] != null)
                        MELNOTORMath.TransformVector(Axis[i], Mat, Axis[i]);
            if (Matrix != null)
            {
                // Mat is applied on top of the existing frame matrix and the inverse is
                // recomputed; without a frame, only center and any axes present are moved.
                Matrix = MELNOTORMath.MultMat(Mat, Matrix);
                MELNOTORMath.invertMatrix(Matrix, InvMatrix);
            }
            return;
        }
        internal override void print()
        {
            return;
        }
        internal override Surf Clone()
        {
            return null;
        }
        public override void Dispose()
        {
            center = null;
        }
    }
  
}
