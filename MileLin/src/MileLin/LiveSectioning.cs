/*
 * Cuts the displayed assembly with a movable plane and builds a translucent cap and outline curves
 * for every visible part the plane crosses. A HandlePlane holds the plane matrix, and its
 * callback, the track bar and the form drive the UpdateLiveSectionPlane overloads. Those overloads
 * re-run the bool overload, which slices each triangle against the plane, chains the crossing
 * segments into loops and tessellates them into cap faces held in SMR. Clip is meant to be called
 * before the model is drawn and Render after it: Clip installs the GL clip plane, Render turns it
 * off, and the caps are drawn in one or the other depending on view direction. SaveSection and
 * ExportSection copy the current section curves into a part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using OpenTK.Graphics.OpenGL;

namespace MileLin {
    public class LiveSectioning {
        internal RenderC R;
        /// <summary>
        /// Assembly at construction time; RenderSection drops the caps once R.Assy differs from it.
        /// </summary>
        internal AssemblyBly curAssy;
        internal ModelloBlyR SMR;
        /// <summary>
        /// Running id counter passed by ref to every section model and cap face created here.
        /// </summary>
        int id;
        /// <summary>
        /// Track bar that moves the plane along its normal in steps of 0.01; it is not set here,
        /// and the track range is computed only when it is non-null.
        /// </summary>
        internal TrackBar Tr;
        internal HandlePlane HnPl;
        public SectionForm SF;
        /// <summary>
        /// When false, sheet bodies are cut too, but their edges go into EA as loose curves instead
        /// of being capped.
        /// </summary>
        public bool skipSheet = true;
        public bool ShowAssy = true;
        public bool ShowCap = true;
        public bool ShowCurve = true;
        public float alpha = 0.8f;

        /// <summary>
        /// Static, so a new instance reopens at the plane the previous one left.
        /// </summary>
        static double[] SectMat;
        /// <summary>
        /// Per-vertex height above the plane for the face being cut, grown on demand and reused
        /// across faces.
        /// </summary>
        double[] za = new double[0];
        double[] planeEq = new double[] { -1, -1, -1, 2 };

        /// <summary>
        /// Min/Max X,Y bound the caps in the plane's own 2D frame and size the handle; Min/Max Z
        /// are the assembly's extent along the plane normal and, with Center, map track values to
        /// plane positions.
        /// </summary>
        double Center, MaxX, MinX, MaxY, MinY, MaxZ, MinZ;
        double[] baricenter = new double[3];
        /// <summary>
        /// Set while this code writes Tr itself, so the track's change handler returns early
        /// instead of re-sectioning.
        /// </summary>
        bool skip;
        /// <summary>
        /// True when the caps are drawn in Render after the model rather than in Clip.
        /// </summary>
        bool renderpost;

        /// <summary>
        /// Section edges of sheet bodies in assembly coordinates, or null when sheets are skipped.
        /// </summary>
        EdgeBly[] EA;
        public LiveSectioning(RenderC R_) {
            R = R_;
            curAssy = R.Assy;
            // Starts inverted, with minima at MaxValue and maxima at MinValue, so the first extent
            // point replaces both.
            double[] Box = new double[6] { double.MaxValue, double.MaxValue, double.MaxValue, double.MinValue, double.MinValue, double.MinValue };

            double[] m = MELNOTORMath.IdentiMat();

            R.Assy.RootCompo.CalcolaIngombroParte(m, Box);
            // The handle starts at the box centre, which is also kept as the reference for the
            // track value.
            for (int i = 0; i < 3; i++)
                baricenter[i] = m[12 + i] = (Box[3 + i] + Box[i]) / 2;

            HnPl = new HandlePlane(R, m, 100, 100, true);
            HnPl.zoomHandle = true;
            HnPl.AM = UpdateLiveSectionPlane;
            HnPl.Render9 = false;
            HnPl.L = 100;
            HnPl.UpdatePoints2();
            // Reuses the plane left by the previous instance instead of the box-centred one.
            if (SectMat != null) {
                HnPl.HandlesMat = SectMat;
                HnPl.TotMat = SectMat;
            }
            R.HnMove = HnPl;

            SMR = new ModelloBlyR(R.Assy.RootCompo, new ModelloBly(), ref id, ref id);
            SF = new SectionForm(this);
            SF.Show(new Win32Window(R.Owner));
            // The track range is measured only if the form has already set Tr.
            UpdateLiveSectionPlane(Tr != null);
        }

        /// <summary>
        /// Makes an empty yellow cap face on the plane with origin PtO and normal VecZ, using VecX
        /// and VecY as its in-plane axes; loops and mesh are filled in later.
        /// </summary>
        FacciaBlyR InitFace(double[] PtO, double[] VecX, double[] VecY, double[] VecZ) {

            FacciaBlyR FB = new FacciaBlyR(SMR, new FacciaBly(), ref id);
            FB.F.a = alpha;
            FB.F.r = 1; FB.F.g = 1; FB.F.b = 0;
            FB.F.C = null;
            FB.F.Loops = new List<LoopBly>();
            PlaneSurface PS = new PlaneSurface(PtO, VecZ);
            FB.F.surfData = PS;
            PS.AlreadyDoneInit = true;
            PS.Axis[0] = VecX;
            PS.Axis[1] = VecY;

            return FB;
        }

        unsafe double Vec3Dot(float* v1, double[] v2) {
            return v1[0] * v2[0] + v1[1] * v2[1] + v1[2] * v2[2];
        }

        unsafe void Vec3Sub(float* v1, double[] v2, double[] sub) {
            sub[0] = v1[0] - v2[0];
            sub[1] = v1[1] - v2[1];
            sub[2] = v1[2] - v2[2];
        }

        unsafe void Vec3Sub(float* v1, float* v2, double[] sub) {
            sub[0] = v1[0] - v2[0];
            sub[1] = v1[1] - v2[1];
            sub[2] = v1[2] - v2[2];
        }

        /// <summary>
        /// sub = v1 - scale*v2, so a negative scale steps forward along v2.
        /// </summary>
        unsafe void Vec3SubScaled(float* v1, double scale, double[] v2, double[] sub) {
            for (int i = 0; i < 3; i++)
                sub[i] = v1[i] - scale * v2[i];
        }

        /// <summary>
        /// Scratch buffers reused by every cap tessellation; ushort indices cap a mesh at 65535
        /// vertices.
        /// </summary>
        float[] vertici = new float[65535 * 3];
        double[] verticiuv_ = new double[65535 * 3];
        float[] normali = new float[65535 * 3];
        ushort[] indiciTriangolo = new ushort[65535 * 3];

        /// <summary>
        /// A rotation changes the extent along the normal, so the range is re-measured first; the
        /// false pass then builds the caps.
        /// </summary>
        public void UpdateLiveSectionPlane(bool rotate, bool translate) {
            if (rotate)
                UpdateLiveSectionPlane(true);
            UpdateLiveSectionPlane(false);
        }
        /// <summary>
        /// Only overwrites the plane matrix; nothing is re-sectioned until an update overload runs.
        /// </summary>
        public void SetMatrix(double[] Matrix) {
            for (int i = 0; i < 16; i++)
                HnPl.TotMat[i] = Matrix[i];
        }
        /// <summary>
        /// Places the origin at distance d along the normal. With MinZ=-3, MaxZ=7 and Center=4, d
        /// runs from 4+0-5=-1 at value 0 to 4+10-5=9 at value 1000.
        /// </summary>
        public void UpdateLiveSectionPlane(int value, bool updateTrack) {
            if (skip) return;

            double d = Center + value / 100.0 - (MaxZ - MinZ) / 2;
            HnPl.TotMat[12] = d * HnPl.TotMat[8];
            HnPl.TotMat[13] = d * HnPl.TotMat[9];
            HnPl.TotMat[14] = d * HnPl.TotMat[10];
            // HandlesMat and TotMat become the same array, so later edits to either move both.
            HnPl.HandlesMat = HnPl.TotMat;
            UpdateLiveSectionPlane(false);
        }

        /// <summary>
        /// Returns only the z coordinate of the point after a column-major transform (translation
        /// in 12..14), that is, its height in the target frame.
        /// </summary>
        public static unsafe double TransformPointZOnly(float* orig, double[] Matrix) {
            return orig[0] * Matrix[2] + orig[1] * Matrix[6] + orig[2] * Matrix[10] + Matrix[14];
        }

        public void UpdateLiveSectionPlane(double[] point, bool render) {
            if (skip) return;
            // Ignores a point that already matches the current origin, so repeated calls do not
            // rebuild the caps.
            if (MELNOTORMath.Vec3DistanceNoSquare(new double[] { HnPl.HandlesMat[12], HnPl.HandlesMat[13], HnPl.HandlesMat[14] }, point) < 1e-10) return;
            HnPl.TotMat[12] = point[0];
            HnPl.TotMat[13] = point[1];
            HnPl.TotMat[14] = point[2];
            HnPl.HandlesMat = HnPl.TotMat;
            UpdateLiveSectionPlane(false);
            if (render)
                R.Render();
        }

        /// <summary>
        /// Rebuilds every cap from scratch. With updateTrack it only measures the Z extent and then
        /// calls itself with false to build the caps.
        /// </summary>
        public unsafe void UpdateLiveSectionPlane(bool updateTrack) {
            // The old cap faces are about to be discarded, so no selection may keep pointing at
            // them.
            R.SelectedFaces.Clear();
            R.SelectedObjects.Clear();
            R.LastSelectedObject_ = null;
            SMR.FRLTot[0].Clear(); SMR.FRLTot[1].Clear();

            SMR.M.Dispose();
            SMR.M = new ModelloBly();

            // Origin and axes are read from the matrix columns, with Z as the plane normal.
            double[] O = new double[3] {
                HnPl.TotMat[12],HnPl.TotMat[13],HnPl.TotMat[14]
            };
            double[] X = new double[3] {
                 HnPl.TotMat[0], HnPl.TotMat[1], HnPl.TotMat[2]
            };
            double[] Y = new double[3] {
                 HnPl.TotMat[4], HnPl.TotMat[5], HnPl.TotMat[6]
            };
            double[] Z = new double[3] {
                 HnPl.TotMat[8], HnPl.TotMat[9], HnPl.TotMat[10]
            };
            SectMat = (double[])HnPl.TotMat.Clone();

            double[] r = null, s = null, A = new double[3], B = new double[3], C = new double[3], D = new double[3];
            double[][] E = new double[][] { new double[3], new double[3], new double[3] };

            Utility.PlaneEquationFromPointAndVector(Z, O, planeEq);
            // Negating the equation makes GL keep the opposite half-space of the plane.
            for (int i = 0; i < 4; i++) planeEq[i] *= -1;
            if (SF != null) SF.SetPoint(O);

            int i_, i___, i____;

            MaxX = double.MinValue;
            MinX = double.MaxValue;
            MaxY = double.MinValue;
            MinY = double.MaxValue;
            // The Z range survives plain moves along the normal, so the track mapping stays fixed
            // until a rotation.
            if (updateTrack) {
                MaxZ = double.MinValue;
                MinZ = double.MaxValue;
            }

            double[] invMat = new double[16];
            double[] invMatHnPl = new double[16];
            double[] MM = new double[16];
            double[] p00 = new double[3];
            double[] p01 = new double[3];
            double[] p02 = new double[3];
            double[] p04 = new double[3];
            EdgeBly[] EL = new EdgeBly[10];
            LiveSectioning.Coppia[] C3 = new Coppia[10], C4 = new Coppia[10];
            int nc3 = 0, nge = 0;

            // Used to bring each part's vertices into the plane frame.
            MELNOTORMath.invertMatrix(HnPl.TotMat, invMatHnPl);

            if (!skipSheet)
                EA = new EdgeBly[0];
            else EA = null;

            // Walks both render lists of the root component and cuts only models whose component
            // is also visible.
            for (int i = 0; i < 2; i++)
                foreach (ModelloBlyR MR in R.Assy.RootCompo.RenderModels[i])
                    if (MR.isVisible && MR.CR.isVisible) {
                        if (skipSheet && MR.M.isSheet) continue;

                        int nle = 0, nle_e = 0;

                        // MM maps part-space vertices into the plane frame, and the inverse
                        // component matrix expresses the plane in part space.
                        MELNOTORMath.invertMatrix(MR.CR.Mat, invMat);
                        MELNOTORMath.MultMat(MR.CR.Mat, invMatHnPl, MM);

                        MELNOTORMath.TransformPoint(O, invMat, p00);
                        MELNOTORMath.TransformVector(X, invMat, p01);
                        MELNOTORMath.TransformVector(Y, invMat, p02);
                        MELNOTORMath.TransformVector(Z, invMat, p04);

                        // One cap face per model, built in that part's own coordinates.
                        FacciaBlyR FtoT = InitFace(p00, p01, p02, p04);
                        for (i_ = 0; i_ < 2; i_++) {

                            foreach (FacciaBlyR FT in MR.FRLTot[i_]) {
                                FacciaBly F = FT.F;

                                // Faces whose box lies wholly on one side cannot be cut; when
                                // measuring, every face is kept so its vertices count toward the
                                // range.
                                if (!updateTrack)
                                    if (!Utility.IntersectionBoxPlane(p00, p04, F.faceBox)) {
                                        nge++;
                                        continue;
                                    }


                                nc3++;
                                // For surface type 22 each chain is reduced to its two end points
                                // below.
                                bool cylter = F.surfData != null && F.surfData.type == 22;

                                int nle_ = 0, j;
                                if (F.num_tri != 0) {
                                    if (za.Length < F.num_vertex) Array.Resize(ref za, F.num_vertex);
                                    // Heights are computed once per vertex, not once per triangle
                                    // corner.
                                    fixed (float* oarr = &F.C.vertici[F.start_vertexx3]) {
                                        for (j = 0; j < F.num_vertex; j++)
                                            za[j] = TransformPointZOnly(oarr + j * 3, MM);

                                        if (updateTrack)
                                            for (j = 0; j < F.num_vertex; j++) {
                                                if (za[j] > MaxZ) MaxZ = za[j];
                                                if (za[j] < MinZ) MinZ = za[j];
                                            }
                                    }


                                    if (!updateTrack) {
                                        fixed (ushort* oarr = &F.C.indicitriangolo[F.start_trix3])
                                        fixed (float* ovarr = F.C.vertici, narr = F.C.normali)
                                            for (int k = 0, kn = (F.C.normali != null ? 1 : 0); k < F.num_trix3; k += 3) {
                                                float* a1 = ovarr + oarr[k] * 3;
                                                float* a2 = ovarr + oarr[k + 1] * 3;
                                                float* a3 = ovarr + oarr[k + 2] * 3;

                                                // start_vertexx3/3 is the face's first vertex, so za
                                                // is indexed locally: for 300, global vertex 103
                                                // reads za[3].
                                                double za1 = za[oarr[k] - F.start_vertexx3 / 3];
                                                double za2 = za[oarr[k + 1] - F.start_vertexx3 / 3];
                                                double za3 = za[oarr[k + 2] - F.start_vertexx3 / 3];

                                                // A triangle is kept when at least two of its edges
                                                // change sign or touch zero; za = (-1, 2, 3) gives
                                                // products -2, 6 and -3, so two edges cross.
                                                if ((za1 * za2 <= 0 ? 1 : 0) + (za2 * za3 <= 0 ? 1 : 0) + (za3 * za1 <= 0 ? 1 : 0) >= 2) {
                                                    j = 0;
                                                    if ((za1 == 0 ? 1 : 0) + (za2 == 0 ? 1 : 0) + (za3 == 0 ? 1 : 0) >= 2) {
                                                        // An in-plane edge is taken only from the triangle
                                                        // whose third vertex lies above the plane, so an
                                                        // edge shared by two triangles is not taken twice;
                                                        // fully flat triangles give nothing.
                                                        if (za1 < 0 || za2 < 0 || za3 < 0 || (za1 == 0 && za2 == 0 && za3 == 0)) continue;
                                                        if (za1 == 0) {
                                                            for (int n = 0; n < 3; n++)
                                                                E[j][n] = a1[n];
                                                            j++;
                                                        }
                                                        if (za2 == 0) {
                                                            for (int n = 0; n < 3; n++)
                                                                E[j][n] = a2[n];
                                                            j++;
                                                        }
                                                        if (za3 == 0) {
                                                            for (int n = 0; n < 3; n++)
                                                                E[j][n] = a3[n];
                                                            j++;
                                                        }
                                                    } else {
                                                        // Interpolates the zero crossing: for za1=-1 and
                                                        // za2=3 the factor is 0.25, a quarter of the way
                                                        // from a1 to a2.
                                                        if (za1 * za2 <= 0) {
                                                            Vec3Sub(a2, a1, D);
                                                            Vec3SubScaled(a1, -Math.Abs(za1 / (za1 - za2)), D, E[j++]);
                                                        }
                                                        if (za2 * za3 <= 0) {
                                                            Vec3Sub(a3, a2, D);
                                                            Vec3SubScaled(a2, -Math.Abs(za2 / (za2 - za3)), D, E[j++]);
                                                        }
                                                        if (za3 * za1 <= 0) {
                                                            Vec3Sub(a1, a3, D);
                                                            Vec3SubScaled(a3, -Math.Abs(za3 / (za3 - za1)), D, E[j++]);
                                                        }

                                                    }
                                                    if (j >= 2) {
                                                        // When the plane passes through a2, edges 1-2 and
                                                        // 2-3 both yield a2, so the third point replaces the
                                                        // duplicate.
                                                        if (j == 3 && MELNOTORMath.Vec3DistanceNoSquare(E[0], E[1]) < 1e-30)
                                                            MELNOTORMath.Vec3Copy(E[2], E[1]);
                                                        MELNOTORMath.Vec3Sub(E[0], E[1], A);
                                                        // Segments shorter than the tolerance are dropped.
                                                        if (MELNOTORMath.Vec3ModNoSqtr(A) < 1e-8) continue;

                                                        // B lies in the plane, perpendicular to the segment;
                                                        // C is the triangle normal, taken from the vertex
                                                        // normals or from the edge cross product.
                                                        MELNOTORMath.Vec3Cross(A, p04, B);
                                                        if (kn > 0) {
                                                            float* i1 = narr + oarr[k] * 3;
                                                            float* i2 = narr + oarr[k + 1] * 3;
                                                            float* i3 = narr + oarr[k + 2] * 3;
                                                            for (int n = 0; n < 3; n++)
                                                                C[n] = i1[n] + i2[n] + i3[n];
                                                        } else {
                                                            Vec3Sub(a2, a1, D);
                                                            Vec3Sub(a3, a1, E[2]);
                                                            MELNOTORMath.Vec3Cross(D, E[2], C);
                                                        }

                                                        if (nle_ == C3.Length)
                                                            Array.Resize(ref C3, nle_ + 10);
                                                        // Orients each segment so the triangle normal and B
                                                        // point apart, giving the same direction around a
                                                        // loop so chaining can join end to start.
                                                        if (MELNOTORMath.Vec3Dot(C, B) <= 0)
                                                            C3[nle_++] = new Coppia(E[0], E[1]);
                                                        else
                                                            C3[nle_++] = new Coppia(E[1], E[0]);
                                                    }
                                                }
                                            }
                                    }
                                }

                                // Drops segments with matching start, end and direction, which
                                // adjacent triangles can both produce.
                                if (nle_ != 0) {
                                    if (C4.Length < nle_)
                                        Array.Resize(ref C4, nle_);
                                    int p, pn;
                                    for (p = 0; p < nle_; p++) {
                                        for (pn = p + 1; pn < nle_; pn++) {
                                            if (MELNOTORMath.Vec3DistanceNoSquare(C3[pn].start, C3[p].start) < 1e-8 && MELNOTORMath.Vec3DistanceNoSquare(C3[pn].end, C3[p].end) < 1e-8
                                                && MELNOTORMath.Vec3Dot(MELNOTORMath.Vec3Sub(C3[p].start, C3[p].end), MELNOTORMath.Vec3Sub(C3[pn].start, C3[pn].end)) > 0) {
                                                nle_--; C3[pn] = C3[nle_]; break;
                                            }
                                        }
                                    }
                                    bool ns = true;
                                    int C3length;
                                    // Grows a chain by prepending segments whose end meets its
                                    // start r and appending those whose start meets its end s,
                                    // swap-removing each used one.
                                    do {
                                        C3length = nle_;
                                        if (ns) {
                                            nle = 1;
                                            C4[0] = C3[0];
                                            r = C3[0].start;
                                            s = C3[0].end;
                                            nle_--; C3[0] = C3[nle_];
                                            ns = false;
                                        }
                                        for (int a = 0; a < nle_; a++) {

                                            if (MELNOTORMath.Vec3DistanceNoSquare(C3[a].end, r) < 1e-8) {
                                                for (int b = nle; b > 0; b--)
                                                    C4[b] = C4[b - 1];
                                                nle++; C4[0] = C3[a]; r = C3[a].start;
                                            } else if (MELNOTORMath.Vec3DistanceNoSquare(C3[a].start, s) < 1e-8) {
                                                C4[nle++] = C3[a];
                                                s = C3[a].end;
                                            } else continue;
                                            nle_--; C3[a] = C3[nle_];
                                            // Re-checks this slot, which now holds the swapped-in
                                            // last segment.
                                            a--;
                                        }

                                        // A pass that attached nothing, or used up every segment,
                                        // closes the current chain as one edge.
                                        if (C3length == nle_ || nle_ == 0) {
                                            int np;
                                            if (cylter)
                                                np = 2;
                                            else
                                                np = nle + 1;

                                            EdgeBly EB = new EdgeBly();
                                            EB.pl = new Poliline();
                                            EB.pl.Alloc(np);
                                            // Point i is the start of segment i and the last point
                                            // is the end of the last segment.
                                            for (i___ = 0; i___ < np - 1; i___++)
                                                for (i____ = 0; i____ < 3; i____++)
                                                    EB.pl.p[i___ * 3 + i____] = C4[i___].start[i____];
                                            for (i____ = 0; i____ < 3; i____++)
                                                EB.pl.p[(np - 1) * 3 + i____] = C4[nle - 1].end[i____];
                                            EB.pl.num_p = np;
                                            EB.start = EB.pl.start;
                                            EB.end = EB.pl.end;
                                            if (EL.Length == nle_e)
                                                Array.Resize(ref EL, nle_e + 10);
                                            // Cylinder cuts get an exact curve centred where the
                                            // cylinder axis, extended 100000 each way, meets the
                                            // plane.
                                            if (F.surfData is CylinderSurface) {
                                                CylinderSurface CS = (CylinderSurface)F.surfData;
                                                double[] v = new double[3];
                                                double[] p0_loopmove = new double[3];
                                                double[] Or_2 = new double[3];
                                                double[] p0_se = new double[3];
                                                double[] P1_se = new double[3];
                                                double[] Pls = new double[4];

                                                Utility.PlaneEquationFromPointAndVector(p04, p00, Pls);

                                                MELNOTORMath.Vec3SubScaled(CS.pointOnAxis, 100000, CS.Axis[2], p0_se);
                                                MELNOTORMath.Vec3SubScaled(CS.pointOnAxis, -100000, CS.Axis[2], P1_se);

                                                Utility.IntersectionLinePlane(p0_se, P1_se, Pls, v);

                                                // When the axis runs along the plane, the cut is
                                                // straight, so the edge becomes a line between the
                                                // chain's ends.
                                                if (Utility.IsPerpendicular(p04, CS.Axis[2])) {
                                                    EB.CBly = new LineCurve(EB.pl.start, EB.pl.end);
                                                } else {
                                                    bool IP = MELNOTORMath.IsParallel(p04, CS.Axis[2]);
                                                    if (!IP) {
                                                        MELNOTORMath.Vec3Cross(p04, CS.Axis[2], Or_2);
                                                        MELNOTORMath.Vec3Cross(CS.Axis[2], Or_2, p0_loopmove);
                                                        MELNOTORMath.Vec3Unitize(p0_loopmove);
                                                        MELNOTORMath.Vec3Unitize(Or_2);
                                                    }
                                                    // Radii are R/|n·a| and R: at 60° between normal and
                                                    // axis, |n·a| = 0.5, so a radius-10 cylinder gives
                                                    // 20 and 10. A parallel normal gives a circle of
                                                    // radius R.
                                                    EB.CBly = new ConicCurve(v, p0_loopmove, Or_2, (IP ? CS.R : CS.R / Math.Abs(MELNOTORMath.Vec3Dot(p04, CS.Axis[2]))), CS.R);
                                                    EB.MinMaxT[1] = 2 * Math.PI;

                                                    // For a circle the cross products are skipped, so
                                                    // the frame is rebuilt from the plane normal
                                                    // instead.
                                                    if (IP) {
                                                        ((ConicCurve)EB.CBly).Axis[2] = (double[])p04.Clone();
                                                        MELNOTORMath.AxisFromZ(((ConicCurve)EB.CBly).Axis);
                                                    }
                                                }
                                                // The model's edge list grows by one per exact edge.
                                                if (SMR.M.MEL == null)
                                                    SMR.M.MEL = new EdgeBly[1];
                                                else
                                                    Array.Resize(ref SMR.M.MEL, SMR.M.MEL.Length + 1);
                                                SMR.M.MEL[SMR.M.MEL.Length - 1] = EB;
                                            }
                                            else
                                                if (F.surfData is PlaneSurface) {
                                                // Plane faces cut into straight lines.
                                                EB.CBly = new LineCurve(EB.start, EB.end);
                                                if (SMR.M.MEL == null)
                                                    SMR.M.MEL = new EdgeBly[1];
                                                else
                                                    Array.Resize(ref SMR.M.MEL, SMR.M.MEL.Length + 1);
                                                SMR.M.MEL[SMR.M.MEL.Length - 1] = EB;
                                            }
                                            // Every chain is kept for the cap loops, whether or
                                            // not it received an exact curve.
                                            EL[nle_e++] = EB;

                                            nle = 0;
                                            if (nle_ == 0)
                                                break;
                                            ns = true;
                                        }
                                    } while (nle_ > 0);

                                }
                            }
                        }

                        if (nle_e != 0) {
                            // Sheet edges are stored for saving and moved into assembly
                            // coordinates.
                            if (!skipSheet && MR.M.isSheet) {
                                Array.Resize(ref EA, EA.Length + nle_e);
                                Array.Copy(EL, 0, EA, EA.Length - nle_e, nle_e);
                                for (int k_ = 0; k_ < nle_e; k_++)
                                    EL[k_].Transform(MR.CR.Mat);
                            } else {
                                // Other models get a filled cap: the chains become loops that are
                                // tessellated into SMR.M.
                                FtoT.F.CreaLoops(nle_e, EL);

                                FtoT.F.TassellateFace(SMR.M, vertici, verticiuv_, normali, indiciTriangolo, true);
                                // Only caps that tessellated are kept and widen the handle bounds.
                                if (FtoT.F.C != null) {
                                    for (int k = 0; k < FtoT.F.Loops.Count; k++) {
                                        if (MinX > FtoT.F.Loops[k].MinMax[0]) MinX = FtoT.F.Loops[k].MinMax[0];
                                        if (MinY > FtoT.F.Loops[k].MinMax[1]) MinY = FtoT.F.Loops[k].MinMax[1];
                                        if (MaxX < FtoT.F.Loops[k].MinMax[2]) MaxX = FtoT.F.Loops[k].MinMax[2];
                                        if (MaxY < FtoT.F.Loops[k].MinMax[3]) MaxY = FtoT.F.Loops[k].MinMax[3];
                                    }
                                    // The source model is kept so the cap is drawn with its
                                    // component matrix.
                                    FtoT.MR = MR;
                                    SMR.FRLTrans.Add(FtoT);
                                }
                            }

                        }

                    }


            if (updateTrack && MaxZ != double.MinValue) {
                double[] V = new double[3];

                // V is the zero vector, so Center is O·Z plus the midpoint of the Z range, the
                // model's middle position along the normal.
                MELNOTORMath.Vec3Sub(V, O, A);
                Center = -MELNOTORMath.Vec3Dot(A, Z) + (MaxZ + MinZ) / 2;

                skip = true;
                // Maximum is the range in hundredths: a span of 10 gives 1000.
                Tr.Maximum = (int)((MaxZ - MinZ) * 100);
                skip = false;

                UpdateLiveSectionPlane(false);
            }

            // Pads the cap bounds by a thirtieth of their span plus 20 units: 0..300 becomes
            // -30..330.
            if (MaxX != double.MinValue) {
                HnPl.MinX = (MinX - (MaxX - MinX) / 30) - 20;
                HnPl.MaxX = (MaxX + (MaxX - MinX) / 30) + 20;
                HnPl.MinY = (MinY - (MaxY - MinY) / 30) - 20;
                HnPl.MaxY = (MaxY + (MaxY - MinY) / 30) + 20;
            }

            if (MaxZ != double.MinValue)
                if (updateTrack) {
                    skip = true;
                    MELNOTORMath.Vec3Sub(O, baricenter, A);
                    // A plane through the baricenter sits at value (MaxZ-MinZ)*50; the value is
                    // clamped to 0..Maximum.
                    Tr.Value = (int)Math.Max(Math.Min(Tr.Maximum, 100 * (MELNOTORMath.Vec3Dot(A, Z) + (MaxZ - MinZ) / 2)), 0);
                    skip = false;
                }
        }
        /// <summary>
        /// Builds a full frame from the new normal and writes it into the plane matrix; the caller
        /// must run an update afterwards.
        /// </summary>
        public void SetNewAxis(double[] Axis_) {
            if (Axis_ == null) return;
            double[][] A = new double[3][];
            A[2] = (double[])Axis_.Clone();
            MELNOTORMath.AxisFromZ(A);
            for (int i = 0; i < 3; i++) {
                HnPl.TotMat[i] = A[0][i];
                HnPl.TotMat[i + 4] = A[1][i];
                HnPl.TotMat[i + 8] = A[2][i];
            }
            HnPl.HandlesMat = HnPl.TotMat;
        }

        /// <summary>
        /// Moves only the plane origin, leaving the caps unchanged until an update.
        /// </summary>
        public void SetNewPoint(double[] Axis_) {
            if (Axis_ == null) return;
            for (int i = 0; i < 3; i++) {
                HnPl.TotMat[i + 12] = Axis_[i];
            }
            HnPl.HandlesMat = HnPl.TotMat;
        }

        public void Clip() {
            GL.ClipPlane(ClipPlaneName.ClipPlane0, planeEq);
            GL.Enable(EnableCap.ClipPlane0);
            // The sign of the dot between R.proj entries 2, 6 and 10 and the plane normal decides
            // whether caps are drawn here before the model or deferred to Render.
            renderpost = MELNOTORMath.Vec3Dot(new double[] {
                R.proj[2],R.proj[6],R.proj[10]
                }, new double[] {
                    HnPl.TotMat[8],HnPl.TotMat[9],HnPl.TotMat[10]
                }) > 0;

            if (!renderpost)
                RenderSection();
        }
        void RenderSection() {
            if (ShowCap || ShowCurve) {
                // After the assembly changes, the caps belong to the old one and are dropped.
                if (R.Assy != curAssy) {
                    SMR.FRLTrans.Clear();
                    return;
                }
                // The caps lie on the cutting plane itself, so they are drawn with the clip off.
                GL.Disable(EnableCap.ClipPlane0);
                // Each cap is drawn in its source component's placement, with the colour of its
                // tessellated mesh.
                foreach (FacciaBlyR FBR in SMR.FRLTrans) {
                    GL.PushMatrix();
                    GL.MultMatrix(FBR.MR.CR.Mat);
                    if (ShowCap) {
                        GL.Color4(FBR.F.C.r__, FBR.F.C.g__, FBR.F.C.b__, FBR.F.C.a__);
                        GL.VertexPointer<float>(3, OpenTK.Graphics.OpenGL.VertexPointerType.Float, 0, FBR.F.C.vertici);
                        GL.NormalPointer<float>(OpenTK.Graphics.OpenGL.NormalPointerType.Float, 0, FBR.F.C.normali);

                        FBR.RenderFacciaBly(false, false);
                    }
                    if (ShowCurve)
                        FBR.RenderLoopsFacciaBly();
                    GL.PopMatrix();
                }
                GL.Enable(EnableCap.ClipPlane0);

            }
        }

        /// <summary>
        /// With no file name the curves go into the current assembly; with a file name they go into
        /// that file's assembly or a new one named after it, which is then written back.
        /// </summary>
        public void ExportSection(string fname, float[] color) {
            AssemblyBly A = null;
            ParteBly p = null;
            if (fname == null) {
                A = R.Assy;
                p = A.RootCompo.Part;
            } else if (System.IO.File.Exists(fname))
                A = RenderC.ReadBly(fname);

            // Also reached when reading the file gives null.
            if (A == null) {
                A = new AssemblyBly(System.IO.Path.GetFileNameWithoutExtension(fname));
                A.PLL = new List<List<ParteBly>>();
                A.PLL.Add(new List<ParteBly>());
                A.PLL[0].Add(new ParteBly(System.IO.Path.GetFileNameWithoutExtension(fname)));
                p = A.PLL[0][0];
                A.SetDisplayPart(p);
            }

            if (A.RootCompo == null)
                A.SetDisplayPart(A.PLL[0][0]);
            SaveSection(A.RootCompo, color);

            if (A.RootCompo == null)
                A.SetDisplayPart(A.PLL[0][0]);
            else {
                // Refreshes the curve display after new curves are added.
                A.RootCompo.RenderCurve = null;
                A.AddCurvesToTop(A.RootCompo);
            }

            if (fname != null)
                A.GenBly(fname);
        }

        /// <summary>
        /// Moves the edge into the target space and makes sure it carries a curve.
        /// </summary>
        void ElaboraEdge(EdgeBly E, double[] Mat2) {
            E.Transform(Mat2);
            if (E.CBly == null && E.pl != null) E.CBly = E.pl.ConvertToCurve();
            if (E.CBly == null) return;
            // A curve of type 6 whose polyline ends do not meet is rebuilt from the polyline.
            if (E.CBly.type == 6 && MELNOTORMath.Vec3DistanceNoSquare(E.pl.start, E.pl.end) > 1e-10) E.CBly = E.pl.ConvertToCurve();
        }

        /// <summary>
        /// Copies the cap loops and sheet edges into CR's part as curves, expressed in CR's
        /// coordinates.
        /// </summary>
        public void SaveSection(ComponenteBlyR CR, float[] color) {
            int i;
            double[] Mat2 = MELNOTORMath.IdentiMat();
            double[] Mat3 = MELNOTORMath.IdentiMat();
            ParteBly P = CR.Part;
            if (P.Curve == null)
                P.Curve = new List<CurveParteBly>();

            MELNOTORMath.invertMatrix(CR.Mat, Mat3);
            foreach (FacciaBlyR FBR in SMR.FRLTrans) {
                // Mat2 maps from the cap's part space to CR's space.
                MELNOTORMath.MultMat(FBR.MR.CR.Mat, Mat3, Mat2);
                foreach (LoopBly L in FBR.F.Loops) {
                    for (i = 0; i < L.EL.Count; i++) {
                        // Cloned so the live cap edges are not transformed.
                        EdgeBly EB = L.EL[i].Clone();
                        ElaboraEdge(EB, Mat2);
                        P.AddPartCurve(P.Curve, EB, color, true, 1);
                    }
                }
            }

            if (EA != null) {
                foreach (EdgeBly EB in EA) {
                    // EA edges are already in assembly coordinates, so only the inverse of CR's
                    // matrix applies.
                    ElaboraEdge(EB, Mat3);
                    P.AddPartCurve(P.Curve, EB, color, true, 1);
                }
            }
        }

        /// <summary>
        /// Draws deferred caps, then turns the clip plane off for everything drawn afterwards.
        /// </summary>
        public void Render() {
            if (renderpost)
                RenderSection();

            GL.Disable(EnableCap.ClipPlane0);
        }

        public void Dispose() {
            if (R.HnMove != null)
                R.HnMove = null;
        }
        /// <summary>
        /// A directed segment that copies its end points, because the E scratch arrays are
        /// overwritten for every triangle.
        /// </summary>
        internal class Coppia {
            internal double[] start, end;
            internal Coppia(double[] start_, double[] end_) {
                start = (double[])start_.Clone();
                end = (double[])end_.Clone();
            }
        }
    }
}
