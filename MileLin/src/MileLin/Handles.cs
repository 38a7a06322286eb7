/*
 * Draws and drives a 3D transform gizmo: a centre sphere plus three coloured axes, each with an
 * end cone for translation and an arc sphere for rotation. Selection ids are 0 for the centre,
 * 1/3/5 to translate along x/y/z, and 2/4/6 to rotate about x/y/z. `CursorOverHandle` picks the id
 * whose projected point is nearest the mouse. `MoveHandleP` then turns mouse motion into a snapped
 * translation or rotation. Each step is accumulated into `deltaMat`, while `TotMat` and its
 * inverse `TotMatInv` are refreshed from `deltaMat` and `HandlesMat`. Setting `HandlesMat` resets
 * `deltaMat`. Optional delegates can veto steps, and a `Fly` form is kept in step.
 */
using System;
using System.Windows.Forms;
using OpenTK.Graphics.OpenGL;
using OpenTK.Graphics;

namespace MileLin
{
    public class Handles
    {
        internal RenderC R;
        /// <summary>
        /// A step of 0 disables translation snapping, because `CheckSnap` skips when its step is 0.
        /// </summary>
        public double snap_ = 0;
        /// <summary>
        /// Rotation snap step, in degrees; `CheckSnap` converts the angle to degrees before
        /// snapping.
        /// </summary>
        public double snaprot = 5;
        public Fly Fly__;
        
        /// <summary>
        /// When set, a black sphere is drawn at this handle-local position.
        /// </summary>
        internal double[] spherepoint;

        public double snap
        {
            set { snap_ = value; }
            get { return snap_; }
        }

        public Fly Fly_
        {
            // Created lazily and recreated if the form was disposed. It always returns null while
            // `showFly` is false.
            get 
            {
                if (!showFly)
                    return null;

                if (Fly__ == null || Fly__.IsDisposed)
                    Fly__ = new Fly(this);

                return Fly__; 
            }
            set 
            {
                if (!showFly)
                    return;

                Fly__ = value; 
            }
        }
        public bool showFly = true;

        /// <summary>
        /// Holds the last unsnapped delta (degrees for rotation). A translation step that passes
        /// the snap clears it to 0.
        /// </summary>
        public double snapacc = 0;
        public bool render = true;

        /// <summary>
        /// When true, drawn sizes scale with `R.zoom` and projected positions are divided by
        /// `R.zoom`.
        /// </summary>
        internal bool zoomHandle = true;

        public double LCyl, DCyl, L = 150, SphD;
        public double R2mezzi;
        public double RadiusH;

        internal double[] HandlesMat_;
        internal double[] TotMat;
        public double[] PreMat;
        /// <summary>
        /// Kept as the inverse of `TotMat` by every method that changes `TotMat`.
        /// </summary>
        internal double[] TotMatInv = new double[16];
        
        /// <summary>
        /// Accumulates drag steps since `HandlesMat` was last assigned.
        /// </summary>
        public double[] deltaMat = MELNOTORMath.IdentiMat();

        public float[] selectedColorCyl;

        /// <summary>
        /// Pick positions indexed by selection id; `UpdatePoints` fills them.
        /// </summary>
        internal double[][] points;
        int selectedHandleComponent_ = -1;

        public Handles(RenderC R_, bool showFly_) 
        {
            R = R_;
            showFly = showFly_;
            UpdatePoints();
        }

        public Handles(RenderC R_)
        {
            R = R_;
            UpdatePoints();
        }

        internal void UpdatePoints()
        {
            // Every size derives from L, so this must run again whenever L changes. For L = 150:
            // RadiusH ≈ 83.33, LCyl = 30, DCyl = 6, SphD = 7.5, R2mezzi ≈ 58.93.
            RadiusH = L / 1.8F;
            LCyl = L / 5;
            DCyl = L / 25;
            SphD = L / 20;
            R2mezzi = RadiusH * Math.Sqrt(2) / 2.0;

            points = new double[7][];
            points[0] = new double[3] { 0, 0, 0 };
            // L + LCyl/2 is the middle of the cone drawn from L to L + LCyl. R2mezzi is the 45°
            // point of the quarter arc, where the arc sphere sits.
            points[1] = new double[3] { L + LCyl / 2, 0, 0 };
            points[2] = new double[3] { 0, R2mezzi, R2mezzi };
            points[3] = new double[3] { 0, L + LCyl / 2, 0 };
            points[4] = new double[3] { R2mezzi, 0, R2mezzi };
            points[5] = new double[3] { 0, 0, L + LCyl / 2 };
            points[6] = new double[3] { R2mezzi, R2mezzi, 0 };
        }

