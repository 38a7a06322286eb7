// Stand-in for the Siemens NX host API (NXOpen): the session's objects (parts, bodies, curves, views, sheets, layers)
// and the CGM plot/import builders. See Session.cs for what the stand-in is and its part file format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NXOpen.Assemblies;
using NXOpen.Drawings;
using NXOpen.Features;
using NXOpen.GeometricAnalysis;
using NXOpen.Layer;

namespace NXOpen
{
    public abstract class TaggedObject
    {
        internal Tag tag;
        protected TaggedObject() { tag = Session.GetSession().Register(this); }
        public Tag Tag => tag;
    }

    public class NXObject : TaggedObject
    {
        internal string name;
        internal BasePart part;     // the part holding a prototype object
        internal NXObject proto;    // for an occurrence: its prototype
        internal Component comp;    // for an occurrence: the component it occurs in
        internal Dictionary<string, string> attributes = new Dictionary<string, string>();

        public string Name => name;
        public virtual BasePart OwningPart => comp != null ? comp.OwningPart : part;
        public virtual NXObject Prototype => proto;
        public virtual bool IsOccurrence => comp != null;
        public Component OwningComponent => comp;

        public void SetAttribute(string title, string value) => attributes[title] = value;
        public string GetStringAttribute(string title) =>
            attributes.TryGetValue(title, out string v) ? v : throw new NXException(512008, "No attribute " + title);

        internal virtual int UfType => 0;
        internal virtual bool Alive => comp != null ? comp.Alive && proto.Alive : part != null && part.objects.Contains(this) && part.Alive;
        internal virtual void Delete() => (proto ?? this).part.Remove(proto ?? this);
    }

    public class DisplayableObject : NXObject
    {
        internal int layer = 1, color = 1, translucency;
        internal bool blanked;
        public void Blank() => blanked = true;
        public void Unblank() => blanked = false;
        public bool IsBlanked => blanked;

        // The occurrence of this prototype in component c: same data, own display state, attributes and tag.
        internal DisplayableObject OccurrenceIn(Component c)
        {
            var o = (DisplayableObject)MemberwiseClone();
            o.proto = this;
            o.comp = c;
            o.part = null;
            o.attributes = new Dictionary<string, string>();
            o.tag = Session.GetSession().Register(o);
            return o;
        }
    }

    public partial class Body : DisplayableObject
    {
        internal bool sheet;
        internal List<double[][]> faces = new List<double[][]>();
        internal override int UfType => UF.UFConstants.UF_solid_type;

        // Face corners in the coordinates of the owning part (for an occurrence: of the assembly it occurs in).
        internal IEnumerable<double[]> Points()
        {
            var xf = comp?.Abs ?? Xf.Identity;
            return faces.SelectMany(f => f).Select(xf.Apply);
        }
        internal Box Box => Box.Of(Points());
    }

    internal class Curve : DisplayableObject
    {
        internal readonly string kind;
        internal string view;
        internal readonly double[] v;
        SmartMatrix matrix;

        internal Curve(string kind, int layer, int color, string view, IEnumerable<double> values)
        {
            this.kind = kind;
            this.layer = layer;
            this.color = color;
            this.view = view;
            v = values.ToArray();
        }

        internal override int UfType =>
            kind == "line" ? UF.UFConstants.UF_line_type : kind == "arc" ? UF.UFConstants.UF_circle_type :
            kind == "ellipse" ? UF.UFConstants.UF_conic_type : UF.UFConstants.UF_spline_type;

        int A => kind == "arc" ? 0 : 1;     // an ellipse has one radius more than an arc
        internal double[] P(int i) => v.Skip(i).Take(3).ToArray();
        internal Xf Frame => Xf.From(P(0), P(6 + A), P(9 + A));
        internal double Radius => v[3];
        internal int Order => (int)v[0];
        internal int Poles => (int)v[1];
        internal double[] Knots => v.Skip(2).Take(Poles + Order).ToArray();
        internal double[,] PoleArray()
        {
            var p = new double[Poles, 4];
            for (int i = 0; i < Poles; i++)
                for (int j = 0; j < 4; j++)
                    p[i, j] = v[2 + Poles + Order + 4 * i + j];
            return p;
        }

