/*
 * Builds simple plate and cylinder solids as boundary representations and writes parts or
 * assemblies as ISO 10303-21 (STEP) text. Each CompilaStruttura method clears Parti and adds one
 * StepPart whose Modello objects hold vertices, edges, surfaces and bounded faces that refer to
 * each other by object reference. ScriviStep can first flatten the component tree under TOPAss
 * into one part. It then emits every entity twice: the first pass numbers each entity through NL
 * and stores the number on the owning object, and the second pass reads those stored numbers so
 * that references to later lines resolve. WriteEdgeData and WriteEdgeCartesianPoint are helpers of
 * that writer and share its num_linea and Testo state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Threading;

namespace StepLib
{
    public partial class StepAssembly
    {
        /// <summary>
        /// Root of the component tree; ScriviStep flattens starting from it and labels it
        /// TOP_LEVEL_ASSEMBLY_PART in its geometric context.
        /// </summary>
        public StepPart TOPAss;
        /// <summary>
        /// Parts that ScriviStep writes; each CompilaStruttura method, and flattening, replaces its
        /// whole contents.
        /// </summary>
        public List<StepPart> Parti;

        /// <summary>
        /// Next STEP entity number; every read of NL hands out the current value and advances it,
        /// and ScriviStep resets it to 10 at the start of every pass.
        /// </summary>
        public int num_linea;
        /// <summary>
        /// Output lines of the pass in progress; only what is left after the last pass reaches the
        /// file.
        /// </summary>
        public List<string> Testo;
        /// <summary>
        /// Assembly-level placement (origin, axis, reference direction) written as the shared
        /// AXIS2_PLACEMENT_3D that every SHAPE_REPRESENTATION and ITEM_DEFINED_TRANSFORMATION
        /// points to.
        /// </summary>
        public double[] position, Direction1, Direction2;

        /// <summary>
        /// Builds a disk of radius R spanning z = -Z to 0, pierced by counterbored holes on a
        /// square 50-unit grid: a narrow bore of radius t from the bottom up to z = -8, then a
        /// wider bore of radius Rt from there to the top. Only grid positions accepted by
        /// GM.IsInTable get a hole. Vertices, edges and hole bounds are addressed through the
        /// counter z, which every grid loop advances in the same order, so the k-th accepted hole
        /// maps to vertices and edges 2+4k to 5+4k. The fixed shoulder height of -8 assumes Z is
        /// greater than 8.
        /// </summary>
        public void CompilaStrutturaCirc(double R, double Z)
        {
            // Any previously built or loaded parts are discarded; the result is a single part.
            Parti.Clear();
            StepPart SP = new StepPart("Test");
            Modello M;
            AdvancedFace AF;
            List<Edge> EL = new List<Edge>();
            Bound B;
            List<Vertex> VL = new List<Vertex>();

            int NTablighe, NTablighe_lato;
            // Hole pitch PitXY, wide bore radius Rt and narrow bore radius t; D is an extra edge
            // clearance that only enters the hole count.
            double D = 10;
            double PInit, PInit_lato;
            double PitXY = 50;
            double Rt = 12;
            double t = 7;

            // The count per side is odd, so one row and one column sit on the centre. Example R =
            // 200: (200 - 12 - 10) / 50 = 3.56, truncated to 3, giving 3*2+1 = 7 positions per
            // side. A quotient from 0 up to below 1 gives a count of 1, a single central position.
            NTablighe = (int)Math.Truncate((R - Rt - D) / PitXY) * 2 + 1;
            NTablighe_lato = (int)Math.Truncate((R - Rt - D) / PitXY) * 2 + 1;

            // Offset of the first hole centre from the disk edge, chosen so the grid is centred:
            // with R = 200 and 7 positions, (400 - 6*50) / 2 = 50, so centres lie at 50 - 200 =
            // -150 up to +150 in steps of 50.
            PInit = ((R * 2) - ((NTablighe - 1) * PitXY)) / 2;
            PInit_lato = ((R * 2) - ((NTablighe_lato - 1) * PitXY)) / 2;

            // Seam vertices of the outer cylinder at the bottom (index 0) and the top (index 1); a
            // full circle edge starts and ends at one vertex.
            VL.Add(new Vertex(new double[] { R, 0, -Z }));
            VL.Add(new Vertex(new double[] { R, 0, 0 }));

            for (int tab = 0; tab < NTablighe; tab++)
                for (int tab_lato = 0; tab_lato < NTablighe_lato; tab_lato++)
                {
                    if (GM.IsInTable(R, PInit, PInit_lato, tab, tab_lato))
                    {
                        // Four seam vertices per hole, all on the +X side of its centre: the
                        // narrow bore at offset t on the bottom and at z = -8, the wide bore at
                        // offset Rt at z = -8 and on the top. This order fixes the edge and face
                        // indexing below.
                        VL.Add(new Vertex(new double[] { PInit + (PitXY * tab) + t - R, PInit_lato + (PitXY * tab_lato) - R, -Z }));
                        VL.Add(new Vertex(new double[] { PInit + (PitXY * tab) + t - R, PInit_lato + (PitXY * tab_lato) - R, -8 }));
                        VL.Add(new Vertex(new double[] { PInit + (PitXY * tab) + Rt - R, PInit_lato + (PitXY * tab_lato) - R, -8 }));
                        VL.Add(new Vertex(new double[] { PInit + (PitXY * tab) + Rt - R, PInit_lato + (PitXY * tab_lato) - R, 0 }));
                    }
                }


            // Bottom and top rims of the outer cylinder, edges 0 and 1; on each cap the circle
            // axis points out of the solid.
            EL.Add(new Edge(EdgeType.CIRCLE, VL[0], VL[0], new double[] { 0, 0, -Z }, new double[] { 0, 0, -1 }, R));
            EL.Add(new Edge(EdgeType.CIRCLE, VL[1], VL[1], new double[] { 0, 0, 0 }, new double[] { 0, 0, 1 }, R));

            // Because the two rim edges take indices 0 and 1 just as the two seam vertices do,
            // hole k uses indices 2+4k to 5+4k in both VL and EL.
            int z = 0;

            for (int tab = 0; tab < NTablighe; tab++)
                for (int tab_lato = 0; tab_lato < NTablighe_lato; tab_lato++)
                {
                    if (GM.IsInTable(R, PInit, PInit_lato, tab, tab_lato))
                    {
                        // Narrow bore circles at the bottom and at z = -8, then wide bore circles
                        // at z = -8 and on the top, each centred on the hole axis and passing
                        // through the matching seam vertex.
                        EL.Add(new Edge(EdgeType.CIRCLE, VL[2 + (z * 4)], VL[2 + (z * 4)], new double[] { PInit + (PitXY * tab) - R, PInit_lato + (PitXY * tab_lato) - R, -Z }, new double[] { 0, 0, -1 }, t));
                        EL.Add(new Edge(EdgeType.CIRCLE, VL[3 + (z * 4)], VL[3 + (z * 4)], new double[] { PInit + (PitXY * tab) - R, PInit_lato + (PitXY * tab_lato) - R, -8 }, new double[] { 0, 0, 1 }, t));

                        EL.Add(new Edge(EdgeType.CIRCLE, VL[4+ (z * 4)], VL[4+ (z * 4)], new double[] { PInit + (PitXY * tab) - R, PInit_lato + (PitXY * tab_lato) - R, -8 }, new double[] { 0, 0, -1 }, Rt));
                        EL.Add(new Edge(EdgeType.CIRCLE, VL[5 + (z * 4)], VL[5 + (z * 4)], new double[] { PInit + (PitXY * tab) - R, PInit_lato + (PitXY * tab_lato) - R, 0 }, new double[] { 0, 0, 1 }, Rt));
                        z++;
                    }
                }


            // The model receives every vertex and edge; the faces then pick edges out of EL by
            // index.
            M = new Modello();

            foreach (Vertex V in VL)
                M.VL.Add(V);

            foreach (Edge E in EL)
                M.EL.Add(E);

            // Bottom cap: a plane facing -Z whose first bound is the outer rim and whose further
            // bounds, one per hole, are the narrow bottom circles taken with orientation false.
            AF = new AdvancedFace();
            AF.versoAF = ".T.";

            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, -1 }, new double[] { 0, 0, -Z }, 0, 0);

            B = new Bound();
            B.ELB.Add(new EdgeF(true, EL[0]));
            AF.BL.Add(B);

            z = 0;

            for (int tab = 0; tab < NTablighe; tab++)
                for (int tab_lato = 0; tab_lato < NTablighe_lato; tab_lato++)
                {
                    if (GM.IsInTable(R, PInit, PInit_lato, tab, tab_lato))
                    {
                        B = new Bound();
                        B.ELB.Add(new EdgeF(false, EL[2 + (4 * z)]));
                        AF.BL.Add(B);
                        z++;
                    }
                }
            // Each face goes into AFL and its surface into FL, because the writer numbers faces
            // from AFL and surfaces from FL in separate loops.
            M.AFL.Add(AF);
            M.FL.Add(AF.F);

            // Top cap at z = 0 facing +Z; the holes cut it with the wide top circles, edge 2+4k+3
            // = 5+4k.
            AF = new AdvancedFace();
            AF.versoAF = ".T.";

            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, 1 }, new double[] { 0, 0, 0 }, 0, 0);

            B = new Bound();
            B.ELB.Add(new EdgeF(true, EL[1]));
            AF.BL.Add(B);

            z = 0;

            for (int tab = 0; tab < NTablighe; tab++)
                for (int tab_lato = 0; tab_lato < NTablighe_lato; tab_lato++)
                {
                    if (GM.IsInTable(R, PInit, PInit_lato, tab, tab_lato))
                    {
                        B = new Bound();
                        B.ELB.Add(new EdgeF(false, EL[2 + (4 * z) + 3]));
                        AF.BL.Add(B);
                        z++;
                    }
                }
            M.AFL.Add(AF);
            M.FL.Add(AF.F);

            // Outer cylindrical wall of radius R with its axis at the origin, bounded by the
            // bottom and top rim circles.
            AF = new AdvancedFace();
            AF.versoAF = ".T.";

            AF.F = new Faccia(FaceType.CYLINDRICAL_SURFACE, new double[] { 0, 0, 1 }, new double[] { 0, 0, -Z }, R, 0);

            B = new Bound();
            B.ELB.Add(new EdgeF(false, EL[0]));
            AF.BL.Add(B);

            B = new Bound();
            B.ELB.Add(new EdgeF(false, EL[1]));
            AF.BL.Add(B);
            M.AFL.Add(AF);
            M.FL.Add(AF.F);

            // Per hole three faces: narrow bore wall, annular shoulder at z = -8, wide bore wall.
            // The bore walls use sense .F., so the face normal points toward the hole axis, into
            // the empty bore, opposite to the cylinder's own outward normal.
            z = 0;
            for (int tab = 0; tab < NTablighe; tab++)
                for (int tab_lato = 0; tab_lato < NTablighe_lato; tab_lato++)
                {
                    if (GM.IsInTable(R, PInit, PInit_lato, tab, tab_lato))
                    {
                        AF = new AdvancedFace();
                        AF.versoAF = ".F.";
                        AF.F = new Faccia(FaceType.CYLINDRICAL_SURFACE, new double[] { 0, 0, 1 }, new double[] { PInit + (PitXY * tab) - R, PInit_lato + (PitXY * tab_lato) - R, -Z }, t, 0);
                        B = new Bound();
                        B.ELB.Add(new EdgeF(true, EL[2 + (4 * z)]));
                        AF.BL.Add(B);
                        B = new Bound();
                        B.ELB.Add(new EdgeF(true, EL[3 + (4 * z)]));
                        AF.BL.Add(B);
                        M.AFL.Add(AF);
                        M.FL.Add(AF.F);

                        AF = new AdvancedFace();
                        AF.versoAF = ".T.";

                        // Shoulder plane facing +Z at z = -8, ring-shaped between the narrow
                        // circle (edge 3+4k) and the wide circle (edge 4+4k).
                        AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, 1 }, new double[] { PInit + (PitXY * tab) - R, PInit_lato + (PitXY * tab_lato) - R, -8 }, 0, 0);

                        B = new Bound();
                        B.ELB.Add(new EdgeF(false, EL[3 + (4 * z)]));
                        AF.BL.Add(B);
                        B = new Bound();
                        B.ELB.Add(new EdgeF(false, EL[4 + (4 * z)]));
                        AF.BL.Add(B);
                        M.AFL.Add(AF);
                        M.FL.Add(AF.F);

                        AF = new AdvancedFace();
                        AF.versoAF = ".F.";
                        AF.F = new Faccia(FaceType.CYLINDRICAL_SURFACE, new double[] { 0, 0, 1 }, new double[] { PInit + (PitXY * tab) - R, PInit_lato + (PitXY * tab_lato) - R, -8 }, Rt, 0);
                        B = new Bound();
                        B.ELB.Add(new EdgeF(true, EL[4 + (4 * z)]));
                        AF.BL.Add(B);
                        B = new Bound();
                        B.ELB.Add(new EdgeF(true, EL[5 + (4 * z)]));
                        AF.BL.Add(B);
                        M.AFL.Add(AF);
                        M.FL.Add(AF.F);
                        z++;
                    }
                }

            // The finished model becomes the only model of the only part.
            SP.ML.Add(M);
            Parti.Add(SP);
        }

        /// <summary>
        /// Builds a rectangular block X by Y spanning z = -Z to 0, centred on the origin, with
        /// counterbored holes on a 50-unit grid; foroCentrale makes the counts per side odd so one
        /// hole lands on the centre. Every grid position gets a hole, so hole (tab_X, tab_Y) has
        /// linear index i = tab_X*NTablighe_Y + tab_Y and owns vertices 8+4i to 11+4i and edges
        /// 12+4i to 15+4i.
        /// </summary>
        public void CompilaStrutturaRect(double X, double Y, double Z,bool foroCentrale)
        {
            Parti.Clear();
            StepPart SP = new StepPart("Test");
            Modello M;
            AdvancedFace AF;
            List<Edge> EL = new List<Edge>();
            Bound B;
            List<Vertex> VL = new List<Vertex>();

            int NTablighe_X, NTablighe_Y;
            double PInit_X, PInit_lato;
            // Same pitch and bore radii as the circular plate; the count formula uses a clearance
            // of 1.
            double PitXY = 50;
            double Rt = 12;
            double t = 7;

            // Even count without a centre hole. Example X = 300: (150 - 12 - 1) / 50 = 2.74,
            // truncated to 2, giving 4; with foroCentrale it becomes 5. A count of 0 on either
            // side makes the loops add no holes at all.
            NTablighe_X = (int)Math.Truncate(((X / 2) - Rt - 1) / PitXY) * 2 ;
            NTablighe_Y = (int)Math.Truncate(((Y / 2) - Rt - 1) / PitXY) * 2 ;

            if (foroCentrale)
            {
                NTablighe_X++;
                NTablighe_Y++;
            }

            // Centres the grid: X = 300 with 4 holes gives (300 - 150) / 2 = 75, so centres at
            // -75, -25, 25, 75; with 5 holes (300 - 200) / 2 = 50 gives -100 to 100, including 0.
            PInit_X = (X - ((NTablighe_X - 1) * PitXY)) / 2;
            PInit_lato = (Y - ((NTablighe_Y - 1) * PitXY)) / 2;

            // Box corners: 0 to 3 counter-clockwise on the bottom, 4 to 7 on the top starting at
            // (+X/2, -Y/2); the trailing numbers are the indices the edges use.
            VL.Add(new Vertex(new double[] { -X / 2, -Y / 2, -Z }));//0
            VL.Add(new Vertex(new double[] { X / 2, -Y / 2, -Z }));//1
            VL.Add(new Vertex(new double[] { X / 2, Y / 2, -Z }));//2
            VL.Add(new Vertex(new double[] { -X / 2, Y / 2, -Z }));//3

            VL.Add(new Vertex(new double[] { X / 2, -Y / 2, 0 }));//4
            VL.Add(new Vertex(new double[] { X / 2, Y / 2, 0 }));//5
            VL.Add(new Vertex(new double[] { -X / 2, Y / 2, 0 }));//6
            VL.Add(new Vertex(new double[] { -X / 2, -Y / 2, 0 }));//7

            for (int tab_X = 0; tab_X < NTablighe_X; tab_X++)
                for (int tab_Y = 0; tab_Y < NTablighe_Y; tab_Y++)
                {
                    // Per-hole seam vertices in the same layout as the circular plate; the
                    // trailing numbers are offsets within the group of four.
                    VL.Add(new Vertex(new double[] { PInit_X + (PitXY * tab_X) + t - X / 2, PInit_lato + (PitXY * tab_Y) - Y / 2, -Z }));//0
                    VL.Add(new Vertex(new double[] { PInit_X + (PitXY * tab_X) + t - X / 2, PInit_lato + (PitXY * tab_Y) - Y / 2, -8 }));//1
                    VL.Add(new Vertex(new double[] { PInit_X + (PitXY * tab_X) + Rt - X / 2, PInit_lato + (PitXY * tab_Y) - Y / 2, -8 }));//2
                    VL.Add(new Vertex(new double[] { PInit_X + (PitXY * tab_X) + Rt - X / 2, PInit_lato + (PitXY * tab_Y) - Y / 2, 0 }));//3
                }

            // Bottom rectangle edges 0 to 3, top rectangle edges 4 to 7, then the four vertical
            // edges 8 to 11.
            EL.Add(new Edge(EdgeType.LINE, VL[0], VL[1], null, null, 0));//0
            EL.Add(new Edge(EdgeType.LINE, VL[1], VL[2], null, null, 0));//1
            EL.Add(new Edge(EdgeType.LINE, VL[2], VL[3], null, null, 0));//2
            EL.Add(new Edge(EdgeType.LINE, VL[3], VL[0], null, null, 0));//3

            EL.Add(new Edge(EdgeType.LINE, VL[7], VL[4], null, null, 0));//4
            EL.Add(new Edge(EdgeType.LINE, VL[4], VL[5], null, null, 0));//5
            EL.Add(new Edge(EdgeType.LINE, VL[5], VL[6], null, null, 0));//6
            EL.Add(new Edge(EdgeType.LINE, VL[6], VL[7], null, null, 0));//7

            EL.Add(new Edge(EdgeType.LINE, VL[5], VL[2], null, null, 0));//8
            EL.Add(new Edge(EdgeType.LINE, VL[1], VL[4], null, null, 0));//9
            EL.Add(new Edge(EdgeType.LINE, VL[6], VL[3], null, null, 0));//10
            EL.Add(new Edge(EdgeType.LINE, VL[0], VL[7], null, null, 0));//11

            for (int tab_X = 0; tab_X < NTablighe_X; tab_X++)
                for (int tab_Y = 0; tab_Y < NTablighe_Y; tab_Y++)
                {
                    // Hole circles in the order narrow bottom, narrow at z = -8, wide at z = -8,
                    // wide top, each passing through the vertex of the same offset in that hole's
                    // group.
                    EL.Add(new Edge(EdgeType.CIRCLE, VL[8 + ((tab_X * NTablighe_Y + tab_Y) * 4)], VL[8 + ((tab_X * NTablighe_Y + tab_Y) * 4)], new double[] { PInit_X + (PitXY * tab_X) - X / 2, PInit_lato + (PitXY * tab_Y) - Y / 2, -Z }, new double[] { 0, 0, -1 }, t));//0
                    EL.Add(new Edge(EdgeType.CIRCLE, VL[9 + ((tab_X * NTablighe_Y + tab_Y) * 4)], VL[9 + ((tab_X * NTablighe_Y + tab_Y) * 4)], new double[] { PInit_X + (PitXY * tab_X) - X / 2, PInit_lato + (PitXY * tab_Y) - Y / 2, -8 }, new double[] { 0, 0, 1 }, t));//1
                    EL.Add(new Edge(EdgeType.CIRCLE, VL[10 + ((tab_X * NTablighe_Y + tab_Y) * 4)], VL[10 + ((tab_X * NTablighe_Y + tab_Y) * 4)], new double[] { PInit_X + (PitXY * tab_X) - X / 2, PInit_lato + (PitXY * tab_Y) - Y / 2, -8 }, new double[] { 0, 0, -1 }, Rt));//2
                    EL.Add(new Edge(EdgeType.CIRCLE, VL[11 + ((tab_X * NTablighe_Y + tab_Y) * 4)], VL[11 + ((tab_X * NTablighe_Y + tab_Y) * 4)], new double[] { PInit_X + (PitXY * tab_X) - X / 2, PInit_lato + (PitXY * tab_Y) - Y / 2, 0 }, new double[] { 0, 0, 1 }, Rt));//3
                }

            M = new Modello();

            foreach (Vertex V in VL)
                M.VL.Add(V);
            
            foreach (Edge E in EL)
                M.EL.Add(E);

            // Bottom face: the outer loop lists the rectangle edges in reverse order, each with
            // orientation false, so it runs clockwise seen from +Z; each hole adds its narrow
            // bottom circle, edge 12+4i, as a further bound.
            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, -1 }, new double[] { 0, 0, -Z }, 0, 0);
            B = new Bound();
            B.ELB.Add(new EdgeF(false, EL[3]));
            B.ELB.Add(new EdgeF(false, EL[2]));
            B.ELB.Add(new EdgeF(false, EL[1]));
            B.ELB.Add(new EdgeF(false, EL[0]));
            AF.BL.Add(B);

            for (int tab_X = 0; tab_X < NTablighe_X; tab_X++)
                for (int tab_Y = 0; tab_Y < NTablighe_Y; tab_Y++)
                {
                    B = new Bound();
                    B.ELB.Add(new EdgeF(false, EL[12 + (((tab_X * NTablighe_Y + tab_Y) * 4))]));
                    AF.BL.Add(B);
                }
            M.AFL.Add(AF);
            M.FL.Add(AF.F);

            // Top face: rectangle edges 4 to 7 in forward order with orientation true.
            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, +1 }, new double[] { 0, 0, 0 }, 0, 0);
            B = new Bound();
            B.ELB.Add(new EdgeF(true, EL[4]));
            B.ELB.Add(new EdgeF(true, EL[5]));
            B.ELB.Add(new EdgeF(true, EL[6]));
            B.ELB.Add(new EdgeF(true, EL[7]));
            AF.BL.Add(B);
            M.AFL.Add(AF);
            M.FL.Add(AF.F);

            // AF still refers to the top face already added to AFL, so these bounds with the wide
            // top circles, edge 15+4i, land on the top face; this loop has to stay before AF is
            // reassigned.
            for (int tab_X = 0; tab_X < NTablighe_X; tab_X++)
                for (int tab_Y = 0; tab_Y < NTablighe_Y; tab_Y++)
                {
                    B = new Bound();
                    B.ELB.Add(new EdgeF(false, EL[15 + (((tab_X * NTablighe_Y + tab_Y) * 4))]));
                    AF.BL.Add(B);
                }

            // Side walls +X, +Y, -X and -Y, each a plane through the mid-height point of its side
            // and closed by one top, two vertical and one bottom edge. For +X the loop visits V5,
            // V4, V1, V2, which is counter-clockwise seen from outside.
            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { 1, 0, 0 }, new double[] { X / 2, 0, -Z / 2 }, 0, 0);
            B = new Bound();
            B.ELB.Add(new EdgeF(false, EL[5]));
            B.ELB.Add(new EdgeF(false, EL[9]));
            B.ELB.Add(new EdgeF(true, EL[1]));
            B.ELB.Add(new EdgeF(false, EL[8]));

            AF.BL.Add(B);
            M.AFL.Add(AF);
            M.FL.Add(AF.F);

            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 1, 0 }, new double[] { 0, Y / 2, -Z / 2 }, 0, 0);
            B = new Bound();
            B.ELB.Add(new EdgeF(false, EL[6]));
            B.ELB.Add(new EdgeF(true, EL[8]));
            B.ELB.Add(new EdgeF(true, EL[2]));
            B.ELB.Add(new EdgeF(false, EL[10]));
            AF.BL.Add(B);
            M.AFL.Add(AF);
            M.FL.Add(AF.F);

            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { -1, 0, 0 }, new double[] { -X / 2, 0, -Z / 2 }, 0, 0);
            B = new Bound();
            B.ELB.Add(new EdgeF(false, EL[7]));
            B.ELB.Add(new EdgeF(true, EL[10]));
            B.ELB.Add(new EdgeF(true, EL[3]));
            B.ELB.Add(new EdgeF(true, EL[11]));

            AF.BL.Add(B);
            M.AFL.Add(AF);
            M.FL.Add(AF.F);

            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, -1, 0 }, new double[] { 0, -Y / 2, -Z / 2 }, 0, 0);
            B = new Bound();
            B.ELB.Add(new EdgeF(false, EL[11]));
            B.ELB.Add(new EdgeF(true, EL[0]));
            B.ELB.Add(new EdgeF(true, EL[9]));
            B.ELB.Add(new EdgeF(false, EL[4]));
            
            AF.BL.Add(B);
            M.AFL.Add(AF);
            M.FL.Add(AF.F);


            // Per hole the same three faces as in the circular plate: narrow bore wall from -Z,
            // shoulder at z = -8 and wide bore wall, with the bore walls reversed (.F.).
            for (int tab_X = 0; tab_X < NTablighe_X; tab_X++)
                for (int tab_Y = 0; tab_Y < NTablighe_Y; tab_Y++)
                {
                    AF = new AdvancedFace();
                    AF.versoAF = ".F.";
                    AF.F = new Faccia(FaceType.CYLINDRICAL_SURFACE, new double[] { 0, 0, 1 }, new double[] { PInit_X + (PitXY * tab_X) - X / 2, PInit_lato + (PitXY * tab_Y) - Y / 2, -Z }, t, 0);
                    B = new Bound();
                    B.ELB.Add(new EdgeF(true, EL[12 + (((tab_X * NTablighe_Y + tab_Y) * 4))]));
                    AF.BL.Add(B);
                    B = new Bound();
                    B.ELB.Add(new EdgeF(true, EL[13 + (((tab_X * NTablighe_Y + tab_Y) * 4))]));
                    AF.BL.Add(B);
                    M.AFL.Add(AF);
                    M.FL.Add(AF.F);

                    AF = new AdvancedFace();
                    AF.versoAF = ".T.";
                    AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, 1 }, new double[] { PInit_X + (PitXY * tab_X) - X / 2, PInit_lato + (PitXY * tab_Y) - Y / 2, -8 }, 0, 0);
                    B = new Bound();
                    B.ELB.Add(new EdgeF(false, EL[13 + (((tab_X * NTablighe_Y + tab_Y) * 4))]));
                    AF.BL.Add(B);
                    B = new Bound();
                    B.ELB.Add(new EdgeF(false, EL[14 + (((tab_X * NTablighe_Y + tab_Y) * 4))]));
                    AF.BL.Add(B);
                    M.AFL.Add(AF);
                    M.FL.Add(AF.F);

                    AF = new AdvancedFace();
                    AF.versoAF = ".F.";
                    AF.F = new Faccia(FaceType.CYLINDRICAL_SURFACE, new double[] { 0, 0, 1 }, new double[] {  PInit_X + (PitXY * tab_X) - X / 2, PInit_lato + (PitXY * tab_Y) - Y / 2, -8 }, Rt, 0);
                    B = new Bound();
                    B.ELB.Add(new EdgeF(true, EL[14 + (((tab_X * NTablighe_Y + tab_Y) * 4))]));
                    AF.BL.Add(B);
                    B = new Bound();
                    B.ELB.Add(new EdgeF(true, EL[15 + (((tab_X * NTablighe_Y + tab_Y) * 4))]));
                    AF.BL.Add(B);
                    M.AFL.Add(AF);
                    M.FL.Add(AF.F);
                }
            SP.ML.Add(M);
            Parti.Add(SP);
        }

        /// <summary>
        /// Builds one part holding two identical cylinder models of radius 12.5 from z = 0 to 25.
        /// The loop creates new vertex, edge and face objects on each pass so the two models share
        /// no object, because the writer stores each entity number on the object itself.
        /// </summary>
        public void CompilaStrutturaSimp(double X, double Y, double Z)
        {
            Parti.Clear();
            StepPart SP = new StepPart("Test");
            for (int e = 0; e < 2; e++)
            {
                Modello M;
                AdvancedFace AF;
                List<Edge> EL = new List<Edge>();
                Bound B;
                List<Vertex> VL = new List<Vertex>();

                double R = 12.5;

                // Seam vertices of the bottom and top circles; each circle edge starts and ends at
                // its own vertex.
                VL.Add(new Vertex(new double[] { R, 0, 0 }));
                VL.Add(new Vertex(new double[] { R, 0, 25 }));//1

                EL.Add(new Edge(EdgeType.CIRCLE, VL[0], VL[0], new double[] { 0, 0, 0 }, new double[] { 0, 0, -1 }, R));
                EL.Add(new Edge(EdgeType.CIRCLE, VL[1], VL[1], new double[] { 0, 0, 25 }, new double[] { 0, 0, 1 }, R));

                M = new Modello();

                foreach (Vertex V in VL)
                    M.VL.Add(V);

                foreach (Edge E in EL)
                    M.EL.Add(E);

                // Bottom cap facing -Z and top cap facing +Z each use their circle with
                // orientation true; the wall below uses both circles with orientation false.
                AF = new AdvancedFace();
                AF.versoAF = ".T.";

                AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, -1 }, new double[] { 0, 0, 0 }, 0, 0);

                B = new Bound();
                B.ELB.Add(new EdgeF(true, EL[0]));
                AF.BL.Add(B);

                M.AFL.Add(AF);
                M.FL.Add(AF.F);

                AF = new AdvancedFace();
                AF.versoAF = ".T.";

                AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, 1 }, new double[] { 0, 0, 25 }, 0, 0);

                B = new Bound();
                B.ELB.Add(new EdgeF(true, EL[1]));
                AF.BL.Add(B);

               M.AFL.Add(AF);
                M.FL.Add(AF.F);

                AF = new AdvancedFace();
                AF.versoAF = ".T.";

                AF.F = new Faccia(FaceType.CYLINDRICAL_SURFACE, new double[] { 0, 0, 1 }, new double[] { 0, 0, 0 }, R, 0);

                B = new Bound();
                B.ELB.Add(new EdgeF(false, EL[0]));
                AF.BL.Add(B);
                
                B = new Bound();
                B.ELB.Add(new EdgeF(false, EL[1]));
                AF.BL.Add(B);

                M.AFL.Add(AF);
                M.FL.Add(AF.F);

                SP.ML.Add(M);
            }
            Parti.Add(SP);			
        }
        /// <summary>
        /// When true and more than one part is loaded, ScriviStep replaces Parti with one part that
        /// holds every component model transformed into top-level coordinates.
        /// </summary>
        public bool flattern = true;
        /// <summary>
        /// Default placement: origin, axis +Z, reference direction +X. Setting the thread culture
        /// to en-US makes culture-sensitive number formatting on this thread use a dot as the
        /// decimal separator, as STEP text needs; the change applies to everything else running on
        /// the calling thread as well.
        /// </summary>
        public StepAssembly()
        {
            Parti = new List<StepPart>();
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
            position = new double[] { 0, 0, 0 };
            Direction1 = new double[] { 0, 0, 1 };
            Direction2 = new double[] { 1, 0, 0 };
        }
        /// <summary>
        /// Takes the origin from a copy of position_, so later changes by the caller do not show up
        /// here; elements 6 to 8 of matrix become the axis and elements 0 to 2 the reference
        /// direction. matrix needs at least 9 elements and is not kept.
        /// </summary>
        public StepAssembly(double[] position_,double[] matrix)
        {
            Parti = new List<StepPart>();
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
            position = (double[])position_.Clone();
            Direction1 = new double[] { matrix[6], matrix[7], matrix[8] };
            Direction2 = new double[] { matrix[0], matrix[1], matrix[2] };
        }
        /// <summary>
        /// Walks the component tree below P depth-first. For each component it combines the
        /// component's placement with the accumulated parent transform Mat into Matr, clones each
        /// model of the component's part, transforms the clone with a copy of Matr and appends it
        /// to FlatPart, then recurses with Matr as the new parent transform. Models held directly
        /// in P.ML are not added here, and the source models stay untouched because only the clones
        /// are transformed.
        /// </summary>
        private void AggiungiModelliInCascata(StepPart P,double[] Mat,StepPart FlatPart)
        {
            for (int i = 0; i < P.SC.Count; i++)
            {
                // 4x4 transform with 16 elements, filled by GM.MultMatrix.
                double[] Matr= new double[16];

                double[] M = GM.GetMat(P.SC[i].punto, P.SC[i].Direction1, P.SC[i].Direction2);
                GM.MultMatrix(M, Mat, Matr);

                for (int k = 0; k < P.SC[i].SP.ML.Count; k++)
                {
                    Modello M1 = P.SC[i].SP.ML[k].ClonaModello();
                    // Each call gets its own copy of Matr, so anything TrasformaModello does to
                    // its argument stays out of the next model and the recursion.
                    M1.TrasformaModello((double[])Matr.Clone());
                    FlatPart.ML.Add(M1);
                }
                AggiungiModelliInCascata(P.SC[i].SP, (double[])Matr.Clone(), FlatPart);
            }
        }
        /// <summary>
        /// Writes the parts in Parti to FileName as STEP text and returns true; file errors surface
        /// as exceptions from File.WriteAllLines. Entities are emitted top-down, so most references
        /// point to entities that come later. The body therefore runs twice with the same emission
        /// order: pass one assigns every number through NL and stores it on the owning object or in
        /// a local ID, and pass two rebuilds the text from the stored numbers. Anything that
        /// changed the emission order between passes would misnumber references.
        /// </summary>
        public bool ScriviStep(string FileName)
        {
            // Numbers of shared, file-wide entities; they are declared outside the pass loop so
            // the values from pass one are still there when pass two writes the references.
            int AXIS2_PLACEMENT_3D_2 = 0;
            int DIRECTION1_ID = 0;
            int APPLICATION_CONTEXT_ID_2 = 0;
            int AXIS1_PLACEMENT_ID = 0;
            int VECTOR_ID = 0;
            int DIRECTION2_ID = 0;
            int CARTESIAN_POINT_ID = 0;
            int DIRECTION_ID = 0;

            int NPoints_ID = 0;
            int NCurve_ID = 0;
            int NSurface_ID = 0;

            Testo = new List<string>();
            Path.GetDirectoryName(FileName);
            string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;

            string BaseDirectoryParent = BaseDirectory.TrimEnd(new char[] { Path.DirectorySeparatorChar }); ;
            BaseDirectoryParent = BaseDirectoryParent.Substring(0, BaseDirectoryParent.LastIndexOf(Path.DirectorySeparatorChar));
            BaseDirectoryParent = Path.Combine(BaseDirectoryParent, "StepLib");
            // Flattening only applies with several parts; a single part is written as it is. The
            // identity matrix starts the transform chain at the top assembly.
            if (flattern && Parti.Count > 1)
            {
                 StepPart S= new StepPart();
                double[] Mat=new double[]{1,0,0,0,0,1,0,0,0,0,1,0,0,0,0,1};            
                AggiungiModelliInCascata(TOPAss,Mat,S);
                Parti.Clear();
                Parti.Add(S);
            }
            // num_linea restarts at 10 and Testo is emptied on each pass, so every entity gets the
            // same number in both passes and only the second pass's text remains.
            for (int p = 0; p < 2; p++)
            {
                num_linea = 10;
                Testo.Clear();
                
                // Fixed header section; it uses no entity numbers.
                Testo.Add("ISO-10303-21;");
                Testo.Add("HEADER;");
                Testo.Add("/* Generated by software containing ST-Developer");
                Testo.Add(" * from STEP Tools, Inc. (www.steptools.com) ");
                Testo.Add(" */");
                Testo.Add("/* OPTION: using custom schema-name function */");
                Testo.Add("");
                Testo.Add("FILE_DESCRIPTION(");
                Testo.Add("/* description */ (''),");
                Testo.Add("/* implementation_level */ '2;1');");
                Testo.Add("");
                Testo.Add("FILE_NAME(");
                Testo.Add("/* name */ 'test.stp',");
                Testo.Add("/* time_stamp */ '2009-03-06T16:56:07+01:00',");
                Testo.Add("/* author */ ('JDOE'),");
                Testo.Add("/* organization */ (''),");
                Testo.Add("/* preprocessor_version */ 'ST-DEVELOPER v11',");
                Testo.Add("/* originating_system */ 'StepLib',");
                Testo.Add("/* authorisation */ '');");
                Testo.Add("");
                Testo.Add("FILE_SCHEMA (('AUTOMOTIVE_DESIGN { 1 0 10303 214 1 1 1 1 }'));");
                Testo.Add("ENDSEC;");
                Testo.Add("");
                Testo.Add("DATA;");

                // Assembly links come first: per component, the shape link joining its
                // representation relationship and its product definition shape, both numbered
                // further down.
                foreach (StepPart part in Parti)
                {
                    for (int k = 0; k < part.SC.Count; k++)
                        Testo.Add(NL + "CONTEXT_DEPENDENT_SHAPE_REPRESENTATION(#" + part.SC[k].REPRESENTATION_RELATIONSHIP + ",#" + part.SC[k].PRODUCT_DEFINITION_SHAPE + ");");
                }

                // Each component's usage occurrence ties the parent part's PRODUCT_DEFINITION to
                // the child part's; its number is kept for the component's
                // PRODUCT_DEFINITION_SHAPE written later.
                foreach (StepPart part in Parti)
                {
                    for (int k = 0; k < part.SC.Count; k++)
                    {
                        part.SC[k].NEXT_ASSEMBLY_USAGE_OCCURRENCE = num_linea;
                        Testo.Add(NL + "NEXT_ASSEMBLY_USAGE_OCCURRENCE('" + part.SC[k].ID + "',' ','" + part.SC[k].Name + "',#" + part.SC[k].ParentPart.PRODUCT_DEFINITION + ",#" + part.SC[k].SP.PRODUCT_DEFINITION + ",$);");
                    }
                }

                // Complex entity spread over several lines: only the first line takes a number
                // from NL, and the continuation lines are added plainly so they consume none. It
                // relates the child's shape representation to the parent's through the component's
                // transformation.
                foreach (StepPart part in Parti)
                {
                    for (int k = 0; k < part.SC.Count; k++)
                    {
                        part.SC[k].REPRESENTATION_RELATIONSHIP = num_linea;
                        Testo.Add(NL + "(");
                        Testo.Add("REPRESENTATION_RELATIONSHIP(' ',' ',#" + part.SC[k].SP.SHAPE_REPRESENTATION + ",#" + part.SC[k].ParentPart.SHAPE_REPRESENTATION + ")");
                        Testo.Add("REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION(#" + part.SC[k].ITEM_DEFINED_TRANSFORMATION + ")");
                        Testo.Add("SHAPE_REPRESENTATION_RELATIONSHIP()");
                        Testo.Add(");");
                    }
                }
                
                // Transformation from the shared assembly placement to the component's own
                // placement, which is written near the end.
                foreach (StepPart part in Parti)
                {
                    for (int k = 0; k < part.SC.Count; k++)
                    {
                        part.SC[k].ITEM_DEFINED_TRANSFORMATION = num_linea;
                        Testo.Add(NL + "ITEM_DEFINED_TRANSFORMATION(' ',' ',#" + AXIS2_PLACEMENT_3D_2 + ",#" + part.SC[k].AXIS2_PLACEMENT_3D + ");");
                    }
                }

                // Links each part's product definition shape to its shape representation.
                foreach (StepPart part in Parti)
                {
                    part.SHAPE_DEFINITION_REPRESENTATION = num_linea;
                    Testo.Add(NL + "SHAPE_DEFINITION_REPRESENTATION(#" + part.PRODUCT_DEFINITION_SHAPE + ",#" + part.SHAPE_REPRESENTATION + ");");
                }

                // Parts without models get no B-rep representation. The relationship line
                // references ADVANCED_BREP_SHAPE_REPRESENTATION, which is numbered a line later,
                // so pass two reads the number stored in pass one.
                foreach (StepPart part in Parti)
                {
                    if (part.ML.Count > 0)
                    {
                        Testo.Add(NL + "SHAPE_REPRESENTATION_RELATIONSHIP('None',\r\n'relationship between " + part.PartName + "-None and " + part.PartName + "-None',#" + part.SHAPE_REPRESENTATION + ",#" + part.ADVANCED_BREP_SHAPE_REPRESENTATION + ");");
                        
                        // Comma-separated references to each model's MANIFOLD_SOLID_BREP, for
                        // example #40,#95 for two models.
                        string MList = "";
                        for (int j = 0; j < part.ML.Count; j++)
                        {
                            if (j > 0) MList += ",";
                            MList += "#" + part.ML[j].MANIFOLD_SOLID_BREP;
                        }   
                        
                        part.ADVANCED_BREP_SHAPE_REPRESENTATION = num_linea;
                        Testo.Add(NL + "ADVANCED_BREP_SHAPE_REPRESENTATION('" + part.PartName + "-None',(" + MList + "),#" + part.GEOMETRIC_REPRESENTATION_CONTEXT + ");");
                    }
                }

                // One product definition shape per part, then one per component that points to the
                // component's usage occurrence.
                foreach (StepPart part in Parti)
                {
                    part.PRODUCT_DEFINITION_SHAPE = num_linea;
                    Testo.Add(NL + "PRODUCT_DEFINITION_SHAPE('','',#" + part.PRODUCT_DEFINITION + ");");	
                    for (int k = 0; k < part.SC.Count; k++)
                    {
                        part.SC[k].PRODUCT_DEFINITION_SHAPE = num_linea;
                        Testo.Add(NL + "PRODUCT_DEFINITION_SHAPE(' ','NAUO PRDDFN',#" + part.SC[k].NEXT_ASSEMBLY_USAGE_OCCURRENCE + ");");
                    }
                }

                // Product chain per part: definition, its context, the formation, a category and
                // the product with its context, each line pointing to numbers assigned on later
                // lines.
                foreach (StepPart part in Parti)
                {
                    part.PRODUCT_DEFINITION = num_linea;
                    Testo.Add(NL + "PRODUCT_DEFINITION(' ','',#" + part.PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE + ",#" + part.PRODUCT_DEFINITION_CONTEXT + ");");
                }

                foreach (StepPart part in Parti)
                {
                    part.PRODUCT_DEFINITION_CONTEXT = num_linea;
                    Testo.Add(NL + "PRODUCT_DEFINITION_CONTEXT('part definition',#" + APPLICATION_CONTEXT_ID_2 + ",'design');");
                }
                
                foreach (StepPart part in Parti)
                {
                    part.PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE = num_linea;
                    Testo.Add(NL + "PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE(' ',' ',#" + part.PRODUCT + ",.NOT_KNOWN.);");
                }	
                
                // The category references the product but stores no number, since nothing else
                // points to it.
                foreach (StepPart part in Parti)
                {
                    Testo.Add(NL + "PRODUCT_RELATED_PRODUCT_CATEGORY('part','',(#" + part.PRODUCT + "));");
                }		

                foreach (StepPart part in Parti)
                {
                    part.PRODUCT = num_linea;
                    Testo.Add(NL + "PRODUCT('" + part.PartName + "','" + part.PartName + "',' ',(#" + part.PRODUCT_CONTEXT + "));");
                }
				
				foreach (StepPart part in Parti)
                {
                    part.PRODUCT_CONTEXT = num_linea;
                    Testo.Add(NL + "PRODUCT_CONTEXT(' ',#" + APPLICATION_CONTEXT_ID_2 + ",'mechanical');");
                }

                // Parts with an ExternalFile get an external document reference block whose
                // entries point at each other and at the part's PRODUCT_DEFINITION and
                // SHAPE_REPRESENTATION.
                foreach (StepPart part in Parti)
                {
                    if (part.ExternalFile != null)
                    {
                        part.APPLIED_EXTERNAL_IDENTIFICATION_ASSIGNMENT = num_linea;
                        Testo.Add(NL + "APPLIED_EXTERNAL_IDENTIFICATION_ASSIGNMENT('" + part.ExternalFile + "',#" + part.IDENTIFICATION_ROLE + ",#" + part.EXTERNAL_SOURCE + ",(#" + part.DOCUMENT_FILE + "));");

                        part.IDENTIFICATION_ROLE = num_linea;
                        Testo.Add(NL + "IDENTIFICATION_ROLE('external document id and location','$');");

                        part.EXTERNAL_SOURCE = num_linea;
                        Testo.Add(NL + "EXTERNAL_SOURCE(IDENTIFIER('" + part.ExternalFile + "'));");

                        part.DOCUMENT_FILE = num_linea;
                        Testo.Add(NL + "DOCUMENT_FILE('" + part.ExternalFile + "','" + part.ExternalFile + "','external reference document',#" + part.DOCUMENT_TYPE + ",$,$);");

                        part.DOCUMENT_TYPE = num_linea;
                        Testo.Add(NL + "DOCUMENT_TYPE('geometry');");

                        part.APPLIED_DOCUMENT_REFERENCE = num_linea;
                        Testo.Add(NL + "APPLIED_DOCUMENT_REFERENCE(#" + part.DOCUMENT_FILE + ",'External Reference File',(#" + part.PRODUCT_DEFINITION + "));");

                        part.PROPERTY_DEFINITION_REPRESENTATION = num_linea;
                        Testo.Add(NL + "PROPERTY_DEFINITION_REPRESENTATION(#" + part.PROPERTY_DEFINITION + ",#" + part.SHAPE_REPRESENTATION + ");" );

                        part.PROPERTY_DEFINITION = num_linea;
                        Testo.Add(NL + "PROPERTY_DEFINITION('external definition',' ',#" + part.DOCUMENT_FILE + ");");

                    }
                }		

                // The protocol definition and every context line refer to
                // APPLICATION_CONTEXT_ID_2, which is set just below.
                Testo.Add(NL + "APPLICATION_PROTOCOL_DEFINITION('international standard',\r\n'automotive_design',2001,#" + APPLICATION_CONTEXT_ID_2 + ");");

                APPLICATION_CONTEXT_ID_2 = num_linea;
                Testo.Add(NL + "APPLICATION_CONTEXT('core data for automotive mechanical design processes');");

                 // Every part's shape representation carries the shared assembly placement as its
                 // only item.
                 foreach (StepPart part in Parti)
                {
                    part.SHAPE_REPRESENTATION = num_linea;
                    Testo.Add(NL + "SHAPE_REPRESENTATION('" + part.PartName + "-None',(#"+AXIS2_PLACEMENT_3D_2+"),#" + part.GEOMETRIC_REPRESENTATION_CONTEXT + ");");
                }

               
                // Presentation data per model: layer, styled item and the chain of style entities
                // down to the colour, each referring to the next one written. ColorString follows
                // the number prefix directly, so it has to hold the complete colour entity text.
                foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        part.ML[j].PRESENTATION_LAYER_ASSIGNMENT = num_linea;
                        Testo.Add(NL + "PRESENTATION_LAYER_ASSIGNMENT('" + part.ML[j].Layer + "','Layer " + part.ML[j].Layer + "',(#" + part.ML[j].MANIFOLD_SOLID_BREP + "));");
                    }
                } 

                foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        part.ML[j].STYLED_ITEM = num_linea;
                        Testo.Add(NL + "STYLED_ITEM('',(#" + part.ML[j].PRESENTATION_STYLE_ASSIGNMENT + "),#" + part.ML[j].MANIFOLD_SOLID_BREP + ");");
                    }
                }

                foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        part.ML[j].PRESENTATION_STYLE_ASSIGNMENT = num_linea;
                        Testo.Add(NL + "PRESENTATION_STYLE_ASSIGNMENT((#" + part.ML[j].SURFACE_STYLE_USAGE + "));");
                    }
                }

                foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        part.ML[j].SURFACE_STYLE_USAGE = num_linea;
                        Testo.Add(NL + "SURFACE_STYLE_USAGE(.BOTH.,#" + part.ML[j].SURFACE_SIDE_STYLE + ");");
                    }
                }

                foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        part.ML[j].SURFACE_SIDE_STYLE = num_linea;
                        Testo.Add(NL + "SURFACE_SIDE_STYLE('',(#" + part.ML[j].SURFACE_STYLE_FILL_AREA + "));");
                    }
                }

                foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        part.ML[j].SURFACE_STYLE_FILL_AREA = num_linea;
                        Testo.Add(NL + "SURFACE_STYLE_FILL_AREA(#" + part.ML[j].FILL_AREA_STYLE + ");");
                    }
                }

                foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        part.ML[j].FILL_AREA_STYLE = num_linea;
                        Testo.Add(NL + "FILL_AREA_STYLE('',(#" + part.ML[j].FILL_AREA_STYLE_COLOUR + "));");
                    }
                }

                foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        part.ML[j].FILL_AREA_STYLE_COLOUR = num_linea;
                        Testo.Add(NL + "FILL_AREA_STYLE_COLOUR('',#" + part.ML[j].COLOUR_RGB + ");");
                    }
                }

                foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        part.ML[j].COLOUR_RGB = num_linea;
                        Testo.Add(NL + part.ML[j].ColorString);
                    }
                }

                // One solid per model, pointing to its closed shell.
                foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        part.ML[j].MANIFOLD_SOLID_BREP = num_linea;
                        Testo.Add(NL + "MANIFOLD_SOLID_BREP('" + part.ML[j].Nome + "',#" + part.ML[j].CLOSED_SHELL + ");");
                    }
                }

                // Closed shell listing every face of the model, with a line break before the 11th,
                // 21st and so on reference to keep lines short; 23 faces give breaks before the
                // 11th and the 21st.
                foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        string CSList = "";
                        int npunti = 0, op = 0;
                        for (op = 0; op < part.ML[j].AFL.Count; op++)
                        {
                            if (op > 0) CSList += ",";
                            if (npunti == 10)
                            {
                                CSList += "\r\n";
                                npunti = 0;
                            }

                            npunti = npunti + 1;
                            CSList += "#" + part.ML[j].AFL[op].ADVANCED_FACE;
                        }

                        part.ML[j].CLOSED_SHELL = num_linea;
                        Testo.Add(NL + "CLOSED_SHELL('',(" + CSList + "));");
                    }
                }

                // Each face lists its bounds, again breaking the line every ten entries, and
                // references its surface by TYPE_SURFACE and its sense versoAF.
                foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        for (int op = 0; op < part.ML[j].AFL.Count; op++)
                        {
                            string BList = "";
                            int npunti = 0, op1 = 0;
                            for (op1 = 0; op1 < part.ML[j].AFL[op].BL.Count; op1++)
                            {
                                if (op1 > 0) BList += ",";
                                if (npunti == 10)
                                {
                                    BList += "\r\n";
                                    npunti = 0;
                                }

                                npunti = npunti + 1;
                                BList += "#" + part.ML[j].AFL[op].BL[op1].FACE_OUTER_BOUND;
                            }

                            part.ML[j].AFL[op].ADVANCED_FACE = num_linea;
                            Testo.Add(NL + "ADVANCED_FACE('',(" + BList + "),#" + part.ML[j].AFL[op].F.TYPE_SURFACE + "," + part.ML[j].AFL[op].versoAF + ");");
                            // A face with its own style gets an OVER_RIDING_STYLED_ITEM naming the
                            // face and overriding the model's STYLED_ITEM, followed by its own
                            // style chain down to the colour.
                            if (part.ML[j].AFL[op].OSI != null)
                            {
                                AdvancedFace A=part.ML[j].AFL[op];
                                A.OSI.OVER_RIDING_STYLED_ITEM_ = num_linea;
                                Testo.Add(NL + "OVER_RIDING_STYLED_ITEM('',(#" + A.OSI.PRESENTATION_STYLE_ASSIGNMENT + "),#" +
                                    A.OSI.AF.ADVANCED_FACE +",#" +
                                    part.ML[j].STYLED_ITEM + ");");
                                
                                A.OSI.PRESENTATION_STYLE_ASSIGNMENT = num_linea;
                                Testo.Add(NL + "PRESENTATION_STYLE_ASSIGNMENT((#" + A.OSI.SURFACE_STYLE_USAGE + "));");

                                A.OSI.SURFACE_STYLE_USAGE = num_linea;
                                Testo.Add(NL + "SURFACE_STYLE_USAGE(.BOTH.,#" + A.OSI.SURFACE_SIDE_STYLE + ");");

                                A.OSI.SURFACE_SIDE_STYLE = num_linea;
                                Testo.Add(NL + "SURFACE_SIDE_STYLE('',(#" + A.OSI.SURFACE_STYLE_FILL_AREA + "));");
                                A.OSI.SURFACE_STYLE_FILL_AREA = num_linea;
                                Testo.Add(NL + "SURFACE_STYLE_FILL_AREA(#" + A.OSI.FILL_AREA_STYLE + ");");

                                A.OSI.FILL_AREA_STYLE = num_linea;
                                Testo.Add(NL + "FILL_AREA_STYLE('',(#" + A.OSI.FILL_AREA_STYLE_COLOUR + "));");

                                A.OSI.FILL_AREA_STYLE_COLOUR = num_linea;
                                Testo.Add(NL + "FILL_AREA_STYLE_COLOUR('',#" + A.OSI.COLOUR_RGB + ");");

                                A.OSI.COLOUR_RGB = num_linea;
                                Testo.Add(NL + A.OSI.ColorString);
                            }
                        }

                        // TYPE_SURFACE is set before branching, so whichever entity a branch
                        // writes gets the number the faces refer to. Convert.ToString gives the
                        // enum member name, which is used as the STEP keyword, and the final
                        // branch appends ExtraData verbatim after the placement reference.
                        for (int op = 0; op < part.ML[j].FL.Count; op++)
                        {
                            part.ML[j].FL[op].TYPE_SURFACE = num_linea;

                            // Plain B-spline surface, written as a complex entity; control points
                            // are grouped in parentheses per row and ExtraData is appended
                            // verbatim after the rows.
                            if (part.ML[j].FL[op].TipoF == FaceType.B_SPLINE_SURFACE)
                            {
                                string CPList = "";
                                for (int s1 = 0; s1 < part.ML[j].FL[op].CARTESIAN_POINTS.Count; s1++)
                                {
                                    if (s1 > 0) CPList += ",";
                                    CPList += "(";
                                    for (int s2 = 0; s2 < part.ML[j].FL[op].CARTESIAN_POINTS[s1].Count; s2++)
                                    {
                                        if (s2 > 0) CPList += ",";
                                        CPList += "#" + part.ML[j].FL[op].CARTESIAN_POINTS[s1][s2];
                                    }
                                    CPList += ")";
                                }

                                Testo.Add(NL + "(BOUNDED_SURFACE()B_SPLINE_SURFACE(" + part.ML[j].FL[op].gradoU + "," + part.ML[j].FL[op].gradoV + ",(" + CPList + ")" + part.ML[j].FL[op].ExtraData + ");");
                            }
                            else if (part.ML[j].FL[op].TipoF == FaceType.B_SPLINE_SURFACE_WITH_KNOTS)
                            {
                                // The knot variant uses the enum name as the keyword and puts each
                                // control-point row on its own line.
                                string CPList = "";
                                for (int s1 = 0; s1 < part.ML[j].FL[op].CARTESIAN_POINTS.Count; s1++)
                                {
                                    if (s1 > 0) CPList += ",\r\n";
                                    for (int s2 = 0; s2 < part.ML[j].FL[op].CARTESIAN_POINTS[s1].Count; s2++)
                                    {
                                        if (s2 > 0) CPList += ",";
                                        else CPList += "(";
                                        CPList += "#" + part.ML[j].FL[op].CARTESIAN_POINTS[s1][s2];
                                    }
                                    CPList += ")";
                                }

                                Testo.Add(NL + Convert.ToString(part.ML[j].FL[op].TipoF) + "('',"
                                    + part.ML[j].FL[op].gradoU + "," + part.ML[j].FL[op].gradoV + ",(\r\n"
                                    + CPList + ")\r\n" + part.ML[j].FL[op].ExtraData + ");");
                            }
                            else if (part.ML[j].FL[op].TipoF == FaceType.SURFACE_OF_REVOLUTION)
                            {
                                // Swept surfaces name their basis curve BE, whose geometry
                                // WriteEdgeData writes and numbers on the next line; revolution
                                // adds an axis placement, extrusion a vector.
                                Testo.Add(NL + Convert.ToString(part.ML[j].FL[op].TipoF) + "('',#" + part.ML[j].FL[op].BE.EDGE + ",#" + part.ML[j].FL[op].AXIS1_PLACEMENT + ");");
                                WriteEdgeData(part.ML[j].FL[op].BE);
                            }
                            else if (part.ML[j].FL[op].TipoF == FaceType.SURFACE_OF_LINEAR_EXTRUSION)
                            {
                                Testo.Add(NL + Convert.ToString(part.ML[j].FL[op].TipoF) + "('',#" + part.ML[j].FL[op].BE.EDGE + ",#" + part.ML[j].FL[op].VECTOR + ");");
                                WriteEdgeData(part.ML[j].FL[op].BE);
                            }
                            else
                                Testo.Add(NL + Convert.ToString(part.ML[j].FL[op].TipoF) + "('',#" + part.ML[j].FL[op].AXIS2_PLACEMENT_3D + part.ML[j].FL[op].ExtraData + ");");
                        }

                        // A face with a single bound writes it as FACE_OUTER_BOUND; a face with
                        // several writes them all as FACE_BOUND and marks none as outer. Either
                        // way the number goes into the FACE_OUTER_BOUND field that the face line
                        // lists.
                        for (int op = 0; op < part.ML[j].AFL.Count; op++)
                        {
                            if (part.ML[j].AFL[op].BL.Count == 1)
                            {
                                part.ML[j].AFL[op].BL[0].FACE_OUTER_BOUND = num_linea;
                                Testo.Add(NL + "FACE_OUTER_BOUND('',#" + part.ML[j].AFL[op].BL[0].EDGE_LOOP + "," + part.ML[j].AFL[op].BL[0].versoB + ");");
                            }
                            else
                            {
                                for (int npm = 0; npm < part.ML[j].AFL[op].BL.Count; npm++)
                                {
                                    part.ML[j].AFL[op].BL[npm].FACE_OUTER_BOUND = num_linea;
                                    Testo.Add(NL + "FACE_BOUND('',#" + part.ML[j].AFL[op].BL[npm].EDGE_LOOP + "," + part.ML[j].AFL[op].BL[npm].versoB + ");");
                                }
                            }
                        }

                        // A bound with edges gets an EDGE_LOOP of its oriented edges; a bound with
                        // a vertex V gets a VERTEX_LOOP, whose number goes into the same EDGE_LOOP
                        // field the bound line reads.
                        for (int op = 0; op < part.ML[j].AFL.Count; op++)
                        {
                            for (int npm = 0; npm < part.ML[j].AFL[op].BL.Count; npm++)
                            {
                                if (part.ML[j].AFL[op].BL[npm].ELB.Count > 0)
                                {
                                    string ELlist = "";
                                    for (int op1 = 0; op1 < part.ML[j].AFL[op].BL[npm].ELB.Count; op1++)
                                    {
                                        if (op1 > 0) ELlist += ",";
                                        ELlist += "#" + part.ML[j].AFL[op].BL[npm].ELB[op1].ORIENTED_EDGE;
                                    }
                                    part.ML[j].AFL[op].BL[npm].EDGE_LOOP = num_linea;
                                    Testo.Add(NL + "EDGE_LOOP('',(" + ELlist + "));");
                                }
                                if (part.ML[j].AFL[op].BL[npm].V != null)
                                {
                                    part.ML[j].AFL[op].BL[npm].EDGE_LOOP = num_linea;
                                    Testo.Add(NL + "VERTEX_LOOP('',#" + part.ML[j].AFL[op].BL[npm].V.VERTEX_POINT + ");");
                                }
                            }
                        }
                        // One oriented edge per EdgeF, pointing to the shared edge curve and
                        // carrying the per-use orientation, so one edge can run forwards in one
                        // face and backwards in another.
                        for (int op = 0; op < part.ML[j].AFL.Count; op++)
                        {
                            for (int npm = 0; npm < part.ML[j].AFL[op].BL.Count; npm++)
                            {
                                for (int op1 = 0; op1 < part.ML[j].AFL[op].BL[npm].ELB.Count; op1++)
                                {
                                    part.ML[j].AFL[op].BL[npm].ELB[op1].ORIENTED_EDGE = num_linea;
                                    Testo.Add(NL + "ORIENTED_EDGE('',*,*,#" + part.ML[j].AFL[op].BL[npm].ELB[op1].EF.EDGE_CURVE + "," + part.ML[j].AFL[op].BL[npm].ELB[op1].versoEF + ");");
                                }
                            }
                        }

                        // Vertex points referencing their cartesian points, which are written
                        // later.
                        for (int n = 0; n < part.ML[j].VL.Count; n++)
                        {
                            part.ML[j].VL[n].VERTEX_POINT = num_linea;
                            Testo.Add(NL + "VERTEX_POINT('',#" + part.ML[j].VL[n].CARTESIAN_POINT + ");");
                        }

                        // Edge curves join the edge's two stored vertices; a full circle has the
                        // same vertex at both ends.
                        for (int n = 0; n < part.ML[j].EL.Count; n++)
                        {
                            part.ML[j].EL[n].EDGE_CURVE = num_linea;
                            Testo.Add(NL + "EDGE_CURVE('',#" + part.ML[j].EL[n].VL[0].VERTEX_POINT + ",#" + part.ML[j].EL[n].VL[1].VERTEX_POINT + ",#" + part.ML[j].EL[n].EDGE + "," + part.ML[j].EL[n].versoE + ");");
                        }

                        for (int n = 0; n < part.ML[j].EL.Count; n++)
                        {
                            WriteEdgeData(part.ML[j].EL[n]);
                        }

                        // Lines also need a VECTOR of magnitude 1 whose DIRECTION is written
                        // later.
                        for (int n = 0; n < part.ML[j].EL.Count; n++)
                        {
                            if (part.ML[j].EL[n].TipoE == EdgeType.LINE)
                            {
                                part.ML[j].EL[n].VECTOR = num_linea;
                                Testo.Add(NL + "VECTOR('',#" + part.ML[j].EL[n].DIRECTION + ",1.);");
                            }
                        }
                    }
                }


                // Shared assembly placement built from position, Direction1 and Direction2, whose
                // entities follow below.
                AXIS2_PLACEMENT_3D_2 = num_linea;
                Testo.Add(NL + "AXIS2_PLACEMENT_3D('',#" + CARTESIAN_POINT_ID + ",#" + DIRECTION1_ID + ",#" + DIRECTION2_ID + ");");

                // Each component's own placement from its point and two directions.
                foreach (StepPart part in Parti)
                {
                    for (int k = 0; k < part.SC.Count; k++)
                    {
                        part.SC[k].AXIS2_PLACEMENT_3D = num_linea;
                        Testo.Add(NL + "AXIS2_PLACEMENT_3D('',#" + part.SC[k].CARTESIAN_POINT + ",#" + part.SC[k].DIRECTION1 + ",#" + part.SC[k].DIRECTION2 + ");");
                    }
                }
				foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {

                        // Circles, ellipses and any other edge that is neither a line nor a spline
                        // get an axis placement; a DIRECTION2 value of -1 is written as $, the
                        // STEP mark for an omitted optional reference.
                        for (int n = 0; n < part.ML[j].EL.Count; n++)
                        {
                            if (part.ML[j].EL[n].TipoE != EdgeType.LINE && part.ML[j].EL[n].TipoE != EdgeType.B_SPLINE_CURVE_WITH_KNOTS && part.ML[j].EL[n].TipoE != EdgeType.B_SPLINE_CURVE)
                            {
                                part.ML[j].EL[n].AXIS2_PLACEMENT_3D = num_linea;
                                Testo.Add(NL + "AXIS2_PLACEMENT_3D('',#" + part.ML[j].EL[n].CARTESIAN_POINT + ",#" + part.ML[j].EL[n].DIRECTION1 + (",#" + part.ML[j].EL[n].DIRECTION2).Replace("#-1", "$") + ");");
                            }
                        }

                        // Non-spline surfaces: revolution gets an AXIS1_PLACEMENT, extrusion a
                        // VECTOR, and every other kind an AXIS2_PLACEMENT_3D from its point and
                        // two directions.
                        for (int n = 0; n < part.ML[j].FL.Count; n++)
                        {
                            if (part.ML[j].FL[n].TipoF != FaceType.B_SPLINE_SURFACE_WITH_KNOTS && part.ML[j].FL[n].TipoF != FaceType.B_SPLINE_SURFACE)
                            {
                                if (part.ML[j].FL[n].TipoF == FaceType.SURFACE_OF_REVOLUTION)
                                {
                                    part.ML[j].FL[n].AXIS1_PLACEMENT = num_linea;
                                    Testo.Add(NL + "AXIS1_PLACEMENT('',#" + part.ML[j].FL[n].CARTESIAN_POINT + ",#" + part.ML[j].FL[n].DIRECTION1 + ");");
                                }
                                else if (part.ML[j].FL[n].TipoF == FaceType.SURFACE_OF_LINEAR_EXTRUSION)
                                {
                                    part.ML[j].FL[n].VECTOR = num_linea;
                                    Testo.Add(NL + "VECTOR('',#" + part.ML[j].FL[n].DIRECTION1 + ",1.);");
                                }
                                else
                                {
                                    part.ML[j].FL[n].AXIS2_PLACEMENT_3D = num_linea;
                                    Testo.Add(NL + "AXIS2_PLACEMENT_3D('',#" + part.ML[j].FL[n].CARTESIAN_POINT + ",#" + part.ML[j].FL[n].DIRECTION1 + ",#" + part.ML[j].FL[n].DIRECTION2 + ");");
                                }
                            }
                        }
                    }
                }

                // The two directions of the shared assembly placement.
                DIRECTION1_ID = num_linea;

                Testo.Add(NL + "DIRECTION('',(" + GM.DD(Direction1[0]) + "," + GM.DD(Direction1[1]) + "," + GM.DD(Direction1[2]) + "));");
                DIRECTION2_ID = num_linea;

                Testo.Add(NL + "DIRECTION('',(" + GM.DD(Direction2[0]) + "," + GM.DD(Direction2[1]) + "," + GM.DD(Direction2[2]) + "));");

                // Missing component directions default to +Z and +X and are stored back on the
                // component, so they are already set when pass two writes them.
                foreach (StepPart part in Parti)
                {
                    for (int k = 0; k < part.SC.Count; k++)
                    {
                        part.SC[k].DIRECTION1 = num_linea;
                        if (part.SC[k].Direction1 == null) part.SC[k].Direction1 = new double[] { 0, 0, 1 };
                        if (part.SC[k].Direction2 == null) part.SC[k].Direction2 = new double[] { 1, 0, 0 };
                        Testo.Add(NL + "DIRECTION('',(" + GM.DD(part.SC[k].Direction1[0]) + "," + GM.DD(part.SC[k].Direction1[1]) + "," + GM.DD(part.SC[k].Direction1[2]) + "));");
                        part.SC[k].DIRECTION2 = num_linea;
                        Testo.Add(NL + "DIRECTION('',(" + GM.DD(part.SC[k].Direction2[0]) + "," + GM.DD(part.SC[k].Direction2[1]) + "," + GM.DD(part.SC[k].Direction2[2]) + "));");
                    }
                }

                // Every non-spline surface writes Direction1, and those other than revolution and
                // extrusion also write Direction2; lines get one DIRECTION for their vector,
                // circles and ellipses one or two.
                foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        for (int n = 0; n < part.ML[j].FL.Count; n++)
                        {
                            if (part.ML[j].FL[n].TipoF != FaceType.B_SPLINE_SURFACE_WITH_KNOTS && part.ML[j].FL[n].TipoF != FaceType.B_SPLINE_SURFACE)
                            {
                                part.ML[j].FL[n].DIRECTION1 = num_linea;
                                Testo.Add(NL + "DIRECTION('',(" + GM.DD(part.ML[j].FL[n].Direction1[0]) + "," + GM.DD(part.ML[j].FL[n].Direction1[1]) + "," + GM.DD(part.ML[j].FL[n].Direction1[2]) + "));");

                                if (part.ML[j].FL[n].TipoF != FaceType.SURFACE_OF_REVOLUTION
                                    && part.ML[j].FL[n].TipoF != FaceType.SURFACE_OF_LINEAR_EXTRUSION)
                                {
                                    part.ML[j].FL[n].DIRECTION2 = num_linea;
                                    Testo.Add(NL + "DIRECTION('',(" + GM.DD(part.ML[j].FL[n].Direction2[0]) + "," + GM.DD(part.ML[j].FL[n].Direction2[1]) + "," + GM.DD(part.ML[j].FL[n].Direction2[2]) + "));");
                                }
                            }
                        }
                        for (int n = 0; n < part.ML[j].EL.Count; n++)
                        {
                            if (part.ML[j].EL[n].TipoE == EdgeType.LINE)
                            {
                                part.ML[j].EL[n].DIRECTION = num_linea;
                                Testo.Add(NL + "DIRECTION('',(" + GM.DD(part.ML[j].EL[n].Direction1[0]) + "," + GM.DD(part.ML[j].EL[n].Direction1[1]) + "," + GM.DD(part.ML[j].EL[n].Direction1[2]) + "));");
                            }
                            else
                                if (part.ML[j].EL[n].TipoE == EdgeType.CIRCLE || part.ML[j].EL[n].TipoE == EdgeType.ELLIPSE)
                                {
                                    part.ML[j].EL[n].DIRECTION1 = num_linea;
                                    Testo.Add(NL + "DIRECTION('',(" + GM.DD(part.ML[j].EL[n].Direction1[0]) + "," + GM.DD(part.ML[j].EL[n].Direction1[1]) + "," + GM.DD(part.ML[j].EL[n].Direction1[2]) + "));");
                                    if (part.ML[j].EL[n].Direction2 != null)
                                    {
                                        part.ML[j].EL[n].DIRECTION2 = num_linea;
                                        Testo.Add(NL + "DIRECTION('',(" + GM.DD(part.ML[j].EL[n].Direction2[0]) + "," + GM.DD(part.ML[j].EL[n].Direction2[1]) + "," + GM.DD(part.ML[j].EL[n].Direction2[2]) + "));");
                                    }
                                }
                        }
                    }
                }

                // Shared origin from position.
                CARTESIAN_POINT_ID = num_linea;
                Testo.Add(NL + "CARTESIAN_POINT('',(" + GM.DD(position[0]) + "," + GM.DD(position[1]) + "," + GM.DD(position[2]) + "));");

                foreach (StepPart part in Parti)
                {
                    for (int k = 0; k < part.SC.Count; k++)
                    {
                        part.SC[k].CARTESIAN_POINT = num_linea;
                        // A missing component position defaults to the origin and is stored back.
                        if (part.SC[k].punto == null) part.SC[k].punto = new double[] { 0, 0, 0 };
                        Testo.Add(NL + "CARTESIAN_POINT('',(" + GM.DD(part.SC[k].punto[0]) + "," + GM.DD(part.SC[k].punto[1]) + "," + GM.DD(part.SC[k].punto[2]) + "));");
                    }
                }


                // Points per model: edge points (one per control point for splines), vertex
                // points, then surface points.
                foreach (StepPart part in Parti)
                {
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        for (int n = 0; n < part.ML[j].EL.Count; n++)
                        {
                            WriteEdgeCartesianPoint(part.ML[j].EL[n]);
                        }

                        for (int n = 0; n < part.ML[j].VL.Count; n++)
                        {
                            part.ML[j].VL[n].CARTESIAN_POINT = num_linea;
                            Testo.Add(NL + "CARTESIAN_POINT('',(" + GM.DD(part.ML[j].VL[n].vpunto[0]) + "," + GM.DD(part.ML[j].VL[n].vpunto[1]) + "," + GM.DD(part.ML[j].VL[n].vpunto[2]) + "));");
                        }

                        for (int n = 0; n < part.ML[j].FL.Count; n++)
                        {
                            // Spline surfaces write one point per control point and store each
                            // number in the CARTESIAN_POINTS grid that the surface line reads.
                            if (part.ML[j].FL[n].TipoF == FaceType.B_SPLINE_SURFACE || part.ML[j].FL[n].TipoF == FaceType.B_SPLINE_SURFACE_WITH_KNOTS)
                            {
                                for (int p1 = 0; p1 < part.ML[j].FL[n].CARTESIAN_POINTS.Count; p1++)
                                {
                                    for (int p2 = 0; p2 < part.ML[j].FL[n].CARTESIAN_POINTS[p1].Count; p2++)
                                    {
                                        part.ML[j].FL[n].CARTESIAN_POINTS[p1][p2] = num_linea;
                                        Testo.Add(NL + "CARTESIAN_POINT('',(" + GM.DD(part.ML[j].FL[n].punti[p1][p2][0]) + "," + GM.DD(part.ML[j].FL[n].punti[p1][p2][1]) + "," + GM.DD(part.ML[j].FL[n].punti[p1][p2][2]) + "));");
                                    }
                                }
                            }
                            else
                            {
                                // Swept surfaces write their basis curve's points; all kinds
                                // except extrusion also write their own location point.
                                if (part.ML[j].FL[n].TipoF == FaceType.SURFACE_OF_REVOLUTION ||
                                    part.ML[j].FL[n].TipoF == FaceType.SURFACE_OF_LINEAR_EXTRUSION)
                                {
                                    WriteEdgeCartesianPoint(part.ML[j].FL[n].BE);
                                }
                                if (part.ML[j].FL[n].TipoF != FaceType.SURFACE_OF_LINEAR_EXTRUSION)
                                {
                                    part.ML[j].FL[n].CARTESIAN_POINT = num_linea;
                                    Testo.Add(NL + "CARTESIAN_POINT('',(" + GM.DD(part.ML[j].FL[n].punto[0]) + "," + GM.DD(part.ML[j].FL[n].punto[1]) + "," + GM.DD(part.ML[j].FL[n].punto[2]) + "));");
                                }
                            }
                        }
                    }
                }

                // One presentation representation per part, listing each model's styled item
                // followed by that model's face-level overriding styled items.
                foreach (StepPart part in Parti)
                {
                    string ISlist = "";
                    for (int j = 0; j < part.ML.Count; j++)
                    {
                        if (j > 0) ISlist += ",";
                        ISlist += "#" + part.ML[j].STYLED_ITEM;

                        for (int op = 0; op < part.ML[j].AFL.Count; op++)
                        {
                            if (part.ML[j].AFL[op].OSI != null)
                                ISlist += ",#" + part.ML[j].AFL[op].OSI.OVER_RIDING_STYLED_ITEM_;
                        }
                    }
                    Testo.Add(NL + "MECHANICAL_DESIGN_GEOMETRIC_PRESENTATION_REPRESENTATION('',(" + ISlist + "),#" + part.GEOMETRIC_REPRESENTATION_CONTEXT + ");");
                }
                // Per part a complex geometric context: three dimensions, its uncertainty, the
                // three shared units and a context type. It is labelled top-level when only one
                // part is written or when the part is TOPAss by reference. The uncertainty measure
                // follows right after and is numbered per part.
                for (int k = 0; k < Parti.Count; k++)
                {
                    Parti[k].GEOMETRIC_REPRESENTATION_CONTEXT = num_linea;
                    Testo.Add(NL + "(");
                    Testo.Add("GEOMETRIC_REPRESENTATION_CONTEXT(3)");
                    Testo.Add("GLOBAL_UNCERTAINTY_ASSIGNED_CONTEXT((#" + Parti[k].UncertaintyMeasureWithUnit + "))");
                    // NPoints_ID holds the millimetre length unit, NCurve_ID the degree unit and
                    // NSurface_ID the steradian unit; all are assigned below, so only pass two
                    // writes their real numbers.
                    Testo.Add("GLOBAL_UNIT_ASSIGNED_CONTEXT((#" + NPoints_ID + ",#" + NCurve_ID + ",#" + NSurface_ID + "))");
                    if (Parti.Count == 1 || Parti[k] == TOPAss) Testo.Add("REPRESENTATION_CONTEXT('" + Parti[k].PartName + "','TOP_LEVEL_ASSEMBLY_PART')");
                    else Testo.Add("REPRESENTATION_CONTEXT('" + Parti[k].PartName + "','COMPONENT_PART')");
                    Testo.Add(");");

                    Parti[k].UncertaintyMeasureWithUnit = num_linea;
                    Testo.Add(NL + "UNCERTAINTY_MEASURE_WITH_UNIT(LENGTH_MEASURE(2.E-005),#" + NPoints_ID + ",'DISTANCE_ACCURACY_VALUE','Maximum Tolerance applied to model');");
                }
                // Shared unit block. The degree is a conversion-based unit whose measure line,
                // numbered in VECTOR_ID, refers to the radian unit numbered in AXIS1_PLACEMENT_ID,
                // and whose dimensional exponents are numbered in DIRECTION_ID; these locals hold
                // unit entities here.
                NSurface_ID = num_linea;
                Testo.Add(NL + "(NAMED_UNIT(*)SI_UNIT($,.STERADIAN.)SOLID_ANGLE_UNIT());");

                NCurve_ID = num_linea;
                Testo.Add(NL + "(CONVERSION_BASED_UNIT('DEGREE',#" + VECTOR_ID + ")NAMED_UNIT(#" + DIRECTION_ID + ")PLANE_ANGLE_UNIT());");

                DIRECTION_ID = num_linea;
                Testo.Add(NL + "DIMENSIONAL_EXPONENTS(0.,0.,0.,0.,0.,0.,0.);");

                VECTOR_ID = num_linea;
                Testo.Add(NL + "PLANE_ANGLE_MEASURE_WITH_UNIT(PLANE_ANGLE_MEASURE(0.0174532925),#" + AXIS1_PLACEMENT_ID + ");");

                AXIS1_PLACEMENT_ID = num_linea;
                Testo.Add(NL + "(NAMED_UNIT(*)PLANE_ANGLE_UNIT()SI_UNIT($,.RADIAN.));");

                NPoints_ID = num_linea;
                Testo.Add(NL + "(LENGTH_UNIT()NAMED_UNIT(*)SI_UNIT(.MILLI.,.METRE.));");

                // Closes the data section and the exchange structure.
                Testo.Add("ENDSEC;");
                Testo.Add("END-ISO-10303-21;");
            }
            // Only the final pass's text is written, one list entry per line, replacing any
            // existing file.
            File.WriteAllLines(FileName, Testo.ToArray());
            return true;
        }

        /// <summary>
        /// Writes the geometry entity of an edge and stores its number in E.EDGE, which edge curves
        /// and swept surfaces reference. Lines point to their cartesian point and VECTOR, circles
        /// and ellipses to their AXIS2_PLACEMENT_3D followed verbatim by ExtraDataE, and splines to
        /// one cartesian point per entry of punti.
        /// </summary>
        public void WriteEdgeData(Edge E)
        {
            E.EDGE = num_linea;
            if (E.TipoE == EdgeType.LINE)
                Testo.Add(NL + Convert.ToString(E.TipoE) + "('',#" + E.CARTESIAN_POINT + ",#" + E.VECTOR + ");");
            else if (E.TipoE == EdgeType.CIRCLE || E.TipoE == EdgeType.ELLIPSE)
            {
                Testo.Add(NL + Convert.ToString(E.TipoE) + "('',#" + E.AXIS2_PLACEMENT_3D + E.ExtraDataE + ");");
            }
            else if (E.TipoE == EdgeType.B_SPLINE_CURVE_WITH_KNOTS || E.TipoE == EdgeType.B_SPLINE_CURVE)
            {
                // A plain spline is written as a complex entity; the knot variant uses the enum
                // name as its keyword.
                string tipo = "(BOUNDED_CURVE()B_SPLINE_CURVE(";
                if (E.TipoE == EdgeType.B_SPLINE_CURVE_WITH_KNOTS)
                    tipo = Convert.ToString(E.TipoE) + "('',";

                string PList = "";
                for (int n = 0; n < E.punti.Count; n++)
                {
                    if (n > 0) PList += ",";
                    PList += "#" + E.CARTESIAN_POINTs[n];
                }
                // Degree, control point list, then ExtraDataE appended as is.
                Testo.Add(NL + tipo + E.grado + ",(" + PList + ")" + E.ExtraDataE + ");");
            }
        }
        /// <summary>
        /// Writes the cartesian points an edge needs and stores their numbers where WriteEdgeData
        /// reads them: CARTESIAN_POINTs[n] per spline control point, otherwise a single
        /// CARTESIAN_POINT from punto. It has to run at the same place in both passes so the
        /// numbers line up.
        /// </summary>
        public void WriteEdgeCartesianPoint(Edge E)
        {
            if (E.TipoE == EdgeType.B_SPLINE_CURVE_WITH_KNOTS || E.TipoE == EdgeType.B_SPLINE_CURVE)
            {
                for (int n = 0; n < E.punti.Count; n++)
                {
                    E.CARTESIAN_POINTs[n] = num_linea;
                    Testo.Add(NL + "CARTESIAN_POINT('',(" + GM.DD(E.punti[n][0]) + "," + GM.DD(E.punti[n][1]) + "," + GM.DD(E.punti[n][2]) + "));");
                }
            }
            else
            {
                E.CARTESIAN_POINT = num_linea;
                Testo.Add(NL + "CARTESIAN_POINT('',(" + GM.DD(E.punto[0]) + "," + GM.DD(E.punto[1]) + "," + GM.DD(E.punto[2]) + "));");
            }
        }
        /// <summary>
        /// Entity prefix #n= for the current number. Every read advances num_linea, so it must be
        /// read exactly once per numbered entity, and callers store num_linea just before reading
        /// it so the stored number matches the emitted one.
        /// </summary>
        public string NL
        {
            get
            {
                return "#" + (num_linea++) + "=";
            }
        }
    }
}
