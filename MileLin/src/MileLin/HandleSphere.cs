using System;
using OpenTK.Graphics.OpenGL;

namespace MileLin
{
    /// <summary>
    /// Sphere used to place a spherical texture projection: the gizmo moves and turns it, the
    /// marker on +X changes its radius.
    /// </summary>
    public class HandleSphere : HandlesMove
    {
        internal double Radius;
        public TextureBly ft;

        public HandleSphere(RenderC R_, double[] Mat, double Radius_)
            : base(R_)
        {
            HandlesMat = Mat;
            Radius = Radius_;
            // Model size, like the cylinder, so the gizmo lines up with the sphere.
            zoomHandle = false;
            L = Radius * 0.7F;
            UpdatePoints();
        }

        double[][] RadiusPoints { get { return new double[1][] { new double[3] { Radius, 0, 0 } }; } }

        internal override void RenderMove()
        {
            RenderHandles();

            GL.PushMatrix();
            if (HandlesMat != null)
                GL.MultMatrix(HandlesMat);
            GL.MultMatrix(deltaMat);

            GL.PushMatrix();
            GL.Translate(Radius, 0, 0);
            // The radius marker is picked with index points.Length, as in CursorOverHandle.
            if (selectedHandleComponent == points.Length)
                GL.Color4(1, 0, 0, 1);
            else
                GL.Color4(1, 1, 1, 1);
            gluHelper.DrawSphere(7 * R.zoom, 20);
            GL.PopMatrix();

            GL.Color4(0.0F, 0.95, 0, 0.3);
            gluHelper.DrawSphere(Radius, 30);
            GL.PopMatrix();
        }

        internal override double[] MoveHandle(int x, int y)
        {
            if (selectedHandleComponent < 0)
                return null;

            double[] MoveMat = null;
            if (selectedHandleComponent < points.Length)
                MoveMat = MoveHandleP(x, y);
            else
            {
                x -= R.Width / 2;
                y = R.Height / 2 - y;
                Radius = Math.Max(1e-3, Radius + TranslateHandleDot(RadiusPoints[0], x, y, 0));
                L = Radius * 0.8F;
                UpdatePoints();
            }
            if (ft != null) ft.Update(true);
            return MoveMat;
        }

        internal override bool CursorOverHandle(int x, int y)
        {
            double minDist;
            CursorOverHandlePre(ref x, ref y, out double[] HandlesMat2, out minDist);

            return CursorOverHandle(x, y, points, HandlesMat2, ref minDist, 0) ||
                CursorOverHandle(x, y, RadiusPoints, HandlesMat2, ref minDist, points.Length);
        }

        /// <summary>
        /// Longitude (0..1 from +X around Z) and latitude (0 at +Z, 1 at -Z) of the point on the
        /// sphere, given as length and angle of that (u, v) pair, like the cylinder does.
        /// </summary>
        internal override void EvaluatTextureCoordsH(double[] punto, double[] xyz, out double dist, out double ang)
        {
            MELNOTORMath.TransformPoint(xyz, TotMatInv, xyz);
            MELNOTORMath.Vec3Unitize(xyz);

            double u = Math.Atan2(xyz[1], xyz[0]);
            if (u < 0) u += 2 * Math.PI;
            u /= 2 * Math.PI;
            double v = Math.Acos(Math.Max(Math.Min(xyz[2], 1), -1)) / Math.PI;

            double[] del = new double[3] { u, v, 0 };
            dist = MELNOTORMath.Vec3Unitize(del);
            if (dist == 0)
                ang = 0;
            else
            {
                ang = Math.Acos(Math.Max(Math.Min(del[0], 1), -1));
                if (del[1] < 0)
                    ang = 2 * Math.PI - ang;
            }
        }
    }
}
