using System;
using OpenTK.Graphics.OpenGL;

namespace MileLin
{
    /// <summary>
    /// Immediate-mode drawing of the simple solids and lines used by handles, markers and boxes.
    /// Everything is drawn around the current model-view origin.
    /// </summary>
    public static class gluHelper
    {
        /// <summary>
        /// Sphere of radius r; prec is the number of slices (and half of it the stacks).
        /// </summary>
        public static void DrawSphere(double r, int prec)
        {
            if (r < 0) r = -r;
            if (r == 0 || prec < 3) return;
            int stacks = Math.Max(2, prec / 2);
            for (int i = 0; i < stacks; i++)
            {
                double t1 = Math.PI * i / stacks - Math.PI / 2, t2 = Math.PI * (i + 1) / stacks - Math.PI / 2;
                GL.Begin(BeginMode.QuadStrip);
                for (int j = 0; j <= prec; j++)
                {
                    double p = 2 * Math.PI * (j % prec) / prec;
                    foreach (double t in new double[] { t2, t1 })
                    {
                        double x = Math.Cos(t) * Math.Cos(p), y = Math.Cos(t) * Math.Sin(p), z = Math.Sin(t);
                        GL.Normal3(x, y, z);
                        GL.Vertex3(r * x, r * y, r * z);
                    }
                }
                GL.End();
            }
        }

        /// <summary>
        /// Cylinder (or cone, when the radii differ) along +Z from 0 to height.
        /// </summary>
        public static void DrawCylinder(double baseRadius, double topRadius, double height, int slices, int stacks)
        {
            if (slices < 3 || stacks < 1) return;
            double nz = height != 0 ? (baseRadius - topRadius) / height : 0;
            for (int i = 0; i < stacks; i++)
            {
                double z1 = height * i / stacks, z2 = height * (i + 1) / stacks;
                double r1 = baseRadius + (topRadius - baseRadius) * i / stacks, r2 = baseRadius + (topRadius - baseRadius) * (i + 1) / stacks;
                GL.Begin(BeginMode.QuadStrip);
                for (int j = 0; j <= slices; j++)
                {
                    double a = 2 * Math.PI * (j % slices) / slices, c = Math.Cos(a), s = Math.Sin(a);
                    GL.Normal3(c, s, nz);
                    GL.Vertex3(r1 * c, r1 * s, z1);
                    GL.Vertex3(r2 * c, r2 * s, z2);
                }
                GL.End();
            }
        }

        public static void DrawLine(double[] p1, double[] p2)
        {
            GL.Begin(BeginMode.Lines);
            GL.Vertex3(p1[0], p1[1], p1[2]);
            GL.Vertex3(p2[0], p2[1], p2[2]);
            GL.End();
        }

        /// <summary>
        /// Arc of radius r in the XY plane from angle a0 to a1 (radians).
        /// </summary>
        public static void DrawArc(double a0, double a1, double r)
        {
            int n = Math.Max(2, (int)(Math.Abs(a1 - a0) / (Math.PI / 36)) + 1);
            GL.Begin(BeginMode.LineStrip);
            for (int i = 0; i <= n; i++)
            {
                double a = a0 + (a1 - a0) * i / n;
                GL.Vertex3(r * Math.Cos(a), r * Math.Sin(a), 0);
            }
            GL.End();
        }

        /// <summary>
        /// Wire box from a (min x,y,z, max x,y,z) array.
        /// </summary>
        public static void DrawBox(double[] box)
        {
            if (box == null) return;
            double[] x = { box[0], box[3] }, y = { box[1], box[4] }, z = { box[2], box[5] };
            GL.Disable(EnableCap.Lighting);
            GL.Begin(BeginMode.Lines);
            for (int i = 0; i < 2; i++)
                for (int j = 0; j < 2; j++)
                {
                    GL.Vertex3(x[0], y[i], z[j]); GL.Vertex3(x[1], y[i], z[j]);
                    GL.Vertex3(x[i], y[0], z[j]); GL.Vertex3(x[i], y[1], z[j]);
                    GL.Vertex3(x[i], y[j], z[0]); GL.Vertex3(x[i], y[j], z[1]);
                }
            GL.End();
            GL.Enable(EnableCap.Lighting);
        }
    }

    /// <summary>
    /// Axis arrows of the axis and angle tools (AxisSelection, Angle).
    /// </summary>
    public static class UtilityRender
    {
        /// <summary>
        /// Arrow of length len from Point along the unit vector Axis in colour col: an unlit line
        /// and, on its last fifth, a lit cone, as the handle arrows are drawn. Lighting is left on.
        /// </summary>
        public static void RenderAxis(double[] Axis, double[] Point, double len, double[] col)
        {
            double[][] V = new double[3][];
            V[2] = Axis;
            MELNOTORMath.AxisFromZ(V);
            GL.PushMatrix();
            // Axis becomes the local Z, Point the origin.
            GL.MultMatrix(MELNOTORMath.MatrixFromPointAndDir(Point, V[2], V[0]));
            GL.Disable(EnableCap.Lighting);
            GL.Color4(col[0], col[1], col[2], col[3]);
            gluHelper.DrawLine(new double[3], new double[] { 0, 0, len });
            GL.Enable(EnableCap.Lighting);
            GL.Translate(0, 0, len * 0.8);
            gluHelper.DrawCylinder(len * 0.05, 0, len * 0.2, 10, 1);
            GL.PopMatrix();
        }
    }
}
