/*
 * Static geometry helpers for picking and recognising shapes in a 3D model viewer. Picking runs
 * through TraceARay2: the ray is clipped to the renderer's clip box, and models whose boxes it
 * misses are dropped. SelectFace and SelectEdge then append TraceObjR hits to one shared list,
 * which is either filtered and sorted by hit distance or handed to the renderer's own sort
 * callback. CheckForCylinderNew and CheckForCylinder test NURBS surfaces for cylinder and cone
 * shapes, with EvaluateCenter fitting circles to cross-sections, while EqualSurface and EqualCurve
 * compare shapes with fixed tolerances. The remaining methods are vector, line, plane, triangle
 * and box primitives that these and other callers share.
 */
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
namespace MileLin
{
    /// <summary>
    /// Has no fields of its own; most methods return results by writing into arrays the caller
    /// passes in, so those arrays must already have the right length.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// One hit from a pick ray. type says which reference is filled: 0 uses FR (a face) and 1
        /// uses ER (an edge), and the other stays null; ScartaBlankati and ScartaDoppioni branch on
        /// it. point is the hit converted to world coordinates by the constructors, and dist is the
        /// value used to sort hits and to choose between duplicates.
        /// </summary>
        public class TraceObjR
        {
            public EdgeBlyR ER;
            public FacciaBlyR FR;
            /// <summary>
            /// Allocated here with three slots; the constructors fill it in place and never replace
            /// it with the caller's array.
            /// </summary>
            public double[] point = new double[3];
            public double dist;
            public int type; //0 face 1 edge 

            /// <summary>
            /// Leaves both references null and type 0, so the caller must fill the fields itself.
            /// </summary>
            public TraceObjR()
            {
            }
            /// <summary>
            /// point_ is in the face model's local coordinates and is mapped to world space with
            /// the component matrix FR.MR.CR.Mat, so FR.MR and its CR must be non-null.
            /// </summary>
            public TraceObjR(FacciaBlyR FR_, double[] point_, double dist_, int type_)
            {
                FR = FR_;
                MELNOTORMath.TransformPoint(point_, FR.MR.CR.Mat, point);
                dist = dist_;
                type = type_;
            }

            /// <summary>
            /// An edge whose MR is null has no component matrix, so point_ is copied as given
            /// instead of being transformed. SelectEdge builds such edges for the root part's free
            /// curves.
            /// </summary>
            public TraceObjR(EdgeBlyR ER_, double[] point_, double dist_, int type_)
            {
                ER = ER_;
                if (ER.MR != null)
                    MELNOTORMath.TransformPoint(point_, ER.MR.CR.Mat, point);
                else
                    Array.Copy(point_, point, 3);
                dist = dist_;
                type = type_;
            }
        }
        /// <summary>
        /// Edge hit with type fixed to 1; E refers to the same EdgeBlyR as the base field ER.
        /// </summary>
        public class TraceEdgeR : TraceObjR
        {
            public EdgeBlyR E;
            public TraceEdgeR(EdgeBlyR E_, double[] point_, double dist) : base(E_, point_, dist, 1)
            {
                // pointer to a edge
                E = E_;
            }
        }
        /// <summary>
        /// Face hit with type fixed to 0. norm is the hit triangle's unit normal computed in
        /// SelectFace, in the face model's local coordinates, and the array is stored by reference.
        /// </summary>
        public class TraceFaceR : TraceObjR
        {
            public float[] norm;
            public TraceFaceR(FacciaBlyR FR_, double[] point_, double dist, float[] norm_) : base(FR_, point_, dist, 0)
            {
                // pointer to a face
                norm = norm_;
            }
        }