        double zoom { get { return zoomHandle ? R.zoom : 1; } }

        public double[] HandlesMat
        {
            set
            {
                // `TotMat` takes the raw value, while the getter prepends `PreMat` when it is set.
                HandlesMat_ = value;
                deltaMat = MELNOTORMath.IdentiMat();
                TotMat = value;
                MELNOTORMath.invertMatrix(TotMat, TotMatInv);
            }
            get
            {
                if (PreMat != null)
                {
                    return MELNOTORMath.MultMat(PreMat, HandlesMat_);
                }
                else
                {
                    return HandlesMat_;
                }


            }
        }

        public int selectedHandleComponent
        {
            get
            {
                return selectedHandleComponent_;
            }
            set
            {
                if (selectedHandleComponent != value)
                {
                    selectedHandleComponent_ = value;
                }
            }
        }

        /// <summary>
        /// Draws one axis along the current +z. `selected` 0 highlights the cone and 1 highlights
        /// the arc sphere. The translate at the cone is not undone here, so callers wrap this in
        /// Push/PopMatrix.
        /// </summary>
        void DrawHandlePiece(int selected, double[] color)
        {
            double rad = RadiusH * zoom;
            double[] punto1, punto2;

            punto1 = new double[3] { 0, 0, 0 };
            punto2 = new double[3] { 0, 0, L * zoom };

            // The line and arc are drawn unlit, and lighting is turned back on for the solid
            // sphere and cone.
            GL.Disable(EnableCap.Lighting);
            GL.Color4(color[0], color[1], color[2], color[3]);
            gluHelper.DrawLine(punto1, punto2);
            gluHelper.DrawArc(0, Math.PI / 2, rad);

            GL.Enable(EnableCap.Lighting);
            if (selected == 1)
                GL.Color4(1, 1, 0, 1);
            else
                GL.Color4(color[0], color[1], color[2], color[3]);

            //sphere end of the arc
            GL.PushMatrix();
            GL.Translate(zoom * R2mezzi, zoom * R2mezzi, 0);
            gluHelper.DrawSphere(SphD * zoom, 20);
            GL.PopMatrix();

            //cylinder end of the line
            GL.Translate(0, 0, L * zoom);
            if (selected == 0)
                GL.Color4(1, 1, 0, 1);
            else
                GL.Color4(color[0], color[1], color[2], color[3]);

            gluHelper.DrawCylinder(DCyl * zoom, 0, LCyl * zoom, 10, 10);
        }

        public void RenderHandles()
        {
            if (render == false)
                return;

            double[] color = new double[4] { 1, 1, 1, 1 };

            // With `Always`, the gizmo draws over scene geometry regardless of depth. The normal
            // test is restored at the end.
            GL.DepthFunc(DepthFunction.Always);

            GL.PushMatrix();

            if (HandlesMat != null)
                GL.MultMatrix(HandlesMat);

            GL.MultMatrix(deltaMat);

            if (spherepoint != null)
            {
                GL.PushMatrix();
                GL.Color4(0, 0, 0, 1);
                GL.Translate(spherepoint[0], spherepoint[1], spherepoint[2]);
                gluHelper.DrawSphere(20 * zoom, 30);
                GL.PopMatrix();
            }

            //sphere center
            if (selectedHandleComponent == 0)
                GL.Color4(1, 1, 0, 1);
            else
                GL.Color4(1, 1, 1, 1);
            gluHelper.DrawSphere(SphD * zoom, 30);

            //piece 1
            GL.PushMatrix();
            // These rotations map the piece's +z to +x and its arc sphere to (0, R2mezzi,
            // R2mezzi), matching points[1] and points[2].
            GL.Rotate(90, 0, 0, 1);
            GL.Rotate(90, 1, 0, 0);
            color[0] = 1; color[1] = 0; color[2] = 0;
            DrawHandlePiece(selectedHandleComponent - 1, color);
            GL.PopMatrix();

            // piece 2
            GL.PushMatrix();
            // These rotations map +z to +y and the arc sphere to (R2mezzi, 0, R2mezzi), matching
            // points[3] and points[4].
            GL.Rotate(-90, 0, 0, 1);
            GL.Rotate(270, 0, 1, 0);
            color[0] = 0; color[1] = 1; color[2] = 0;
            DrawHandlePiece(selectedHandleComponent - 3, color);
            GL.PopMatrix();

            // piece 3
            GL.PushMatrix();
            // Piece 3 needs no rotation; it already matches points[5] and points[6].
            color[0] = 0; color[1] = 0; color[2] = 1;
            DrawHandlePiece(selectedHandleComponent - 5, color);
            GL.PopMatrix();
            GL.PopMatrix();

            GL.DepthFunc(DepthFunction.Lequal);
        }