        internal SmartMatrix Matrix
        {
            get
            {
                if (matrix == null)
                {
                    var f = Frame;
                    matrix = new SmartMatrix { values = f.X.Concat(f.Y).Concat(f.Z).ToArray() };
                }
                return matrix;
            }
        }

        internal double[] Limits() =>
            kind == "line" ? new double[] { 0, 1 } : kind == "spline" ? new[] { Knots[Order - 1], Knots[Poles] } : new[] { v[4 + A], v[5 + A] };

        internal double[] Evaluate(double t)
        {
            if (kind == "line")
                return P(0).Select((a, i) => a + t * (v[3 + i] - a)).ToArray();
            if (kind != "spline")
            {
                var f = Frame;
                return f.Apply(new[] { v[3] * Math.Cos(t), v[3 + A] * Math.Sin(t), 0 });
            }
            // de Boor on the weighted poles
            int k = Order, n = Poles, s = k - 1;
            double[] u = Knots;
            double[,] p = PoleArray();
            while (s < n - 1 && t >= u[s + 1])
                s++;
            var d = new double[k][];
            for (int j = 0; j < k; j++)
            {
                int i = s - k + 1 + j;
                d[j] = new[] { p[i, 0] * p[i, 3], p[i, 1] * p[i, 3], p[i, 2] * p[i, 3], p[i, 3] };
            }
            for (int r = 1; r < k; r++)
                for (int j = k - 1; j >= r; j--)
                {
                    int i = s - k + 1 + j;
                    double a = (t - u[i]) / (u[i + k - r] - u[i]);
                    d[j] = d[j].Select((x, m) => (1 - a) * d[j - 1][m] + a * x).ToArray();
                }
            return d[k - 1].Take(3).Select(x => x / d[k - 1][3]).ToArray();
        }
    }

    internal class SmartMatrix : NXObject { internal double[] values; }

    internal class RefSet : NXObject
    {
        internal List<string> members;
        internal override int UfType => UF.UFConstants.UF_reference_set_type;
    }

    // WAVE link context: geometry of occurrence "from" seen from occurrence "to" (null: the assembly itself).
    internal class XformContext : NXObject
    {
        internal Component from, to;
        internal Xf Map => (to?.Abs ?? Xf.Identity).Inverse().Then(from?.Abs ?? Xf.Identity);
    }

    public class SelectBody
    {
        public Body Value { get; set; }
    }

    public class BasePart : NXObject
    {
        public enum Units { Millimeters, Inches }
        public enum CloseModified { UseResponses }

        internal Units units;
        internal bool partial;
        internal readonly List<NXObject> objects = new List<NXObject>();
        internal Component root;

        internal BasePart(string path, Units units)
        {
            FullPath = path;
            name = PartCollection.Key(path);
            this.units = units;
            ComponentAssembly = new ComponentAssembly(this);
            Layers = new LayerManager();
            ModelingViews = new ViewCollection(new View { part = this, name = "Work" });
        }

        public string FullPath { get; }
        public ComponentAssembly ComponentAssembly { get; }
        public LayerManager Layers { get; }
        public ViewCollection ModelingViews { get; }
        public ViewCollection Views => ModelingViews;

        /// <summary>
        /// These two only clear partial flags in this stub, and nothing is read from disk; in
        /// NXOpen they load the full data of the part (and, for LoadFully, of its components) from
        /// file.
        /// </summary>
        public void LoadThisPartFully() => partial = false;
        public void LoadFully()
        {
            partial = false;
            foreach (var c in ComponentAssembly.RootComponent?.Below() ?? new Component[0])
                if (c.Part != null)
                    c.Part.partial = false;
        }

        internal override bool Alive => Session.GetSession().Parts.loaded.Contains(this);

        internal T Add<T>(T o, bool undoable = true) where T : NXObject
        {
            o.part = this;
            objects.Add(o);
            if (undoable)
                Session.GetSession().Journal(() => objects.Remove(o));
            return o;
        }