        /// <summary>
        /// Matches case-insensitively, with or without a leading dot, so "STEP", ".Step" and "step"
        /// all return true. An empty string becomes "." and returns false.
        /// </summary>
        public static bool isExtensionSupported(String Ext)
        {
            String[] supportedExtension = {".stp",".step",".igs",".iges",
                                               ".bly",".stl",".wrl",".wrml",
                                               ".obj",".prt"};
            Ext = Ext.ToLower();
            if (!Ext.StartsWith(".")) Ext = "." + Ext;
            for (int i = 0; i < supportedExtension.Length; i++)
            {
                if (supportedExtension[i] == Ext)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Fits a circle to one iso-curve of S: UV[1 - ind] is held at other while UV[ind] varies
        /// over [0, 1]. The centre goes to Center and the radius to R, and foro tells whether the
        /// normal at the curve start points toward the centre. Returns false when any of ten
        /// samples strays from the fitted radius, leaving R as a squared distance. On success R is
        /// the true radius rounded to 8 decimals. CheckForCylinderNew calls it with other = 0 and 1
        /// to get both end circles.
        /// </summary>
        public static bool EvaluateCenter(NurbsSurf S, int ind, double other, double[] Center, ref double R, ref bool foro)
        {
            if (S.ID == 668)
                Macro.g_f_f(Center);
            double[] UV = new double[2], ctt = new double[3], d1, d = new double[3], Ax = new double[3],
                     DV = new double[3], v = new double[3], PE2 = new double[3], PE = new double[3];
            int Div, k;
            // UV[ind] is still 0 from the allocation, so this first evaluation is at the start of
            // the varying direction.
            UV[1 - ind] = other;
            S.evaluatePoint(UV[0], UV[1], d, v);
            // Copy of the start normal, kept for the orientation test below.
            d1 = (double[])v.Clone();
            UV[ind] = .5;
            S.evaluatePoint(UV[0], UV[1], Ax, PE2);
            // On a periodic direction the points at 0 and 0.5 are half a period apart, so they are
            // the ends of a diameter and their midpoint is the centre. Otherwise the centre is
            // where the normal lines at those two points meet, found with tolerance 0.001 and
            // written into Center.
            if (S.periodic[ind]) MELNOTORMath.Vec3MidPoint(d, Ax, Center);
            else MELNOTORMath.InstersectionLineToLine3D(d, v, Ax, PE2, ref Center, .001);
            MELNOTORMath.Vec3Sub(d, Center, ctt);
            // if foro is true normals point to center
            foro = (MELNOTORMath.Vec3Dot(ctt, d1) < 0);
            // R holds a squared distance from here until the square root below, and the sample
            // test also compares squared distances.
            R = MELNOTORMath.Vec3DistanceNoSquare(d, Center);
            Div = 10;

            // Samples k/10 for k = 0..9, so parameter 1 itself is not checked. The 0.02 tolerance
            // applies to squared distances: for a radius of 10 (squared 100) it allows about 0.02
            // / (2 × 10) = 0.001 of radial error, and less on larger circles.
            for (k = 0; k < Div; k++)
            {
                UV[ind] = (double)k / (double)Div;
                S.evaluatePoint(UV[0], UV[1], DV, PE);
                if (Math.Abs(MELNOTORMath.Vec3DistanceNoSquare(DV, Center) - R) > .02)
                    return false;
            }
            // For an open arc the normal intersection can lie off the arc's plane. This step
            // builds the unit normal N of the plane through the start, middle and end points. It
            // then removes the centre's signed offset L along N and recomputes the squared radius
            // from the start point.
            if (!S.periodic[ind] && R > 0)
            {
                double[] N = new double[3], D1 = new double[3], D = new double[3];
                double L;
                UV[ind] = 1;
                S.evaluatePoint(UV[0], UV[1], DV, PE);
                MELNOTORMath.Vec3Sub(DV, Ax, D1);
                MELNOTORMath.Vec3Sub(d, Ax, D);
                MELNOTORMath.Vec3Cross(D1, D, N);
                MELNOTORMath.Vec3Unitize(N);
                MELNOTORMath.Vec3Sub(Center, d, D1);
                L = MELNOTORMath.Vec3Dot(D1, N);
                MELNOTORMath.Vec3SubScaled(Center, L, N, Center);
                R = MELNOTORMath.Vec3DistanceNoSquare(d, Center);
            }
            // Turns the squared radius into a radius rounded to 8 decimals; CheckForCylinderNew
            // compares two such radii within 0.0001.
            R = Math.Round(Math.Sqrt(R), 8);
            return true;
        }
        /// <summary>
        /// Tests whether S is a tube swept along one parameter. It steps along that parameter in
        /// DivPunti steps and, at each station, fits a circle through three points taken across the
        /// other direction. U is tried first, then V, and the first direction that passes wins.
        /// Centers, Radius (optional, may be null) and Tan are cleared and refilled on each try and
        /// stay index-aligned, and RMed ends as the mean radius. When DMin ≥ 0, DMin and DMax bound
        /// the diameter; when RImposto ≥ 0, each centre is replaced by a point RImposto away along
        /// Bar.
        /// </summary>
        public static bool CheckForCylinder(NurbsSurf S, ref List<double[]> Centers, ref List<double> Radius, ref List<double[]> Tan, FacciaBly F, double RImposto, double DMin, double DMax, ref double RMed, int DivPunti)
        {
            // Only surfaces with exactly two poles in at least one direction are considered.
            if (S.numpU != 2 && S.numpV != 2) return false;
            double[] MinAVMax = new double[] { 10, -10 }, MinBVMax = new double[] { 10, -10 };
            double valU, valV;
            // The parameter window is the bounding range of the face's UV vertices; the starting
            // values 10 and -10 are replaced by the first vertex. Without a face the window is 0.2
            // to 0.8 in both directions.
            if (F != null)
                for (int i = 0; i < F.verticiuv.Length / 2; i++)
                {
                    valU = F.verticiuv[i * 2];
                    valV = F.verticiuv[i * 2 + 1];
                    if (valU < MinAVMax[0])
                        MinAVMax[0] = valU;
                    if (valU > MinAVMax[1])
                        MinAVMax[1] = valU;
                    if (valV < MinBVMax[0])
                        MinBVMax[0] = valV;
                    if (valV > MinBVMax[1])
                        MinBVMax[1] = valV;
                }
            else
            { 
                MinAVMax[0] = MinBVMax[0] = .2; MinAVMax[1] = MinBVMax[1] = .8;
            }

            // Offset of the look-ahead sample taken at i + DivDelta; with DivPunti = 10 it is
            // 0.05.
            double DivDelta = 1d / ((double)DivPunti * 2d);

            double[] P = new double[3], P_T = new double[3], P_S = new double[3], UT = new double[3], U = new double[3],
               Ud = new double[3], V = new double[3], Bar = new double[3],
               CTemp = new double[S.nplusc_], DTemp = new double[S.mplusc_],
               ETemp = new double[S.nplusc_], FTemp = new double[S.mplusc_],
               T1 = new double[3], T2 = new double[3], Perp1 = new double[3], Perp2 = new double[3],
               V1 = new double[3], V2 = new double[3], C1 = new double[3];
            double Dist;
            List<double[]> OldCenter = new List<double[]>();
            bool okOnVA = false;
            double aux;
            double R;
            RMed = 0;
            // gg = 0 steps along U and takes the circle across V, and gg = 1 does the reverse;
            // once okOnVA survives a pass, the next iteration exits.
            for (int gg = 0; gg < 2; gg++)
            {
                if (okOnVA) break;
                okOnVA = true;
                Centers.Clear();
                if (Radius != null) Radius.Clear();
                OldCenter.Clear();
                Tan.Clear();
                double StepSizeV;
                if (gg == 0)
                    StepSizeV = (MinAVMax[1] - MinAVMax[0]) / DivPunti;
                else
                    StepSizeV = (MinBVMax[1] - MinBVMax[0]) / DivPunti;
                double[] MinMax = gg == 0 ? MinAVMax : MinBVMax;
                bool Last = false;

                int Interv = 1;
                bool Equiv = false;
                aux = 0;
                RMed = 0;
                // i may overshoot the window by up to one step. The overshoot is clamped to
                // MinMax[1] and Last is set, so the final station lands exactly on the upper bound
                // despite rounding in the repeated additions.
                for (double i = MinMax[0]; i <= MinMax[1] + StepSizeV; i += StepSizeV)
                {
                    Interv--;
                    if (i > MinMax[1])
                    {
                        i = MinMax[1];
                        Last = true;
                    }
                    double[] PT_T = new double[3], Npt_T = new double[3];
                    // Takes three points across the section at the low, middle and high ends of
                    // the other parameter (P_S, P_T and Ud). The middle call also fills Bar, and
                    // the look-ahead call fills P and T1 at i + DivDelta. Below, P_T is used as
                    // the middle point.
                    if (gg == 0)
                    {
                        S.evaluatePoint(i, MinBVMax[0], P_S, P_T);
                        S.evaluatePoint(i, (MinBVMax[1] + MinBVMax[0]) / 2, CTemp, DTemp, ETemp, FTemp, PT_T, Npt_T, P_T, Bar);
                        S.evaluatePoint(i + DivDelta, (MinBVMax[1] + MinBVMax[0]) / 2, P, T1);
                        S.evaluatePoint(i, MinBVMax[1], Ud, T2);
                    }
                    else
                    {
                        S.evaluatePoint(MinAVMax[0], i, P_S, P_T);
                        S.evaluatePoint((MinAVMax[1] + MinAVMax[0]) / 2, i, CTemp, DTemp, ETemp, FTemp, PT_T, Npt_T, P_T, Bar);
                        S.evaluatePoint((MinAVMax[1] + MinAVMax[0]) / 2, i + DivDelta, P, T1);
                        S.evaluatePoint(MinAVMax[1], i, Ud, T2);
                    }

                    // V1 and V2 are the two chords of the section; the circle centre is where
                    // their perpendicular bisectors meet.
                    for (int kk = 0; kk < 3; kk++)
                    {
                        V1[kk] = P_T[kk] - P_S[kk];
                        V2[kk] = Ud[kk] - P_T[kk];
                    }
                    MELNOTORMath.Vec3Unitize(V1); MELNOTORMath.Vec3Unitize(V2);
                    // Chords pointing the same way (dot above 0.999, within about 2.6°) mean the
                    // three points are nearly collinear, so this direction cannot be a circle.
                    if (IsEquiverso(V1, V2, .999))
                    {
                        okOnVA = false;
                        break;
                    }
                    
                    MELNOTORMath.Vec3Cross(V1, V2, C1);
                    // A cross product that is zero after rounding to 4 decimals means the chords
                    // are opposite: Ud has come back to P_S, as on a closed section. The bisector
                    // directions are then taken along the chords, and below the radius becomes
                    // half of |P_T − Ud|.
                    if ((Math.Round(C1[0], 4) == 0 && Math.Round(C1[1], 4) == 0 && Math.Round(C1[2], 4) == 0))
                    {
                        Equiv = true;
                        for (int kk = 0; kk < 3; kk++)
                        {
                            Perp1[kk] = -V1[kk];
                            Perp2[kk] = -V2[kk];
                        }
                    }
                    else
                    {
                        // C1 is normal to the section's plane, so C1 × V1 and C1 × V2 lie in that
                        // plane, each perpendicular to its chord.
                        MELNOTORMath.Vec3Cross(C1, V1, Perp1);
                        MELNOTORMath.Vec3Cross(C1, V2, Perp2);
                    }
                    // UT and U are the chord midpoints that the bisectors pass through.
                    for (int kk = 0; kk < 3; kk++)
                    {
                        UT[kk] = (P_S[kk] + P_T[kk]) / 2;
                        U[kk] = (P_T[kk] + Ud[kk]) / 2;
                    }
                    double[] Old = new double[3], Oldu = new double[3];
                    // Bisectors that do not meet within 0.001 fail this direction.
                    if (!MELNOTORMath.InstersectionLineToLine3D(UT, Perp1, U, Perp2, ref Old, .001))
                    {
                        okOnVA = false;
                        break;
                    }

                    // In the closed case P_T is overwritten with Ud, so the RImposto offset below
                    // starts from Ud.
                    if (Equiv)
                    {
                        Dist = MELNOTORMath.Vec3Distance(P_T, Ud) / 2;
                        for (int kk = 0; kk < 3; kk++)
                            P_T[kk] = Ud[kk];
                    }
                    else
                        Dist = MELNOTORMath.Vec3Distance(P_T, Old);

                    // Interv counts stations down. It reaches 0 on the first station and then
                    // every DivPunti / 3 stations, and each time the centre is recorded in
                    // OldCenter. With DivPunti below 3 the reset value is 0, so only the first
                    // centre is recorded.
                    if (Interv == 0)
                    {
                        Interv = DivPunti / 3;
                        OldCenter.Add((double[])Old.Clone());
                    }
                    // Dist is a radius, so it is doubled to compare with the DMin..DMax diameters;
                    // a negative DMin skips the check.
                    if (DMin >= 0)
                        if (Dist * 2 < DMin || Dist * 2 > DMax)
                        {
                            okOnVA = false;
                            break;
                        }
                    // Any section radius above 25 rejects the direction.
                    if (Dist > 25)
                    {
                        okOnVA = false;
                        break;
                    }

                    // The centre must be the same distance from all three points, within Dist /
                    // 1000. For Dist = 10, both P_S and Ud must be 10 ± 0.01 from Old. The check
                    // is skipped in the closed case.
                    if (!Equiv)
                    {
                        double DistD = MELNOTORMath.Vec3Distance(P_S, Old);
                        double DistU = MELNOTORMath.Vec3Distance(Ud, Old);
                        if (Math.Abs(DistD - DistU) > (Dist / 1000) ||
                            Math.Abs(Dist - DistD) > (Dist / 1000))
                        {
                            okOnVA = false;
                            break;
                        }
                    }
                    RMed += Dist;
                    aux++;
                    // When Bar points away from the fitted centre, Bar and T1 are both flipped.
                    // Old is then moved to RImposto along Bar from the middle point, and P is
                    // moved RImposto along T1.
                    if (RImposto >= 0)
                    {
                        MELNOTORMath.Vec3Sub(Old, P_T, V);
                        MELNOTORMath.Vec3Unitize(V, V);
                        if (MELNOTORMath.Vec3Dot(V, Bar) < 0)
                        { 
                            MELNOTORMath.Vec3Negate(Bar, Bar);
                            MELNOTORMath.Vec3Negate(T1, T1);
                        }

                        R = RImposto;
                        for (int kk = 0; kk < 3; kk++)
                        {
                            Old[kk] = P_T[kk] + R * Bar[kk];
                            P[kk] = P[kk] + R * T1[kk];
                        }
                    }

                    // A centre within 0.0001 of the previous one is not added again, and its
                    // Radius and Tan entries are skipped with it, so the three lists stay aligned.
                    // Tan gets the unit vector from the stored centre toward P.
                    if (Centers.Count == 0 || MELNOTORMath.Vec3Distance(Old, Centers[Centers.Count - 1]) > .0001)
                    {
                        Centers.Add(Old);
                        if (Radius != null) Radius.Add(Dist);
                        MELNOTORMath.Vec3Sub(P, Old, Oldu);
                        MELNOTORMath.Vec3Unitize(Oldu);
                        Tan.Add(Oldu);
                    }
                    if (Last) break;
                }
                // RMed becomes the mean radius. For a face, every recorded centre other than the
                // first and last is compared with those two. If one lies within half the mean
                // radius of both, the direction fails.
                if (okOnVA)
                {
                    RMed = RMed / aux;
                    if (F != null)///if cylinder
                        for (int k = 1; k < OldCenter.Count - 1; k++)
                        {
                            if (!okOnVA) break;
                            C1[0] = MELNOTORMath.Vec3Distance(OldCenter[0], OldCenter[k]);
                            C1[1] = MELNOTORMath.Vec3Distance(OldCenter[OldCenter.Count - 1], OldCenter[k]);
                            if (C1[0] < RMed * .5 && C1[1] < RMed * .5)
                                okOnVA = false;
                        }
                }

            }
            return okOnVA; 
        }

        /// <summary>
        /// True when every control point, after dividing by its weight P[i, 3], lies in the plane
        /// through point with normal dir. The unit vector from point to each pole must be
        /// perpendicular to dir within a cosine of 0.0001, which assumes dir is unit length. A pole
        /// at point itself is skipped, and an empty P gives true.
        /// </summary>
        public static bool CheckIfPlanar(int[] nump, double[,] P, double[] point, double[] dir)
        {
            double leng;
            double[] D = new double[3]; int i, j;
            for (i = 0; i < P.GetLength(0); i++)
            {
                for (j = 0; j < 3; j++)
                    D[j] = P[i, j] / P[i, 3] - point[j];
                leng = MELNOTORMath.Vec3Unitize(D);
                if ((leng != 0) && (Math.Abs(MELNOTORMath.Vec3Dot(D, dir)) > .0001)) return false;
            }
            return true;
        }

        /// <summary>
        /// Recognises a NURBS surface of order 2 in at least one direction as a cylinder or a cone.
        /// The rulings are lines between the first two poles across the shorter direction, one at
        /// each pole of the longer direction. If they are all parallel the surface is a cylinder;
        /// if they all pass through the apex where the first two meet, it is a cone. On success
        /// surfData is replaced by a Cyl2 or Cone2 built from fitted end circles, and its limits
        /// are set. Center, Axis and halfAngle are written as results, and iscyl and iscone report
        /// the tests.
        /// </summary>
        public static bool CheckForCylinderNew(ref Surf surfData, ref double[] Center, ref double[] Axis, ref double Radius,
                                             ref double halfAngle, out bool iscyl, out bool iscone, int numpts)
        {
            NurbsSurf S = (NurbsSurf)surfData;
            int m, i, j, k, index;
            double[][] dir1, point, dir2;
            double[,] Pw;

            // Neither direction has order 2, so both flags are reported false.
            if (S.orderU != 2 && S.orderV != 2)
            {
                bool iscyl2o = false;
                iscyl = iscyl2o;
                iscone = iscyl2o;
                return false;
            }

            int div, div2;
            double x, y, depth;

            double[] tmpline = new double[3], tmpline1d = new double[3];
            Pw = S.P;

            // m = 1 when U has fewer poles: the rulings then run along U, one at each of the numpV
            // pole rows. m = 0 takes rulings along V, one at each U column. div is the number of
            // rulings and the length of the work arrays.
            if (S.numpU < S.numpV)
            {
                m = 1; div = S.numpV;
            }
            else { m = 0; div = S.numpU; }
            dir2 = new double[div][];
            dir1 = new double[div][];
            point = new double[div][];
            div2 = div / 2;

            iscyl = true;
            iscone = true;
            for (index = 0; index < div; index++)
            {
                if (!iscone && !iscyl) break;
                dir2[index] = new double[3];
                dir1[index] = new double[3];
                point[index] = new double[3];

                // Poles are stored U-fastest (index = u + numpU × v). For m = 1, i and j are poles
                // 0 and 1 of row index; for m = 0 they are column index in rows 0 and 1.
                if (m == 1)
                {
                    i = S.numpU * index;
                    j = 1 + S.numpU * index;
                }
                else
                {
                    i = index;
                    j = index + S.numpU;
                }
                // Dividing by the weight column Pw[., 3] turns homogeneous poles into points. dir1
                // and point are the two ends of the ruling, and dir2 is its direction.
                for (k = 0; k < 3; k++)
                {
                    dir1[index][k] = Pw[i, k] / Pw[i, 3];
                    point[index][k] = Pw[j, k] / Pw[j, 3];
                    dir2[index][k] = dir1[index][k] - point[index][k];
                }
                if (index > 0)
                {
                    if (iscyl)
                    {
                        // A ruling not parallel to the first one rules out a cylinder.
                        if (!MELNOTORMath.IsParallel(dir2[0], dir2[index]))
                            iscyl = false;
                    }
                    if (iscone)
                    {
                        // The first two rulings fix the apex in tmpline, and every later ruling
                        // must pass within 0.001 of it.
                        if (index == 1)
                            IntersectionLineLine(dir1[0], point[0], dir1[index], point[index], ref tmpline);
                        else
                        {
                            if (UtilityDistance.DistanceVertexToLine(tmpline, dir1[index], point[index], tmpline1d) > .001)
                                iscone = false;
                        }
                    }
                }
            }
            // Orientation starts from the surface's own foro flag; the EvaluateCenter calls
            // overwrite it.
            bool foro = S.foro;
            if (iscyl)
            {
                double R = 0, R2 = 0; double[] Ax = new double[3];

                // Circles at both ends of the rulings (other = 0 and 1) must both fit, with radii
                // within 0.0001 of each other. Axis is then the unit vector from the far-end
                // centre Ax to Center.
                if (!EvaluateCenter(S, m, .0, Center, ref R, ref foro) ||
                    !EvaluateCenter(S, m, 1, Ax, ref R2, ref foro) ||
                  Math.Abs(R - R2) > .0001)
                {
                    iscyl = false; return false;
                }

                MELNOTORMath.Vec3Sub(Center, Ax, Axis); MELNOTORMath.Vec3Unitize(Axis);
                Surf.IDC--;

                surfData = new Cyl2(surfData, R, Center, Axis, foro);
            }
            else if (iscone)
            {
                double halfangle = 0, halfangle2 = 0;
                double[] P = new double[3];

                // Singularity[1 - m] lists the ends of the ruling direction that collapse to a
                // point. At such an end the apex tmpline is used as the circle centre and
                // EvaluateCenter is not called there, so that end's radius stays 0.
                S.CompilaSingolarita();
                bool saveinFirst = S.Singularity[1 - m].Contains(0);
                bool saveinLast = S.Singularity[1 - m].Contains(1);
                if (saveinFirst)
                    Array.Copy(tmpline, Center, 3);
                else if (saveinLast)
                    Array.Copy(tmpline, P, 3);

                if ((!saveinFirst && !EvaluateCenter(S, m, .0, Center, ref halfangle, ref foro)) ||
                    (!saveinLast && !EvaluateCenter(S, m, 1, P, ref halfangle2, ref foro)))
                {
                    iscone = false;
                    return false;
                }

                MELNOTORMath.Vec3Sub(Center, P, Axis);
                depth = MELNOTORMath.Vec3Unitize(Axis);
                // halfangle and halfangle2 hold the two end radii, not angles. The half-angle is
                // atan of their difference over the distance between the centres: radii 5 and 2
                // with depth 3 give atan(1) ≈ 0.785 rad. Values of 1.4 rad (about 80°) or more
                // reject the cone.
                halfAngle = Math.Atan(Math.Abs(halfangle - halfangle2) / depth);
                if (halfAngle >= 1.4)
                    iscone = false;
                else
                {
                    Surf.IDC--;
                    surfData = new Cone2(surfData, halfAngle, tmpline, Axis, foro);
                }

            }
            // Sets the new surface's limits from the angular and axial parameters of three poles:
            // the start of the first ruling, the start of the second ruling and the end of the
            // last ruling.
            if (iscyl || iscone)
            {
                x = 0; y = 0;
                double[] auxP = new double[3];
                double[] params2 = new double[2],
                    params1_1 = new double[2];

                surfData.InitEvaluator();
                surfData.evaluateUV(dir1[0], ref params2[0], ref params1_1[0], auxP);
                surfData.evaluateUV(dir1[1], ref x, ref y, auxP);
                surfData.evaluateUV(point[div - 1], ref params2[1], ref params1_1[1], auxP);
                // x is the angle of the second ruling. The angle pair is swapped when the short
                // way from the first ruling's angle to x runs toward smaller angles, directly or
                // across the 0/2π seam. Equal start and end angles mean a closed surface and give
                // 0..2π, and an end below the start gets 2π added, e.g. 5.5..0.5 becomes
                // 5.5..6.783.
                if ((x - params2[0] > 0) != (Math.Abs(x - params2[0]) < Math.PI))
                    Array.Reverse(params2);
                if (Math.Abs(params2[0] - params2[1]) < .0000001)
                {
                    params2[0] = 0; params2[1] = 2 * Math.PI;
                }
                if (params2[1] < params2[0]) params2[1] += 2 * Math.PI;
                

                surfData.limits = new double[] { params2[0], params2[1],
                                                 params1_1[0], params1_1[1] };
             }
            dir2 = null; dir1 = null; point = null;
            tmpline = null;
            tmpline1d = null;
            // Reports whether surfData has stopped being a NurbsSurf.
            return !(surfData is NurbsSurf);
        }

        /// <summary>
        /// Builds a matrix that maps model points to window pixels. Every projection entry except
        /// 3, 7, 11 and 15 is divided by zoom, and the y row (entries 1, 5 and 9) is negated. The
        /// translation is shifted by half the viewport, moving the origin from the centre to the
        /// top-left with y growing downward. Returns MatCompo combined with this matrix by MultMat.
        /// </summary>
        public static double[] PointToScreenMat(RenderC R, double[] MatCompo)
        {
            double[] projCopy = (double[])R.proj.Clone();
            for (int i = 0; i < 16; i++)
                if ((i + 1) % 4 != 0)
                    projCopy[i] /= R.zoom;
            projCopy[1] *= -1;
            projCopy[5] *= -1;
            projCopy[9] *= -1;
            projCopy[12] += R.Width / 2;
            projCopy[13] -= R.Height / 2;
            projCopy[13] *= -1;
            return MELNOTORMath.MultMat(MatCompo, projCopy);
        }

        /// <summary>
        /// Boxes are {minX, minY, minZ, maxX, maxY, maxZ}. A gap on any axis means no overlap, and
        /// Margin grows box2 on every side (a negative Margin shrinks it). With Margin 0, boxes
        /// that only touch count as separate. Example: box1 maxX 1.0, box2 minX 1.05 and Margin 0.1
        /// give 1.0 ≤ 0.95, which is false, so that axis overlaps.
        /// </summary>
        public static bool IntersectionBoxBox(double[] box1, double[] box2, double Margin)
        {
            if (box1[3] <= box2[0] - Margin ||
                box1[4] <= box2[1] - Margin ||
                box1[5] <= box2[2] - Margin ||
                box1[0] >= box2[3] + Margin ||
                box1[1] >= box2[4] + Margin ||
                box1[2] >= box2[5] + Margin)
                return false;
            return true;
        }

        /// <summary>
        /// Same test in 2D, on {minX, minY, maxX, maxY}.
        /// </summary>
        public static bool IntersectionSquareSquare(double[] Square1, double[] Square2, double Margin)
        {
            if (Square1[2] <= Square2[0] - Margin ||
                Square1[3] <= Square2[1] - Margin ||
                Square1[0] >= Square2[2] + Margin ||
                Square1[1] >= Square2[3] + Margin)
                return false;
            return true;
        }
        /// <summary>
        /// True when LittleSquare1 lies inside Square2 grown by Margin; shared edges count as
        /// inside.
        /// </summary>
        public static bool SquareinSquare(double[] LittleSquare1, double[] Square2, double Margin)
        {
            if (LittleSquare1[0] < Square2[0] - Margin ||
                LittleSquare1[2] > Square2[2] + Margin ||
                LittleSquare1[1] < Square2[1] - Margin ||
                LittleSquare1[3] > Square2[3] + Margin)
                return false;
            return true;
        }
        /// <summary>
        /// The plane passes through Pt with normal Vec. Returns true as soon as corners are found
        /// on both sides. A corner exactly on the plane counts as the negative side, so a box that
        /// only touches the plane from the negative side gives false.
        /// </summary>
        public static bool IntersectionBoxPlane(double[] Pt, double[] Vec, double[] Box)
        {
            // test if all corners of bounding box are on the same side of the plane
            double[][] Vettici = new double[8][];
            // The eight corners take either the min (0..2) or the max (3..5) value on each axis.
            int i = 0;

            bool positive1 = false, negative1 = false;
            double[] V1o = new double[3];
            Vettici[0] = new double[] { Box[0], Box[1], Box[2] };
            Vettici[1] = new double[] { Box[0], Box[1], Box[5] };
            Vettici[2] = new double[] { Box[0], Box[4], Box[2] };
            Vettici[3] = new double[] { Box[0], Box[4], Box[5] };
            Vettici[4] = new double[] { Box[3], Box[1], Box[2] };
            Vettici[5] = new double[] { Box[3], Box[1], Box[5] };
            Vettici[6] = new double[] { Box[3], Box[4], Box[2] };
            Vettici[7] = new double[] { Box[3], Box[4], Box[5] };
            for (i = 0; i < 8; i++)
            {
                MELNOTORMath.Vec3Sub(Vettici[i], Pt, V1o);

                if (MELNOTORMath.Vec3Dot(V1o, Vec) > 0)
                    positive1 = true;
                else
                    negative1 = true;
                if (positive1) if (negative1) return true;

            }

            return false;
        }
        /// <summary>
        /// Compares two curves with tolerances that depend on the type. Lines (type 2) match when
        /// their directions are parallel either way, |dot| ≥ 0.999; a missing dir is computed on
        /// demand, which changes that curve. Conics (type 6) need bitwise-equal radii and centres
        /// whose squared distance is at most 0.0001. NURBS (type 9) need identical header fields
        /// and every pole coordinate, weight included, within 0.0001. Any other type counts as
        /// equal once the types agree.
        /// </summary>
        public static bool EqualCurve(MELNOTORCurve C1, MELNOTORCurve C2)
        {
            if (C1.type != C2.type) return false;
            if (C1.type == 2)
            {
                LineCurve Lc1 = (LineCurve)C1, Lc2 = (LineCurve)C2;
                if (Lc1.dir == null) Lc1.InitDataCurve();
                if (Lc2.dir == null) Lc2.InitDataCurve();
                if (Math.Abs(MELNOTORMath.Vec3Dot(Lc1.dir, Lc2.dir)) < .999)
                    return false;
                return true;
            }
            if (C1.type == 6)
            {
                ConicCurve Cc1 = (ConicCurve)C1, Cc2 = (ConicCurve)C2;
                if (Cc1.R1 != Cc2.R1 || Cc1.R2 != Cc2.R2) return false;
                if (MELNOTORMath.Vec3DistanceNoSquare(Cc1.center, Cc2.center) > .0001)
                    return false;
                return true;
            }
            if (C1.type == 9)
            {
                NurbsCurve N1 = (NurbsCurve)C1, N2 = (NurbsCurve)C2;
                if (N1.offset != N2.offset || N1.rationalStatus != N2.rationalStatus ||
                    N1.periodicCurve != N2.periodicCurve || N1.order != N2.order ||
                    N1.num_poles != N2.num_poles) return false;
                for (int i = 0; i < N1.num_poles; i++)
                    for (int j = 0; j < 4; j++)
                        if (Math.Abs(N1.P[i, j] - N2.P[i, j]) > .0001)
                            return false;
                return true;
            }
            return true;
        }
        /// <summary>
        /// Compares the analytic shapes behind two faces; a face without surfData matches anything.
        /// Margin 0.99999 is the |dot| that two axes must reach, so opposite axes also match. For
        /// cylinders and cones, the unit vector between the two pointOnAxis values must also lie
        /// along the first axis, unless those points are within 0.0001. Extruded and revolved
        /// surfaces also compare their profile curves through EqualCurve. NURBS need identical
        /// headers and every pole, stored U-fastest, within 0.0001 per coordinate; any type not
        /// listed matches once the types agree.
        /// </summary>
        public static bool EqualSurface(FacciaBly F1, FacciaBly F2)
        {
            if (F1.surfData == null || F2.surfData == null)
                return true;
            if (F1.surfData.type != F2.surfData.type)
                return false;
            double Margin = .99999;
            if (F1.surfData.type == Surf.CYLINDER)
            {
                CylinderSurface Cs1 = (CylinderSurface)F1.surfData,
                    Cs2 = (CylinderSurface)F2.surfData;
                double[] punttemp;
                double tmp;
                if (Math.Abs(Cs1.R - Cs2.R) > .001) return false;
                if (Math.Abs(MELNOTORMath.Vec3Dot(Cs1.Axis[2], Cs2.Axis[2])) < Margin)
                    return false;
                punttemp = new double[3];
                MELNOTORMath.Vec3Sub(Cs1.pointOnAxis, Cs2.pointOnAxis, punttemp);
                tmp = MELNOTORMath.Vec3Unitize(punttemp);
                if (tmp > .0001 && Math.Abs(MELNOTORMath.Vec3Dot(punttemp, Cs1.Axis[2])) < Margin)
                    return false;

                return true;

            }
            if (F1.surfData.type == Surf.CONE)
            {
                ConeSurface Cs1 = (ConeSurface)F1.surfData,
                    Cs2 = (ConeSurface)F2.surfData;
                double[] punttemp;
                double tmp;
                if (Math.Abs(Cs1.halfAngle - Cs2.halfAngle) > .001)
                    return false;
                if (Math.Abs(MELNOTORMath.Vec3Dot(Cs1.Axis[2], Cs2.Axis[2])) < Margin)
                    return false;
                punttemp = new double[3];
                MELNOTORMath.Vec3Sub(Cs1.pointOnAxis, Cs2.pointOnAxis, punttemp);
                tmp = MELNOTORMath.Vec3Unitize(punttemp);
                if (tmp > .0001 && Math.Abs(MELNOTORMath.Vec3Dot(punttemp, Cs1.Axis[2])) < Margin)
                    return false;

                return true;
            }
            if (F1.surfData.type == Surf.SPHERE)
            {
                SphereSurface Cs1 = (SphereSurface)F1.surfData,
                    Cs2 = (SphereSurface)F2.surfData;
                if (Cs1.R != Cs2.R) return false;

                if (MELNOTORMath.Vec3DistanceNoSquare(Cs1.center, Cs2.center) > Margin)
                    return false;
                return true;
            }
            if (F1.surfData.type == Surf.TORUS)
            {
                TorusSurface Cs1 = (TorusSurface)F1.surfData,
                    Cs2 = (TorusSurface)F2.surfData;
                if (Cs1.R != Cs2.R || Cs1.r != Cs2.r) return false;
                if (MELNOTORMath.Vec3DistanceNoSquare(Cs1.center, Cs2.center) > .0001)
                    return false;
                if (Math.Abs(MELNOTORMath.Vec3Dot(Cs1.Axis[2], Cs2.Axis[2])) < Margin) return false;
                return true;
            }
            if (F1.surfData.type == Surf.EXTRUDE)
            {
                ExtrudeSurface Cs1 = (ExtrudeSurface)F1.surfData,
                    Cs2 = (ExtrudeSurface)F2.surfData;
                if (Math.Abs(MELNOTORMath.Vec3Dot(Cs1.extrudeDir, Cs2.extrudeDir)) < Margin)
                    return false;
                if (!EqualCurve(Cs1.CBly, Cs2.CBly)) return false;
                return true;
            }
            if (F1.surfData.type == Surf.REVOLVE)
            {
                RevolvedSurface Cs1 = (RevolvedSurface)F1.surfData,
                    Cs2 = (RevolvedSurface)F2.surfData;
                if (Math.Abs(MELNOTORMath.Vec3Dot(Cs1.Axis[2], Cs2.Axis[2])) < Margin) return false;
                if (!EqualCurve(Cs1.CBly, Cs2.CBly)) return false;
                return true;
            }
            if (F1.surfData.type == Surf.PLANE)
            {
                PlaneSurface Cs1 = (PlaneSurface)F1.surfData,
                    Cs2 = (PlaneSurface)F2.surfData;
                if (Math.Abs(MELNOTORMath.Vec3Dot(Cs1.Axis[2], Cs2.Axis[2])) < Margin) return false;
                return true;
            }
            if (F1.surfData.type == Surf.NURBS)
            {
                NurbsSurf N1 = (NurbsSurf)F1.surfData, N2 = (NurbsSurf)F2.surfData;
                if (N1.offset != N2.offset || N1.rationalStatus != N2.rationalStatus ||
                    N1.periodic[0] != N2.periodic[0] || N1.periodic[1] != N2.periodic[1] ||
                    N1.orderU != N2.orderU || N1.orderV != N2.orderV || N1.numpU != N2.numpU ||
                    N1.numpV != N2.numpV)
                    return false;
                for (int j1 = 0; j1 < N1.numpV; j1++)
                    for (int j2 = 0; j2 < N1.numpU; j2++)
                        for (int j3 = 0; j3 < 4; j3++)
                            if (Math.Abs(N1.P[j2 + N1.numpU * j1, j3] - N2.P[j2 + N1.numpU * j1, j3]) > .0001)
                                return false;
            }
            return true;

        }
        /// <summary>
        /// Shortest link between two line segments, returned as a LineCurve from the closest point
        /// on the first to the closest point on the second, so its length is their distance. This
        /// overload and the next pin the endpoint arrays with fixed and pass raw pointers down to
        /// the four-pointer overload.
        /// </summary>
        public static LineCurve dist3D_Segment_to_Segment(LineCurve A, LineCurve B)
        {
            LineCurve result;
            unsafe
            {
                fixed (double* Adouble = A.start, Bdouble = A.end)
                    result = dist3D_Segment_to_Segment(Adouble, Bdouble, B);
            }
            return result;
        }

        public static unsafe LineCurve dist3D_Segment_to_Segment(double* start, double* end, LineCurve B)
        {
            LineCurve result;
            unsafe
            {
                fixed (double* Bdouble = B.start, Edouble = B.end)
                    result = dist3D_Segment_to_Segment(start, end, Bdouble, Edouble);
            }
            return result;
        }
        /// <summary>
        /// u and v are the directions of the two segments, and w runs from B's start to A's start.
        /// After the solver scales them in place, Bstart + w is the closest point on segment A and
        /// Bstart + v the closest point on segment B.
        /// </summary>
        unsafe public static LineCurve dist3D_Segment_to_Segment(double[] start, double[] end,
                                                                     double[] Bstart, double[] Bend)
        {
            double[] u = { end[0] - start[0], end[1] - start[1], end[2] - start[2] };
            double[] v = { Bend[0] - Bstart[0], Bend[1] - Bstart[1], Bend[2] - Bstart[2] };
            double[] w = { start[0] - Bstart[0], start[1] - Bstart[1], start[2] - Bstart[2] };
            double[] dep = new double[3];
            double[] dep2 = new double[3];
            dist3D_Segment_to_Segment(u, v, w);
            dep[0] = Bstart[0] + w[0]; dep[1] = Bstart[1] + w[1]; dep[2] = Bstart[2] + w[2];

            dep2[0] = Bstart[0] + v[0]; dep2[1] = Bstart[1] + v[1]; dep2[2] = Bstart[2] + v[2];

            return new LineCurve(dep, dep2);
        }
        /// <summary>
        /// Same as the array version, reading x, y and z at offsets 0, 1 and 2 from each endpoint
        /// pointer.
        /// </summary>
        unsafe public static LineCurve dist3D_Segment_to_Segment(double* start, double* end,
                                                                     double* Bstart, double* Bend)
        {
            double[] u = { *end - *start, *(end + 1) - *(start + 1), *(end + 2) - *(start + 2) };
            double[] v = { *Bend - *Bstart, *(Bend + 1) - *(Bstart + 1), *(Bend + 2) - *(Bstart + 2) };
            double[] w = { *start - *Bstart, *(start + 1) - *(Bstart + 1), *(start + 2) - *(Bstart + 2) };
            double[] dep = new double[3];
            double[] dep2 = new double[3];
            dist3D_Segment_to_Segment(u, v, w);
            dep[0] = *Bstart + w[0]; dep[1] = *(Bstart + 1) + w[1]; dep[2] = *(Bstart + 2) + w[2];

            dep2[0] = *Bstart + v[0]; dep2[1] = *(Bstart + 1) + v[1]; dep2[2] = *(Bstart + 2) + v[2];

            return new LineCurve(dep, dep2);
        }

        /// <summary>
        /// Float endpoints are widened to double before solving, so the result is in double
        /// precision.
        /// </summary>
        public unsafe static LineCurve dist3D_Segment_to_Segment(float* start, float* end, float* Bstart, float* Bend)
        {
            double[] u = { *end - *start, *(end + 1) - *(start + 1), *(end + 2) - *(start + 2) };
            double[] v = { *Bend - *Bstart, *(Bend + 1) - *(Bstart + 1), *(Bend + 2) - *(Bstart + 2) };
            double[] w = { *start - *Bstart, *(start + 1) - *(Bstart + 1), *(start + 2) - *(Bstart + 2) };
            double[] dep = new double[3];
            double[] dep2 = new double[3];
            dist3D_Segment_to_Segment(u, v, w);
            dep[0] = *Bstart + w[0]; dep[1] = *(Bstart + 1) + w[1]; dep[2] = *(Bstart + 2) + w[2];

            dep2[0] = *Bstart + v[0]; dep2[1] = *(Bstart + 1) + v[1]; dep2[2] = *(Bstart + 2) + v[2];

            return new LineCurve(dep, dep2);
        }

        /// <summary>
        /// Finds the closest points of segments A = start + s·u and B = Bstart + t·v, with s and t
        /// in [0, 1], given w = start − Bstart. The result replaces the inputs: u becomes s·u, v
        /// becomes t·v and w becomes w + s·u. Example: u = (1,0,0), v = (0,1,0), w = (−2,−1,0) give
        /// a = 1, b = 0, c = 1, d = −2, e = −1. The numerator sc = 2 exceeds denom, so s is clamped
        /// to 1; then t = −1 is clamped to 0, so the closest points are (1,0,0) on A and B's start.
        /// </summary>
        public static void dist3D_Segment_to_Segment(double[] u, double[] v, double[] w)
        {
            double SMALL_NUM = .00000000000000022204460492503130808472633361816;// anything that avoids division overflow
            double a = MELNOTORMath.Vec3Dot(u, u);         // always >= 0
            double b = MELNOTORMath.Vec3Dot(u, v);
            double c = MELNOTORMath.Vec3Dot(v, v);
            double d = MELNOTORMath.Vec3Dot(u, w);
            double e = MELNOTORMath.Vec3Dot(v, w);
            double denom = a * c - b * b;   // always >= 0
            double sc, tc;
            double denomsc = denom, denomtc = denom;


            // compute the line parameters of the two closest points
            if (denom < SMALL_NUM)
            { // the lines are almost parallel
                // Parallel segments: s is fixed at 0 and t is solved for A's start point; the
                // t-edge tests below still clamp it.
                sc = 0.0;
                denomsc = 1.0;  // to prevent possible division by 0.0 later
                tc = e;
                denomtc = c;

            }
            else
            {            // get the closest points on the infinite lines
                sc = (b * e - c * d);
                tc = (a * e - b * d);
                // sc and tc are still numerators over denom at this point, so comparing sc with
                // denomsc is comparing s with 1.
                if (sc < 0.0)
                { // sc < 0 => the s=0 edge is visible
                    sc = 0.0;
                    tc = e;
                    denomtc = c;

                }
                else if (sc > denomsc)
                {  // sc > 1 => the s=1 edge is visible
                    sc = denomsc;
                    tc = e + b;
                    denomtc = c;

                }

            }

            // tc < 0 => the t=0 edge is visible
            if (tc < 0.0)
            {
                // With t clamped to 0, the best s on A is −d / a, itself clamped to [0, 1].
                tc = 0.0;
                // recompute sc for this edge
                if (-d < 0.0)
                {
                    sc = 0.0;

                }
                else if (-d > a)
                {

                    sc = denomsc;

                }
                else
                {

                    sc = -d;
                    denomsc = a;

                }

            }
            else if (tc > denomtc)
            {  // tc > 1 => the t=1 edge is visible

                // With t clamped to 1, the best s is (b − d) / a, clamped to [0, 1].
                tc = denomtc;
                // recompute sc for this edge
                if ((-d + b) < 0.0)
                {

                    sc = 0;
                    denomsc = a;

                }
                else if ((-d + b) > a)
                {

                    sc = denomsc;

                }
                else
                {

                    sc = (-d + b);
                    denomsc = a;

                }

            }

            // finally do the division to get sc and tc
            sc = (Math.Abs(sc) < SMALL_NUM ? 0.0 : sc / denomsc);
            // A numerator below SMALL_NUM gives 0 without dividing, so a zero-length segment with
            // a zero numerator does not divide by a zero denominator.
            tc = (Math.Abs(tc) < SMALL_NUM ? 0.0 : tc / denomtc);

            // get the difference of the two closest points
            for (int i = 0; i < 3; i++)
            {
                // Writes the results over the inputs, as described for this method; callers read w
                // and v afterwards.
                u[i] *= sc;
                v[i] *= tc;
                w[i] += u[i];
            }
        }

        /// <summary>
        /// Same solve as the segment version but for the infinite lines through A and B, with no
        /// clamping. Returns a LineCurve from the closest point on line A to the closest point on
        /// line B. For parallel lines s is 0, and t is solved with the larger of b and c as
        /// denominator.
        /// </summary>
        public static LineCurve shortesLinebetween(LineCurve A, LineCurve B)
        {
            LineCurve sD = null;
            double SMALL_NUM = .00000000000000022204460492503130808472633361816;
            double[] u = new double[] { A.end[0] - A.start[0], A.end[1] - A.start[1], A.end[2] - A.start[2] };
            double[] v = new double[] { B.end[0] - B.start[0], B.end[1] - B.start[1], B.end[2] - B.start[2] };
            double[] w = new double[] { A.start[0] - B.start[0], A.start[1] - B.start[1], A.start[2] - B.start[2] };
            double a = MELNOTORMath.Vec3Dot(u, u);
            double b = MELNOTORMath.Vec3Dot(u, v);
            double c = MELNOTORMath.Vec3Dot(v, v);
            double d = MELNOTORMath.Vec3Dot(u, w);
            double e = MELNOTORMath.Vec3Dot(v, w);
            double Det = a * c - b * b;

            double s, t;
            if (Det < SMALL_NUM)
            {
                s = 0;
                t = (b > c ? d / b : e / c);  // use the largest denominator
            }
            else
            {
                s = (b * e - c * d) / Det;
                t = (a * e - b * d) / Det;
            }
            //Compute 3 closest points
            for (int i = 0; i < 3; i++)
            {
                u[i] *= s;
                v[i] *= t;
                w[i] += u[i];
            }
            double[] base1 = new double[3];
            double[] direzione = new double[3];
            base1[0] = B.start[0] + w[0];
            base1[1] = B.start[1] + w[1];
            base1[2] = B.start[2] + w[2];
            direzione[0] = B.start[0] + v[0];
            direzione[1] = B.start[1] + v[1];
            direzione[2] = B.start[2] + v[2];



            sD = new LineCurve(base1, direzione);
            return sD;
        }
        /// <summary>
        /// Removes hits on hidden geometry: an edge that is hidden or whose model is hidden, or a
        /// face whose model or component is hidden. Iterating backwards keeps indices valid across
        /// RemoveAt. Edge hits with no model are checked only for their own visibility.
        /// </summary>
        public static void ScartaBlankati(List<TraceObjR> OL)
        {
            for (int i = OL.Count - 1; i >= 0; i--)
            {
                if (OL[i].type == 1)
                {
                    if (!OL[i].ER.isVisible || (OL[i].ER.MR != null && !OL[i].ER.MR.isVisible))
                        OL.RemoveAt(i);
                }
                else if (!OL[i].FR.MR.isVisible || !OL[i].FR.MR.CR.isVisible)
                    OL.RemoveAt(i);
            }
        }

        /// <summary>
        /// Keeps one hit per type and face/edge reference, the one with the smaller dist. When
        /// entry i is farther it is removed and the inner loop ends; otherwise j is removed and i
        /// is decremented, because the later entries have shifted down. With equal dist the earlier
        /// entry j is removed.
        /// </summary>
        public static void ScartaDoppioni(List<TraceObjR> OL)
        {
            for (int i = OL.Count - 1; i >= 0; i--)
                for (int j = i - 1; j >= 0; j--)
                    if (OL[i].type == OL[j].type && OL[i].FR == OL[j].FR && OL[i].ER == OL[j].ER)
                        if (OL[i].dist > OL[j].dist)
                        {
                            OL.RemoveAt(i); break;
                        }
                        else
                        {
                            OL.RemoveAt(j); i--;
                        }
        }

        /// <summary>
        /// Drops hits that lie more than 0.000001 on the positive side of the section plane of
        /// R.LS. The plane's origin is the translation (entries 12..14) of HnPl.TotMat and its
        /// normal is the third axis (entries 8..10). That normal is not unitised, so the tolerance
        /// scales with its length. Without R.LS nothing is removed.
        /// </summary>
        public static void ScartaOltrePianoLS(RenderC R, List<TraceObjR> OL)
        {
            if (R.LS == null) return;

            double[] point = new double[3], Base, normale;
            Base = new double[] { R.LS.HnPl.TotMat[12], R.LS.HnPl.TotMat[13], R.LS.HnPl.TotMat[14] };
            normale = new double[] { R.LS.HnPl.TotMat[8], R.LS.HnPl.TotMat[9], R.LS.HnPl.TotMat[10] };

            for (int i = OL.Count - 1; i >= 0; i--)
            {
                MELNOTORMath.Vec3Sub(OL[i].point, Base, point);
                if (MELNOTORMath.Vec3Dot(point, normale) > .000001)
                    OL.RemoveAt(i);
            }

        }

        /// <summary>
        /// Picks against both lists in RenderModels of the root component; R's face and edge flags
        /// decide what is tested.
        /// </summary>
        public static bool TraceARay2(RenderC R, AssemblyBly Assy, double[] V0, double[] V1,
                                     bool precise, out TraceObjR[] OA)
        {
            OA = null;
            if (Assy.RootCompo == null) return false;
            List<ModelloBlyR> MRL = new List<ModelloBlyR>();
            for (int i = 0; i < 2; i++)
                MRL.AddRange(Assy.RootCompo.RenderModels[i]);
            return TraceARay2(MRL, R, Assy, false, V0, V1, precise, out OA);
        }

        /// <summary>
        /// Same, but NoFilter true tests faces and edges regardless of R.selectFace and
        /// R.selectEdge.
        /// </summary>
        public static bool TraceARay2(RenderC R, AssemblyBly Assy, bool NoFilter, double[] V0, double[] V1,
                                   bool precise, out TraceObjR[] OA)
        {
            OA = null;
            if (Assy.RootCompo == null) return false;
            List<ModelloBlyR> MRL = new List<ModelloBlyR>();
            for (int i = 0; i < 2; i++)
                MRL.AddRange(Assy.RootCompo.RenderModels[i]);
            return TraceARay2(MRL, R, Assy, NoFilter, V0, V1, precise, out OA);
        }


        /// <summary>
        /// Adds an edge hit for every edge whose E.pl passes within Margin of the ray. Three
        /// sources are searched: the loops of the section model's transparent faces
        /// (R.LS.SMR.FRLTrans), the free curves of the root part, and the MEL edges of each visible
        /// model in MRL. Before testing, the ray is moved into the owner's local coordinates with
        /// the inverse component matrix. Returns true when EL holds any hit, including hits added
        /// before this call.
        /// </summary>
        public static bool SelectEdge(RenderC R, AssemblyBly Assy, List<ModelloBlyR> MRL, double[] V0, double[] V1,
                                          List<TraceObjR> EL)
        {
            // The pick tolerance is 10 × zoom, so it follows the view scale.
            double Margin = 10 * R.zoom;
            double[][] Ax = new double[3][];
            double[] TMat = MELNOTORMath.IdentiMat(), TInv = new double[16], TInv2 = new double[16];
            double dist;
            int i, Side;
            LineCurve St, Sn, Sm1, Sm0;
            double[] IniEnd = new double[3];
            double[] Inip = new double[3];

            // Ax becomes an orthonormal frame with Z along the ray, and TMat holds it with V0 as
            // the origin in entries 12..14.
            Ax[2] = MELNOTORMath.Vec3Sub(V1, V0);
            MELNOTORMath.Vec3Unitize(Ax[2]);
            MELNOTORMath.AxisFromZ(Ax);

            for (i = 0; i < 3; i++)
            {
                TMat[i] = Ax[0][i];
                TMat[i + 4] = Ax[1][i];
                TMat[i + 8] = Ax[2][i];
                TMat[i + 12] = V0[i];
            }
            St = null;
            if (R.LS != null)
            {
                foreach (FacciaBlyR FR in R.LS.SMR.FRLTrans)
                {
                    MELNOTORMath.invertMatrix(FR.MR.CR.Mat, TInv2);
                    MELNOTORMath.MultMat(FR.MR.CR.Mat, TMat, TInv);
                    // Look for a match near mupliple edges
                    MELNOTORMath.TransformPoint(V0, TInv2, Inip);
                    MELNOTORMath.TransformPoint(V1, TInv2, IniEnd);
                    Sm0 = new LineCurve(Inip, IniEnd);
                    foreach (LoopBly L in FR.F.Loops)
                        foreach (EdgeBly E in L.EL)
                            if (E.pl != null && E.CBly != null)
                            {
                                // dist3D_to_Segment returns the connecting segment between the
                                // edge and the ray, or null; its start becomes the hit point.
                                St = E.pl.dist3D_to_Segment(Sm0, Margin, out Side);
                                if (St != null && St.Length <= Margin)
                                {
                                    dist = MELNOTORMath.Vec3Distance(Inip, St.start);
                                    // Distances are scaled by 0.95, so an edge hit and a face hit
                                    // at the same depth sort with the edge first in TraceARay2.
                                    EL.Add(new TraceEdgeR(new EdgeBlyR(FR.MR, E), St.start, dist * .95));
                                }
                            }

                }
            }

            if (Assy.RootCompo.Part.Curve != null)
            {
                MELNOTORMath.invertMatrix(Assy.RootCompo.Mat, TInv2);
                MELNOTORMath.MultMat(Assy.RootCompo.Mat, TMat, TInv);
                // Look for a match near mupliple edges
                MELNOTORMath.TransformPoint(V0, TInv2, Inip);
                MELNOTORMath.TransformPoint(V1, TInv2, IniEnd);
                Sn = new LineCurve(Inip, IniEnd);
                foreach (CurveParteBly C in Assy.RootCompo.Part.Curve)
                    foreach (EdgeBly E in C.Curve)
                        if (E.pl != null && E.CBly != null)
                        {
                            St = E.pl.dist3D_to_Segment(Sn, Margin, out Side);
                            if (St != null && St.Length <= Margin)
                            {
                                dist = MELNOTORMath.Vec3Distance(V0, St.start);
                                // The curve edge gets a null model, so TraceObjR keeps St.start as
                                // given; this distance is measured from the world-space V0.
                                EL.Add(new TraceEdgeR(new EdgeBlyR(null, E), St.start, dist * .95));
                            }
                        }
            }

            foreach (ModelloBlyR M in MRL)
                if (M.CR.isVisible && M.M.MEL != null)
                {
                    MELNOTORMath.invertMatrix(M.CR.Mat, TInv2);
                    MELNOTORMath.MultMat(M.CR.Mat, TMat, TInv);
                    // Look for a match near mupliple edges
                    MELNOTORMath.TransformPoint(V0, TInv2, Inip);
                    MELNOTORMath.TransformPoint(V1, TInv2, IniEnd);
                    Sm1 = new LineCurve(Inip, IniEnd);
                    foreach (EdgeBly E in M.M.MEL)
                        if (E.pl != null)
                        {
                            St = E.pl.dist3D_to_Segment(Sm1, Margin, out Side);
                            if (St != null && St.Length <= Margin)
                            {
                                dist = MELNOTORMath.Vec3Distance(Inip, St.start);
                                EL.Add(new TraceEdgeR(new EdgeBlyR(M, E), St.start, dist * .95));
                            }
                        }
                }

            return EL.Count > 0;

        }
        /// <summary>
        /// Closest approach of the infinite lines through A and B. Writes the point on line A to pt
        /// and returns the gap to the matching point on line B, which is 0 when the lines meet. A
        /// zero-length input or parallel lines return double.MaxValue and leave pt unchanged.
        /// Example: A from (0,0,0) to (1,0,0) and B from (0,1,1) to (0,2,1) give Q = 0 and R = −1,
        /// so pt = (0,0,0), the point on B is (0,0,1) and the result is 1.
        /// </summary>
        public static double IntersectionLineLine(double[] AStart, double[] AEnd, double[] BStart, double[] BEnd, ref double[] pt)
        {
            //algorithm source http://www.realtimerendering.com/intersections.html tr.11.4.1 
            double EPS = 2.22044604925031308084726333618164062E-16;
            double[] V = new double[3];
            double[] d2 = new double[] { BEnd[0] - BStart[0], BEnd[1] - BStart[1], BEnd[2] - BStart[2] };
            double[] d1 = new double[] { AStart[0] - BStart[0], AStart[1] - BStart[1], AStart[2] - BStart[2] };
            if (MELNOTORMath.Vec3ModNoSqtr(d2) < EPS)
                // collinear or simply not intersecting
                return double.MaxValue;
            double[] d0 = new double[] { AEnd[0] - AStart[0], AEnd[1] - AStart[1], AEnd[2] - AStart[2] };
            if (MELNOTORMath.Vec3ModNoSqtr(d0) < EPS)
                // collinear or simply not intersecting
                return double.MaxValue;
            // compute denominator
            double dotabcd = d1[0] * d2[0] + d1[1] * d2[1] + d1[2] * d2[2];
            double dotbcad = d2[0] * d0[0] + d2[1] * d0[1] + d2[2] * d0[2];
            double dotacbd = d1[0] * d0[0] + d1[1] * d0[1] + d1[2] * d0[2];
            double dotaabb = d2[0] * d2[0] + d2[1] * d2[1] + d2[2] * d2[2];
            double dotbbaa = d0[0] * d0[0] + d0[1] * d0[1] + d0[2] * d0[2];
            double demQ = (dotbbaa * dotaabb - dotbcad * dotbcad);
            if (Math.Abs(demQ) < EPS)
                // collinear or simply not intersecting
                return double.MaxValue;
            // compute numerator for Q
            double numQ = dotabcd * dotbcad - dotacbd * dotaabb;
            // compute Q
            double Q = numQ / demQ;
            // compute R
            double R = (dotabcd + dotbcad * Q) / dotaabb;
            // compute points
            pt[0] = AStart[0] + Q * d0[0];
            pt[1] = AStart[1] + Q * d0[1];
            pt[2] = AStart[2] + Q * d0[2];
            V[0] = BStart[0] + R * d2[0];
            V[1] = BStart[1] + R * d2[1];
            V[2] = BStart[2] + R * d2[2];
            // return dist pfpr asserting is the expected result
            return MELNOTORMath.Vec3Distance(pt, V);
        }
        /// <summary>
        /// Another way to get the closest approach of two infinite lines. s and t are the
        /// parameters of the closest points on A and B; pt gets the point on A and the distance
        /// between the two points is returned. Parallel lines do not fail here: s = 0 and t is
        /// solved with the larger of b and c as denominator.
        /// </summary>
        unsafe public static double IntersectionLineLine2(double[] AStart, double[] AEnd, double[] BStart, double[] BEnd, ref double[] pt)
        {
            double EPS = 2.22044604925031308084726333618164062E-16;
            double[] U = new double[] { AEnd[0] - AStart[0], AEnd[1] - AStart[1], AEnd[2] - AStart[2] };
            double[] V = new double[] { BEnd[0] - BStart[0], BEnd[1] - BStart[1], BEnd[2] - BStart[2] };
            double[] W = new double[] { AStart[0] - BStart[0], AStart[1] - BStart[1], AStart[2] - BStart[2] };
            double a = MELNOTORMath.Vec3Dot(U, U);
            double b = MELNOTORMath.Vec3Dot(U, V);
            double c = MELNOTORMath.Vec3Dot(V, V);
            double d = MELNOTORMath.Vec3Dot(U, W);
            double e = MELNOTORMath.Vec3Dot(V, W);
            double Det = a * c - b * b;
            double s, t;
            if (Det < EPS)
            {
                s = 0; t = (b > c ? d / b : e / c);
            }
            else
            {
                s = (b * e - c * d) / Det; t = (a * e - b * d) / Det;
            }
            for (int i = 0; i < 3; i++)
            {
                U[i] *= s; V[i] *= t; W[i] += U[i];
            }
            double[] AP_Start=new double[] { 
                    BStart[0] + W[0],
                     BStart[1] + W[1],
                     BStart[2] + W[2] },
                    AP_End=new double[]{
                     BStart[0] + V[0],
                     BStart[1] + V[1],
                     BStart[2] + V[2] };

            for (int i = 0; i < 3; i++)
            {
                pt[i] = AP_Start[i];
            }
            double res = Math.Sqrt((AP_End[0] - AP_Start[0]) * (AP_End[0] - AP_Start[0]) +
                (AP_End[1] - AP_Start[1]) * (AP_End[1] - AP_Start[1]) +
                (AP_End[2] - AP_Start[2]) * (AP_End[2] - AP_Start[2]));
            return res;
        }

        /// <summary>
        /// Line where two planes meet, each plane given by a point and a normal, returned as points
        /// A and B on that line. Both normals are unitised in place, which changes the callers'
        /// arrays. Only exactly equal unit normals return false. u = n1 × n2 runs along the line,
        /// and v = n1 × u lies in plane 1 across it, so the line from baricentro1 along v meets
        /// plane 2 at A. B is A + 100u, where u has length sin of the angle between the planes. A
        /// and B are allocated when null.
        /// </summary>
        public static bool IntersectionPlanePlane(double[] baricentro1, double[] normal1, double[] baricentro2, double[] normal2, ref double[] A, ref double[] B)
        {
            MELNOTORMath.Vec3Unitize(normal1);
            MELNOTORMath.Vec3Unitize(normal2);
            double dpr = MELNOTORMath.Vec3Dot(normal1, normal2);
            if (dpr == 1)
                return false;

            if (A == null)
                A = new double[3];
            if (B == null)
                B = new double[3];

            double[] u = MELNOTORMath.Vec3Cross(normal1, normal2);
            double[] v = MELNOTORMath.Vec3Cross(normal1, u);
            double[] planeEquationPlane2 = new double[4];

            PlaneEquationFromPointAndVector(normal2, baricentro2, planeEquationPlane2);

            IntersectionLinePlane(baricentro1, new double[] { baricentro1[0] + 100 * v[0], baricentro1[1] + 100 * v[1], baricentro1[2] + 100 * v[2] },
                        planeEquationPlane2, A);
            B[0] = A[0] + 100 * u[0];
            B[1] = A[1] + 100 * u[1];
            B[2] = A[2] + 100 * u[2];
            return true;
        }

        /// <summary>
        /// Determinant of a 3 × 3 matrix stored row by row, by the rule of Sarrus.
        /// </summary>
        public static double determinant(double[] mat)
        {
            return
                mat[0] * mat[4] * mat[8] + mat[1] * mat[5] * mat[6] + mat[2] * mat[3] * mat[7]
                - mat[2] * mat[4] * mat[6] - mat[0] * mat[5] * mat[7] - mat[1] * mat[3] * mat[8];
        }

        /// <summary>
        /// Point shared by three planes, each given by a point b and normal n, solved by Cramer's
        /// rule on n_i · x = n_i · b_i. Returns false when |det| &lt; 0.000001 (parallel normals,
        /// or all three normals in one plane) and leaves P unchanged. For each coordinate j, column
        /// j is replaced by the constants, and the result is rounded to 15 decimals. Example:
        /// normals along x, y and z through (2,0,0), (0,3,0) and (0,0,4) give det 1 and P =
        /// (2,3,4).
        /// </summary>
        public static bool IntersectionPlanePlanePlane(double[] b1, double[] n1,
            double[] b2, double[] n2,
            double[] b3, double[] n3, ref double[] P)
        {
            double deter;
            double[][] p0 = new double[][]{
                     n1,
                     n2,
                     n3 };

            double[][] pt = new double[][]{
                     b1,
                     b2,
                     b3 };

            double[] matrix = new double[9];
            double[] matrix_n = new double[9];
            double[] great_matrix = new double[3];
            for (int i = 0; i < 3; i++)
                great_matrix[i] = pt[i][0] * p0[i][0] + pt[i][1] * p0[i][1] + pt[i][2] * p0[i][2];

            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    matrix[i * 3 + j] = p0[i][j];

            deter = determinant(matrix);

            if (Math.Abs(deter) < .000001) return false;

            for (int j = 0; j < 3; j++)
            {
                for (int i = 0; i < 9; i++)
                    matrix_n[i] = matrix[i];
                for (int i = 0; i < 3; i++)
                    matrix_n[i * 3 + j] = great_matrix[i];
                P[j] = Math.Round(determinant(matrix_n) / deter,15);
            }
            return true;
        }

        /// <summary>
        /// Slab test: true when the segment start→end, with t in [0, 1], meets the box {min xyz,
        /// max xyz}. ind and indO always equal the axis i, while loI and hiI step from 0 and 3. On
        /// each axis the box limits t to [tmin, tmax] and the running [lo, hi] is narrowed. An
        /// empty range, or a segment wholly beyond one face, returns false.
        /// </summary>
        public static bool intersect(double[] start, double[] end, double[] box, double[] point)
        {
            double lo = 0, hi = 1, tmin, tmax;
            int loI = 0, hiI = 3;
            int ind = 0, indO = 0;
            for (int i = 0; i < 3; i++)
            {
                if (start[ind] < end[indO])
                {
                    if (start[ind] > box[hiI] || end[indO] < box[loI]) return false;
                    double d = end[indO] - start[ind];
                    tmin = (start[ind] < box[loI]) ? (box[loI] - start[ind]) / d : 0;
                    tmax = (end[indO] > box[hiI]) ? (box[hiI] - start[ind]) / d : 1;
                }
                else
                {
                    if (end[indO] > box[hiI] || start[ind] < box[loI]) return false;
                    double d = end[indO] - start[ind];
                    tmin = (start[ind] > box[hiI]) ? (box[hiI] - start[ind]) / d : 0;
                    tmax = (end[indO] < box[loI]) ? (box[loI] - start[ind]) / d : 1;
                }
                if (tmin > lo) lo = tmin;
                if (tmax < hi) hi = tmax;
                if (hi < lo) return false;
                loI++; hiI++; ind++; indO++;
            }
            return true;
        }

        /// <summary>
        /// Grows Box by RTool + Margin on every side and runs the slab test of intersect on V0 →
        /// V1; SelectFace and TraceARay2 call it with RTool 0 and Margin 0.1.
        /// </summary>
        public static bool IntersectionLineBoxOld(double[] V0, double[] V1, double[] Box, double RTool, double Margin)
        {
            double RT = RTool + Margin;
            double[] V0_, V1_;
            double[] v = new double[3];
            V0_ = v;
            V1_ = new double[] { Box[0] - RT, Box[1] - RT, Box[2] - RT,
                                 Box[3] + RT, Box[4] + RT, Box[5] + RT };

            return intersect(V0, V1, V1_, V0_);
        }

        /// <summary>
        /// Snaps the first 12 entries of a 4 × 4 matrix to exact cosines. Each value is read as an
        /// angle acos(v) in degrees. When that angle equals its 1-decimal rounding at 5 decimals,
        /// the entry becomes the cosine of the rounded angle, or exactly 0 at 90°; for example
        /// 6e-17 gives 90.00000° and becomes 0. Values outside [−1, 1] give NaN and are left
        /// unchanged, and entries 12..15 are never touched.
        /// </summary>
        public static void Pulisci_Matrice_Pezzo(double[] Matrix)
        {
            double param;
            for (int i = 0; i < 12; i += 4)
                for (int j = 0; j < 4; j++)
                {
                    param = Math.Acos(Matrix[i + j]) * (180 / Math.PI);
                    if (Math.Round(param, 1) == Math.Round(param, 5))
                        if (Math.Abs(Math.Round(param, 1)) == 90)
                            Matrix[i + j] = 0;
                        else
                            Matrix[i + j] = Math.Cos(Math.Round(param, 1) * (Math.PI / 180));
                }
        }

        /// <summary>
        /// Unitises the normal and snaps each component to an exact cosine in the same way as
        /// Pulisci_Matrice_Pezzo, checking at 4 decimals. Then, if any component rounds to ±1 at 8
        /// decimals, the vector is set to exactly that axis with zeros elsewhere, and the method
        /// returns.
        /// </summary>
        public static void Bonifica_Normale(double[] Normale)
        {
            MELNOTORMath.Vec3Unitize(Normale);
            double param;
            for (int i = 0; i < 3; i++)
            {
                param = Math.Acos(Normale[i]) * (180 / Math.PI);
                if (Math.Round(param, 1) == Math.Round(param, 4))
                    if (Math.Abs(Math.Round(param, 1)) == 90)
                        Normale[i] = 0;
                    else
                        Normale[i] = Math.Cos(Math.Round(param, 1) * (Math.PI / 180));
            }

            for (int j = 0; j < 3; j++)
                if (Math.Abs(Math.Round(Normale[j], 8)) == 1)
                {
                    for (int i = 0; i < 3; i++)
                        if (i == j) Normale[i] = Math.Round(Normale[j], 8);
                        else Normale[i] = 0;
                    return;
                }
        }

        /// <summary>
        /// Rebuilds an orthonormal frame from the vectors stored at entries (0, 4, 8) and (1, 5,
        /// 9). The first is only unitised, the third (entries 2, 6, 10) becomes the unit cross
        /// product of the first two, and the second is recomputed as third × first so it is exactly
        /// perpendicular. All other entries are untouched.
        /// </summary>
        public static void OrthoNormalize(double[] Matrix)
        {
            double[] x, y, z;
            x = new double[] { Matrix[0], Matrix[4], Matrix[8] };
            y = new double[] { Matrix[1], Matrix[5], Matrix[9] };
            z = new double[3];
            MELNOTORMath.Vec3Unitize(x);
            MELNOTORMath.Vec3Unitize(y);
            MELNOTORMath.Vec3Cross(x, y, z);
            MELNOTORMath.Vec3Unitize(z);
            MELNOTORMath.Vec3Cross(z, x, y);
            Matrix[0] = x[0];
            Matrix[4] = x[1];
            Matrix[8] = x[2];
            Matrix[1] = y[0];
            Matrix[5] = y[1];
            Matrix[9] = y[2];
            Matrix[2] = z[0];
            Matrix[6] = z[1];
            Matrix[10] = z[2];
        }

        /// <summary>
        /// Nearest integer with halves going down, because the ceiling wins only when strictly
        /// closer: round(2.5) = 2 and round(−2.5) = −3.
        /// </summary>
        public static int round(double x)
        {
            int val = (int)(Math.Ceiling(x));
            int less = (int)(Math.Floor(x));
            return ((val - x) < (x - less) ? val : less);
        }

        /// <summary>
        /// Signed angle from pU to pV, in [−π, π]. When the dot product is not negative, the result
        /// is asin of the normalised cross product; otherwise that angle is reflected past ±π/2
        /// according to the sign of the cross product. Exactly opposite vectors have a cross
        /// product of 0 and give −π, and a zero-length vector returns 0. The asin argument is
        /// clamped to [−1, 1] against rounding.
        /// </summary>
        public static double Angle2D(double[] pU, double[] pV)
        {
            double LenProduct = Math.Sqrt(MELNOTORMath.Vec2ModNoSquare(pU) *
                                        MELNOTORMath.Vec2ModNoSquare(pV));

            if (Math.Abs(LenProduct) < .00000000000000010)
                return 0;
            if (pU[0] * pV[0] + pU[1] * pV[1] >= 0)
                return Math.Asin(Math.Max(Math.Min(MELNOTORMath.Vec2Cross(pU, pV) / LenProduct, 1.0), -1.0));
            else
            {
                double v = Math.Max(Math.Min(MELNOTORMath.Vec2Cross(pU, pV) / LenProduct, 1.0), -1.0);
                if (v > 0)
                    return Math.PI - Math.Asin(v);
                else
                    return -Math.PI - Math.Asin(v);
            }

        }
        /// <summary>
        /// Distance from the point to the infinite line through l1 and l2, as |cross| over the
        /// line's length; coincident l1 and l2 give NaN.
        /// </summary>
        public static double DistanceFromLine2D(double pointX, double pointY, double l1X, double l1Y, double l2X, double l2Y)
        {
            return Math.Abs((l2X - l1X) * (l1Y - pointY) - (l1X - pointX) * (l2Y - l1Y)) /
                   Math.Sqrt(Math.Pow(l2X - l1X, 2) + Math.Pow(l2Y - l1Y, 2));

        }

        /// <summary>
        /// Distance from C to segment AB, with r the projection parameter along AB. Inside the
        /// segment (0 ≤ r ≤ 1) the perpendicular distance is used; otherwise the distance to the
        /// nearer endpoint, and r is reset to 0 or 1. Example: C = (2,1), A = (0,0) and B = (1,0)
        /// give r = 2, so the result is √2, measured to B, and r becomes 1.
        /// </summary>
        public static double DistanceFromLine2D2(double cx, double cy, double ax, double ay, double bx, double by, out double r)
        {
            //http://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment
            double r_num = (cx - ax) * (bx - ax) + (cy - ay) * (by - ay);
            double r_denom = (bx - ax) * (bx - ax) + (by - ay) * (by - ay);
            r = r_num / r_denom;
            double s = ((ay - cy) * (bx - ax) - (ax - cx) * (by - ay)) / r_denom;
            double distanceLine = double.MaxValue;
            if ((r >= 0) && (r <= 1))
                distanceLine=Math.Abs(s) * Math.Sqrt(r_denom);
            else
            {
                //Line is not inside of segment
                double distance1 = (cx - ax) * (cx - ax) + (cy - ay) * (cy - ay);
                double distance2 = (cx - bx) * (cx - bx) + (cy - by) * (cy - by);
                if (distance1 < distance2)
                {
                    r = 0;
                    distanceLine = Math.Sqrt(distance1);
                }
                else
                {
                    r = 1;
                    distanceLine = Math.Sqrt(distance2);
                }
            }
            return distanceLine;
        }

        /// <summary>
        /// Projects the vertex onto the infinite line through Va and Vb, writes the foot into
        /// pVertexProjected and returns the squared distance to it. distVaVb is the squared length,
        /// so u is the fraction along Va→Vb.
        /// </summary>
        unsafe public static double DistanceVertexToLineSquare(double* pVertex, double* pVa, double* pVb, double* pVertexProjected)
        {
            double[] va_vertex = new double[] {*pVertex - *pVa,
                                                 *(pVertex + 1) - *(pVa + 1),
                                               *(pVertex + 2) - *(pVa + 2) };
            double[] va_vb = new double[] {*pVb - *pVa,
                                              *(pVb + 1) - *(pVa + 1),
                                             *(pVb + 2) - *(pVa + 2) };
            double distVaVb = MELNOTORMath.Vec3DistanceNoSquare(pVa, pVb);

            double u = MELNOTORMath.Vec3Dot(va_vertex, va_vb) / distVaVb;
            //pVertexProjected = pVa + U*(pVb - pVa)
            for (int i = 0; i < 3; i++)
            {
                pVertexProjected[i] = pVa[i] + u * (va_vb)[i];
            }
            double distVerProject = MELNOTORMath.Vec3DistanceNoSquare(pVertexProjected, pVertex);
            return distVerProject;
        }


        /// <summary>
        /// Array version of the projection. It returns 0 and leaves pVertexProjected untouched when
        /// Va equals Vb, and otherwise writes the foot and returns 1; points beyond the ends land
        /// on the extended line.
        /// </summary>
        public static int ProjectVertexOnLine(double[] pVertex, double[] pVa, double[] pVb, double[] pVertexProjected)
        {
            double[] va_vertex = { pVertex[0] - pVa[0],
                                                 pVertex[1] - pVa[1],
                                               pVertex[2] - pVa[2] };
            double[] va_vb = { pVb[0] - pVa[0],
                                              pVb[1] - pVa[1],
                                             pVb[2] - pVa[2] };
            double distVaVb = MELNOTORMath.Vec3DistanceNoSquare(pVa, pVb);
            if (distVaVb == 0) return 0;

            double u = MELNOTORMath.Vec3Dot(va_vertex, va_vb) / distVaVb;
            for (int i = 0; i < 3; i++)
            {
                pVertexProjected[i] = pVa[i] + u * (va_vb)[i];
            }
            return 1;
        }

        /// <summary>
        /// True when the dot product exceeds Margin. For unit vectors, 0.999 means the same
        /// direction within about 2.6°, so opposite vectors fail.
        /// </summary>
        public static bool IsEquiverso(double[] asse1, double[] asse2, double Margin)
        {
            if (asse1[0] * asse2[0] + asse1[1] * asse2[1] + asse1[2] * asse2[2] > Margin)
                return true;
            return false;
        }

        /// <summary>
        /// Parallel test without normalising, accepting either direction. Components that round to
        /// zero at 6 decimals must be zero in both vectors. Then, for the first non-zero component,
        /// its ratio asse1/asse2 must equal that of each later non-zero component at 6 decimals.
        /// Example: (1,2,0) and (−2,−4,0) both give −0.5, so the result is true; two zero vectors
        /// also give true.
        /// </summary>
        public static bool IsParallel(double[] asse1, double[] asse2)
        {
            // sec 1 and sec 2 must be paraller
            for (int i = 0; i < 3; i++)
                if ((Math.Round(asse2[i], 6) == 0) != (Math.Round(asse1[i], 6) == 0))
                    return false;
            for (int i = 0; i < 3; i++)
                if (Math.Round(asse2[i], 6) != 0)
                {
                    for (int j = (i + 1); j < 3; j++)
                        if (Math.Round(asse2[j], 6) != 0)
                            if (Math.Round(asse1[i] / asse2[i] - asse1[j] / asse2[j], 6) != 0)
                                return false;
                    break;
                }
            return true;
        }

        /// <summary>
        /// The raw dot product must round to 0 at 8 decimals, so the tolerance depends on the
        /// vectors' lengths.
        /// </summary>
        public static bool IsPerpendicular(double[] asse1, double[] asse2)
        {
            if (Math.Round(asse1[0] * asse2[0] + asse1[1] * asse2[1] + asse1[2] * asse2[2], 8) == 0)
                return true;
            return false;
        }

        /// <summary>
        /// Negates entries 0..11 and keeps 12..15; working through a copy lets orig and inverse be
        /// the same array.
        /// </summary>
        public static void negateMatrix(double[] orig, double[] inverse)
        {
            double[] copy = new double[16];
            for (int i = 0; i < 16; i++) copy[i] = orig[i];
            for (int i = 0; i < 12; i++) copy[i] = -copy[i];
            for (int i = 0; i < 16; i++) inverse[i] = copy[i];
        }

        /// <summary>
        /// Returns 1 only when all three component pairs have strictly opposite signs; any zero
        /// component gives 0.
        /// </summary>
        public static int OppositePerCoord(double[] pV1, double[] pV2)
        {
            if (pV1[0] * pV2[0] < 0 &&
                pV1[1] * pV2[1] < 0 &&
                pV1[2] * pV2[2] < 0)
                return 1;
            else return 0;
        }

        /// <summary>
        /// Writes the plane as {nx, ny, nz, d} with a unit normal and d = −n·Point, so nx·x + ny·y
        /// + nz·z + d is a point's signed distance; a zero vector gives NaN.
        /// </summary>
        public static void PlaneEquationFromPointAndVector(double[] vector, double[] Point, double[] Eq)
        {
            double temp = Math.Sqrt(vector[0] * vector[0] +
                vector[1] * vector[1] + vector[2] * vector[2]);
            double[] Uvect = new double[3];
            for (int i = 0; i < 3; i++) Uvect[i] = vector[i] / temp;
            Eq[0] = Uvect[0]; Eq[1] = Uvect[1]; Eq[2] = Uvect[2];
            Eq[3] = -(Uvect[0] * Point[0] + Uvect[1] * Point[1] + Uvect[2] * Point[2]);
        }

        /// <summary>
        /// Returns 1 when the angle at pVertex between the two endpoints is at least 90°, that is,
        /// when pVertex lies inside the sphere whose diameter is the segment. For example, (0.5,
        /// 0.4) against the segment (0,0)–(1,0) gives 1.
        /// </summary>
        public static int VertexOnSegment(double[] pVertex, double[] pV1, double[] pV2)
        {
            double[] V1o = MELNOTORMath.Vec3Sub(pV1, pVertex);
            double[] V2o = MELNOTORMath.Vec3Sub(pV2, pVertex);
            if (MELNOTORMath.Vec3Dot(V1o, V2o) <= 0)
                return 1;
            return 0;
        }

        /// <summary>
        /// Foot of the perpendicular from pVertex to the plane ax + by + cz + d = 0; the normal
        /// need not be unit length. Example: the plane z = 2 as (0, 0, 1, −2) and the point (1, 1,
        /// 5) give t = −3 and (1, 1, 2). Returns 0 without writing when a, b and c are all 0.
        /// </summary>
        public static int ProjectPointOnPlane(double[] pVertex, double[] pVertexProjected, double a, double b, double c, double d)
        {
            double normSquare = a * a + b * b + c * c;
            if (normSquare == 0) return 0;
            double x = pVertex[0];
            double y = pVertex[1];
            double z = pVertex[2];
            double t = -(a * x + b * y + c * z + d) / normSquare;
            pVertexProjected[0] = a * t + x;
            pVertexProjected[1] = b * t + y;
            pVertexProjected[2] = c * t + z;
            return 1;
        }

        /// <summary>
        /// Point-in-triangle test for a point already in the triangle's plane. The cross products
        /// of the vectors to consecutive corners must all point the same way (pairwise dots ≥ 0),
        /// so points on an edge or corner count as inside. pVertex is pinned so the pointer
        /// overloads can read it.
        /// </summary>
        unsafe public static bool VertexInFace(ref float[] pVertex, float* v1, float* v2, float* v3)
        {
            float[] V1, V2, V3;
            fixed (float* pV = pVertex)
            {
                V1 = MELNOTORMath.Vec3Sub(pV, v1);
                V2 = MELNOTORMath.Vec3Sub(pV, v2);
                V3 = MELNOTORMath.Vec3Sub(pV, v3);
                float[] v1v2 = MELNOTORMath.Vec3Cross(V1, V2);
                float[] v2v3 = MELNOTORMath.Vec3Cross(V2, V3);
                float[] v3v1 = MELNOTORMath.Vec3Cross(V3, V1);
                bool result = (MELNOTORMath.Vec3Dot(v1v2, v2v3) >= 0) &&
                              (MELNOTORMath.Vec3Dot(v2v3, v3v1) >= 0) &&
                              (MELNOTORMath.Vec3Dot(v1v2, v3v1) >= 0);
                V1 = null;
                V2 = null;
                V3 = null;
                v1v2 = null;
                v2v3 = null;
                v3v1 = null;
                return result;
            }
        }

        /// <summary>
        /// Double-precision version of the same side test.
        /// </summary>
        unsafe public static bool VertexInFace(ref double[] pVertex, double* v1, double* v2, double* v3)
        {

            double[] V1, V2, V3;
            fixed (double* pV = pVertex)
            {
                V1 = MELNOTORMath.Vec3Sub(pV, v1);
                V2 = MELNOTORMath.Vec3Sub(pV, v2);
                V3 = MELNOTORMath.Vec3Sub(pV, v3);

                double[] v1v2 = MELNOTORMath.Vec3Cross(V1, V2);
                double[] v2v3 = MELNOTORMath.Vec3Cross(V2, V3);
                double[] v3v1 = MELNOTORMath.Vec3Cross(V3, V1);
                bool result = (MELNOTORMath.Vec3Dot(v1v2, v2v3) >= 0) &&
                              (MELNOTORMath.Vec3Dot(v2v3, v3v1) >= 0) &&
                              (MELNOTORMath.Vec3Dot(v1v2, v3v1) >= 0);
                V1 = null;
                V2 = null;
                V3 = null;
                v1v2 = null;
                v2v3 = null;
                v3v1 = null;
                return result;
            }


        }
        /// <summary>
        /// Half of (v1 − v2) × (v1 − v0) dotted with asse: when asse is unit, this is the
        /// triangle's area projected on the plane normal to asse, signed by the winding.
        /// </summary>
        unsafe public static double AreaProj(float* pV0, float* pV1, float* pV2, float[] asse)
        {
            float[] v2mv3 = MELNOTORMath.Vec3Sub(pV1, pV2);
            float[] v1mv0 = MELNOTORMath.Vec3Sub(pV1, pV0);
            float[] Normal = MELNOTORMath.Vec3Cross(v2mv3, v1mv0);
            return MELNOTORMath.Vec3Dot(asse, Normal) / 2;
        }
        /// <summary>
        /// Unsigned triangle area, half the length of the cross product.
        /// </summary>
        unsafe public static double Area(float* pV0, float* pV1, float* pV2)
        {
            float[] v2mv3 = MELNOTORMath.Vec3Sub(pV1, pV2);
            float[] v1mv0 = MELNOTORMath.Vec3Sub(pV1, pV0);
            float[] Normal = MELNOTORMath.Vec3Cross(v2mv3, v1mv0);
            return MELNOTORMath.Vec3Mod(Normal) / 2;
        }


        /// <summary>
        /// Pins the three float corners and calls the pointer overload.
        /// </summary>
        public static unsafe bool IntersectionLineFace(double[] pV0, double[] pV1, float[] v1, float[] v2, float[] v3,
                                               float[] pVertexResult, bool checkinternal)
        {
            fixed (float* V1 = v1, V2 = v2, V3 = v3)
                return IntersectionLineFace(pV0, pV1, V1, V2, V3, pVertexResult, checkinternal);
        }
        /// <summary>
        /// Intersects the line pV0 + r·(pV1 − pV0) with the triangle's plane and returns false when
        /// the line is parallel to it. With checkinternal, r must lie in [0, 1] and the point
        /// inside the triangle, or the result is false. pVertexResult is written before the
        /// triangle test, so it holds the plane hit even when that test fails. Example: a triangle
        /// in z = 0, with pV0 at z = 1 and pV1 at z = −1, gives r = 0.5.
        /// </summary>
        unsafe public static bool IntersectionLineFace(double[] pV0, double[] pV1, float* v1, float* v2, float* v3,
                                               float[] pVertexResult, bool checkinternal)
        {
            double r;
            float[] n;
            double[] Vect = new double[3];
            double d, DS, N;
            n = MELNOTORMath.Vec3Cross(MELNOTORMath.Vec3Sub(v2, v1), MELNOTORMath.Vec3Sub(v3, v1));
            for (int i = 0; i < 3; i++)
                Vect[i] = pV1[i] - pV0[i];
            DS = n[0] * Vect[0] + n[1] * Vect[1] + n[2] * Vect[2];
            if (DS == 0)
                return false;

            // d makes n·x + d zero on the plane through v1. N is minus that value at pV0, so r = N
            // / DS is the line parameter where the plane is reached.
            d = -(n[0] * (*v1) + n[1] * (*(v1 + 1)) + n[2] * (*(v1 + 2)));
            N = -(n[0] * pV0[0] + n[1] * pV0[1] + n[2] * pV0[2] + d);
            r = N / DS;

            if (checkinternal)
                if (r < 0 || r > 1) return false;

            for (int i = 0; i < 3; i++)
                pVertexResult[i] = Convert.ToSingle(pV0[i] + r * Vect[i]);

            if (checkinternal)
                if (!VertexInFace(ref pVertexResult, v1, v2, v3))
                    return false;
            return true;
        }

        /// <summary>
        /// Same line-plane solve against a plane {a, b, c, d}. There is no range check, so the hit
        /// may lie outside pV0..pV1; the result is false only when the line is parallel to the
        /// plane.
        /// </summary>
        public static bool IntersectionLinePlane(double[] pV0, double[] pV1, double[] Plane,
                                               double[] pVertexResult)
        {
            double r;
            double[] n;
            double d, DS, N;
            double[] Vect = new double[3];

            for (int i = 0; i < 3; i++)
                Vect[i] = pV1[i] - pV0[i];
            DS = Plane[0] * Vect[0] + Plane[1] * Vect[1] + Plane[2] * Vect[2];
            if (DS == 0)
                return false;

            n = new double[] { Plane[0], Plane[1], Plane[2] };
            d = Plane[3];
            N = -(n[0] * pV0[0] + n[1] * pV0[1] + n[2] * pV0[2] + d);
            r = N / DS;

            for (int i = 0; i < 3; i++)
                pVertexResult[i] = pV0[i] + r * Vect[i];
            return true;
        }

        /// <summary>
        /// Estimates the (U, V) position of P in the quad P1, P2, P3, P4. sD1 is the shortest link
        /// between the lines built on P1 with P2 − P1 and on P4 with P3 − P4. A line from sD1.end
        /// through P is then linked to the lines built on P1 with P4 − P1 and on P3 with P2 − P3,
        /// giving sD2.end and sD3.end. U is |P − sD2.end| over |sD3.end − sD2.end|, and V is
        /// |sD2.end − P1| over |P4 − P1|; as ratios of lengths, both are never negative.
        /// </summary>
        public static void FourPointInterpolation(double[] P1, double[] P2, double[] P3, double[] P4, double[] P,
            out double U, out double V)
        {
            double[] vet1 = new double[3];
            double[] vet2 = new double[3];
            double[] vet3 = new double[3];
            double[] vx, vy;
            double[] vrV, vrU;
            vrV = new double[3];
            vrU = new double[3];
            vx = new double[3];
            vy = new double[3];
            MELNOTORMath.Vec3Sub(P2, P1, vet1);
            MELNOTORMath.Vec3Sub(P3, P4, vet2);
            MELNOTORMath.Vec3Sub(P3, P2, vet3);
            MELNOTORMath.Vec3Sub(P4, P1, vx);
            LineCurve sD1 = shortesLinebetween(new LineCurve(P1, vet1, 1), new LineCurve(P4, vet2, 1));
            LineCurve sD2 = shortesLinebetween(new LineCurve(sD1.end, P), new LineCurve(P1, vx, 1));
            LineCurve sD3 = shortesLinebetween(new LineCurve(sD1.end, P), new LineCurve(P3, vet3, 1));
            MELNOTORMath.Vec3Sub(sD3.end, sD2.end, vrU);
            MELNOTORMath.Vec3Sub(P, sD2.end, vrV);
            U = MELNOTORMath.Vec3Mod(vrV) / MELNOTORMath.Vec3Mod(vrU);
            MELNOTORMath.Vec3Sub(sD2.end, P1, vrU);
            V = MELNOTORMath.Vec3Mod(vrU) / MELNOTORMath.Vec3Mod(vx);
        }

        /// <summary>
        /// Averages the points one component at a time into pVertexCenter and always returns 1; an
        /// empty list gives NaN components.
        /// </summary>
        public static int GravityCenter(List<double[]> pArray, double[] pVertexCenter)
        {
            int size = pArray.Count;
            for (int i = 0; i < 3; i++)
            {
                double val = 0;
                for (int j = 0; j < size; j++)
                    val += pArray[j][i];
                val /= size;
                pVertexCenter[i] = (val);
            }
            return 1;
        }

        /// <summary>
        /// Builds an order-4 NURBS curve through Knots, using one unit tangent in Tan per knot.
        /// Mode 0 puts a handle of length span / divfactor on each side of every knot: two knots 6
        /// apart with divfactor 3 give four poles with handles of length 2, and n knots give 3n − 2
        /// poles. Other modes meet consecutive tangent lines at tn: mode 1 adds the two midpoints
        /// toward tn, mode 3 adds tn itself, and mode 2 uses tn beside a knot at least twice as
        /// close to it. Spans whose tangents do not meet get no inner poles. All weights are 1.
        /// </summary>
        public static NurbsCurve NurbsCurveFromKnots(List<double[]> Knots, List<double[]> Tan, double divfactor, int mode)
        {
            List<double[]> Poles = new List<double[]>();
            double divLenP, divLenF;
            if (mode == 0)
            {
                divLenP = 0;
                divLenF = 0;
                for (int i = 0; i < Knots.Count - 1; i++)
                {
                    divLenP = MELNOTORMath.Vec3Distance(Knots[i], Knots[i + 1]);
                    divLenP /= divfactor;
                    // The first span adds the start knot and its outgoing handle, plus the end
                    // handle and end knot when it is also the last span.
                    if (i == 0)
                    {
                        Poles.Add(new double[] { Knots[i][0], Knots[i][1], Knots[i][2], 1 });
                        Poles.Add(new double[] { Knots[i][0] + Tan[i][0] * divLenP, Knots[i][1] + Tan[i][1] * divLenP, Knots[i][2] + Tan[i][2] * divLenP, 1 });
                        if (i == Knots.Count - 2)
                        {
                            Poles.Add(new double[] { Knots[i + 1][0] - Tan[i + 1][0] * divLenP, Knots[i + 1][1] - Tan[i + 1][1] * divLenP, Knots[i + 1][2] - Tan[i + 1][2] * divLenP, 1 });
                            Poles.Add(new double[] { Knots[i + 1][0], Knots[i + 1][1], Knots[i + 1][2], 1 });
                        }
                    }
                    else
                    {
                        // An inner knot gets an incoming handle sized by the previous span, the
                        // knot itself, and an outgoing handle sized by this span.
                        divLenF = MELNOTORMath.Vec3Distance(Knots[i - 1], Knots[i]);
                        divLenF /= divfactor;
                        Poles.Add(new double[] { Knots[i][0] - Tan[i][0] * divLenF, Knots[i][1] - Tan[i][1] * divLenF, Knots[i][2] - Tan[i][2] * divLenF, 1 });
                        Poles.Add(new double[] { Knots[i][0], Knots[i][1], Knots[i][2], 1 });
                        Poles.Add(new double[] { Knots[i][0] + Tan[i][0] * divLenP, Knots[i][1] + Tan[i][1] * divLenP, Knots[i][2] + Tan[i][2] * divLenP, 1 });

                        if (i == Knots.Count - 2)
                        {
                            divLenF = MELNOTORMath.Vec3Distance(Knots[i], Knots[i + 1]);
                            divLenF /= divfactor;
                            Poles.Add(new double[] { Knots[i + 1][0] - Tan[i + 1][0] * divLenF, Knots[i + 1][1] - Tan[i + 1][1] * divLenF, Knots[i + 1][2] - Tan[i + 1][2] * divLenF, 1 });
                            Poles.Add(new double[] { Knots[i + 1][0], Knots[i + 1][1], Knots[i + 1][2], 1 });
                        }
                    }
                }
            }
            else
            {
                double[] tn = new double[3];
                for (int i = 0; i < Knots.Count - 1; i++)
                {
                    Poles.Add(new double[] { Knots[i][0], Knots[i][1], Knots[i][2], 1 });
                    if (MELNOTORMath.InstersectionLineToLine3D(Knots[i], Tan[i], Knots[i + 1], Tan[i + 1], ref tn, 1000))
                    {
                        switch (mode)
                        {
                            case 2:
                                double d1 = MELNOTORMath.Vec3Distance(tn, Knots[i]);
                                double d2 = MELNOTORMath.Vec3Distance(tn, Knots[i + 1]);
                                if (d2 > (d1 * 2))
                                {
                                    Poles.Add(new double[] { tn[0], tn[1], tn[2], 1 });
                                    Poles.Add(new double[] { (Knots[i + 1][0] + tn[0]) / 2, (Knots[i + 1][1] + tn[1]) / 2, (Knots[i + 1][2] + tn[2]) / 2, 1 });
                                    break;
                                }
                                if (d1 > (d2 * 2))
                                {
                                    Poles.Add(new double[] { (Knots[i][0] + tn[0]) / 2, (Knots[i][1] + tn[1]) / 2, (Knots[i][2] + tn[2]) / 2, 1 });
                                    Poles.Add(new double[] { tn[0], tn[1], tn[2], 1 });
                                    break;
                                }
                                Poles.Add(new double[] { (Knots[i][0] + tn[0]) / 2, (Knots[i][1] + tn[1]) / 2, (Knots[i][2] + tn[2]) / 2, 1 });
                                Poles.Add(new double[] { (Knots[i + 1][0] + tn[0]) / 2, (Knots[i + 1][1] + tn[1]) / 2, (Knots[i + 1][2] + tn[2]) / 2, 1 });
                                break;
                            case 1:
                                Poles.Add(new double[] { (Knots[i][0] + tn[0]) / 2, (Knots[i][1] + tn[1]) / 2, (Knots[i][2] + tn[2]) / 2, 1 });
                                Poles.Add(new double[] { (Knots[i + 1][0] + tn[0]) / 2, (Knots[i + 1][1] + tn[1]) / 2, (Knots[i + 1][2] + tn[2]) / 2, 1 });
                                break;
                            case 3:
                                Poles.Add(new double[] { tn[0], tn[1], tn[2], 1 });
                                break;
                        }
                    }
                    if (i == Knots.Count - 2)
                        Poles.Add(new double[] { Knots[i + 1][0], Knots[i + 1][1], Knots[i + 1][2], 1 });
                }
            }
            double[,] nP = new double[Poles.Count, 4];
            for (int i = 0; i < Poles.Count; i++)
                for (int j = 0; j < 4; j++)
                    nP[i, j] = Poles[i][j];
            double[] Knot;
            // GeneraKnot builds the knot vector for order 4 and the final pole count.
            Knot = NurbsCurve.GeneraKnot(4, Poles.Count);
            NurbsCurve NC = new NurbsCurve(0, 0, Knot, 4, Poles.Count, nP, true);
            Poles = null;
            return NC;
        }

        /// <summary>
        /// Rebuilds a curve through the points of OldC's evaluation polyline, initialising the
        /// evaluator if needed. Each point's tangent is the unit chord to the next point, and
        /// pl.end is added last with the final chord as its tangent. With fewer than two polyline
        /// points, both lists stay empty.
        /// </summary>
        public static NurbsCurve Simplify(NurbsCurve OldC, double factor, int mode)
        {
            List<double[]>
                Knots = new List<double[]>(),
                Tan = new List<double[]>();
            if (OldC.pl == null) OldC.InitEvaluatorCurve();
            for (int i = 0; i < OldC.pl.num_p - 1; i++)
            {
                Knots.Add(OldC.pl.GetPoint(i));
                double[] d = new double[3];
                MELNOTORMath.Vec3Sub(OldC.pl.GetPoint(i + 1), OldC.pl.GetPoint(i), d);
                MELNOTORMath.Vec3Unitize(d, d);
                Tan.Add(d);
                if (i == OldC.pl.num_p - 2)
                {
                    Knots.Add(OldC.pl.end); Tan.Add(d);
                }
            }


            NurbsCurve NC = Utility.NurbsCurveFromKnots(Knots, Tan, factor, mode);

            return NC;

        }

        /// <summary>
        /// Clips segment start→end to the box {min xyz, max xyz} and writes up to two points. The
        /// entry point is written only when start is outside (lo &gt; 0), and the exit point only
        /// when end is outside (hi &lt; 1). Returns the count, so 0 means a miss or both ends
        /// inside. Example: (−1, 0.5, 0.5) to (2, 0.5, 0.5) against the unit box gives lo = 1/3 and
        /// hi = 2/3, and the points (0, 0.5, 0.5) and (1, 0.5, 0.5). point needs at least two rows.
        /// </summary>
        public static int IntersectionLineBox(double[] start, double[] end, float[] box, ref double[][] point)
        {
            double lo = 0, hi = 1, tmin, tmax;
            int ind = 3;
            for (int i = 0; i < 3; i++)
            {
                if (start[i] < end[i])
                {
                    if (start[i] > box[ind] || end[i] < box[i]) return 0;
                    double d = end[i] - start[i];
                    tmin = (start[i] < box[i]) ? (box[i] - start[i]) / d : 0;
                    tmax = (end[i] > box[ind]) ? (box[ind] - start[i]) / d : 1;
                }
                else
                {
                    if (end[i] > box[ind] || start[i] < box[i]) return 0;
                    double d = end[i] - start[i];
                    tmin = (start[i] > box[ind]) ? (box[ind] - start[i]) / d : 0;
                    tmax = (end[i] < box[i]) ? (box[i] - start[i]) / d : 1;
                }
                if (tmin > lo) lo = tmin;
                if (tmax < hi) hi = tmax;
                if (hi < lo) return 0;
                ind++;
            }
            int c = 0;
            if (lo > 0)
            {
                for (int i = 0; i < 3; i++)
                    point[c][i] = start[i] + lo * (end[i] - start[i]);
                c++;
            }
            if (hi < 1)
            {
                for (int i = 0; i < 3; i++)
                    point[c][i] = start[i] + hi * (end[i] - start[i]);
                c++;
            }
            return c;
        }
        /// <summary>
        /// Grows Box by Margin on every side before clipping.
        /// </summary>
        public static int IntersectionLineBoxOffset(double[] V0, double[] V1, float[] Box, float Margin,
                                                      ref double[][] Hit)
        {
            float[] V1_ = new float[] { Box[0] - Margin, Box[1] - Margin, Box[2] - Margin,
                                 Box[3] + Margin, Box[4] + Margin, Box[5] + Margin};
            return IntersectionLineBox(V0, V1, V1_, ref Hit);
        }

        /// <summary>
        /// Adds a TraceFaceR for every triangle the ray crosses. First, every face in both FRLTot
        /// lists of each model in MRL, and of the section model R.LS.SMR, is kept when the ray in
        /// that model's local coordinates passes within 0.1 of the face box. Then each kept face's
        /// triangles are tested, and dist is measured from the local ray start. Always returns
        /// true.
        /// </summary>
        unsafe public static bool SelectFace(RenderC R, AssemblyBly Assy, List<ModelloBlyR> MRL, double[] V0, double[] V1,
            List<TraceObjR> FRL)
        {
            List<FacciaBlyR> OF = new List<FacciaBlyR>();
            double DistIntersection;
            double[] TMat = new double[16];
            double[] VIn = new double[3], VInT = new double[3];
            float[] pVertexResult;
            int i;
            ModelloBlyR MR;
            float* a;
            float* v2;
            float* v3;
            double[] pV3; int CountPriority, pC;
            int q_min, q_max;
            ushort* ptr;
            int nt;
            float[] X, Y, Normal;
            pVertexResult = new float[3];

            foreach (ModelloBlyR Mr in MRL)
            {
                MELNOTORMath.invertMatrix(Mr.CR.Mat, TMat);
                MELNOTORMath.TransformPoint(V0, TMat, VInT);
                MELNOTORMath.TransformPoint(V1, TMat, VIn);
                for (i = 0; i < 2; i++)
                    foreach (FacciaBlyR FR in Mr.FRLTot[i])
                        if (IntersectionLineBoxOld(VInT, VIn, FR.F.faceBox, 0, .1f))
                            OF.Add(FR);
            }
            {
                if (R.LS != null)
                {
                    MR = R.LS.SMR;
                    for (i = 0; i < 2; i++)
                    {
                        foreach (FacciaBlyR Fr in MR.FRLTot[i])
                        {
                            MELNOTORMath.invertMatrix(Fr.MR.CR.Mat, TMat);
                            // Section-model face boxes are recomputed before the box test.
                            Fr.F.CalcolaBox();
                            MELNOTORMath.TransformPoint(V0, TMat, VInT);
                            MELNOTORMath.TransformPoint(V1, TMat, VIn);
                            if (IntersectionLineBoxOld(VInT, VIn, Fr.F.faceBox, 0, .1f))
                                OF.Add(Fr);
                        }
                    }
                }
                foreach (FacciaBlyR Fr in OF)
                {
                    MELNOTORMath.invertMatrix(Fr.MR.CR.Mat, TMat);
                    MELNOTORMath.TransformPoint(V0, TMat, VInT);
                    MELNOTORMath.TransformPoint(V1, TMat, VIn);
                    CountPriority = FRL.Count;
                    // Triangles are num_tri index triples starting at start_trix3 in the shared
                    // buffer C.indicitriangolo, and each index selects an xyz float triple in
                    // C.vertici. Faces with no triangles are skipped.
                    fixed (float* vert = Fr.F.C.vertici)
                    {
                        if (Fr.F.num_tri == 0) continue;
                        fixed (ushort* vtindx = &Fr.F.C.indicitriangolo[Fr.F.start_trix3])
                        {
                            ptr = vtindx;
                            q_min = Fr.F.num_tri;
                            q_max = 0;
                            for (pC = q_max; pC < q_min; pC++)
                            {
                                a = vert + (*ptr++) * 3;
                                v2 = vert + (*ptr++) * 3;
                                v3 = vert + (*ptr++) * 3;
                                if (IntersectionLineFace(VInT, VIn, a, v2, v3, pVertexResult, true))
                                {
                                    pV3 = MELNOTORMath.FloatTodouble(pVertexResult);

                                    DistIntersection = MELNOTORMath.Vec3Distance(VInT, pV3);
                                    // A hit within 0.001 of one already added for this face is
                                    // skipped, as happens when the ray crosses an edge shared by
                                    // two triangles.
                                    if (CountPriority != FRL.Count)
                                    {
                                        nt = CountPriority;
                                        for (; nt < FRL.Count; nt++)
                                            if (Math.Abs(DistIntersection - FRL[nt].dist) < .001)
                                                break;
                                        if (nt < FRL.Count) continue;
                                    }
                                    // The normal is (v3 − a) × (v2 − a), unitised, in model
                                    // coordinates.
                                    X = new float[] { *v3 - *a, *(v3 + 1) - *(a + 1), *(v3 + 2) - *(a + 2) };
                                    Y = new float[] { *v2 - *a, *(v2 + 1) - *(a + 1), *(v2 + 2) - *(a + 2) };
                                    Normal = MELNOTORMath.Vec3Cross(X, Y);
                                    MELNOTORMath.Vec3Unitize(Normal);
                                    FRL.Add(new TraceFaceR(Fr, pV3, DistIntersection, Normal));
                                    // A planar face can be met only once, so its triangle loop
                                    // stops at the first hit.
                                    if (Fr.F != null && Fr.F.surfData is PlaneSurface)
                                        break;
                                }
                            }
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Main pick routine. When R.ClipPlanes is set, V0 and V1 are clipped to that box and
        /// overwritten with the entry and exit points, and a ray that does not give two points
        /// returns false. MRL is edited in place: models with ModelData set, or whose box the local
        /// ray misses by more than 0.1, are removed. Faces and edges are then collected according
        /// to R's flags or NoFilter. OA ends sorted by dist, nearest first, and the result says
        /// whether OA holds any hit.
        /// </summary>
        public static bool TraceARay2(List<ModelloBlyR> MRL, RenderC R, AssemblyBly Assy, bool NoFilter, double[] V0, double[] V1,
                                    bool precise, out TraceObjR[] OA)
        {
            OA = null;
            if (Assy.RootCompo == null) return false;
            List<TraceObjR> FRL = new List<TraceObjR>();

            double[] VS0 = new double[3];
            double[] VS1 = new double[3];
            double[] TInv = new double[16];

            ModelloBlyR MR;

            //Clipping points to Frustum
            if (R.ClipPlanes != null)
            {
                // The six ClipPlanes values are used as a box {min xyz, max xyz}.
                float[] Ax = new float[6];
                for (int i = 0; i < 6; i++) Ax[i] = (float)R.ClipPlanes[i];
                double[][] AxV = new double[2][];
                for (int i = 0; i < 2; i++) AxV[i] = new double[3];
                if (IntersectionLineBox(V0, V1, Ax, ref AxV) < 2) return false;
                for (int i = 0; i < 3; i++)
                {
                    V0[i] = AxV[0][i];
                    V1[i] = AxV[1][i];
                }
            }
            for (int i = MRL.Count - 1; i >= 0; i--)
            {
                MR = MRL[i]; if (MR.M.ModelData != null)
                { MRL.RemoveAt(i); continue; }
                MELNOTORMath.invertMatrix(MR.CR.Mat, TInv);
                MELNOTORMath.TransformPoint(V0, TInv, VS0);
                MELNOTORMath.TransformPoint(V1, TInv, VS1);
                if (!IntersectionLineBoxOld(VS0, VS1, MR.M.modelBox, 0, .1f))
                    MRL.RemoveAt(i);
            }

            if (NoFilter || R.selectFace)
                SelectFace(R, Assy, MRL, V0, V1, FRL);
            if (NoFilter || R.selectEdge)
                SelectEdge(R, Assy, MRL, V0, V1, FRL);

            // When set, the renderer callback selectionfilterSortP takes over filtering and
            // sorting entirely and produces OA itself.
            if (R.selectionfilterSortP != null)
                R.selectionfilterSortP(R, FRL, out OA);
            else
            {
                // Hidden hits are removed first, then hits past the section plane, then
                // duplicates, and only then are the rest sorted.
                ScartaBlankati(FRL);
                ScartaOltrePianoLS(R, FRL);
                ScartaDoppioni(FRL);
                double[] distF = new double[FRL.Count];
                for (int i = 0; i < FRL.Count; i++)
                    distF[i] = FRL[i].dist;
                OA = FRL.ToArray();
                // Array.Sort with distF as keys reorders OA alongside, giving ascending distance.
                Array.Sort(distF, OA);
                distF = null;

            }

            return OA != null && OA.Length > 0;
        }
    }
}
