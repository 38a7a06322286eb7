using System;
using System.Collections.Generic;

namespace JalvoVo
{
    /// <summary>
    /// One mesh of a VRML scene (CParserVrml), and later one face of the part when the hole finder
    /// (CompilaMELNOTOR, Foro) tags it as plane (type 1), cylinder (2) or cone (3).
    /// </summary>
    public class CMesh3d
    {
        public List<CVertex3d> m_ArrayVertex = new List<CVertex3d>();
        public List<CFace3d> m_ArrayFace = new List<CFace3d>();
        public CSceneGraph3d m_SceneGraph;
        CTransform m_Transform = new CTransform();
        double[] m_Color = { 0.5, 0.5, 0.5, 1 };
        /// <summary>
        /// min x, y, z then max x, y, z, set by CalculateBox.
        /// </summary>
        internal double[] box = new double[6];

        public int type;
        public double[] normal = new double[3];
        public double[] baricentro = new double[3];
        public double radius, angle;
        public MileLin.FacciaBlyR BlyFace;
        /// <summary>
        /// Extent of the vertices along an axis (SettaDoteH): minDot..maxDot, Dot its middle, HN its
        /// length.
        /// </summary>
        public double Dot, minDot, maxDot, HN;

        public CMesh3d(CSceneGraph3d scene)
        {
            m_SceneGraph = scene;
        }

        public void Color(double r, double g, double b, double a)
        {
            m_Color = new double[] { r, g, b, a };
        }

        public CTransform GetTransform() { return m_Transform; }

        public void CalculateBox()
        {
            box = new double[] { double.MaxValue, double.MaxValue, double.MaxValue, double.MinValue, double.MinValue, double.MinValue };
            foreach (CVertex3d v in m_ArrayVertex)
                for (int i = 0; i < 3; i++)
                {
                    box[i] = Math.Min(box[i], v.m_Coord[i]);
                    box[i + 3] = Math.Max(box[i + 3], v.m_Coord[i]);
                }
        }

        /// <summary>
        /// The vertex already in the mesh at exactly these coordinates, or null.
        /// </summary>
        public CVertex3d HasVertex(double x, double y, double z)
        {
            foreach (CVertex3d v in m_ArrayVertex)
                if (v.m_Coord[0] == x && v.m_Coord[1] == y && v.m_Coord[2] == z) return v;
            return null;
        }

        public void SetType(int type_, double[] normal_, double[] center)
        {
            type = type_;
            Array.Copy(normal_, normal, 3);
            Array.Copy(center, baricentro, 3);
        }

        public void SetType(int type_, double[] normal_, double[] center, double radius_)
        {
            SetType(type_, normal_, center);
            radius = radius_;
        }

        public void SetType(int type_, double[] normal_, double[] center, double radius_, double angle_)
        {
            SetType(type_, normal_, center, radius_);
            angle = angle_;
        }

        public void SettaDoteH(double[] N)
        {
            minDot = double.MaxValue;
            maxDot = double.MinValue;
            foreach (CVertex3d v in m_ArrayVertex)
            {
                double d = Utility.Scalar(v.m_Coord, N);
                minDot = Math.Min(minDot, d);
                maxDot = Math.Max(maxDot, d);
            }
            HN = Math.Abs(maxDot - minDot);
            Dot = minDot + (maxDot - minDot) / 2;
        }

        /// <summary>
        /// One step of Loop subdivision: every triangle becomes four. Edge points are 3/8 of the
        /// edge ends plus 1/8 of the two opposite vertices (the midpoint on a border); inner old
        /// vertices move to (1 - n*beta) of themselves plus beta of each neighbour.
        /// </summary>
        public void SubdivisionLoop()
        {
            var opposti = new Dictionary<Tuple<CVertex3d, CVertex3d>, List<CVertex3d>>();
            foreach (CFace3d f in m_ArrayFace)
                for (int j = 0; j < 3; j++)
                {
                    var k = Spigolo(opposti, f.v(j), f.v((j + 1) % 3));
                    if (!opposti.ContainsKey(k)) opposti[k] = new List<CVertex3d>();
                    opposti[k].Add(f.v((j + 2) % 3));
                }
            var medi = new Dictionary<Tuple<CVertex3d, CVertex3d>, CVertex3d>();
            foreach (var e in opposti)
            {
                CVertex3d p = new CVertex3d();
                for (int i = 0; i < 3; i++)
                    p.m_Coord[i] = e.Value.Count == 2
                        ? 0.375 * (e.Key.Item1.m_Coord[i] + e.Key.Item2.m_Coord[i]) + 0.125 * (e.Value[0].m_Coord[i] + e.Value[1].m_Coord[i])
                        : 0.5 * (e.Key.Item1.m_Coord[i] + e.Key.Item2.m_Coord[i]);
                medi[e.Key] = p;
            }
            var vecchi = new List<CVertex3d>();
            foreach (CVertex3d v in m_ArrayVertex) if (!vecchi.Contains(v)) vecchi.Add(v);
            var nuove = new Dictionary<CVertex3d, double[]>();
            foreach (CVertex3d v in vecchi)
            {
                int n = v.NbVertexNeighbor();
                if (n < 3 || v.IsOnBoundary()) continue;
                double beta = n > 3 ? 3.0 / (8.0 * n) : 3.0 / 16.0;
                double[] c = new double[3];
                for (int i = 0; i < 3; i++)
                {
                    c[i] = (1 - n * beta) * v.m_Coord[i];
                    foreach (CVertex3d w in v.m_ArrayVertexNeighbor) c[i] += beta * w.m_Coord[i];
                }
                nuove[v] = c;
            }
            foreach (var kv in nuove) kv.Key.Set(kv.Value);
            List<CFace3d> old = m_ArrayFace;
            foreach (CVertex3d v in vecchi) { v.RemoveAllVertexNeighbor(); v.RemoveAllFaceNeighbor(); }
            m_ArrayFace = new List<CFace3d>();
            m_ArrayVertex = vecchi;
            m_ArrayVertex.AddRange(medi.Values);
            foreach (CFace3d f in old)
            {
                CVertex3d a = f.v1(), b = f.v2(), c = f.v3();
                CVertex3d ab = medi[Spigolo(medi, a, b)], bc = medi[Spigolo(medi, b, c)], ca = medi[Spigolo(medi, c, a)];
                m_ArrayFace.Add(new CFace3d(this, a, ab, ca));
                m_ArrayFace.Add(new CFace3d(this, ab, b, bc));
                m_ArrayFace.Add(new CFace3d(this, ca, bc, c));
                m_ArrayFace.Add(new CFace3d(this, ab, bc, ca));
            }
            if (m_SceneGraph != null)
            {
                m_SceneGraph.m_ArrayTriangles.RemoveAll(old.Contains);
                m_SceneGraph.m_ArrayTriangles.AddRange(m_ArrayFace);
            }
            CalculateBox();
        }

