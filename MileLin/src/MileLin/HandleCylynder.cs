/*
 * Adds a resizable cylinder to the movable handle gizmo. Four extra pick points are drawn as
 * spheres after the base handles. Two sit on the axis at the caps and two on the rim, and they
 * take selection indices that continue after the base `points`. Dragging a cap point changes the
 * half-height `H` symmetrically, and dragging a rim point changes `Radius`. Both resizes shrink
 * `L` and rebuild the base handles through `UpdatePoints`. `EvaluatTextureCoordsH` maps a point
 * into the cylinder's local frame to get an around-the-axis fraction and a height ratio.
 */
using System;
using OpenTK.Graphics.OpenGL;

namespace MileLin
{
    public class HandleCylynder : HandlesMove
    {
        double[][] cylinderpoints;
        /// <summary>
        /// Only `Axis[0]` and `Axis[1]` are read; they are the zero-angle and quarter-turn
        /// directions for the wrap angle in `EvaluatTextureCoordsH`.
        /// </summary>
        double[][] Axis = new double[3][] { new double[3] { 1, 0, 0 }, 
                                            new double[3] { 0, 1, 0 }, 
                                            new double[3] { 0, 0, 1 }};
        internal double H;
        internal double Radius;
        public TextureBly ft;

        public HandleCylynder(RenderC R_, double[] Mat, double H_)
            : base(R_)
        {
            HandlesMat = Mat;
            // The cylinder is centred on the handle origin, spanning -H..H. For example H_ = 100
            // gives H = 50, Radius = 50 and L = 35.
            H = H_ / 2;
            Radius = H;
            zoomHandle = false;

            L = Radius * 0.7F;
            // The base constructor already built `points` from the default `L`, so they are
            // rebuilt here to match the smaller `L`.
            UpdatePoints();

            // Order matters to `MoveHandle`: 0 and 1 are the top and bottom axis points, 2 and 3
            // are the rim points at the top and bottom.
            cylinderpoints = new double[4][];
            cylinderpoints[0] = new double[3] { 0, 0, H };
            cylinderpoints[1] = new double[3] { 0, 0, -H };
            cylinderpoints[2] = new double[3] { Radius, 0, H };
            cylinderpoints[3] = new double[3] { Radius, 0, -H };
        }

        void RenderTexture()
        {
            GL.Color4(0.0F, 0.95, 0, 0.3);

            GL.PushMatrix();
            // Shifting down by H before drawing a length of 2H lines the drawn body up with the
            // cap points at ±H.
            GL.Translate(0, 0, -H);
            gluHelper.DrawCylinder(Radius, Radius, H * 2, 30, 10);
            GL.PopMatrix();
        }

        internal override void RenderMove()
        {
            // The base handles push and pop their own matrix, so the same `HandlesMat` and
            // `deltaMat` are applied again here to keep the cylinder attached to the gizmo.
            RenderHandles();

            GL.PushMatrix();
            if (HandlesMat != null)
                GL.MultMatrix(HandlesMat);

            GL.MultMatrix(deltaMat);

            for (int i = 0; i < cylinderpoints.Length; i++)
            {
                GL.PushMatrix();
                GL.Translate(cylinderpoints[i][0], cylinderpoints[i][1], cylinderpoints[i][2]);
                // The `points.Length` offset matches the one used in `CursorOverHandle`, so the
                // highlighted sphere is the picked one.
                if (selectedHandleComponent == i + points.Length)
                    GL.Color4(1, 0, 0, 1);
                else
                    GL.Color4(1, 1, 1, 1);

                gluHelper.DrawSphere(7 * R.zoom, 20);
                GL.PopMatrix();
            }
            RenderTexture();
            GL.PopMatrix();
        }

        #region moveHandle