        #region moveHandle

        public double[] MoveHandleP(int x, int y)
        {
            double[] MoveMat = null;
            int[] translateassi = new int[3] { 1, 3, 5 };

            x -= R.Width / 2;
            y = R.Height / 2 - y;
            if (Array.IndexOf(translateassi, selectedHandleComponent) >= 0)
            {
                // Ids 1/3/5 give axis 0/1/2. A rejection only nulls the returned matrix;
                // `TranslateHandle` has already folded the step into `deltaMat`.
                int sh = (selectedHandleComponent - 1) / 2;
                MoveMat = TranslateHandle(x, y, sh);
                if (TransDel != null && MoveMat != null)
                    if (!TransDel(MoveMat[12 + sh], sh))
                        MoveMat = null;
            }
            else
                if (selectedHandleComponent > 0)
                {
                    double rot = 0;
                    // Ids 2/4/6 give axis 0/1/2; the centre (id 0) does neither translation nor
                    // rotation.
                    int sh_ = (selectedHandleComponent - 2) / 2;
                    MoveMat = RotateHandle(x, y, sh_, ref rot);

                    if (TransRot != null && MoveMat != null)
                        if (!TransRot(rot, sh_))
                            if (rot != 0) //nel caso in cui l'angolo vada in wrap accetto la trasformazione comunque
                                MoveMat = null;
                }
            if (Fly_ != null)
            {
                Fly_.TranslateRadioButton.Checked = Array.IndexOf(translateassi, selectedHandleComponent) >= 0;

                // Integer division maps both the translate and rotate ids of an axis to the same
                // radio button. Id 0 also yields 0, because -1/2 truncates to 0.
                int sh = (selectedHandleComponent - 1) / 2;

                if (sh == 0)
                    Fly_.radioButton3.Checked = true;
                else
                    if (sh == 1)
                        Fly_.radioButton4.Checked = true;
                    else
                        if (sh == 2)
                            Fly_.radioButton5.Checked = true;

                Fly_.UpdateXYZ(TotMat);
            }





            return MoveMat;
        }

        internal void XYTransform(out double[] HandlesMat2,bool divide)
        {
            // Maps handle-local points through `HandlesMat`, `R.proj` and `deltaMat`. With
            // `divide`, the translation column is scaled by 1/`R.zoom`.
            HandlesMat2 = MELNOTORMath.MultMat(HandlesMat, R.proj);
            HandlesMat2 = MELNOTORMath.MultMat(deltaMat, HandlesMat2);
            if(divide)
                for (int i = 12; i < 15; i++)
                    HandlesMat2[i] /= R.zoom;
        }

        public double[] RotateHandle(int x, int y, int asse, ref double angolo)
        {
            double[] HandlesMat2;
            double[] point2 = new double[3];
            double[] point1 = new double[3];
            double[] punto = new double[3];

            //rotazione strana per gli handle generici
            XYTransform(out HandlesMat2, true);
            // The inverse brings the centred cursor back into handle-local space.
            MELNOTORMath.invertMatrix(HandlesMat2, HandlesMat2);

            
            punto[0] = x; punto[1] = y;
            MELNOTORMath.TransformPoint(punto, HandlesMat2, point2);

            for (int i = 0; i < 3; i++) point2[i] *= R.zoom;//in modo da renderlo indipendente dallo zoom
            point1[asse] = 1;

            // The local image of the screen's z direction is the ray direction; it is cut by the
            // plane through the origin perpendicular to the rotation axis (coefficients point1,
            // 0).
            MELNOTORMath.TransformVector(new double[] { 0, 0, 1 }, HandlesMat2, punto);
            MELNOTORMath.IntersectionLineFace(point2, punto, point1[0], point1[1], point1[2], 0, point2);


            double[] carvect = new double[3];

            MELNOTORMath.Vec3Sub(point2, points[0], carvect);

            // The angle is measured from axis i1 towards i2, where i1 = (asse+1)%3 and i2 =
            // (asse+2)%3. For asse 0 it runs from y towards z.
            Math.DivRem(asse + 1, 3, out int i1);
            Math.DivRem(asse + 2, 3, out int i2);



            MELNOTORMath.Vec3Unitize(carvect);
            angolo = Math.Acos(carvect[i1]);

            if (carvect[i2] < 0) angolo = 2 * Math.PI - angolo;

            if (angolo < 0) angolo += 4 * Math.PI;
            // The arc sphere sits at 45°, so grabbing it gives angle 0. For example, carvect (0,
            // .707, .707) gives π/4 − π/4 = 0. The angle is relative to the current `deltaMat`, so
            // each call applies an increment.
            angolo -= Math.PI / 4.0;

            CheckSnap(snaprot, ref angolo, true);

            return RotateHandle(ref angolo, asse);
        }

