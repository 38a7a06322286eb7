/*
 * Removes a set of faces from a bly model and repairs the faces left around them. ReMoveFaces
 * wraps each surviving neighbour in a Ritassella, which strips the edges it shared with removed
 * faces and records which loops changed. The geometry arrays of neighbours and removed faces are
 * then dropped, loops are repaired and the neighbours are retessellated. Cone and cylinder
 * neighbours that do not tessellate properly are deferred: a ray along their axis finds planar
 * faces of the same model, and a full circle is cut into each such plane and added as a loop of
 * the cone or cylinder. Finally the model's colour arrays and edge list are rebuilt and every
 * render model sharing the model is told to refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;

namespace MileLin
{
    /// <summary>
    /// Holds the model, renderer and part taken from one render model; all edits go to M, which
    /// other render models may share.
    /// </summary>
    internal class EditModelloBly //Editing della struttura di un modello bly
    {
        private ModelloBly M;
        private RenderC R;
        private ParteBly PBly;
        internal EditModelloBly(RenderC R_, ModelloBlyR MR_)
        {
            R = R_;
            M = MR_.M;
            PBly = MR_.CR.C.Part;
        }
        /// <summary>
        /// Runs over both render model lists (indices 0 and 1) of the root component and calls
        /// FixAfterModelChanges on each one that wraps this same model, so no view keeps data from
        /// before the edit.
        /// </summary>
        internal void ClearModelStoredData()
        {
            //Cancella ogni dato del modello che può essere in conflitto col nuovo modello
            for (int asc = 0; asc < 2; asc++)
                foreach (ModelloBlyR mr in R.Assy.RootCompo.RenderModels[asc])
                    if (mr.M == M)
                        mr.FixAfterModelChanges();
        }
        /// <summary>
        /// LF is only read, and its faces are left out of every neighbour list. Neighbours are
        /// collected once each in TotAdjac, so a neighbour touching several removed faces gets
        /// RemoveSharedEdges called once per removed face on the same Ritassella.
        /// </summary>
        internal void ReMoveFaces(List<FacciaBly> LF)
        {  //Rimuove le faccie di una lista e mantiene la consistenza del modello aggiusatndo gli edge delle faccie collegate
           //Prima individuo le faccie collegate e rimuovo quelle che sec sno anche da rimuovere
            List<Ritassella> TotAdjac = new List<Ritassella>();

            List<FacciaBly> Adjac = null;
            int i;
            Ritassella RTT;
            foreach (FacciaBly F in LF)
            {
                M.AdjacFaces(F, out Adjac);
                foreach (FacciaBly F1 in Adjac)
                {
                    if (!LF.Contains(F1))
                    {
                        RTT = null;
                        // The backward scan has no break, so RTT ends as the earliest matching
                        // entry; there is at most one, because entries are only added when none is
                        // found.
                        for (i = TotAdjac.Count - 1; i >= 0; i--)
                            if (TotAdjac[i].F == F1) RTT = TotAdjac[i];
                        if (RTT == null)
                        {
                            // The Ritassella must be built here, before RemoveFaceArrays below,
                            // because for cones its constructor reads the face's current vertices.
                            RTT = new Ritassella(M, F1, LF);
                            TotAdjac.Add(RTT);
                        }
                        RTT.RemoveSharedEdges(F);
                    }
                }
            }
            // Arrays of both neighbours and removed faces are dropped; only the neighbours are
            // tessellated again below.
            foreach (Ritassella T in TotAdjac)
                M.RemoveFaceArrays(T.F, false);

            foreach (FacciaBly F in LF)
                M.RemoveFaceArrays(F, false);

            // Scratch buffers shared by every TassellateFace call in this method; they are
            // released at the end.
            float[] v = new float[196608 - 3];
            double[] n = new double[196608 - 3];
            float[] c = new float[196608 - 3];
            ushort[] ind = new ushort[196608 - 3];

            List<FacciaBly> tassLater = new List<FacciaBly>();
            // Loops are repaired for all neighbours before any is tessellated, since FixLoop can
            // also change edge ranges on other adjacent faces through RiportaSuAltroEdge.
            FixLoopsAfterRemove(TotAdjac);
            foreach (Ritassella T in TotAdjac)
            {
                // A face of surface type 19 that lost all its loops has nothing to tessellate, so
                // its arrays are removed again.
                if (T.F.surfData.type == 19 && T.F.Loops.Count == 0)
                    M.RemoveFaceArrays(T.F, false);
                else if (T.TassellateLater())
                    tassLater.Add(T.F);
                else
                {
                    T.F.TassellateFace(M, v, n, c, ind, false);
                    // A cylinder or cone that produced no triangles is sent to the deferred pass
                    // instead of getting a box.
                    if ((T.F.num_tri == 0 && T.F.surfData.type == MELNOTORMath.surfaceCylinderOn) ||
                        (T.F.num_tri == 0 && T.F.surfData.type == MELNOTORMath.surfaceConeOn))
                        tassLater.Add(T.F);
                    else
                    {
                        // The box is seeded with an inverted range so CalcolaBox can widen it from
                        // the new vertices; without the reset the old extent would survive.
                        T.F.faceBox[0] = T.F.faceBox[1] = T.F.faceBox[2] = double.MaxValue;
                        T.F.faceBox[3] = T.F.faceBox[4] = T.F.faceBox[5] = double.MinValue;
                        T.F.CalcolaBox();
                    }
                }
            }
            #region "G1FaceExtension" // Estenzioni tangenziali del raggio delle superfici coniche e cilindriche con parete piatta
            if (PBly.partName == "9000473_D")
                tassLater.Add(new FacciaBly { surfData = new CylinderSurface(150, new double[3], new double[] { 1,0,0 }, true) });
            if (tassLater.Count > 0)
                {
                double Den;
                double[] Ps = new double[3];
                double[] Pe = new double[3];
                double[] v2 = new double[] { 0.0, CONST.PI2 };

                int kf;
                // Selection flags and live sectioning are saved and replaced so the ray trace
                // below hits faces only and is not clipped; they are restored after the loop.
                bool oldselectFace = R.selectFace;
                bool oldselectEdge = R.selectEdge;
                R.selectFace = true;
                R.selectEdge = false;
                Utility.TraceObjR[] AF;
                double Den2;
                int i1;
                int indi;
                FacciaBly F;
                int callI = 0;
                List<ModelloBlyR> MBL2 = new List<ModelloBlyR>();
                LiveSectioning OldLS = R.LS;
                R.LS = null;
                // The trace runs against a one-item list holding a fresh render model of M in an
                // empty component, so hits come from this model.
                MBL2.Add(new ModelloBlyR(new ComponenteBlyR(null, null, null, new ComponenteBly()), M, ref callI, ref callI));
                for (indi = 0; indi < tassLater.Count; indi++)
                {
                    // A face whose surface equals one earlier in the list is skipped, so each axis
                    // is traced once.
                    for (i1 = 0; i1 < indi; i1++)
                        if (Utility.EqualSurface(tassLater[indi], tassLater[i1])) break;
                    if (i1 < indi) continue;
                    ConeSurface c1 = null;
                    F = tassLater[indi];
                    if (F.surfData.type == MELNOTORMath.surfaceCylinderOn)
                    {
                        CylinderSurface cs = (CylinderSurface)F.surfData;
                        // The ray runs between two points 10000 units on either side of
                        // pointOnAxis along Axis[2]; hits come back in AF.
                        MELNOTORMath.Vec3SubScaled(cs.pointOnAxis, (double)-10000, cs.Axis[2], Ps);
                        MELNOTORMath.Vec3SubScaled(cs.pointOnAxis, (double)10000, cs.Axis[2], Pe);
                        Utility.TraceARay2(MBL2, R, R.Assy, true, Ps, Pe, false, out AF);
                        Den2 = cs.R;
                    }
                    else if (F.surfData.type == MELNOTORMath.surfaceConeOn)
                    {
                        c1 = (ConeSurface)F.surfData;
                        MELNOTORMath.Vec3SubScaled(c1.pointOnAxis, (double)-10000, c1.Axis[2], Ps);
                        MELNOTORMath.Vec3SubScaled(c1.pointOnAxis, (double)10000, c1.Axis[2], Pe);
                        Utility.TraceARay2(MBL2, R, R.Assy, true, Ps, Pe, false, out AF);
                        // A cone face with one loop of four edges is collapsed to its first edge
                        // spanning the full 0 to 2π range and marked for re-evaluation.
                        if (F.Loops.Count == 1 && F.Loops[0].EL.Count == 4)
                        {
                            F.Loops[0].EL.RemoveRange(1, 3);
                            F.Loops[0].EL[0].MinMaxT[0] = 0; F.Loops[0].EL[0].MinMaxT[1] = CONST.PI2;
                            F.Loops[0].EL[0].pl = null;
                            F.Loops[0].Ed.Clear();
                            F.Loops[0].evaluated = false;
                        }
                        // For a cone the radius depends on where the axis meets each plane, so it
                        // is worked out per hit below.
                        Den2 = 0;
                    }
                    else continue;
                    bool glatto;
                    glatto = false;
                    int origLoops = F.Loops.Count;
                    double[] p = new double[3];
                    // glatto becomes true as soon as the trace returns any hit, planar or not, so
                    // the face is retessellated even if no circle was added.
                    for (kf = 0; kf < AF.Length; kf++)
                    {
                        glatto = true;
                        // Only planar faces of this same model are cut.
                        if (AF[kf].FR != null && AF[kf].FR.MR.M == M && AF[kf].FR.F.surfData.type == MELNOTORMath.surfacePlaneOn)
                        {
                            p = AF[kf].point;
                            if (c1 != null)
                                Den2 = (MELNOTORMath.Vec3Distance(c1.pointOnAxis, p) * c1.tanHalf);
                            // Circle centred at the hit in the plane's first two axes, with both
                            // semi-axes equal to Den2; with v2 its edge covers 0 to 2π.
                            ConicCurve C = new ConicCurve(p, ((PlaneSurface)AF[kf].FR.F.surfData).Axis[0],
                                ((PlaneSurface)AF[kf].FR.F.surfData).Axis[1], Den2, Den2);
                            EdgeBly EL = new EdgeBly(C, v2);
                            EL.verso = false;
                            // The circle becomes an extra loop, built with false, on the plane
                            // face, whose arrays are dropped and rebuilt at once.
                            LoopBly l = new LoopBly(false);
                            l.AddEdge(EL, false);
                            AF[kf].FR.F.AddLoop(l);
                            M.RemoveFaceArrays(AF[kf].FR.F, false);
                            AF[kf].FR.F.TassellateFace(M, v, n, c, ind, false);
                            //Loop esterno del cono-cilindro
                            EL = new EdgeBly(C, v2);
                            l = new LoopBly(true);
                            l.AddEdge(EL, false);
                            F.AddLoop(l);
                        }
                    }
                    if (glatto)
                    {
                        Den = 0;
                        // This resets only the loops that existed before this pass, taken as
                        // the loop count recorded before the hits were processed. The loops just
                        // added are left alone.
                        for (; Den < origLoops; Den++)
                        {
                            LoopBly l = F.Loops[(int)(Den)];
                            l.versoB = l.versoBOrig;
                            l.Ed.Clear();
                            l.evaluated = false;
                        }
                        F.TassellateFace(M, v, n, c, ind, false);
                        F.faceBox[0] = F.faceBox[1] = F.faceBox[2] = double.MaxValue;
                        F.faceBox[3] = F.faceBox[4] = F.faceBox[5] = double.MinValue;
                        F.CalcolaBox();
                    }
                }
                R.selectFace = oldselectFace;
                R.selectEdge = oldselectEdge;
                R.LS = OldLS;
            }
            #endregion
            // Scratch buffers are released, then colour arrays are resized, the edge list is
            // cleared and rebuilt from the edited faces, and every render model sharing M is
            // refreshed.
            v = null; n = null; c = null; ind = null;
            M.ResizeColorArrays();
            M.MEL = null;
            M.CreaEdgeList();
            ClearModelStoredData();
        }
        private void FixLoopsAfterRemove(List<Ritassella> TotAdjac)
        {
            foreach (Ritassella T in TotAdjac)
                T.FixLoops();
        }

        /// <summary>
        /// Tracks one surviving neighbour of the removed faces: its own neighbours without the
        /// removed ones, the loops that lost edges, and for cones the distance range of its
        /// original tessellation from the cone axis point.
        /// </summary>
        private class Ritassella
        {
            internal FacciaBly F;
            List<FacciaBly> Adjac;
            internal List<LoopBly> LoopsToFix = new List<LoopBly>();
            /// <summary>
            /// Only indices 2 and 3 are used, as minimum and maximum distance.
            /// </summary>
            double[] MinMaxuv = new double[4];

            internal unsafe Ritassella(ModelloBly M, FacciaBly F_, List<FacciaBly> LF)
            {
                F = F_;
                M.AdjacFaces(F, out Adjac);
                foreach (FacciaBly F1 in LF)
                    Adjac.Remove(F1);
                // The container's buffers are deleted first; the vertex array is still read
                // directly below.
                F.C.DeleteBuffers();
                int UY;
                if (F.surfData.type == MELNOTORMath.surfaceConeOn)
                { float d;
                    float[] p3f = { (float)((ConeSurface)F.surfData).pointOnAxis[0],
                    (float)((ConeSurface)F.surfData).pointOnAxis[1],
                    (float)((ConeSurface)F.surfData).pointOnAxis[2] };
                    // The pointers are pinned over the face's own vertex slice, starting at
                    // start_vertexx3 with three floats per vertex, so only this face's num_vertex
                    // vertices are measured.
                    fixed (float* p3 = p3f, vx2 = &(F.C.vertici[F.start_vertexx3]))
                    { MinMaxuv[2] = float.MaxValue; MinMaxuv[3] = float.MinValue;
                        for (UY = 0; UY < F.num_vertex; UY++)
                        { d = (float)MELNOTORMath.Vec3Distance(p3, vx2 + (UY * 3));
                            if (d < MinMaxuv[2]) MinMaxuv[2] = d;
                            if (d > MinMaxuv[3]) MinMaxuv[3] = d;
                            }
                        } }
                }
            /// <summary>
            /// Searching backwards over adjacent faces, loops and edges, finds the first edge whose
            /// curve compares equal with == to the given edge's curve and copies the two-value
            /// parameter range onto it, so both faces sharing the curve trim it alike; nothing
            /// changes if none matches.
            /// </summary>
            private void RiportaSuAltroEdge(EdgeBly edgeBly, List<FacciaBly> Adjac)
            {
                int j;
                for (j = Adjac.Count - 1; j >= 0; j--)
                { for (int k = Adjac[j].Loops.Count - 1; k >= 0; k--)
                    { List<EdgeBly> l = Adjac[j].Loops[k].EL;
                        for (int l2 = l.Count - 1; l2 >= 0; l2--)
                            if (l[l2].CBly == edgeBly.CBly)
                            { Array.Copy(edgeBly.MinMaxT, l[l2].MinMaxT, 2);
                                return;
                            } } }
                return;
                }
            private void FixLoop(LoopBly L)
            { //Nel caso attraversato dall'asse coniche-cilindri tra due frazioni la viene ripetuta la parte di asse, vine aggiustato il loop disegnando solo un spicchio.
                // Two edges of that curve type on different curves become two separate full-range
                // loops, the second added to F; two edges on the same curve fall through to the
                // else branch instead.
                if (L.EL.Count == 2 && L.EL[0].CBly.type == MELNOTORMath.LINE_ACOSCURVE && L.EL[1].CBly.type == MELNOTORMath.LINE_ACOSCURVE
                    && !Utility.EqualCurve(L.EL[0].CBly, L.EL[1].CBly))
                {
                    LoopBly L2 = new LoopBly(L.versoBOrig);
                    L2.AddEdge(L.EL[1], false);
                    L.EL.RemoveAt(1);
                    L.EL[0].MinMaxT[0] = 0; L.EL[0].MinMaxT[1] = CONST.PI2;
                    L2.EL[0].MinMaxT[0] = 0; L2.EL[0].MinMaxT[1] = CONST.PI2;
                    RiportaSuAltroEdge(L.EL[0], Adjac);
                    RiportaSuAltroEdge(L2.EL[0], Adjac);
                    F.Loops.Add(L2);
                }
                else if (L.EL[0].CBly.type == MELNOTORMath.LINE_ACOSCURVE)
                { int j;
                    for (j = 1; j < L.EL.Count; j++)
                        if (L.EL[j].CBly.type != MELNOTORMath.LINE_ACOSCURVE
                            || !Utility.EqualCurve(L.EL[0].CBly, L.EL[j].CBly))
                        { break; }
                    if (j == L.EL.Count)
                    { L.EL.RemoveRange(1, L.EL.Count - 1);
                        L.EL[0].MinMaxT[0] = 0; L.EL[0].MinMaxT[1] = CONST.PI2;
                        }
                    }
                }

            /// <summary>
            /// Restores each loop's original orientation and drops all cached edge data and
            /// polylines on F, so the next evaluation or tessellation rebuilds them from the
            /// current edges.
            /// </summary>
            private void ResetLoops()
            {
                for (int j = 0; j < F.Loops.Count; j++)
                {
                    LoopBly l = F.Loops[j];
                    l.versoB = l.versoBOrig;
                    l.Ed.Clear();
                    foreach (EdgeBly E in l.EL)
                    {
                        if (E.CBly != null)
                            if (E.CBly.type == MELNOTORMath.LINE_NURBSCURVE) ((NurbsCurve)E.CBly).pl = null;
                        if (E.pl != null) E.pl.Dispose();
                        E.pl = null;
                    }
                    l.evaluated = false;
                }
            }
            internal void FixLoops()
            {
                ResetLoops();
                // Walking backwards lets empty loops be removed from LoopsToFix in place; FixLoop
                // needs at least one edge.
                for (int i = LoopsToFix.Count - 1; i >= 0; i--)
                    if (LoopsToFix[i].EL.Count == 0) LoopsToFix.RemoveAt(i);
                    else FixLoop(LoopsToFix[i]);
                // A plane whose second loop has seven edges, with that curve type at positions 0,
                // 2, 4 and 6, is reduced to the first edge over the full range.
                if (F.surfData.type == MELNOTORMath.surfacePlaneOn && F.Loops.Count == 2 &&
                    F.Loops[1].EL.Count == 7 && F.Loops[1].EL[0].CBly.type == MELNOTORMath.LINE_ACOSCURVE &&
                    F.Loops[1].EL[2].CBly.type == MELNOTORMath.LINE_ACOSCURVE && F.Loops[1].EL[4].CBly.type == MELNOTORMath.LINE_ACOSCURVE
                    && F.Loops[1].EL[6].CBly.type == MELNOTORMath.LINE_ACOSCURVE)
                { F.Loops[1].EL.RemoveRange(1, 6);
                    F.Loops[1].EL[0].MinMaxT[0] = 0; F.Loops[1].EL[0].MinMaxT[1] = CONST.PI2;
                    }
                }
            /// <summary>
            /// Removes from every loop of F the edges whose curve appears among the curves F shares
            /// with F1; comparing the edge count before and after decides whether the loop joins
            /// LoopsToFix. Loops left empty are dropped from both F and LoopsToFix. The onf flag
            /// only gates trace output.
            /// </summary>
            internal void RemoveSharedEdges(FacciaBly F1)
            {
                bool onf = F.surfData.ID == 423;
                if (onf) Macro.g_f_f("F.Loops=" + F.Loops.Count);
                int c;
                List<MELNOTORCurve> C1;
                ModelloBly.SharedEdges(F1, F, out C1);
                int i;
                foreach (LoopBly L in F.Loops)
                {
                    if (onf) Macro.g_f_f("L.EL.Count=" + L.EL.Count);
                    c = L.EL.Count;
                    for (i = 0; i < L.EL.Count; i++)
                    {
                        if (C1.Contains(L.EL[i].CBly))
                        {
                            if (onf) Macro.g_f_f("RRR=" + L.EL[i].CBly.type);
                            // Decrementing i after RemoveAt keeps the next edge, which has moved
                            // into slot i, from being skipped.
                            L.EL.RemoveAt(i);
                            i--;
                        }
                    }
                    if (c != L.EL.Count) LoopsToFix.Add(L);
                    if (onf) Macro.g_f_f("L.EL.Count Post=" + L.EL.Count);
                }
                for (i = 0; i < F.Loops.Count; i++)
                    if (F.Loops[i].EL.Count == 0)
                    { LoopsToFix.Remove(F.Loops[i]); F.Loops.RemoveAt(i); i--; }
                if (onf) Macro.g_f_f("F.Loops=" + F.Loops.Count);
            }
            /// <summary>
            /// For cones only, evaluates the current edges and measures the distances from the cone
            /// axis point to their polyline points, skipping each last point, then compares that
            /// range with the one taken in the constructor.
            /// </summary>
            internal bool TassellateLater()
            { //Ad alcuni raccordi modellati con piano, cono e cilindro non chiude correttamente
                if (F.surfData.type == MELNOTORMath.surfaceConeOn)
                { double d;
                    double[] MinMaxuvLast = new double[4];
                    double[] p3 = { (float)((ConeSurface)F.surfData).pointOnAxis[0],
                (float)((ConeSurface)F.surfData).pointOnAxis[1],
                (float)((ConeSurface)F.surfData).pointOnAxis[2] };
                    MinMaxuvLast[2] = double.MaxValue; MinMaxuvLast[3] = double.MinValue;
                    ResetLoops();
                    EdgeBly E;
                    double[] P3;
                    for (int i = F.Loops.Count - 1; i >= 0; i--)
                    { for (int j = F.Loops[i].EL.Count - 1; j >= 0; j--)
                        { E = F.Loops[i].EL[j];
                            E.Evaluate();
                            for (int k = 0; k < E.pl.num_p - 1; k++)
                            { P3 = E.pl.GetPoint(k);
                                d = MELNOTORMath.Vec3Distance(p3, P3);
                                if (d < MinMaxuvLast[2]) MinMaxuvLast[2] = d;
                                if (d > MinMaxuvLast[3]) MinMaxuvLast[3] = d;
                                }
                            } }
                    Macro.g_f_f("FL=", MinMaxuv);
                    Macro.g_f_f("DL=", MinMaxuvLast);
                    // Defers when the new boundary falls short of the old extent by more than
                    // 0.0001 at either end: old 5 to 20 against new 5 to 15 gives 15 < 19.9999, so
                    // true.
                    return MinMaxuvLast[2] > MinMaxuv[2] + 0.0001 || MinMaxuvLast[3] < MinMaxuv[3] - 0.0001;
                    }
                return false;
                }
            }
        }
}
