/*
 * Provides an editable rectangular plane handle in OpenGL: corners and edge midpoints of a quad
 * are kept in planepoints, drawn as spheres under a textured quad, and dragged with the mouse.
 * CursorOverHandle picks either an inherited handle point or a plane point, offsetting plane
 * indices by points.Length. MoveHandle then moves that geometry, UpdatePoints2 re-derives the
 * midpoints and quad data, and the texture and AM callback are notified. When Render9 is false
 * only a MinX..MaxY outline is drawn and plane points cannot be picked.
 */
using System;

namespace MileLin
{
    public class HandlePlane : HandlesMove
    {

        /// <summary>
        /// Quad built from the four corners in planepoints; UpdatePoints2 re-runs its InitData
        /// after plane points move.
        /// </summary>
        internal MELNOTORQuad2D Q;
        /// <summary>
        /// Chooses between the nine-handle textured plane and a plain outline; when false, plane
        /// points are neither drawn nor hit-tested and midpoints are not recomputed.
        /// </summary>
        internal bool Render9 = true;
        /// <summary>
        /// Indices 0-3 are corners counter-clockwise from (-x,-y); 4-7 are midpoints of the bottom,
        /// right, top and left edges, each lying between corner i-4 and the next corner.
        /// </summary>
        private double[][] planepoints;

        /// <summary>
        /// Optional texture for the quad; when null the renderer's background texture is bound
        /// instead, and it is updated after each move.
        /// </summary>
        public TextureBly ft;

        /// <summary>
        /// Local bounds used only for the outline drawn when Render9 is false.
        /// </summary>
        public double MinX = -100, MaxX = 100, MinY = -100, MaxY = 100;

        internal delegate void AfterMove(bool translate, bool rotate);

        /// <summary>
        /// Optional callback after each drag: inherited handles pass (component != 5, false), plane
        /// points pass (true, true).
        /// </summary>
        internal AfterMove AM = null;

        public HandlePlane(RenderC R_, double[] Mat, double sizex, double sizey, bool showFly)
            : base(R_, showFly)
        {
            HandlesMat = Mat;
            // Halves the sizes so the plane is centred on the origin; e.g. 200 x 100 gives corners
            // at (+-100, +-50) and L = 0.8 * 50 = 40.
            sizex /= 2; sizey /= 2;

            zoomHandle = false;
            L = 0.8f * Math.Min(sizex, sizey);

            UpdatePoints();

            planepoints = new double[8][] {
                new double[]{-sizex,-sizey,0},
                new double[]{sizex,-sizey,0},
                new double[]{sizex,sizey,0},
                new double[]{-sizex,sizey,0},
                new double[]{0,-sizey,0},
                new double[]{sizex,0,0},
                new double[]{0,sizey,0},
                new double[]{-sizex,0,0}};

            Q = new MELNOTORQuad2D();
            Q.p1 = planepoints[0];
            Q.p2 = planepoints[1];
            Q.p3 = planepoints[2];
            Q.p4 = planepoints[3];
            Q.InitData();

        }


        public void Dispose()
        {


        }

        /// <summary>
        /// Draws the plane as a translucent quad mapping texture coordinates (0,0)..(1,1) onto
        /// corners 0-3, with lighting off only for this draw; the flip flags rotate 180 degrees
        /// about Y or X.
        /// </summary>
        private void RenderTexture()
        {
            if (ft != null)
            {
                OpenTK.Graphics.OpenGL.GL.BindTexture(OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, ft.bmp.address);
                if (ft.flipU)
                {
                    OpenTK.Graphics.OpenGL.GL.Rotate(180, 0, 1, 0);
                }
                if (ft.flipV)
                {
                    OpenTK.Graphics.OpenGL.GL.Rotate(180, 1, 0, 0);
                }
            }
            else
            {
                OpenTK.Graphics.OpenGL.GL.BindTexture(OpenTK.Graphics.OpenGL.TextureTarget.Texture2D, R.backGround.bmp.address);
            }
            OpenTK.Graphics.OpenGL.GL.PushMatrix();            
            OpenTK.Graphics.OpenGL.GL.Disable(OpenTK.Graphics.OpenGL.EnableCap.Lighting);
            OpenTK.Graphics.OpenGL.GL.Enable(OpenTK.Graphics.OpenGL.EnableCap.Texture2D);
            OpenTK.Graphics.OpenGL.GL.Begin(OpenTK.Graphics.OpenGL.BeginMode.Quads);
            OpenTK.Graphics.OpenGL.GL.Normal3(0, 0, 1);
            OpenTK.Graphics.OpenGL.GL.Color4(0.95, 0.95, 0.95, 0.6);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(0, 0);
            OpenTK.Graphics.OpenGL.GL.Vertex3(planepoints[0][0], planepoints[0][1], 0);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(1, 0);
            OpenTK.Graphics.OpenGL.GL.Vertex3(planepoints[1][0], planepoints[1][1], 0);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(1, 1);
            OpenTK.Graphics.OpenGL.GL.Vertex3(planepoints[2][0], planepoints[2][1], 0);
            OpenTK.Graphics.OpenGL.GL.TexCoord2(0, 1);
            OpenTK.Graphics.OpenGL.GL.Vertex3(planepoints[3][0], planepoints[3][1], 0);
            OpenTK.Graphics.OpenGL.GL.End();
            OpenTK.Graphics.OpenGL.GL.PopMatrix();
            OpenTK.Graphics.OpenGL.GL.Disable(OpenTK.Graphics.OpenGL.EnableCap.Texture2D);
            OpenTK.Graphics.OpenGL.GL.Enable(OpenTK.Graphics.OpenGL.EnableCap.Lighting);
        }