        public double[] RotateHandle(ref double angolo, int asse)
        {
            // Column-major, as `GL.MultMatrix` expects. Only the increment is returned, while
            // `deltaMat` and `TotMat` absorb it.
            double[] rot = new double[16] { 1, 0, 0, 0,
                                          0, 1, 0, 0,
                                          0, 0, 1, 0,
                                          0, 0, 0, 1 };


            double sin = Math.Sin(angolo);
            double cos = Math.Cos(angolo);

            //rotazioni intorno agli assi assi
            if (asse == 0)
            {
                rot[5] = rot[10] = cos;
                rot[6] = sin;
                rot[9] = -sin;
            }

            if (asse == 1)
            {
                rot[0] = rot[10] = cos;
                rot[2] = -sin;
                rot[8] = sin;
            }

            if (asse == 2)
            {
                rot[0] = rot[5] = cos;
                rot[1] = sin;
                rot[4] = -sin;
            }

            deltaMat = MELNOTORMath.MultMat(rot, deltaMat);
            TotMat = MELNOTORMath.MultMat(deltaMat, HandlesMat);
            MELNOTORMath.invertMatrix(TotMat, TotMatInv);

            return rot;
        }

        //ritorna il dalta del movimento dell'handle

        public double TranslateHandleDot(double[] basePoint, int x, int y, int asse)
        {
            // Returns a signed drag length along axis `asse`. It projects `basePoint` to the
            // screen, takes the cursor offset from it scaled by `R.zoom`, and dots that with the
            // projected axis column. For example, an axis projecting to (1, 0) with the cursor 10
            // px to the right gives 10·zoom.
            double[] OriginalPer;
            double[] HandlesMat2;

            double[] vector;
            double[] punto = new double[3];

            XYTransform(out HandlesMat2, zoomHandle);

            MELNOTORMath.TransformPoint(basePoint, HandlesMat2, punto);

            if (!zoomHandle)//riporto nelle dimensioni espandendo di zoom
                MELNOTORMath.Vec3Scale(punto, 1 / R.zoom, punto);

            OriginalPer = new double[3] { (x - punto[0]) * R.zoom, (y - punto[1]) * R.zoom, 0 };

            vector = new double[3] { HandlesMat2[asse * 4], HandlesMat2[asse * 4 + 1], 0 };


            return MELNOTORMath.Vec3Dot(OriginalPer, vector);
        }

        public delegate bool AfterTransDel(double Delta, int asse);
        public AfterTransDel TransDel;
        public AfterTransDel TransRot;

        public delegate void delegatefunc();
        public delegatefunc AfterDeltaChange;

        public delegatefunc Impose_Value;

        void CheckSnap(double snap, ref double delta, bool rot)
        {
            if (snap != 0)
            {
                if (rot)
                {
                    // Converts radians to degrees. For example, snap 5 and 23.7° truncate towards
                    // zero to 20°, which returns 0.349 rad. A magnitude below the step gives 0.
                    delta = delta * 57.29577951308232;
                    snapacc = delta;
                    if (Math.Abs(delta) < snap)
                        delta = 0;
                    else
                    {
                        double deltaint = ((int)(delta / snap));
                        deltaint *= snap;
                        delta = deltaint * Math.PI / 180;
                    }
                }
                else
                {
                    snapacc = delta;
                    if (Math.Abs(delta) < snap)
                        delta = 0;
                    else
                    {
                        // For example, snap 10 and delta 27.3 give 20, and −27.3 gives −20.
                        double deltaint = ((int)(delta / snap));
                        deltaint *= snap;
                        delta = (int)(deltaint);
                        snapacc = 0;
                    }
                }
            }
        }
        internal bool HandlesOnly_ = false;
        internal bool HandlesOnly { set { HandlesOnly_ = value; } get { return HandlesOnly_; } }

