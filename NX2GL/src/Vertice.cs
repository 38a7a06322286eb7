/*
 * Simple mesh types (vertex, line, triangle) plus a writer for VRML 2.0 text. Modello writes the
 * header, then each CMesh3d as a Shape with a material and an IndexedFaceSet, then the closing
 * brackets. Triangles hold references to Vertice objects. Face indices come from searching the
 * mesh's vertex list for those same references.
 */
using System;
using System.Collections.Generic;
using MELNOTOR;



namespace NX2GL
{
    public class Vertice
    {
        /// <summary>
        /// Coordinate array kept as the reference passed in. WriteFile reads elements 0 to 2 as x,
        /// y and z.
        /// </summary>
        public double[] P;
        public Vertice(double[] p)
        {
            P = p;
        }
    }

    public class Linea
    {
        public Vertice[] V;
        public Linea()
        {
        }
    }

    public class Triangolo
    {
        public int id;
        public Vertice[] V;
        public Linea[] L;
        public Triangolo()
        {
            // Room for three vertices; L is not allocated here.
            V = new Vertice[3];
        }
    }

    public class CMesh3d
    {
        /// <summary>
        /// Colour components. a is the opacity and is written as transparency |1 - a|, so a = 0.25
        /// gives 0.75.
        /// </summary>
        public double r, g, b, a;
        public List<Vertice> m_ArrayVertex = new List<Vertice>();
        public List<Triangolo> m_ArrayFace = new List<Triangolo>();
         
        /// <summary>
        /// Writes one Shape block with coordinates multiplied by scale. Returns 1 on success, or 0
        /// after logging the exception.
        /// </summary>
        public Int32 WriteFile(ref System.IO.StreamWriter file,double scale)
        {
            int Num_vertici = m_ArrayVertex.Count;
            int Num_triangoli=m_ArrayFace.Count;
            try{
            file.Write("# Face : " + Num_vertici + " vertices, " +
                       Num_triangoli + " triangles" +
                       "\r\n");
            file.Write("	children [" + "\r\n");
            file.Write("		Shape {" + "\r\n");
            file.Write("			appearance Appearance {" + "\r\n");
            file.Write("			    material Material {" + "\r\n");



            file.Write("					diffuseColor "+r+" "+g+" "+ b+ "\r\n");
            file.Write("					transparency " + System.Convert.ToString(Math.Abs(1.0 - a)) + "\r\n");





            file.Write("				}" + "\r\n");
            file.Write("			}" + "\r\n");
            file.Write("			geometry DEF Mesh-FACES IndexedFaceSet {" + "\r\n");
            file.Write("				ccw true" + "\r\n");
            file.Write("				solid true" + "\r\n");
            file.Write("				coord DEF Mesh-COORD Coordinate { point [" + "\r\n");
            for (int i = 0; i < Num_vertici; i++)
            {
                file.Write("					" + m_ArrayVertex[i].P[0] * scale + " " + m_ArrayVertex[i].P[1] * scale + " "
                        + m_ArrayVertex[i].P[2] * scale + "");
                // A comma goes after each point except the last, which closes the point list
                // instead.
                if (i != Num_vertici - 1) file.Write(",\r\n");
                else file.Write(" ]" + "\r\n");
            }//end for(i=0;i < Num_vertici;i++)
            file.Write("				}" + "\r\n");
            file.Write("				coordIndex [" + "\r\n");
            for (int i = 0; i < Num_triangoli; i++)
            {
                // IndexOf compares Vertice references, since the class does not override equality,
                // so a vertex missing from the list is written as -1. Each face ends with -1, the
                // VRML face terminator.
                file.Write("					" + m_ArrayVertex.IndexOf(m_ArrayFace[i].V[0]) + ", " +
                           m_ArrayVertex.IndexOf(m_ArrayFace[i].V[1]) + ", " +
                           m_ArrayVertex.IndexOf(m_ArrayFace[i].V[2]) + ", -1");

                if (i != Num_triangoli - 1) file.Write(",\r\n");
                else file.Write(" ]" + "\r\n");
            }
            file.Write("				}" + "\r\n");
            file.Write("			}" + "\r\n");
            file.Write("		]" + "\r\n");
            file.Write("	}" + "\r\n" + "\r\n");
            }
            catch (Exception ex)
            {
                Macro.g_f_f(ex.Message);
                Macro.g_f_f(ex.StackTrace);
                return 0;
            }


            return 1;
        }
         
    }

    public class Modello
    {
        public List<CMesh3d> m_ArrayObject3d = new List<CMesh3d>();

        /// <summary>
        /// Returns 0, with a message, when there are no meshes or the header fails. Otherwise it
        /// writes every mesh, ignoring each WriteFile result, then the closing text, and returns 1.
        /// </summary>
        public Int32 SaveFile(ref System.IO.StreamWriter SW,double scale)
        {
            int Num_object = m_ArrayObject3d.Count;
            if (Num_object == 0)
            {
                System.Windows.Forms.MessageBox.Show("This scene does not contain meshes");

                return 0;
            }
            if (WriteHeader(ref SW) == 0)
            {
                System.Windows.Forms.MessageBox.Show("Error during writing header");
                return 0;
            }
            for (int i = 0; i < Num_object; i++)
            {
                CMesh3d Mesh3d = m_ArrayObject3d[i];
                Mesh3d.WriteFile(ref SW,scale);
            }
            Write_End(ref SW);
            return 1;
        }

        private Int32 WriteHeader(ref System.IO.StreamWriter file)
        {
            try
            {
                file.Write("#VRML V2.0 utf8" + "\r\n" + "\r\n");
                file.Write("# Produced by DRARIRA GuideLine 1.0" + "\r\n" + "\r\n");
             
               
             
            }
            catch (Exception)
            {
                // The writer is closed on a header failure, so the caller must not write to it
                // afterwards.
                System.Windows.Forms.MessageBox.Show("Error during writing file header");
                file.Close();
                return 0;
            }
            return 1;
        }



        /// <summary>
        /// Writes the closing bracket and brace that end the scene text.
        /// </summary>
        private Int32 Write_End(ref System.IO.StreamWriter file)
        {
            file.Write("		]" + "\r\n");
            file.Write("	}" + "\r\n" + "\r\n");
            return 1;
        }
    }


    /// <summary>
    /// Used by NXProtoBody to pick which prototype body to return.
    /// </summary>
    public enum ToolType {Pezzo,ToolLast,ToolPre };
}
