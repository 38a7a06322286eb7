// Stand-in for the Siemens NX host API: the boundary representation of the stand-in's bodies (faces, loops, edges,
// vertices and their geometry), which NX gives through libufun's UF_BREP calls, and the host side of the native
// libufun stand-in (libufun/ufun.c): the session hands it the functions below when it starts. A body's B-rep is
// built from its part file faces (see Session.cs) the first time it is asked for: a polygon face is planar and
// bounded by lines, a disc by a circle, a cylinder side by its two circles; faces that meet at the same line or
// circle share that edge. Geometry is in the coordinates of the part that holds the body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace NXOpen
{
    internal class Face : DisplayableObject
    {
        internal string kind;       // polygon (corners), disc (centre, normal, radius), cylinder (base centre, axis, radius, height)
        internal double[] v;
        internal readonly List<List<Tuple<Edge, bool>>> loops = new List<List<Tuple<Edge, bool>>>();   // edges, forward

        internal double[] P(int i) => v.Skip(3 * i).Take(3).ToArray();
        internal double[] Normal => kind == "polygon" ? V.Unit(V.Newell(Corners)) : V.Unit(P(1));
        internal double[][] Corners => Enumerable.Range(0, v.Length / 3).Select(P).ToArray();

        // The polygons that stand for the face where the stand-in needs facets (boxes, facet models).
        internal static IEnumerable<double[][]> Facets(string kind, double[] v, int n = 24)
        {
            Func<int, double[]> P = i => v.Skip(3 * i).Take(3).ToArray();
            if (kind == "polygon")
                return new[] { Enumerable.Range(0, v.Length / 3).Select(P).ToArray() };
            double[] c = P(0), a = V.Unit(P(1)), x = V.Perp(a), y = V.Cross(a, x);
            Func<int, double, double[]> at = (i, h) => V.Add(V.Add(c, V.Scale(a, h)), V.Add(V.Scale(x, v[6] * Math.Cos(2 * Math.PI * i / n)), V.Scale(y, v[6] * Math.Sin(2 * Math.PI * i / n))));
            if (kind == "disc")
                return new[] { Enumerable.Range(0, n).Select(i => at(i, 0)).ToArray() };
            return Enumerable.Range(0, n).Select(i => new[] { at(i, 0), at(i + 1, 0), at(i + 1, v[7]), at(i, v[7]) });
        }

        // Distance of p from the face; closest gets the nearest point of the face.
        internal double Distance(double[] p, double[] closest)
        {
            double[] q;
            if (kind == "cylinder")
            {
                double[] a = V.Unit(P(1)), d = V.Sub(p, P(0));
                double t = Math.Max(0, Math.Min(v[7], V.Dot(d, a)));
                double[] radial = V.Sub(d, V.Scale(a, V.Dot(d, a)));
                double rho = Math.Sqrt(V.Dot(radial, radial));
                q = V.Add(V.Add(P(0), V.Scale(a, t)), rho > 0 ? V.Scale(radial, v[6] / rho) : V.Scale(V.Perp(a), v[6]));
            }
            else
            {
                double[] n = Normal, onPlane = V.Sub(p, V.Scale(n, V.Dot(V.Sub(p, P(0)), n)));
                if (kind == "disc")
                {
                    double[] r = V.Sub(onPlane, P(0));
                    double rho = Math.Sqrt(V.Dot(r, r));
                    q = rho <= v[6] ? onPlane : V.Add(P(0), V.Scale(r, v[6] / rho));
                }
                else
                    q = Inside(onPlane, n) ? onPlane : Enumerable.Range(0, Corners.Length).Select(i => V.OnSegment(p, Corners[i], Corners[(i + 1) % Corners.Length]))
                        .OrderBy(s => V.Dist(p, s)).First();
            }
            Array.Copy(q, closest, 3);
            return V.Dist(p, q);
        }

        // Whether a point of the polygon's plane lies inside it (crossings of a ray in the plane).
        bool Inside(double[] p, double[] n)
        {
            double[] x = V.Perp(n), y = V.Cross(n, x);
            var c = Corners.Select(k => new[] { V.Dot(V.Sub(k, p), x), V.Dot(V.Sub(k, p), y) }).ToArray();
            bool inside = false;
            for (int i = 0, j = c.Length - 1; i < c.Length; j = i++)
                if ((c[i][1] > 0) != (c[j][1] > 0) && c[j][0] + (0 - c[j][1]) * (c[i][0] - c[j][0]) / (c[i][1] - c[j][1]) > 0)
                    inside = !inside;
            return inside;
        }
    }

    internal class Edge : NXObject
    {
        internal string kind;       // line (start, end), circle (centre, axis, radius)
        internal double[] v;
        internal Vertex[] vertices = new Vertex[0];
        internal SmartMatrix matrix;    // a circle's plane: X, Y, Z (the axis) axes
        internal double[] P0 => v.Take(3).ToArray();
        internal double[] P1 => v.Skip(3).Take(3).ToArray();
    }

    internal class Vertex : NXObject
    {
        internal double[] p;
    }

    // B-rep type codes of UF_BREP (topology) and its geometry kinds, as LibufunWrapper.Brep names them.
    internal static class Topo
    {
        internal const int Solid = 1, Sheet = 2, Shell = 4, Face = 5, Loop = 6, Fin = 7, Edge = 8, Vertex = 9;
        internal const int Point = 1, Line = 101, Arc = 103, Cylinder = 201, Plane = 209;
        internal const int Forward = 1, Reverse = -1;
    }

    internal static class Libufun
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int TopologyFn(uint tag, IntPtr items, int capacity);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate int GeometryFn(uint tag, out int type, out int sense, IntPtr values, int capacity);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)] delegate uint DisplayPartFn();

        // Kept here so that the collector leaves them while the native side holds them.
        static readonly TopologyFn topology = Topology;
        static readonly GeometryFn geometry = Geometry;
        static readonly DisplayPartFn displayPart = () => (uint)(Session.GetSession().Parts.Display?.Tag ?? Tag.Null);

        [DllImport("libufun.dll")]
        static extern void ufstub_set_host(TopologyFn t, GeometryFn g, DisplayPartFn d);

        // Without the native library (not built on this system) the stand-in runs, and only the UF_BREP calls fail.
        internal static void Register()
        {
            try { ufstub_set_host(topology, geometry, displayPart); }
            catch (DllNotFoundException) { }
        }

        static int Topology(uint tag, IntPtr items, int capacity)
        {
            var nodes = new List<int>();
            var o = NXOpen.Utilities.NXObjectManager.Get((Tag)tag);
            if (o is Body b)
            {
                var faces = ((Body)b.proto ?? b).Brep();
                nodes.AddRange(new[] { b.sheet ? Topo.Sheet : Topo.Solid, (int)tag, 0, 1, Topo.Shell, 0, 0, faces.Count });
                foreach (var f in faces)
                    Add(nodes, f, Topo.Forward);
            }
            else if (o is Face || o is Edge || o is Vertex)
                Add(nodes, (NXObject)o, 0);
            if (nodes.Count <= capacity)
                Marshal.Copy(nodes.ToArray(), 0, items, nodes.Count);
            return nodes.Count;
        }

        static void Add(List<int> nodes, NXObject o, int orientation)
        {
            if (o is Face f)
            {
                nodes.AddRange(new[] { Topo.Face, (int)f.Tag, orientation, f.loops.Count });
                foreach (var loop in f.loops)
                {
                    nodes.AddRange(new[] { Topo.Loop, 0, 0, loop.Count });
                    foreach (var fin in loop)
                    {
                        nodes.AddRange(new[] { Topo.Fin, 0, Topo.Forward, 1 });
                        Add(nodes, fin.Item1, fin.Item2 ? Topo.Forward : Topo.Reverse);
                    }
                }
            }
            else if (o is Edge e)
            {
                nodes.AddRange(new[] { Topo.Edge, (int)e.Tag, orientation, e.vertices.Length });
                foreach (var x in e.vertices)
                    Add(nodes, x, 0);
            }
            else
                nodes.AddRange(new[] { Topo.Vertex, (int)o.Tag, orientation, 0 });
        }

        static int Geometry(uint tag, out int type, out int sense, IntPtr values, int capacity)
        {
            var o = NXOpen.Utilities.NXObjectManager.Get((Tag)tag);
            double[] g;
            sense = Topo.Forward;
            if (o is Face f)
            {
                double[] n = f.Normal, u0 = V.Perp(n);
                type = f.kind == "cylinder" ? Topo.Cylinder : Topo.Plane;
                g = f.kind == "cylinder" ? f.P(0).Concat(n).Concat(u0).Concat(new[] { f.v[6] }).ToArray() : f.P(0).Concat(n).Concat(u0).ToArray();
            }
            else if (o is Edge e && e.kind == "line")
            {
                type = Topo.Line;
                g = e.v;
            }
            else if (o is Edge c)
            {
                // the centre in the coordinates of the circle's matrix
                double[] m = c.matrix.values, centre = c.v.Take(3).ToArray();
                type = Topo.Arc;
                g = new double[] { (uint)c.matrix.Tag, 0, 2 * Math.PI }.Concat(Enumerable.Range(0, 3).Select(i => V.Dot(m.Skip(3 * i).Take(3).ToArray(), centre))).Concat(new[] { c.v[6] }).ToArray();
            }
            else if (o is Vertex x)
            {
                type = Topo.Point;
                g = x.p;
            }
            else
            {
                type = 0;
                return -1;
            }
            Marshal.Copy(g, 0, values, Math.Min(g.Length, capacity));
            return g.Length;
        }
    }

    public partial class Body
    {
        internal readonly List<Tuple<string, double[]>> faceData = new List<Tuple<string, double[]>>();
        List<Face> brep;

        // The faces with their loops; edges and vertices are shared where faces meet.
        internal List<Face> Brep()
        {
            if (brep != null)
                return brep;
            brep = new List<Face>();
            var edges = new List<Edge>();
            var vertices = new List<Vertex>();
            Func<double[], Vertex> vertex = p => vertices.FirstOrDefault(x => V.Dist(x.p, p) < 1e-9) ?? Keep(vertices, new Vertex { p = p });
            Func<double[], double[], Tuple<Edge, bool>> line = (a, b) =>
            {
                var e = edges.FirstOrDefault(x => x.kind == "line" && (V.Dist(x.P0, a) < 1e-9 && V.Dist(x.P1, b) < 1e-9 || V.Dist(x.P0, b) < 1e-9 && V.Dist(x.P1, a) < 1e-9));
                if (e == null)
                    e = Keep(edges, new Edge { kind = "line", v = a.Concat(b).ToArray(), vertices = new[] { vertex(a), vertex(b) } });
                return Tuple.Create(e, V.Dist(e.P0, a) < 1e-9);
            };
            // A circle runs counterclockwise about its axis; forward when the loop runs that way about n.
            Func<double[], double[], double, Tuple<Edge, bool>> circle = (c, n, r) =>
            {
                var e = edges.FirstOrDefault(x => x.kind == "circle" && V.Dist(x.P0, c) < 1e-9 && Math.Abs(x.v[6] - r) < 1e-9 && Math.Abs(Math.Abs(V.Dot(x.P1, n)) - 1) < 1e-9);
                if (e == null)
                {
                    double[] x = V.Perp(n);
                    e = Keep(edges, new Edge { kind = "circle", v = c.Concat(n).Concat(new[] { r }).ToArray(), matrix = new SmartMatrix { values = x.Concat(V.Cross(n, x)).Concat(n).ToArray() } });
                }
                return Tuple.Create(e, V.Dot(e.P1, n) > 0);
            };
            foreach (var d in faceData)
            {
                var f = new Face { kind = d.Item1, v = d.Item2, layer = layer, color = color, part = part };
                double[] n = f.Normal;
                if (f.kind == "polygon")
                    f.loops.Add(f.Corners.Select((p, i) => line(p, f.Corners[(i + 1) % f.Corners.Length])).ToList());
                else if (f.kind == "disc")
                    f.loops.Add(new List<Tuple<Edge, bool>> { circle(f.P(0), n, f.v[6]) });
                else
                {
                    // the side is on the left of the bottom circle run about the axis, and of the top one run against it
                    f.loops.Add(new List<Tuple<Edge, bool>> { circle(f.P(0), n, f.v[6]) });
                    var top = circle(V.Add(f.P(0), V.Scale(n, f.v[7])), n, f.v[6]);
                    f.loops.Add(new List<Tuple<Edge, bool>> { Tuple.Create(top.Item1, !top.Item2) });
                }
                brep.Add(f);
            }
            return brep;
        }

        static T Keep<T>(List<T> list, T item) { list.Add(item); return item; }
    }

    internal static class V
    {
        internal static double[] Add(double[] a, double[] b) => a.Select((x, i) => x + b[i]).ToArray();
        internal static double[] Sub(double[] a, double[] b) => a.Select((x, i) => x - b[i]).ToArray();
        internal static double[] Scale(double[] a, double s) => a.Select(x => x * s).ToArray();
        internal static double Dot(double[] a, double[] b) => a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
        internal static double[] Cross(double[] a, double[] b) => new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
        internal static double Dist(double[] a, double[] b) => Math.Sqrt(Dot(Sub(a, b), Sub(a, b)));
        internal static double[] Unit(double[] a) => Scale(a, 1 / Math.Sqrt(Dot(a, a)));
        // A unit vector perpendicular to a (unit): the world axis least along a, made square to it.
        internal static double[] Perp(double[] a)
        {
            int k = Enumerable.Range(0, 3).OrderBy(i => Math.Abs(a[i])).First();
            double[] e = new double[3];
            e[k] = 1;
            return Unit(Sub(e, Scale(a, Dot(e, a))));
        }
        internal static double[] Newell(double[][] p) =>
            Enumerable.Range(0, p.Length).Select(i => Cross(p[i], p[(i + 1) % p.Length])).Aggregate(new double[3], Add);
        internal static double[] OnSegment(double[] p, double[] a, double[] b)
        {
            double[] ab = Sub(b, a);
            double t = Math.Max(0, Math.Min(1, Dot(Sub(p, a), ab) / Dot(ab, ab)));
            return Add(a, Scale(ab, t));
        }
    }
}
