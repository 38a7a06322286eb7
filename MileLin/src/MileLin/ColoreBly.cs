using System;
using System.Collections.Generic;

namespace MileLin
{
    /// <summary>
    /// The faces of a model that share one colour, and their triangles in one mesh: each face
    /// owns the ranges start_vertexx3/num_vertex and start_trix3/num_tri of the arrays.
    /// </summary>
    public class ColoreBly : ColoreBlyR
    {
        public ModelloBly MBly;
        public List<FacciaBly> Faces = new List<FacciaBly>();
        public MaterialeBly Materiale;
        /// <summary>
        /// Faces drawn one by one because they are selected or highlighted (render_each) or have
        /// their own colour or translucency (render_each2).
        /// </summary>
        public List<FacciaBlyR> render_each = new List<FacciaBlyR>();
        public List<FacciaBlyR> render_each2 = new List<FacciaBlyR>();
        public bool Selected, HighLight;
        /// <summary>
        /// For k = 0..3, how many triangles have a side longer than 1/2^(k+1) of the diagonal of
        /// the colour's box (the zones of big triangles); set by CreaZone or read from the file.
        /// </summary>
        public ushort[] numberOfBigTrinagles = new ushort[4];
        public bool zone_created;

        public ColoreBly(ModelloBly MBly_, float r, float g, float b, float a)
            : base(r, g, b, a)
        {
            MBly = MBly_;
        }

        public float[] color
        {
            get { return new float[] { r__, g__, b__, a__ }; }
        }

        public bool isEqualtoColor(float r, float g, float b, float a)
        {
            return r == r__ && g == g__ && b == b__ && a == a__;
        }

        public void CreateBuffer()
        {
            CreateBufferR();
        }

        public void CreaZone()
        {
            if (zone_created || NV == 0)
                return;
            double[] box = new double[] { double.MaxValue, double.MaxValue, double.MaxValue, double.MinValue, double.MinValue, double.MinValue };
            for (int i = 0; i < NV * 3; i++)
            {
                box[i % 3] = Math.Min(box[i % 3], vertici[i]);
                box[i % 3 + 3] = Math.Max(box[i % 3 + 3], vertici[i]);
            }
            double diag = MELNOTORMath.Vec3Distance(box, new double[] { box[3], box[4], box[5] });
            Array.Clear(numberOfBigTrinagles, 0, numberOfBigTrinagles.Length);
            for (int t = 0; t < NT * 3; t += 3)
            {
                double side = 0;
                for (int k = 0; k < 3; k++)
                {
                    int a = indicitriangolo[t + k] * 3, b = indicitriangolo[t + (k + 1) % 3] * 3;
                    double dx = vertici[a] - vertici[b], dy = vertici[a + 1] - vertici[b + 1], dz = vertici[a + 2] - vertici[b + 2];
                    side = Math.Max(side, Math.Sqrt(dx * dx + dy * dy + dz * dz));
                }
                for (int z = 0; z < numberOfBigTrinagles.Length; z++)
                    if (side > diag / (2 << z) && numberOfBigTrinagles[z] < ushort.MaxValue)
                        numberOfBigTrinagles[z]++;
            }
            zone_created = true;
        }

        public void Scale(double scale)
        {
            for (int i = 0; i < NV * 3; i++)
                vertici[i] = (float)(vertici[i] * scale);
            foreach (FacciaBly F in Faces)
                F.Scale(scale);
            zone_created = false;
        }

        public void Transform(double[] Mat)
        {
            for (int i = 0; i < NV * 3; i += 3)
            {
                double x = vertici[i], y = vertici[i + 1], z = vertici[i + 2];
                double nx = normali[i], ny = normali[i + 1], nz = normali[i + 2];
                for (int k = 0; k < 3; k++)
                {
                    vertici[i + k] = (float)(x * Mat[k] + y * Mat[4 + k] + z * Mat[8 + k] + Mat[12 + k]);
                    normali[i + k] = (float)(nx * Mat[k] + ny * Mat[4 + k] + nz * Mat[8 + k]);
                }
            }
            foreach (FacciaBly F in Faces)
                F.Transform(Mat);
        }

        /// <summary>
        /// Vertex normals as the area-weighted mean of the normals of the triangles around them
        /// (for meshes read without normals).
        /// </summary>
        public void CalcolaNormali()
        {
            if (normali == null || normali.Length < NV * 3)
                normali = new float[NV * 3];
            double[] n = new double[NV * 3];
            for (int t = 0; t < NT * 3; t += 3)
            {
                int a = indicitriangolo[t] * 3, b = indicitriangolo[t + 1] * 3, c = indicitriangolo[t + 2] * 3;
                double[] u = { vertici[b] - vertici[a], vertici[b + 1] - vertici[a + 1], vertici[b + 2] - vertici[a + 2] };
                double[] v = { vertici[c] - vertici[a], vertici[c + 1] - vertici[a + 1], vertici[c + 2] - vertici[a + 2] };
                double[] f = MELNOTORMath.Vec3Cross(u, v);
                for (int k = 0; k < 3; k++)
                {
                    n[a + k] += f[k];
                    n[b + k] += f[k];
                    n[c + k] += f[k];
                }
            }
            double[] p = new double[3];
            for (int i = 0; i < NV * 3; i += 3)
            {
                Array.Copy(n, i, p, 0, 3);
                MELNOTORMath.Vec3Unitize(p);
                for (int k = 0; k < 3; k++)
                    normali[i + k] = (float)p[k];
            }
        }

        public void Dispose()
        {
            DeleteBuffers();
            Faces.Clear();
            render_each.Clear();
            render_each2.Clear();
            vertici = normali = null;
            indicitriangolo = null;
            Materiale = null;
            MBly = null;
        }
    }
}
