/*
 * Names a set of curves, built from either a CurveParteBly or a LineeTavolaBly list; each
 * constructor copies the given list and leaves the other list null.
 */
using System.Collections.Generic;

namespace MileLin
{
    public class TavoleBly
    {
        public string Name;
        internal List<CurveParteBly> Curve;
        internal List<LineeTavolaBly> CurveTavola;
        internal TavoleBly(string Name_, List<CurveParteBly> CL_)
        {
            Name = Name_;
            Curve = new List<CurveParteBly>();
            Curve.AddRange(CL_);
        }
        internal TavoleBly(string Name_, List<LineeTavolaBly> CL_)
        {
            Name = Name_;
            CurveTavola = new List<LineeTavolaBly>();
            CurveTavola.AddRange(CL_);
        }
    }
}
