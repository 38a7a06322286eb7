/*
 * Stores mesh vertices together with the vertices and faces around them, a few small data holders,
 * and a table of add-on entries read from text lines. CVertex3d keeps two adjacency lists that
 * other code fills through AddNeighbor; the boundary test, the sharp-edge count, the curvature
 * queries and glDrawHighlight all read those lists, so they must be filled before these calls or
 * the results come from empty lists. ADDON reads the lines that follow a "TOADD" marker in
 * OpenGLForm.BlibLines and turns them into AO entries. FindAddOn splits two codes with
 * BC.SplitEvmerelCode and matches them against those entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK.Graphics.OpenGL;
using System.Windows.Forms;
using System.Drawing;


namespace JalvoVo
{
    /// <summary>
    /// Classe che hanno a che fare con la gestione dei vertici
    /// </summary>

    [Serializable]
    public class CVertex3d
    {
        /// <summary>
        /// Adjacent vertices. AddNeighbor keeps out this vertex itself and any duplicates, but
        /// AddNeighborNoCheck appends without either check.
        /// </summary>
        public List<CVertex3d> m_ArrayVertexNeighbor = new List<CVertex3d>();
        /// <summary>
        /// Faces that touch this vertex. The face form of AddNeighbor skips faces already in the
        /// list, and the boundary and curvature queries read this list.
        /// </summary>
        public List<CFace3d> m_ArrayFaceNeighbor = new List<CFace3d>();
        public double[] m_Coord;
        public CVector3d m_Normal = new CVector3d();
        public uint MinimoPt = 0;
        public bool m_Flag = false;
        public bool IsEdge = false;

        public CVertex3d()
        {
            // The array must exist before Set writes into it, so this allocation comes first.
            m_Coord = new double[3];
            m_Flag = false;
            Set(0, 0, 0);
        }

        public void Set(uint index, double value)
        {
            m_Coord[index] = value;
        }

        public void x(double x) { m_Coord[0] = x; }
        public void y(double y) { m_Coord[1] = y; }
        public void z(double z) { m_Coord[2] = z; }
        public double Get(int index) { return m_Coord[index]; }
        public double x() { return m_Coord[0]; }
        public double y() { return m_Coord[1]; }
        public double z() { return m_Coord[2]; }

        public bool GetFlag() { return m_Flag; }
        public void SetFlag(bool flag) { m_Flag = flag; }
        public void SetNormal(double x, double y, double z) { m_Normal.Set(x, y, z); }
        public void SetNormal(CVector3d vector) { m_Normal.Set(vector); }

        public CVector3d GetNormal() { return m_Normal; }

        public bool HasNeighbor(CVertex3d pVertex)
        {
            return m_ArrayVertexNeighbor.Contains(pVertex);
        }
        public CVertex3d GetVertexNeighbor(uint index)
        {
            return m_ArrayVertexNeighbor[(int)index];
        }
        public List<CVertex3d> GetArrayVertexNeighbor()
        {
            return m_ArrayVertexNeighbor;
        }
        public int HasNeighbor(CFace3d pFace)
        {
            if (m_ArrayFaceNeighbor.Contains(pFace))
            {
                return 1;
            }
            return 0;
        }
        public CFace3d GetFaceNeighbor(uint index)
        {
            return m_ArrayFaceNeighbor[(int)index];
        }
        public List<CFace3d> GetArrayFaceNeighbor()
        {
            return m_ArrayFaceNeighbor;
        }

        /// <summary>
        /// Uses 0.5 as the default threshold for the overload below.
        /// </summary>
        public int NbSharpEdge() { return NbSharpEdge(0.5); }

        void glDrawHighlight(double radius, double RadiusNeighbor, uint[] ColorVertex)
        {
            // Passes no mesh and no neighbour colour, so no mesh transform is applied and the
            // neighbour loop is skipped.
            glDrawHighlight(radius, RadiusNeighbor, ColorVertex, null, null);
        }
        void glDrawHighlight(double radius, double RadiusNeighbor, uint[] ColorVertex, CMesh3d pMesh)
        {
            glDrawHighlight(radius, RadiusNeighbor, ColorVertex, pMesh, null);
        }

        /// <summary>
        /// Copies only the three coordinates. The new vertex starts with empty neighbour lists, a
        /// fresh normal, MinimoPt at 0 and both flags false.
        /// </summary>
        public CVertex3d(CVertex3d vertex)
        {
            IsEdge = false;
            m_Coord = new double[3];
            m_Coord[0] = vertex.x();
            m_Coord[1] = vertex.y();
            m_Coord[2] = vertex.z();
            m_Flag = false;
        }

        /// <summary>
        /// Builds the point reached by moving pVertex along pVector: for example, (1,2,3) plus
        /// (0,0,5) gives (1,2,8).
        /// </summary>
        public CVertex3d(CVertex3d pVertex, CVector3d pVector)
        {
            IsEdge = false;
            m_Coord = new double[3];
            m_Coord[0] = pVertex.x() + pVector.x();
            m_Coord[1] = pVertex.y() + pVector.y();
            m_Coord[2] = pVertex.z() + pVector.z();
            m_Flag = false;
        }
        public CVertex3d(double x, double y, double z)
        {
            IsEdge = false;
            m_Coord = new double[] { x, y, z };
            m_Flag = false;
        }

        public void Set(double x, double y, double z)
        {
            m_Coord[0] = x;
            m_Coord[1] = y;
            m_Coord[2] = z;
        }

        public void Set(double[] xyz)
        {
            m_Coord[0] = xyz[0];
            m_Coord[1] = xyz[1];
            m_Coord[2] = xyz[2];
        }

        public void Move(double dx, double dy, double dz)
        {
            m_Coord[0] += dx;
            m_Coord[1] += dy;
            m_Coord[2] += dz;
        }


        /// <summary>
        /// The Contains check scans the whole list, so each call costs time in proportion to the
        /// number of neighbours already stored.
        /// </summary>
        public void AddNeighbor(CVertex3d pVertex)
        {
            if (pVertex == this) return;
            if (!HasNeighbor(pVertex)) m_ArrayVertexNeighbor.Add(pVertex);
        }

        public void AddNeighborNoCheck(CVertex3d pVertex)
        {
            m_ArrayVertexNeighbor.Add(pVertex); //manca il controllo per accelerare
        }

        public int NbVertexNeighbor()
        {
            return m_ArrayVertexNeighbor.Count;
        }

        public void RemoveAllVertexNeighbor()
        {
            m_ArrayVertexNeighbor.Clear();
        }

        /// <summary>
        /// Appends every non-null adjacent face that also contains pVertex to the caller's list,
        /// which is not cleared first. It returns 1 if at least one face was added and 0 otherwise.
        /// Two vertices that share an edge usually give the faces on both sides of that edge.
        /// </summary>
        public int FindFaceAroundContainVertex(CVertex3d pVertex, ref List<CFace3d> ArrayFace)
        {
            int nFind = 0;
            for (int i = 0; i < m_ArrayFaceNeighbor.Count; i++)
            {
                if (m_ArrayFaceNeighbor[i] != null && m_ArrayFaceNeighbor[i].HasVertex(pVertex))
                {
                    ArrayFace.Add(m_ArrayFaceNeighbor[i]);
                    nFind = 1;
                }
            }
            return nFind;
        }
        public void AddNeighbor(CFace3d pFace)
        {
            if (HasNeighbor(pFace) == 0) m_ArrayFaceNeighbor.Add(pFace);
        }

        public int NbFaceNeighbor() { return m_ArrayFaceNeighbor.Count; }

        public void RemoveAllFaceNeighbor()
        {
            m_ArrayFaceNeighbor.Clear();
        }

        /// <summary>
        /// A vertex is on the boundary when one of its faces has no face across an edge that
        /// touches it. Edge j is treated as running from v(j) to v((j+1)%3). Every entry in the
        /// face list must be non-null here, unlike in FindFaceAroundContainVertex, which skips
        /// nulls.
        /// </summary>
        public bool IsOnBoundary()
        {
            for (int i = 0, size = m_ArrayFaceNeighbor.Count; i < size; ++i)
                for (int j = 0; j < 3; ++j)
                    if (m_ArrayFaceNeighbor[i].FaceAcrossEdge(j) == null)
                        if (m_ArrayFaceNeighbor[i].v(j) == this || m_ArrayFaceNeighbor[i].v((j + 1) % 3) == this)
                            return true;

            return false;
        }

        public int NbSharpEdge(double threshold)
        {
            // Boundary vertices return 3 straight away, without passing the faces and threshold to
            // Utility.NbSharpEdge.
            if (IsOnBoundary()) return 3;
            return Utility.NbSharpEdge(ref this.m_ArrayFaceNeighbor, threshold);
        }

        int NormalSum(out double pSum)
        {
            pSum = 0;
            return Utility.NormalSum(ref this.m_ArrayFaceNeighbor, ref pSum);
        }

        int NormalMax(out double pMax)
        {
            pMax = 0;
            return Utility.NormalMax(ref this.m_ArrayFaceNeighbor, ref pMax);
        }

        /// <summary>
        /// Divides the sum from Utility.NormalSum by the number of adjacent faces. Returning early
        /// when there are no faces avoids dividing by zero.
        /// </summary>
        double GetMeanCurveAround()
        {
            int nb = m_ArrayFaceNeighbor.Count;
            if (nb == 0) return 0;
            double pSum = 0;
            Utility.NormalSum(ref this.m_ArrayFaceNeighbor, ref pSum);
            return pSum / nb;
        }

        /// <summary>
        /// Returns the sum only when Utility.NormalSum reports a positive count, and 0 otherwise.
        /// </summary>
        double GetSumCurveAround()
        {
            double pSum = 0;
            if (Utility.NormalSum(ref this.m_ArrayFaceNeighbor, ref pSum) > 0) return pSum;
            return 0;
        }

        double GetMaxCurveAround()
        {
            double pMax = 0;
            if (Utility.NormalMax(ref this.m_ArrayFaceNeighbor, ref pMax) > 0) return pMax;
            return 0;
        }

        double GetMaxAngleAround()
        {
            double pMax = 0;
            if (Utility.MaxAngleBetweenFaces(ref this.m_ArrayFaceNeighbor, ref pMax) > 0) return pMax;
            return 0;
        }

        /// <summary>
        /// Takes this vertex's own maximum and raises it to the largest GetMaxCurveAround of any
        /// adjacent vertex. Neighbours whose query fails give 0.
        /// </summary>
        double GetMaxCurveAroundAndNeighbors()
        {
            double pMax = 0;
            Utility.NormalMax(ref this.m_ArrayFaceNeighbor, ref pMax);
            int nb = this.m_ArrayVertexNeighbor.Count;
            for (int i = 0; i < nb; i++) pMax = System.Math.Max(pMax, m_ArrayVertexNeighbor[i].GetMaxCurveAround());
            return pMax;
        }

        /// <summary>
        /// Treats two points as equal when their Euclidean distance is strictly below 1e-05. For
        /// example, (0,0,0) and (0,0,0.000005) are equal, but (0,0,0) and (0,0,0.00002) are not.
        /// </summary>
        public bool Equal(CVertex3d pVertex)
        {
            double[] vec = new double[3];
            vec[0] = m_Coord[0] - pVertex.x();
            vec[1] = m_Coord[1] - pVertex.y();
            vec[2] = m_Coord[2] - pVertex.z();
            if (Math.Sqrt(vec[0] * vec[0] + vec[1] * vec[1] + vec[2] * vec[2]) < 1e-05) return true;
            return false;
        }

        /// <summary>
        /// Averages Utility.Distance to each adjacent vertex and returns 0 when there are none.
        /// Neighbours at distances 1 and 3 give 2.
        /// </summary>
        public double GetMeanLengthEdgeAround()
        {
            double s = 0;
            int cnt = this.m_ArrayVertexNeighbor.Count;
            if (cnt == 0) return 0;
            for (int i = 0; i < cnt; i++) s += Utility.Distance(this.m_ArrayVertexNeighbor[i], this);
            return (s / cnt);
        }

        public void glDrawHighlight(double radius, double RadiusNeighbor, uint[] ColorVertex, CMesh3d pMesh, uint[] ColorNeightbor)
        {
            // When a mesh is given, its translation, scale and rotation are applied in that order
            // on a pushed matrix. The matching pop at the end restores the caller's matrix.
            if (pMesh != null)
            {
                CTransform t = pMesh.GetTransform();
                OpenTK.Graphics.OpenGL.GL.PushMatrix();
                OpenTK.Graphics.OpenGL.GL.Translate(t.GetTranslation().x(), t.GetTranslation().y(), t.GetTranslation().z());
                OpenTK.Graphics.OpenGL.GL.Scale(t.GetScale().x(), t.GetScale().y(), t.GetScale().z());
                OpenTK.Graphics.OpenGL.GL.Rotate(t.GetValueRotation(), t.GetRotation().x(), t.GetRotation().y(), t.GetRotation().z());
            }
            OpenTK.Graphics.OpenGL.GL.PushMatrix();
            OpenTK.Graphics.OpenGL.GL.Translate(this.m_Coord[0], this.m_Coord[1], this.m_Coord[2]);
            OpenTK.Graphics.OpenGL.GL.PopMatrix();
            int nb;
            nb = 0;
            if (ColorNeightbor != null)
            {
                nb = this.NbVertexNeighbor();
                if (nb != 0)
                {
                    for (int i = 0; i < nb; i++)
                    {

                        CVertex3d pV = this.m_ArrayVertexNeighbor[i];
                        OpenTK.Graphics.OpenGL.GL.PushMatrix();
                        OpenTK.Graphics.OpenGL.GL.Translate(pV.x(), pV.y(), pV.z());
                        OpenTK.Graphics.OpenGL.GL.PopMatrix();
                    }
                }
            }
            // Draws all adjacent faces as triangles inside one Begin/End block, using each face's
            // v1, v2 and v3 in order.
            nb = this.NbFaceNeighbor();
            if (nb != 0)
            {
                OpenTK.Graphics.OpenGL.GL.Begin(OpenTK.Graphics.OpenGL.BeginMode.Triangles);
                for (int i = 0; i < nb; i++)
                {
                    CFace3d pF = this.m_ArrayFaceNeighbor[i];
                    OpenTK.Graphics.OpenGL.GL.Vertex3(pF.v1().x(), pF.v1().y(), pF.v1().z());
                    OpenTK.Graphics.OpenGL.GL.Vertex3(pF.v2().x(), pF.v2().y(), pF.v2().z());
                    OpenTK.Graphics.OpenGL.GL.Vertex3(pF.v3().x(), pF.v3().y(), pF.v3().z());
                }
                OpenTK.Graphics.OpenGL.GL.End();
            }

            if (pMesh != null)
            {
                OpenTK.Graphics.OpenGL.GL.PopMatrix();
            }

        }
    }

    /// <summary>
    /// One parsed add-on rule. The lower code and the higher code are each split into nine parts,
    /// with an L or H prefix, and ToAdd holds the items to add.
    /// </summary>
    public class AO
    {
        public string Lower;
        public string Higher;

        public string LS; public string LM; public string LT; public string LH; public string LD; public string LO; public string LP; public string LC; public string LQ;
        public string HS; public string HM; public string HT; public string HH; public string HD; public string HO; public string HP; public string HC; public string HQ;

        public string[] ToAdd;

        /// <summary>
        /// Strips asterisks from both ends, splits on '=' into the pair part and the item part,
        /// then splits the pair part on "&lt;-&gt;". For example, "***A&lt;-&gt;B=X|Y***" gives
        /// Lower "A", Higher "B" and ToAdd {"X","Y"}. Text after a second '=' is not used.
        /// </summary>
        public AO(string Line)
        {
            Line = Line.Trim('*');
            string[] PP = Line.Split('=');
            string[] P = PP[0].Split(new string[] { "<->" }, StringSplitOptions.None);
            Lower = P[0];
            Higher = P[1];
            BC.SplitEvmerelCode(Lower, out LS, out LM, out LT, out LH, out LD, out LO, out LP, out LC, out LQ);
            BC.SplitEvmerelCode(Higher, out HS, out HM, out HT, out HH, out HD, out HO, out HP, out HC, out HQ);
            ToAdd = PP[1].Split('|');
        }
    }

    public class ADDON
    {
        OpenGLForm F1;
        List<AO> CC;

        /// <summary>
        /// Finds the first line that starts with "TOADD" and reads from the next line on. If no
        /// marker exists, k passes the end of the array and the table stays empty.
        /// </summary>
        public ADDON(OpenGLForm f1)
        {
            F1 = f1;
            int k = 0;
            for (; k < F1.BlibLines.Length; k++) if (F1.BlibLines[k].StartsWith("TOADD")) break;
            k++;
            CC = new List<AO>(); CC.Clear();
            for (; k < F1.BlibLines.Length; k++)
            {
                // Blank lines are skipped. The first non-blank line that does not start with "***"
                // ends the table. Only lines with "<->" placed before "=" are parsed, which keeps
                // AO from failing on lines it cannot split.
                if (F1.BlibLines[k].Length == 0) continue;
                if (!F1.BlibLines[k].StartsWith("***")) break;
                if (F1.BlibLines[k].Contains("<->") && F1.BlibLines[k].Contains("=") && F1.BlibLines[k].IndexOf("<->") <= F1.BlibLines[k].IndexOf("="))
                    CC.Add(new AO(F1.BlibLines[k]));
            }
        }

        public string[] FindAddOn(string Lower, string Higher)
        {
            string LS, LM, LT, LH, LD, LO, LP, LC, LQ;
            BC.SplitEvmerelCode(Lower, out LS, out LM, out LT, out LH, out LD, out LO, out LP, out LC, out LQ);
            string HS, HM, HT, HH, HD, HO, HP, HC, HQ;
            BC.SplitEvmerelCode(Higher, out HS, out HM, out HT, out HH, out HD, out HO, out HP, out HC, out HQ);
            // This one combination of lower-code parts returns a fixed single item before the
            // table is searched.
            if (LS == "M16" && LT == "BODYV" && LH == "H70" && Higher != "T") return new string[] { "M16xROD_VxL40xC0002_01375" };
            AO LastNear = null;
            foreach (AO C in CC)
            {
                // A candidate must match the M, T and H parts of both the lower and the higher
                // code. The S, D, O, P and C parts are not compared.
                if (C.LM.CompareTo(LM) != 0 || C.LT.CompareTo(LT) != 0 || C.LH.CompareTo(LH) != 0) continue;
                if (C.HM.CompareTo(HM) != 0 || C.HT.CompareTo(HT) != 0 || C.HH.CompareTo(HH) != 0) continue;

                // An entry whose Q parts match on both sides is returned at once, so an exact
                // match always wins over any near candidate.
                if (C.LQ.CompareTo(LQ) == 0 && C.HQ.CompareTo(HQ) == 0) return C.ToAdd;
                if (LastNear == null) LastNear = C; else
                {
                    int qq1 = C.LQ.CompareTo(LQ); int qq2 = LastNear.LQ.CompareTo(LQ);
                    int qq3 = C.HQ.CompareTo(HQ); int qq4 = LastNear.HQ.CompareTo(HQ);
                    // The first candidate is kept. A later candidate replaces it only when, for
                    // the lower Q or the higher Q, it falls on the other side of the requested
                    // value (below versus at or above) in string comparison order. The search
                    // returns whichever candidate is held when the list ends, or null if none
                    // matched.
                    if ((qq1 < 0 && qq2 >= 0) || (qq1 >= 0 && qq2 < 0) || (qq3 < 0 && qq4 >= 0) || (qq3 >= 0 && qq4 < 0)) LastNear = C;
                }
            }
            if (LastNear != null) return LastNear.ToAdd;
            return null;
        }
    }


    public class AngleInterf
    {
        public double angl; // dall'asse x in verso orario
        /// <summary>
        /// Starts with all four values 0 to 3 for every new angle.
        /// </summary>
        public List<int> Quarter = new List<int>();

        public AngleInterf(double angl_)
        {
            angl = angl_; Quarter.Clear();
            Quarter.Add(0); Quarter.Add(1); Quarter.Add(2); Quarter.Add(3);
        }
    }

    public class Punti_interf
    {
        /// <summary>
        /// Keeps references to the caller's arrays, so later changes to those arrays show through
        /// here.
        /// </summary>
        public double[] V1, V2;
        public double R;

        public Punti_interf(double[] V1_, double[] V2_, double R_)
        {
            V1 = V1_; V2 = V2_; R = R_;
        }
    }

    public class PilaElement
    {
        public string Code;
        public bool isinternal;
        public bool is_hidden;
        public CMeshDoc CDoc;
        public double offset;
        public double Rotation;
        public double H;
        public bool redMarked;

        /// <summary>
        /// Both constructors give the same defaults, with offset 0 and H and Rotation -1, and
        /// differ only in isinternal. CDoc stays null until other code sets it.
        /// </summary>
        public PilaElement(string C)
        {
            Code = C; isinternal = false; is_hidden = false;
            CDoc = null;
            offset = 0; H = -1; Rotation = -1;
            redMarked = false;
        }
        public PilaElement(string C, bool II)
        {
            Code = C; isinternal = II; is_hidden = false;
            CDoc = null;
            offset = 0; H = -1; Rotation = -1;
            redMarked = false;
        }
    }

    public class HandCC
    {
        public double H;
        public int cc;

        public HandCC(double H_, int cc_)
        {
            H = H_; cc = cc_;
        }
    }


}
