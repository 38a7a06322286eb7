using System;
using System.Collections.Generic;

namespace MileLin
{
    /// <summary>
    /// A part: its models (MB), the components it places (ChildrenBly), free 3D curves grouped by
    /// colour (Curve), drawing sheets (Tavole) and attribute strings. A part read with
    /// ParserBly.storeModelData keeps its models unparsed (isClosed) until Open.
    /// </summary>
    public class ParteBly
    {
        public string partName;
        public List<ModelloBly> MB = new List<ModelloBly>();
        public List<ComponenteBly> ChildrenBly = new List<ComponenteBly>();
        public List<CurveParteBly> Curve = new List<CurveParteBly>();
        public List<TavoleBly> Tavole;
        public List<string> stringhe;
        /// <summary>Render tree of the part when it is the display part.</summary>
        public ComponenteBlyR RootCompo;
        public bool excludeFromSave;
        /// <summary>Not shown in the viewer's tree, nor are its components.</summary>
        public bool excludeFromTree;
        public bool isClosed;
        public bool isOpened = true;
        /// <summary>The .bly file the part was read from.</summary>
        public string BlyPath;

        public ParteBly()
        {
        }

        public ParteBly(string partName_)
        {
            partName = partName_;
        }

        /// <summary>
        /// Adds the edge to the group of CL (the part's Curve when null) with the same colour and
        /// layer, or to a new group; a null colour adds it to the last group. With evaluate the
        /// edge polyline is built at once.
        /// </summary>
        public void AddPartCurve(List<CurveParteBly> CL, EdgeBly E, float[] color, bool evaluate, ushort layer)
        {
            if (CL == null)
            {
                if (Curve == null)
                    Curve = new List<CurveParteBly>();
                CL = Curve;
            }
            CurveParteBly group = null;
            if (color == null)
            {
                if (CL.Count > 0)
                    group = CL[CL.Count - 1];
                else
                    color = new float[] { 0, 0, 0 };
            }
            else
                group = CL.Find(g => g.layer == layer && SameColor(g.color, color));
            if (group == null)
            {
                group = new CurveParteBly(color);
                group.layer = layer;
                CL.Add(group);
            }
            if (evaluate && E.pl == null)
                E.Evaluate();
            group.Curve.Add(E);
        }

        public void AddCurve(List<CurveParteBly> CL, EdgeBly E, float[] color, bool evaluate)
        {
            AddPartCurve(CL, E, color, evaluate, 1);
        }

        /// <summary>
        /// Adds numLinee 2D sheet lines (x1,y1,x2,y2 each) to the group of CL with that colour; the
        /// flag is that of AddPartCurve, and lines need no evaluation.
        /// </summary>
        public void AddCurve(List<LineeTavolaBly> CL, int numLinee, float[] linee, float[] color, bool evaluate)
        {
            LineeTavolaBly group = color == null && CL.Count > 0 ? CL[CL.Count - 1] : CL.Find(g => SameColor(g.color, color));
            if (group == null)
            {
                group = new LineeTavolaBly(color ?? new float[] { 0, 0, 0 });
                CL.Add(group);
            }
            group.AddLines(numLinee, linee);
        }

        private static bool SameColor(float[] a, float[] b)
        {
            if (a == null || b == null)
                return a == b;
            for (int i = 0; i < 3; i++)
                if (a[i] != b[i])
                    return false;
            return true;
        }

        public void AddTable(string name, List<CurveParteBly> CL)
        {
            if (Tavole == null)
                Tavole = new List<TavoleBly>();
            Tavole.Add(new TavoleBly(name, CL));
        }

        public void AddTable(string name, List<LineeTavolaBly> CL)
        {
            if (Tavole == null)
                Tavole = new List<TavoleBly>();
            Tavole.Add(new TavoleBly(name, CL));
        }

        /// <summary>
        /// Grows box (min xyz, max xyz) by the visible curves of CP, moved by mat when not null.
        /// </summary>
        public void CalcolaIngombroCurve(List<CurveParteBly> CP, double[] mat, double[] box)
        {
            if (CP == null)
                return;
            double[] p = new double[3];
            foreach (CurveParteBly C in CP)
            {
                if (!C.isVisible)
                    continue;
                foreach (EdgeBly E in C.Curve)
                {
                    if (E.pl == null)
                        E.Evaluate();
                    for (int i = 0; i < E.pl.num_p; i++)
                    {
                        E.pl.GetPoint(i, p);
                        if (mat != null)
                            MELNOTORMath.TransformPoint(p, mat, p);
                        for (int k = 0; k < 3; k++)
                        {
                            box[k] = Math.Min(box[k], p[k]);
                            box[k + 3] = Math.Max(box[k + 3], p[k]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Grows box by the 2D sheet lines of CL (at z = 0).
        /// </summary>
        public void CalcolaIngombroCurve(List<LineeTavolaBly> CL, double[] box)
        {
            if (CL == null)
                return;
            foreach (LineeTavolaBly L in CL)
                for (int i = 0; i < L.numcurve * 4; i += 2)
                {
                    box[0] = Math.Min(box[0], L.Curve[i]);
                    box[1] = Math.Min(box[1], L.Curve[i + 1]);
                    box[2] = Math.Min(box[2], 0);
                    box[3] = Math.Max(box[3], L.Curve[i]);
                    box[4] = Math.Max(box[4], L.Curve[i + 1]);
                    box[5] = Math.Max(box[5], 0);
                }
        }

        /// <summary>
        /// Scales the models, the free curves and the placements of the components (unit change).
        /// </summary>
        public void Scale(double scale)
        {
            foreach (ModelloBly M in MB)
                M.Scale(scale);
            if (Curve != null)
                foreach (CurveParteBly C in Curve)
                    foreach (EdgeBly E in C.Curve)
                        E.Scale(scale);
            foreach (ComponenteBly C in ChildrenBly)
                for (int i = 12; i < 15; i++)
                    C.Mat[i] *= scale;
        }

        /// <summary>
        /// Marks the part opened, so its components are drawn. With open the models kept unparsed
        /// are read now, and the parts below are opened too.
        /// </summary>
        public void Open(bool open)
        {
            isOpened = true;
            if (!open)
                return;
            if (isClosed)
            {
                float[] v = new float[196605];
                float[] c = new float[196605];
                ushort[] cf = new ushort[196605];
                foreach (ModelloBly M in MB)
                    if (M.ModelData != null)
                    {
                        byte[] data = M.ModelData;
                        int indexer = 0;
                        M.ModelData = null;
                        M.ReadDataM_V3(data, ref indexer, v, c, cf, false);
                        M.LeggiEdge();
                    }
                isClosed = false;
            }
            foreach (ComponenteBly C in ChildrenBly)
                C.Part.Open(true);
        }

        /// <summary>
        /// True when P is one of the components of this part, at any depth with deep: this part is
        /// then a parent of P.
        /// </summary>
        public bool isChildOf(ParteBly P, bool deep)
        {
            foreach (ComponenteBly C in ChildrenBly)
                if (C.Part == P || deep && C.Part != null && C.Part != this && C.Part.isChildOf(P, true))
                    return true;
            return false;
        }

        public void Dispose()
        {
            if (MB != null)
                foreach (ModelloBly M in MB)
                    M.Dispose();
            MB?.Clear();
            ChildrenBly?.Clear();
            Curve?.Clear();
            Tavole = null;
            stringhe = null;
            RootCompo = null;
        }
    }
}