        internal void Remove(NXObject o)
        {
            int i = objects.IndexOf(o);
            if (i < 0)
                return;
            objects.RemoveAt(i);
            Session.GetSession().Journal(() => objects.Insert(i, o));
        }

        // The part's own objects, then every component of its assembly with the occurrences of its bodies and curves.
        internal IEnumerable<NXObject> AllObjects()
        {
            foreach (var o in objects)
                yield return o;
            foreach (var c in ComponentAssembly.RootComponent?.Below() ?? new Component[0])
            {
                yield return c;
                if (c.Part != null)
                    foreach (var o in c.Part.objects.Where(x => x is Body || x is Curve).ToList())
                        yield return c.Occ(o);
            }
        }

        // What the part's modeling view shows: unblanked bodies and model curves on shown layers, in shown components.
        internal IEnumerable<DisplayableObject> Shown() =>
            AllObjects().OfType<DisplayableObject>().Where(o => (o is Body || o is Curve c && c.view.Length == 0)
                && !o.blanked && Layers.Shows(o.layer) && (o.comp == null || o.comp.Shows(o.proto.name))).ToList();
    }

    public class Part : BasePart
    {
        internal Part(string path, Units units) : base(path, units)
        {
            DrawingSheets = new DrawingSheetCollection(this);
            Features = new FeatureCollection(this);
            Bodies = new BodyCollection(this);
            ImportManager = new ImportManager(this);
        }

        public DrawingSheetCollection DrawingSheets { get; }
        public FeatureCollection Features { get; }
        public BodyCollection Bodies { get; }
        public PlotManager PlotManager { get; } = new PlotManager();
        public ImportManager ImportManager { get; }
        public AnalysisManager AnalysisManager { get; } = new AnalysisManager();
    }

    public class TaggedObjectCollection<T> : IEnumerable<T> where T : NXObject
    {
        internal readonly BasePart part;
        internal TaggedObjectCollection(BasePart p) { part = p; }
        public T[] ToArray() => part.objects.OfType<T>().ToArray();
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)ToArray()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BodyCollection : TaggedObjectCollection<Body>
    {
        internal BodyCollection(BasePart p) : base(p) { }
    }

    public class View : NXObject
    {
        internal double[] lo, hi;   // extents of what the view shows, set by Fit
        public void Fit()
        {
            var points = OwningPart.Shown().OfType<Body>().SelectMany(b => b.Points()).ToList();
            if (points.Count == 0)
                return;
            var box = Box.Of(points);
            lo = box.Lo;
            hi = box.Hi;
        }
    }

    public class ViewCollection
    {
        internal ViewCollection(View work) { WorkView = work; }
        public View WorkView { get; }
    }

    public class AnalysisManager
    {
        public SimpleInterference CreateSimpleInterferenceObject() => new SimpleInterference();
    }

    public class PlotManager
    {
        public CGMBuilder CreateCgmBuilder() => new CGMBuilder();
    }

    public class PlotSourceBuilder
    {
        internal DrawingSheet[] sheets = new DrawingSheet[0];
        public void SetSheets(DrawingSheet[] s) => sheets = s;
    }

    // Plots each sheet to its file. The stand-in's "CGM" is plain text: the sheet and the curves drawn on it, in the
    // part file syntax (see Session.cs).
    public class CGMBuilder
    {
        public enum UnitsOption { English }
        public enum OutputTextOption { Polylines }
        public enum Vdc { Real }

        string[] files = new string[0];
        public UnitsOption Units { get; set; }
        public double XDimension { get; set; }
        public double YDimension { get; set; }
        public OutputTextOption OutputText { get; set; }
        public Vdc VdcCoordinates { get; set; }
        public bool RasterImages { get; set; }
        public bool ShadedGeometry { get; set; }
        public PlotSourceBuilder SourceBuilder { get; } = new PlotSourceBuilder();
        public void SetFilenames(string[] names) => files = names;

