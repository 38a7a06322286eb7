/*
 * Defines a serializable 3D object base and an RGBA colour type. CObject3d carries a uint name;
 * its type query always returns 5, and its build and draw methods only show a message box and
 * return 1. Color3d stores four doubles plus lists of the vertices and faces that use it. Its
 * equality and hash depend only on those four components, so colours can be matched and used as
 * dictionary keys.
 */
using System;
using System.Collections.Generic;
using OpenTK.Graphics;
using System.Windows.Forms;
using OpenTK.Graphics.OpenGL;

namespace JalvoVo
{
    [Serializable()]
    public class CObject3d
    {
        public uint name;

        public CObject3d() { }
        ~CObject3d() { }

        public int GetTypeof()
        {
            return 5;
        }

        public int glBuildList()
        {
            MessageBox.Show("BuildList : virtual function");
            return 1;
        }
 
        public int glDraw()
        {
            MessageBox.Show("BuildList : virtual function");
            return 1;
        }

    }

    public class Color3d
    {
        /// <summary>
        /// Always holds exactly four entries in r, g, b, a order; every comparison below indexes 0
        /// to 3.
        /// </summary>
        public double[] color = null;
         
        /// <summary>
        /// Both lists start empty and play no part in equality or hashing.
        /// </summary>
        public List<CVertex3d> Vertices = null;
        public List<CMesh3d> Faces = null;

        public bool isEqualtoColor(double r, double g, double b, double a)
        {
            // Uses exact double comparison, so 0.5 and 0.5000001 differ, and a NaN component never
            // matches.
            return ((color[0] == r) && (color[1] == g) && (color[2] == b) && (color[3] == a));
        }

        public Color3d(double r, double g, double b, double a)
        {
            color = new double[4];
            color[0] = r; color[1] = g; color[2] = b; color[3] = a;
            Vertices = new List<CVertex3d>();
            Faces = new List<CMesh3d>();
        }
        public static bool operator ==(Color3d a, Color3d b)
        {
            // This also makes two nulls equal; the object casts below keep the null checks from
            // calling this operator again.
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            return (((a.color[0] == b.color[0]) && (a.color[1] == b.color[1]) && (a.color[2] == b.color[2]) && (a.color[3] == b.color[3])));
        }

        public static bool operator !=(Color3d a, Color3d b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // A non-Color3d argument becomes null here and yields false.
            Color3d p = obj as Color3d;
            if ((object)p == null)
            {
                return false;
            }

            return (((color[0] == p.color[0]) && (color[1] == p.color[1]) && (color[2] == p.color[2]) && (color[3] == p.color[3])));
        }

        public bool Equals(Color3d p)
        {
            if ((object)p == null)
            {
                return false;
            }

            return (((color[0] == p.color[0]) && (color[1] == p.color[1]) && (color[2] == p.color[2]) && (color[3] == p.color[3])));
        }

        public override int GetHashCode()
        {
            // The 17 and 31 multiply-add may overflow, and unchecked lets it wrap instead of
            // throwing.
            unchecked
            {
                int hash = 17;
                for (int i = 0; i < 4; i++)
                {
                    // Zero is normalised so that 0.0 and -0.0, which compare equal, hash alike.
                    double c = (color[i] == 0.0) ? 0.0 : color[i];
                    hash = hash * 31 + c.GetHashCode();
                }
                return hash;
            }
        }
    }
}