        /// <summary>
        /// Draws inherited handles, then applies HandlesMat and deltaMat so the plane follows the
        /// handle transform.
        /// </summary>
        internal override void RenderMove()
        {
            RenderHandles();            
            OpenTK.Graphics.OpenGL.GL.PushMatrix();
            if (HandlesMat != null)
            {
                OpenTK.Graphics.OpenGL.GL.MultMatrix(HandlesMat);
            }
            OpenTK.Graphics.OpenGL.GL.MultMatrix(this.deltaMat);
            if (Render9)
            {
                for (int i = 0; i < planepoints.Length; i++)
                {
                    OpenTK.Graphics.OpenGL.GL.PushMatrix();                    
                    OpenTK.Graphics.OpenGL.GL.Translate(planepoints[i][0], planepoints[i][1], planepoints[i][2]);
                    // Plane points use indices offset by points.Length, matching CursorOverHandle;
                    // the selected one turns red.
                    if (selectedHandleComponent == i + points.Length)
                    {
                        OpenTK.Graphics.OpenGL.GL.Color4(1d, 0d, 0d, 1d);
                    }
                    else
                    {
                        OpenTK.Graphics.OpenGL.GL.Color4(1d, 1d, 1d, 1d);
                    }
                    gluHelper.DrawSphere(7.0*R.zoom, 20);
                    OpenTK.Graphics.OpenGL.GL.PopMatrix();
                }
                RenderTexture();
            }
            else
            {


                OpenTK.Graphics.OpenGL.GL.Begin(OpenTK.Graphics.OpenGL.BeginMode.LineLoop);
                OpenTK.Graphics.OpenGL.GL.Vertex3(MinX, MinY, 0);
                OpenTK.Graphics.OpenGL.GL.Vertex3(MaxX, MinY, 0);
                OpenTK.Graphics.OpenGL.GL.Vertex3(MaxX, MaxY, 0);
                OpenTK.Graphics.OpenGL.GL.Vertex3(MinX, MaxY, 0);
                OpenTK.Graphics.OpenGL.GL.End();
            }
            OpenTK.Graphics.OpenGL.GL.PopMatrix();
        }

