/*
 * Draws and measures groups of curve edges, and collects flat arrays of 2D line data.
 * CurveParteBlyR pairs a shared CurveParteBly with a component and draws it under that component's
 * matrix. CurveParteBly holds a color and a list of EdgeBly edges, evaluates their polylines on
 * demand and caches a bounding box until Transform clears it. LineeTavolaBly appends batches of
 * lines into one growing float array.
 */
namespace MileLin
{
    using System;
    using OpenTK;
    using OpenTK.Graphics.OpenGL;

    /// <summary>
    /// Draws a shared curve part under one component's placement; the part is drawn only when both
    /// this wrapper and the component are visible.
    /// </summary>
    public class CurveParteBlyR
    {
        internal ComponenteBlyR RootCompo;
        internal ComponenteBlyR CR;
        internal CurveParteBly CP;
        public bool isVisible;

        internal CurveParteBlyR(ComponenteBlyR RootCompo_, ComponenteBlyR CR_, CurveParteBly CP_)
        {
            RootCompo = RootCompo_;
            CR = CR_;
            CP = CP_;
            isVisible = true;
        }

        public void RenderEdgeR(bool createList)
        {
            if (isVisible && CR.isVisible)
            {
                CP.RenderEdge(CR.Mat, createList);
            }
        }
    }

    public class CurveParteBly
    {
        public float[] color;
        public System.Collections.Generic.List<EdgeBly> Curve = new System.Collections.Generic.List<EdgeBly>();
        public ushort layer = 1;
        private double[] Box_;
        public bool isVisible;

        public CurveParteBly(float[] color_)
        {
            color = (float[])color_.Clone();
            isVisible = true;
        }

        /// <summary>
        /// Only edges that have a curve but no polyline yet are evaluated; edges with a polyline
        /// keep it, and edges with no curve are skipped.
        /// </summary>
        public void Evaluate()
        {
            foreach (EdgeBly eBly in Curve)
            {
                if ((eBly.pl == null) && (eBly.CBly != null))
                {
                    eBly.Evaluate();
                }
            }
        }

        /// <summary>
        /// Cached six-value box. The first three slots start at MaxValue and the last three at
        /// MinValue, so any real point replaces them. The box is filled by the shared ParteBly
        /// routine, called with a one-element list holding this part.
        /// </summary>
        public double[] Box
        {
            get
            {
                if (Box_ != null)
                {
                    return Box_;
                }

                // Evaluate runs first so that every edge with a curve has a polyline before the
                // extent is computed.
                Evaluate();
                System.Collections.Generic.List<CurveParteBly> CP = new System.Collections.Generic.List<CurveParteBly>();
                CP.Add(this);
                Box_ = new double[] { double.MaxValue, double.MaxValue, double.MaxValue, double.MinValue, double.MinValue, double.MinValue };
                new ParteBly().CalcolaIngombroCurve(CP, null, Box_);
                return Box_;
            }
        }

        public void Transform(double[] mat)
        {
            foreach (EdgeBly eBly in Curve)
            {
                eBly.Transform(mat);
            }

            // Clearing the cache makes the next Box read recompute the extent from the moved
            // edges.
            Box_ = null;
        }

        public void RenderEdge(double[] mat, bool createList)
        {
            // Push and pop keep the caller's modelview matrix unchanged after this part is drawn
            // with its own matrix.
            GL.PushMatrix();
            GL.MultMatrix(mat);
            GL.Color3(color[0], color[1], color[2]);
            foreach (EdgeBly eBly in Curve)
            {
                eBly.RenderEdge();
            }

            GL.PopMatrix();
        }

        /// <summary>
        /// Draws in the current matrix. It reads pl.num_p directly, so every edge must already have
        /// a polyline (for example, from Evaluate); edges with zero points are skipped.
        /// </summary>
        public void RenderEdge(bool createList)
        {
            GL.Color3(color[0], color[1], color[2]);
            foreach (EdgeBly eBly in Curve)
            {
                if (eBly.pl.num_p != 0)
                {
                    eBly.RenderEdge();
                }
            }
        }
    }

    public class LineeTavolaBly
    {
        internal float[] color;
        internal int numcurve;
        internal float[] Curve;

        internal LineeTavolaBly(float[] color_)
        {
            color = (float[])color_.Clone();
        }

        /// <summary>
        /// Appends numLinee2d lines at 4 floats each, and vertici must hold at least that many
        /// floats. For example, 3 stored lines (12 floats) plus 2 new ones resize Curve to 20, copy
        /// into slots 12 to 19, and set numcurve to 5.
        /// </summary>
        internal void AddLines(int numLinee2d, float[] vertici)
        {
            int start = 0;
            if (Curve == null)
            {
                Curve = new float[numLinee2d * 4];
            }
            else
            {
                start = Curve.Length;
                Array.Resize(ref Curve, start + (numLinee2d * 4));
            }

            Array.Copy(vertici, 0, Curve, start, numLinee2d * 4);
            numcurve += numLinee2d;
        }
    }
}