        /// <summary>
        /// The key of edge a-b in d, whichever way round it was stored.
        /// </summary>
        static Tuple<CVertex3d, CVertex3d> Spigolo<T>(Dictionary<Tuple<CVertex3d, CVertex3d>, T> d, CVertex3d a, CVertex3d b)
        {
            var k = Tuple.Create(b, a);
            return d.ContainsKey(k) ? k : Tuple.Create(a, b);
        }
    }

    /// <summary>
    /// A triangle of a CMesh3d. It links itself to its vertices as their neighbour face, and the
    /// vertices to each other, so the vertex helpers (IsOnBoundary, NbSharpEdge ...) can walk
    /// the mesh.
    /// </summary>
    public class CFace3d
    {
        CVertex3d[] m_v = new CVertex3d[3];
        public CMesh3d m_Mesh;
        public CVector3d m_Normal = new CVector3d();

        public CFace3d(CMesh3d mesh, CVertex3d v1, CVertex3d v2, CVertex3d v3)
        {
            m_Mesh = mesh;
            m_v[0] = v1; m_v[1] = v2; m_v[2] = v3;
            double[] n = new double[3];
            Utility.Inner(new double[] { v2.x() - v1.x(), v2.y() - v1.y(), v2.z() - v1.z() },
                new double[] { v3.x() - v1.x(), v3.y() - v1.y(), v3.z() - v1.z() }, n);
            Utility.Unitize(n);
            m_Normal.Set(n[0], n[1], n[2]);
            for (int i = 0; i < 3; i++)
            {
                m_v[i].AddNeighbor(this);
                m_v[i].AddNeighbor(m_v[(i + 1) % 3]);
                m_v[i].AddNeighbor(m_v[(i + 2) % 3]);
            }
        }

        public CVertex3d v1() { return m_v[0]; }
        public CVertex3d v2() { return m_v[1]; }
        public CVertex3d v3() { return m_v[2]; }
        public CVertex3d v(int i) { return m_v[i]; }

        public bool HasVertex(CVertex3d vertex)
        {
            return m_v[0] == vertex || m_v[1] == vertex || m_v[2] == vertex;
        }

        /// <summary>
        /// The face across edge i (from v(i) to v(i+1)), or null on a border.
        /// </summary>
        public CFace3d FaceAcrossEdge(int i)
        {
            foreach (CFace3d f in m_v[i].m_ArrayFaceNeighbor)
                if (f != this && f.HasVertex(m_v[(i + 1) % 3])) return f;
            return null;
        }
    }

    /// <summary>
    /// The meshes read from one document, with all their triangles and the transform being read.
    /// </summary>
    public class CSceneGraph3d
    {
        public CMeshDoc m_Doc;
        public List<CMesh3d> m_ArrayObject3d = new List<CMesh3d>();
        public List<CFace3d> m_ArrayTriangles = new List<CFace3d>();
        public CTransform m_Transform = new CTransform();
        public double[] m_Transform_Mat = new double[16];
        double[] box;

        public CSceneGraph3d(CMeshDoc doc)
        {
            m_Doc = doc;
            Utility.Identity(m_Transform_Mat);
        }

        public int NbObject() { return m_ArrayObject3d.Count; }

        public CMesh3d this[int i] { get { return m_ArrayObject3d[i]; } }

        public void AddPO(CMesh3d mesh)
        {
            m_ArrayObject3d.Add(mesh);
        }

        public void CalculateBox()
        {
            box = new double[] { double.MaxValue, double.MaxValue, double.MaxValue, double.MinValue, double.MinValue, double.MinValue };
            foreach (CMesh3d m in m_ArrayObject3d)
                for (int i = 0; i < 3; i++)
                {
                    box[i] = Math.Min(box[i], m.box[i]);
                    box[i + 3] = Math.Max(box[i + 3], m.box[i + 3]);
                }
        }
    }
}