        public void TransfomMats(double[] deltaMat2)
        {
            // With `HandlesOnly`, the change is stored in `PreMat`, so the `HandlesMat` getter
            // moves. Otherwise `deltaMat` is recomputed so that it carries `TotMat` relative to
            // `HandlesMat`.
            if (HandlesOnly)
            {
                if (PreMat == null)
                {
                    PreMat = deltaMat2;
                    TotMat = MELNOTORMath.MultMat(deltaMat2, TotMat);                   
                }
                else
                {
                    //invero la base
                    double[] HandlesMat_inv = new double[16];

                    TotMat = MELNOTORMath.MultMat(deltaMat2, TotMat);

                    MELNOTORMath.invertMatrix(MELNOTORMath.MultMat(HandlesMat_, deltaMat), HandlesMat_inv);

                    PreMat = MELNOTORMath.MultMat(TotMat, HandlesMat_inv);
                }
            }
            else
            {
                double[] HandlesMat_inv = new double[16];

                TotMat = MELNOTORMath.MultMat(deltaMat2, TotMat);

                MELNOTORMath.invertMatrix(HandlesMat, HandlesMat_inv);
                deltaMat = MELNOTORMath.MultMat(TotMat, HandlesMat_inv);
            }

            MELNOTORMath.invertMatrix(TotMat, TotMatInv);
        }

        #endregion

        public double[] TranslateHandle(double dot, int asse)
        {
            double[] handwl = new double[16] { 1, 0, 0, 0,
                                        0, 1, 0, 0,
                                        0, 0, 1, 0,
                                        0, 0, 0, 1 };
            // Index 12 + asse is the translation slot of a column-major matrix. For example, asse
            // 1 and dot 20 translate by (0, 20, 0).
            handwl[12 + asse] = dot;
            deltaMat = MELNOTORMath.MultMat(handwl, deltaMat);
            TotMat = MELNOTORMath.MultMat(deltaMat, HandlesMat);
            MELNOTORMath.invertMatrix(TotMat, TotMatInv);
            return handwl;
        }

        public double[] TranslateHandle(int x, int y, int asse)
        {
            // Uses the selected id's pick point as the base, so it expects a translate id (1, 3 or
            // 5).
            double dot = TranslateHandleDot(points[selectedHandleComponent], x, y, asse);

            CheckSnap(snap, ref dot, false);

            return TranslateHandle(dot, asse);
        }

        internal void CursorOverHandlePre(ref int x, ref int y, out double[] HandlesMat2, out double minDist)
        {
            // The threshold is compared with squared pixel distance. For example, LCyl 30 gives
            // 300, which is about 17.3 px.
            minDist = LCyl * 10;

            //voodoo empirico 
            if (!zoomHandle)
                minDist /= R.zoom;

            x -= R.Width / 2;
            y = R.Height / 2 - y;

            // The selection is cleared first, so a failed search leaves -1.
            selectedHandleComponent = -1;

            XYTransform(out HandlesMat2, zoomHandle);
        }

        public bool CursorOverHandle(int x, int y)
        {
            double minDist;

            CursorOverHandlePre(ref x, ref y, out double[] HandlesMat2, out minDist);
            return CursorOverHandle(x, y, points, HandlesMat2, ref minDist, 0);
        }

        public bool CursorOverHandle(int x, int y, double[][] checkpoints, double[] HandlesMat2, ref double minDist, int offset)
        {
            double dist;
            double[] point1 = new double[3];
            for (int i = 0; i < checkpoints.Length; i++)
            {
                MELNOTORMath.TransformPoint(checkpoints[i], HandlesMat2, point1);

                if (!zoomHandle)//forzo lo zoom in 
                    MELNOTORMath.Vec3Scale(point1, 1 / R.zoom, point1);

                // Squared distance with a strict `<`, so the earliest of equally near points wins.
                // The return value is true if a selection is set, including one made by an earlier
                // call that shares `minDist`.
                dist = (point1[0] - x) * (point1[0] - x) + (point1[1] - y) * (point1[1] - y);
                if (dist < minDist)
                {
                    minDist = dist;
                    selectedHandleComponent = i + offset;
                }
            }

            return (selectedHandleComponent > -1);
        }
    }
}