        internal override double[] MoveHandle(int x, int y)
        {

            // No handle is selected, so nothing moves.
            if (selectedHandleComponent < 0)
            {

                return null;
            }
            // Inherited handle: the base class moves it, and only this path returns a non-null
            // result.
            if (selectedHandleComponent < points.Length)
            {
                double[] ret = MoveHandleP(x, y);
                if (ft != null)
                {
                    ft.Update(true);
                }
                if (AM != null)
                {
                    AM(!(selectedHandleComponent == 5), false);
                }
                return ret;
            }

            // Converts window coordinates to origin-centred with Y up; e.g. width 800 and x 500
            // give x = 100.
            x -= R.Width / 2; y = R.Height / 2 - y;


            // Inverts the view transform to carry the screen point (scaled by zoom) and the view
            // direction into plane-local space, then intersects that line with the face of normal
            // (0,0,1) and offset 0, writing the hit into pB.
            double[] T;
            XYTransform(out T, true);
            MELNOTORMath.invertMatrix(T, T);
            double[] p = new double[3] { x, y, 0 };
            double[] pB = new double[3];
            MELNOTORMath.TransformPoint(p, T, pB);
            for (int i = 0; i < 3; i++) { pB[i] *= R.zoom; }

            double[] normal = new double[3] { 0, 0, 1 };
            double[] dirB = new double[3] { 0, 0, 1 };

            MELNOTORMath.TransformVector(normal, T, dirB);

            MELNOTORMath.IntersectionLineFace(pB, dirB, normal[0], normal[1], normal[2], 0, pB);


            spherepoint = pB;

            int hone = selectedHandleComponent - points.Length;

            // Corners follow the hit point directly.
            if (hone < 4)
            {
                for (int i = 0; i < 3; i++) planepoints[hone][i] = pB[i];
            }
            else
            {

                // Midpoints move only across their edge: bottom/top (4, 6) change Y, right/left
                // (5, 7) change X, shifting both corners of that edge by the same delta; e.g. hone
                // 7 shifts corners 3 and 0, wrapping index 4 to 0.
                int j2 = 1;
                if (hone == 5 || hone == 7)
                {
                    j2 = 0;
                }

                double delta = pB[j2] - planepoints[hone][j2];

                planepoints[hone - 4][j2] = planepoints[hone - 4][j2] + delta;


                planepoints[(hone - 3 == 4 ? 0 : hone - 3)][j2] = planepoints[(hone - 3 == 4 ? 0 : hone - 3)][j2] + delta;

            }

            // Midpoints and quad data are re-derived before the texture and callback see the new
            // shape.
            UpdatePoints2();
            if (ft != null)
            {
                ft.Update(true);
            }
            if (AM != null)
            {
                AM(true, true);
            }

            return null;

        }
        /// <summary>
        /// Re-places each midpoint between corner i and corner i+1 (corner 3 wraps to 0), re-inits
        /// Q, then runs the inherited UpdatePoints.
        /// </summary>
        internal void UpdatePoints2()
        {
            if (Render9)
            {
                for (int i = 0; i < 4; i++)
                {
                    MELNOTORMath.Vec3MidPoint(planepoints[i],
                        planepoints[((i + 1) == 4 ? 0 : i + 1)], planepoints[i + 4]);

                }
                Q.InitData();
            }
            UpdatePoints();
            
        }


        internal override bool CursorOverHandle(int x, int y)
        {
            double zoom;
            double[] T;
            CursorOverHandlePre(ref x, ref y, out T, out zoom);

            // Inherited points are tested first with offset 0, plane points only on a miss with
            // offset points.Length, keeping the two index ranges distinct.
            bool a = CursorOverHandle(x, y, points, T, ref zoom, 0), b = false;


            if (!a && Render9)
            {
                b = CursorOverHandle(x, y, planepoints, T, ref zoom, points.Length);
            }
            return a || b;

        }


        /// <summary>
        /// Moves xyz into plane-local space in place via TotMatInv, projects both points onto z =
        /// 0, and returns the UV length and angle of the direction from the UV origin.
        /// </summary>
        internal override void EvaluatTextureCoordsH(double[] punto, double[] xyz, out double dist, out double ang)
        {
            double U2, U1, V2, V1;
            double[] puntoB = new double[3];
            double[] dirB = new double[3];
            MELNOTORMath.TransformPoint(xyz, TotMatInv, xyz);

            Utility.ProjectPointOnPlane(punto, puntoB, 0, 0, 1, 0);
            Utility.ProjectPointOnPlane(xyz, dirB, 0, 0, 1, 0);

            Q.evaluateUV(puntoB, out U1, out V1);
            U1 = 0;
            V1 = 0;
            Q.evaluateUV(dirB, out U2, out V2);

            double[] dir = new double[3] { U2 - U1, V2 - V1, 0 };
            // Unitize returns the original length; a zero length has no direction, so the angle
            // defaults to 0.
            dist = MELNOTORMath.Vec3Unitize(dir);
            if (dist == 0)
            {
                ang = 0; return;
            }
            // acos gives 0..pi from the X axis; a negative Y component mirrors it into pi..2pi,
            // e.g. dir (0,-1) gives 3pi/2.
            ang = Math.Acos(MELNOTORMath.Vec3Dot(dir, new double[3] { 1, 0, 0 }));
            if (MELNOTORMath.Vec3Dot(dir, new double[3] { 0, 1, 0 }) < 0)
            {
                ang = 2 * Math.PI - ang;
            }
        }

    }
}
