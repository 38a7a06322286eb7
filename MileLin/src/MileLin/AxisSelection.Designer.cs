using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics.OpenGL;


namespace MileLin
{
    public partial class AxisSelection : BlySmallBase
    {

        public delegate void delegatePointfunc(AxisSelection P);
        public delegatePointfunc AfterSelection;
        public delegatePointfunc AfterRenderFunc;
        public double[] tmpPoint;
        public bool normalOnFace = false;
    }
}