        /// <summary>
        /// Of the plot options, only the dimensions and units reach the output in this stub. The
        /// raster, shading, text and coordinate settings are stored but ignored, whereas NXOpen
        /// applies them when it writes the CGM.
        /// </summary>
        public void Commit()
        {
            var sheets = SourceBuilder.sheets;
            if (sheets.Length != files.Length)
                throw new NXException(1, "One file name per sheet is needed");
            for (int i = 0; i < sheets.Length; i++)
            {
                var names = sheets[i].views.Select(v => v.name).Concat(new[] { sheets[i].name }).ToList();
                var curves = sheets[i].part.objects.OfType<Curve>().Where(c => names.Contains(c.view) && !c.blanked);
                File.WriteAllLines(files[i], new[] { "# plot " + XDimension + " x " + YDimension + " " + Units, "sheet " + sheets[i].name }
                    .Concat(curves.Select(PartFile.Write)));
            }
        }

        /// <summary>
        /// Does nothing in this stub; in NXOpen, Destroy frees the builder, which must not be used
        /// afterwards.
        /// </summary>
        public void Destroy() { }
    }

    public class ImportManager
    {
        readonly Part part;
        internal ImportManager(Part p) { part = p; }
        public CGMImporter CreateCgmImporter() => new CGMImporter(part);
    }

    // Imports a plotted sheet into the part: a new sheet with the plot's curves, which depend on that sheet.
    public class CGMImporter
    {
        readonly Part part;
        internal CGMImporter(Part p) { part = p; }
        public string FileName { get; set; }

        public void Commit()
        {
            var plot = PartFile.Read(FileName);
            string sheet = plot.objects.OfType<DrawingSheet>().First().name;
            foreach (var o in plot.objects)
            {
                if (o is Curve c)
                    c.view = sheet;
                part.Add(o);
            }
        }

        /// <summary>
        /// Empty in this stub, unlike NXOpen, where Destroy frees the importer.
        /// </summary>
        public void Destroy() { }
    }
}

namespace NXOpen.Layer
{
    public enum State { Visible, Selectable, WorkLayer, Hidden }

    public struct StateInfo
    {
        public int Layer;
        public State State;
    }

    public class LayerManager
    {
        readonly Dictionary<int, State> states = new Dictionary<int, State>();
        internal int workLayer = 1;

        public void SetObjectsVisibilityOnLayer(View view, StateInfo[] infos, bool fitAll)
        {
            foreach (var i in infos)
            {
                states[i.Layer] = i.State;
                if (i.State == State.WorkLayer)
                    workLayer = i.Layer;
            }
            if (fitAll)
                view.Fit();
        }

        internal bool Shows(int layer) => !states.TryGetValue(layer, out State s) || s != State.Hidden;
    }
}

namespace NXOpen.Drawings
{
    public class DrawingSheet : DisplayableObject
    {
        internal readonly List<DraftingView> views = new List<DraftingView>();
        public DraftingView[] GetDraftingViews() => views.ToArray();
    }

    public class DraftingView : DisplayableObject
    {
        public NXOpen.Preferences.ViewStyle Style { get; } = new NXOpen.Preferences.ViewStyle();
    }

    public class DrawingSheetCollection : TaggedObjectCollection<DrawingSheet>
    {
        internal DrawingSheetCollection(BasePart p) : base(p) { }
    }
}

namespace NXOpen.Preferences
{
    public enum GeneralExtractedEdgesOption { None, Associative }

    public class ViewStyle
    {
        public ViewStyleGeneral General { get; } = new ViewStyleGeneral();
    }

    public class ViewStyleGeneral
    {
        public GeneralExtractedEdgesOption ExtractedEdges { get; internal set; }
    }

    public class SessionPreferences
    {
        public SessionModeling Modeling { get; } = new SessionModeling();
    }

    public class SessionModeling
    {
        public bool NotifyOnDelete { get; set; } = true;
    }
}

namespace NXOpen.Utilities
{
    public static class NXObjectManager
    {
        public static TaggedObject Get(Tag tag) => Session.GetSession().objects.TryGetValue(tag, out var o) ? o : null;
    }
}

namespace NXOpenUI
{
    // NXOpenUI is named in `using` only; this keeps the namespace in the assembly.
    internal static class NamespaceHolder { }
}