        internal override double[] MoveHandle(int x, int y)
        {
            double[] MoveMat;

            // Base components return the matrix from `MoveHandleP`. Cylinder components only
            // resize and return null.
            if (selectedHandleComponent < 0)
                return null;

            if (selectedHandleComponent < points.Length)
            {
                MoveMat = MoveHandleP(x, y);

                if (ft != null)
                    ft.Update(true);

                return MoveMat;
            }
            else
            {
                // Screen coordinates are centred with y pointing up. For example, width 800 and x
                // = 500 give 100; height 600 and y = 100 give 200. `MoveHandleP` does this itself,
                // so it is not done before that call.
                x -= R.Width / 2;
                y = R.Height / 2 - y;

                int selectedcyl = selectedHandleComponent - points.Length;
                double delta;
                if (selectedcyl < 2)
                {
                    delta = TranslateHandleDot(cylinderpoints[selectedcyl], x, y, 2);
                    // The bottom point's delta is negated so that dragging either cap away from
                    // the centre grows the cylinder. For example, H = 50 and delta = 5 move the
                    // caps to ±55, giving H = 55.
                    if (selectedcyl == 1)
                        delta *= -1;

                    cylinderpoints[0][2] += delta;
                    cylinderpoints[1][2] -= delta;
                    cylinderpoints[2][2] += delta;
                    cylinderpoints[3][2] -= delta;
                    H = cylinderpoints[0][2];
                }
                else
                {
                    delta = TranslateHandleDot(cylinderpoints[selectedcyl], x, y, 0);
                    cylinderpoints[2][0] += delta;
                    cylinderpoints[3][0] += delta;
                    Radius = cylinderpoints[2][0];
                }


                // Keeps the base axes inside the cylinder. For example, Radius 40 and H 55 give L
                // = 32.
                L = Math.Min(Radius, H) * 0.8F;
                UpdatePoints();
            }
            if (ft != null) ft.Update(true);

            return null;
        }

        #endregion

        #region checkhandles

        internal override bool CursorOverHandle(int x, int y)
        {
            double minDist;
            CursorOverHandlePre(ref x, ref y, out double[] HandlesMat2, out minDist);

            // `||` short-circuits, so cylinder points are tested only when no base point lies
            // within the threshold. `minDist` is shared by reference across both sets.
            return CursorOverHandle(x, y, points, HandlesMat2, ref minDist, 0) ||
                CursorOverHandle(x, y, cylinderpoints, HandlesMat2, ref minDist, points.Length);
        }

        #endregion

        internal override void EvaluatTextureCoordsH(double[] punto, double[] xyz, out double dist, out double ang)
        {
            // Overwrites the caller's `xyz` with its local-frame coordinates.
            MELNOTORMath.TransformPoint(xyz, TotMatInv, xyz);

            double oldmax = 0, oldmin = 0;
            double nuovovalore;

            // Y is -1 at the bottom cap and 1 at the top cap.
            double Y = xyz[2] / H;
            xyz[2] = 0;

            MELNOTORMath.Vec3Unitize(xyz);


            // The clamp keeps `Acos` inside its domain despite rounding. The y-sign test extends
            // the angle to 0..2π, which is then scaled to 0..1. For example, local (0, r, H/2)
            // gives 0.25 and Y = 0.5.
            nuovovalore = (float)Math.Acos(Math.Max(Math.Min(MELNOTORMath.Vec3Dot(xyz, Axis[0]), 1), -1));
            if (MELNOTORMath.Vec3Dot(xyz, Axis[1]) < 0)
                nuovovalore = 2 * Math.PI - nuovovalore;

            nuovovalore = nuovovalore / (2 * Math.PI);
            double[] del = new double[3] { nuovovalore - oldmax, (Y) - oldmin, 0 };

            // `dist` is the value returned by `Vec3Unitize` for (fraction, Y). `ang` is the
            // direction of that vector from +x, in 0..2π, and is 0 when `dist` is 0.
            dist = MELNOTORMath.Vec3Unitize(del);

            if (dist == 0)
                ang = 0;
            else
            {
                ang = Math.Acos(MELNOTORMath.Vec3Dot(del, new double[] { 1, 0, 0 }));
                if (MELNOTORMath.Vec3Dot(del, new double[] { 0, 1, 0 }) < 0)
                    ang = 2 * Math.PI - ang;
            }
        }
    }
}
