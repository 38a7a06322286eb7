/*
 * Pairs a line segment between two float points, converted to double for the base class, with two
 * parameter values, t1 and t2.
 */
using System.Windows.Forms;

using Triangulator;

using OpenTK;
using OpenTK.Graphics.OpenGL;


namespace MileLin
{
    public class CurveSegment : LineCurve
    {
        public float t1;
        public float t2;
        public CurveSegment(float t1_, float[] p1, float t2_, float[] p2):base(MELNOTORMath.FloatTodouble(p1),MELNOTORMath.FloatTodouble(p2))
        {
            t1 = t1_;
            t2 = t2_;
        }
    }
}
