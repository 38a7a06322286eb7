using System.Windows.Forms;
using OpenTK;
using Utility;
using Globals;
using Snaps;
using CAMTool;
using OpenTK.Graphics.OpenGL;
using bgs;
using BlySnapLibrary;
using BlyNodeGraph;
using BlyArtworkCurve;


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
