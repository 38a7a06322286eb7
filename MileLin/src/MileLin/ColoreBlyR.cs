using System;
using OpenTK.Graphics.OpenGL;

namespace MileLin
{
    /// <summary>
    /// A triangle mesh of one colour: NV vertices (x,y,z in vertici, normals in normali) and NT
    /// triangles (three ushort indices each in indicitriangolo). The arrays may be longer than
    /// used. buffer holds the OpenGL buffers of vertices, normals and indices once created.
    /// </summary>
    public class ColoreBlyR
    {
        public float r__, g__, b__, a__;
        public float[] vertici = new float[0];
        public float[] normali = new float[0];
        public ushort[] indicitriangolo = new ushort[0];
        public int NV, NT;
        public int[] buffer;

        public ColoreBlyR(float r, float g, float b, float a)
        {
            r__ = r;
            g__ = g;
            b__ = b;
            a__ = a;
        }

        public bool BufferCreated
        {
            get { return buffer != null; }
        }

        /// <summary>
        /// Uploads the used part of the arrays to new buffers (needs a current GL context).
        /// </summary>
        public void CreateBufferR()
        {
            buffer = new int[3];
            GL.GenBuffers(3, buffer);
            GL.BindBuffer(BufferTarget.ArrayBuffer, buffer[0]);
            GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(NV * 3 * sizeof(float)), vertici, BufferUsageHint.StaticDraw);
            GL.BindBuffer(BufferTarget.ArrayBuffer, buffer[1]);
            GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(NV * 3 * sizeof(float)), normali, BufferUsageHint.StaticDraw);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, buffer[2]);
            GL.BufferData(BufferTarget.ElementArrayBuffer, (IntPtr)(NT * 3 * sizeof(ushort)), indicitriangolo, BufferUsageHint.StaticDraw);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
        }

        public void DeleteBuffers()
        {
            if (buffer == null)
                return;
            GL.DeleteBuffers(3, buffer);
            buffer = null;
        }

        /// <summary>
        /// Cuts the arrays to the used length; true when something was cut.
        /// </summary>
        public bool ResizeArrays()
        {
            bool cut = false;
            if (vertici.Length != NV * 3)
            {
                Array.Resize(ref vertici, NV * 3);
                cut = true;
            }
            if (normali != null && normali.Length != NV * 3)
            {
                Array.Resize(ref normali, NV * 3);
                cut = true;
            }
            if (indicitriangolo.Length != NT * 3)
            {
                Array.Resize(ref indicitriangolo, NT * 3);
                cut = true;
            }
            return cut;
        }
    }
}
