// Stand-in for the Siemens NX host API (NXOpen.UF, the tag-based "user function" calls, and the UFunWrapper
// attribute reader): each call works on the in-memory session of Session.cs.
using System;
using System.Linq;
using NXOpen.Assemblies;
using NXOpen.Features;

namespace NXOpen.UF
{
    /// <summary>
    /// Serves the tag-based UF calls from the in-memory session: most calls resolve their tag
    /// through Nx.Get, which throws NXException code 3 when the tag is missing or of another type,
    /// and then read or write fields of the parts, bodies, curves, components and instances that
    /// Session.cs loads. UFSession is one shared object that builds each call group once. Lookups
    /// across parts walk PartCollection.loaded, and occurrences are found by walking root
    /// components down. Sequences, explosions, routing stock and Teamcenter log-on report none or
    /// throw, where NX works on real data.
    /// </summary>
    public static class UFConstants
    {
        public const int UF_line_type = 3, UF_circle_type = 5, UF_conic_type = 6, UF_spline_type = 9;
        public const int UF_component_type = 63, UF_reference_set_type = 64, UF_solid_type = 70, UF_solid_body_subtype = 0;
        public const int UF_OBJ_ALIVE = 3, UF_OBJ_NOT_BLANKED = 0, UF_OBJ_BLANKED = 1;
        public const int UF_MODL_SOLID_BODY = 36, UF_MODL_SHEET_BODY = 37, UF_DISP_rgb_model = 0;
        internal const int UF_OBJ_DELETED = 0;
        public const int UF_FACET_NULL_FACET_ID = -1;
    }

    internal static class Nx
    {
        internal static Session S => Session.GetSession();
        internal static T Get<T>(Tag t) where T : TaggedObject =>
            NXOpen.Utilities.NXObjectManager.Get(t) as T ?? throw new NXException(3, "Tag " + (uint)t + " is no " + typeof(T).Name);
        internal static Component Occ(Tag t) => Get<Component>(t);
        internal static NXException None(string what) => new NXException(3, "The stand-in's parts hold no " + what);
    }

    public class UFSession
    {
        static UFSession one;
        public static UFSession GetUFSession() => one ?? (one = new UFSession());

        public UFAssem Assem { get; } = new UFAssem();
        public UFObj Obj { get; } = new UFObj();
        public UFPart Part { get; } = new UFPart();
        public UFCurve Curve { get; } = new UFCurve();
        public UFView View { get; } = new UFView();
        public UFWave Wave { get; } = new UFWave();
        public UFUgmgr Ugmgr { get; } = new UFUgmgr();
        public UFDraw Draw { get; } = new UFDraw();
        public UFModl Modl { get; } = new UFModl();
        public UFSo So { get; } = new UFSo();
        public UFCsys Csys { get; } = new UFCsys();
        public UFDisp Disp { get; } = new UFDisp();
        public UFRoute Route { get; } = new UFRoute();
        public UFUf UF { get; } = new UFUf();
        public UFUi Ui { get; } = new UFUi();
        public UFUndo Undo { get; } = new UFUndo();
        public UFVec3 Vec3 { get; } = new UFVec3();
        public UFFacet Facet { get; } = new UFFacet();
    }

    public class UFAssem
    {
        public enum ExplStatus { }

        public void AskComponentData(Tag occ, out string partName, out string refsetName, out string instanceName, double[] origin, double[] csysMatrix, double[,] transform)
        {
            var c = Nx.Occ(occ);
            partName = c.Part?.FullPath ?? c.inst.file;
            refsetName = c.ReferenceSet;
            instanceName = c.Name;
            var xf = c.Local;
            Array.Copy(xf.O, origin, 3);
            Array.Copy(xf.X.Concat(xf.Y).Concat(xf.Z).ToArray(), csysMatrix, 9);
            xf.ToTransform(transform);
        }

        public Tag AskInstOfPartOcc(Tag occ) => Nx.Occ(occ).inst?.Tag ?? Tag.Null;
        public void AskParentComponent(Tag occ, out Tag parent) => parent = Nx.Occ(occ).parent?.Tag ?? Tag.Null;
        public void AskPartOccChildren(Tag occ, out Tag[] children) => children = Nx.Occ(occ).Children().Select(c => c.Tag).ToArray();
        public Tag AskPartOccOfInst(Tag parentOcc, Tag inst) =>
            parentOcc == Tag.Null ? Tag.Null : Nx.Occ(parentOcc).Children().FirstOrDefault(c => c.inst.Tag == inst)?.Tag ?? Tag.Null;
        public void AskPartOccsOfInst(Tag inst, out Tag[] occs) =>
            occs = Nx.S.Parts.loaded.SelectMany(p => p.ComponentAssembly.RootComponent?.Below() ?? new Component[0]).Where(c => c.inst.Tag == inst).Select(c => c.Tag).ToArray();
        public Tag AskPartOccurrence(Tag obj) => Nx.Get<NXObject>(obj).OwningComponent?.Tag ?? Tag.Null;
        public Tag AskPrototypeOfOcc(Tag occ) => Nx.Get<NXObject>(occ).Prototype?.Tag ?? Tag.Null;
        public Tag AskRootPartOcc(Tag part) => Nx.Get<BasePart>(part).ComponentAssembly.RootComponent?.Tag ?? Tag.Null;
        public void AskSuppressState(Tag inst, out bool suppressed) => suppressed = Nx.Get<Instance>(inst).suppressed;
        public void AskTransformOfOcc(Tag occ, double[,] transform) => Nx.Occ(occ).Abs.ToTransform(transform);
        public bool IsOccurrence(Tag obj) => Nx.Get<NXObject>(obj).IsOccurrence;

        public void AskRefSets(Tag occ, out int count, out Tag[] refsets)
        {
            var c = Nx.Occ(occ);
            refsets = c.inst == null ? new Tag[0] : c.inst.part.objects.OfType<RefSet>().Where(r => r.members.Contains(c.inst.name)).Select(r => r.Tag).ToArray();
            count = refsets.Length;
        }

        public void RepositionInstance(Tag inst, double[] origin, double[] csys) =>
            Nx.Get<Instance>(inst).xf = Xf.From((double[])origin.Clone(), csys.Take(3).ToArray(), csys.Skip(3).Take(3).ToArray());

        // Sequences and explosions: the stand-in's parts hold none.
        public void AskSequencesInPart(Tag part, out int count, out Tag[] sequences)
        {
            Nx.Get<BasePart>(part);
            count = 0;
            sequences = new Tag[0];
        }
        public void AskViewExplosion(Tag view, out Tag explosion) { Nx.Get<View>(view); explosion = Tag.Null; }
        public void InitializeSequencing() { }
        public void ActivateSequence(Tag sequence) => throw Nx.None("sequences");
        public void AskSteps(Tag sequence, out int count, out Tag[] steps) => throw Nx.None("sequences");
        public void AskTimeOfSequence(Tag sequence, out double time) => throw Nx.None("sequences");
        public void IsPreassembled(Tag sequence, Tag occ, out bool preassembled) => throw Nx.None("sequences");
        public void MakeCurrentStep(Tag step) => throw Nx.None("sequence steps");
        public void AskTimeOfStep(Tag step, out double time) => throw Nx.None("sequence steps");
        public void AskStepType(Tag step, out int type) => throw Nx.None("sequence steps");
        public void AskPartOccurrenceOfStep(Tag step, out int count, out Tag[] occs) => throw Nx.None("sequence steps");
        public void AskExplodedObject(Tag explosion, Tag obj, out Tag exploded) => throw Nx.None("explosions");
    }

    public class UFObj
    {
        public struct DispProps { public int layer, color, blank_status; }

        public void AskDisplayProperties(Tag obj, out DispProps props)
        {
            var o = Nx.Get<DisplayableObject>(obj);
            props = new DispProps { layer = o.layer, color = o.color, blank_status = o.blanked ? UFConstants.UF_OBJ_BLANKED : UFConstants.UF_OBJ_NOT_BLANKED };
        }

        public void AskName(Tag obj, out string name) => name = Nx.Get<NXObject>(obj).name;
        public void SetName(Tag obj, string name) => Nx.Get<NXObject>(obj).name = name;
        public void AskOwningPart(Tag obj, out Tag part) => part = Nx.Get<NXObject>(obj).OwningPart?.Tag ?? Tag.Null;
        public int AskStatus(Tag obj) => (NXOpen.Utilities.NXObjectManager.Get(obj) as NXObject)?.Alive == true ? UFConstants.UF_OBJ_ALIVE : UFConstants.UF_OBJ_DELETED;
        public void AskTranslucency(Tag obj, out int translucency) => translucency = Nx.Get<DisplayableObject>(obj).translucency;
        public void SetTranslucency(Tag obj, int translucency) => Nx.Get<DisplayableObject>(obj).translucency = translucency;
        public void SetBlankStatus(Tag obj, int status) => Nx.Get<DisplayableObject>(obj).blanked = status == UFConstants.UF_OBJ_BLANKED;

        public void AskTypeAndSubtype(Tag obj, out int type, out int subtype)
        {
            type = Nx.Get<NXObject>(obj).UfType;
            // The subtype is fixed at 0 in this stub, while NX gives each object its own subtype,
            // for instance telling a face or an edge from a solid body under the same solid type.
            subtype = 0;
        }

        // Next live object of that type in the part (its own, then occurrences in its assembly); Null at the end.
        public void CycleObjsInPart(Tag part, int type, ref Tag obj)
        {
            var tags = Nx.Get<BasePart>(part).AllObjects().Where(o => o.UfType == type && o.Alive).Select(o => o.Tag).ToList();
            int i = tags.IndexOf(obj);
            obj = (obj == Tag.Null || i >= 0) && i + 1 < tags.Count ? tags[i + 1] : Tag.Null;
        }
    }

    public class UFPart
    {
        public Tag AskDisplayPart() => Nx.S.Parts.Display?.Tag ?? Tag.Null;
        public void AskPartName(Tag part, out string name) => name = Nx.Get<BasePart>(part).FullPath;
        public Tag AskPartTag(string name) => Nx.S.Parts.Find(name)?.Tag ?? Tag.Null;
        public void AskUnits(Tag part, out int units) => units = Nx.Get<BasePart>(part).units == BasePart.Units.Inches ? 2 : 1;
        public void Close(Tag part, int scope, int mode) => Nx.S.Parts.Close(Nx.Get<Part>(part));

        // 0 not loaded, 1 fully loaded, 2 partially loaded.
        public int IsLoaded(string name)
        {
            var p = Nx.S.Parts.Find(name);
            return p == null ? 0 : p.partial ? 2 : 1;
        }

        public void New(string name, int units, out Tag part) =>
            part = Nx.S.Parts.NewBaseDisplay(name, units == 2 ? BasePart.Units.Inches : BasePart.Units.Millimeters).Tag;
    }

    public class UFCurve
    {
        public struct Line { public double[] start_point, end_point; }
        public struct Arc { public Tag matrix_tag; public double[] arc_center; public double radius; }
        public struct Spline { public int num_poles, order, is_rational; public double[] knots; public double[,] poles; }

        static Curve Get(Tag t, string kind)
        {
            var c = (Curve)(Nx.Get<Curve>(t).proto ?? Nx.Get<Curve>(t));
            return kind == null || c.kind == kind ? c : throw new NXException(3, "Tag " + (uint)t + " is no " + kind);
        }

        public void AskLineData(Tag t, out Line line)
        {
            var c = Get(t, "line");
            line = new Line { start_point = c.P(0), end_point = c.P(3) };
        }

        // The arc's center is given in the coordinates of its matrix.
        public void AskArcData(Tag t, out Arc arc)
        {
            var c = Get(t, "arc");
            var f = c.Frame;
            double[] center = c.P(0);
            arc = new Arc { matrix_tag = c.Matrix.Tag, radius = c.Radius, arc_center = new[] { f.X, f.Y, f.Z }.Select(a => a.Zip(center, (x, y) => x * y).Sum()).ToArray() };
        }

        public void AskSplineData(Tag t, out Spline spline)
        {
            var c = Get(t, "spline");
            var poles = c.PoleArray();
            spline = new Spline { num_poles = c.Poles, order = c.Order, knots = c.Knots, poles = poles, is_rational = Enumerable.Range(0, c.Poles).Any(i => poles[i, 3] != 1) ? 1 : 0 };
        }

        public void AskParameterization(Tag t, double[] limits, out int periodic)
        {
            var c = Get(t, null);
            double[] l = c.Limits();
            Array.Copy(l, limits, 2);
            periodic = c.kind != "line" && c.kind != "spline" && l[1] - l[0] >= 2 * Math.PI - 1e-12 ? 1 : 0;
        }

        public void EvaluateCurve(Tag t, double param, int derivatives, double[] point) => Array.Copy(Get(t, null).Evaluate(param), point, 3);
    }

    public class UFView
    {
        public void AskViewDependentStatus(Tag obj, out int dependent, out string view)
        {
            view = (Nx.Get<DisplayableObject>(obj) as Curve)?.view ?? "";
            dependent = view.Length > 0 ? 1 : 0;
        }

        // Objects the view shows (Null: the displayed part's work view); the stand-in clips nothing.
        public void AskVisibleObjects(Tag view, out int count, out Tag[] visible, out int clippedCount, out Tag[] clipped)
        {
            var v = view != Tag.Null ? Nx.Get<View>(view) : Nx.S.Parts.Display?.ModelingViews.WorkView ?? throw new NXException(3, "No displayed part");
            visible = v.OwningPart.Shown().Select(o => o.Tag).ToArray();
            count = visible.Length;
            clipped = new Tag[0];
            clippedCount = 0;
        }

        public void AskWorkView(out Tag view) => view = Nx.S.Parts.Display?.ModelingViews.WorkView.Tag ?? Tag.Null;
    }

    public class UFWave
    {
        public void CreateLinkedBody(Tag body, Tag xform, Tag part, bool update, out Tag feature)
        {
            var source = Nx.Get<Body>(body);
            var context = xform == Tag.Null ? new XformContext() : Nx.Get<XformContext>(xform);
            var target = Nx.Get<Part>(part);
            var map = context.Map;
            var copy = new Body { sheet = source.sheet, layer = source.layer, color = source.color };
            copy.faces = ((Body)source.proto ?? source).faces.Select(f => f.Select(map.Apply).ToArray()).ToList();
            var f1 = target.Add(new LinkedBody { source = source, xform = context });
            f1.bodies.Add(target.Add(copy));
            feature = f1.Tag;
        }

        public void AskLinkSource(Tag feature, bool allowLoad, out Tag source) => source = Nx.Get<LinkedBody>(feature).source.Tag;
        public void AskLinkXform(Tag feature, out Tag xform) => xform = Nx.Get<LinkedBody>(feature).xform.Tag;
    }

    public class UFSo
    {
        public void CreateXformAssyCtxt(Tag part, Tag fromOcc, Tag toOcc, out Tag xform)
        {
            var x = new XformContext { from = fromOcc == Tag.Null ? null : Nx.Occ(fromOcc), to = toOcc == Tag.Null ? null : Nx.Occ(toOcc) };
            Nx.Get<BasePart>(part).Add(x, false);
            xform = x.Tag;
        }

        public void AskAssyCtxtPartOcc(Tag xform, Tag toOcc, out Tag occ) => occ = Nx.Get<XformContext>(xform).from?.Tag ?? Tag.Null;
    }

    // Teamcenter names: "@DB/name/revision[/type/dataset]". The stand-in has no Teamcenter to log on to.
    public class UFUgmgr
    {
        public void EncodePartFilename(string name, string revision, string type, string dataset, out string encoded) =>
            encoded = "@DB/" + name + "/" + revision + (type.Length > 0 ? "/" + type + "/" + dataset : "");

        public void DecodePartFileName(string encoded, out string name, out string revision, out string type, out string dataset)
        {
            string[] f = encoded.StartsWith("@DB/") ? encoded.Substring(4).Split('/') : new[] { System.IO.Path.GetFileNameWithoutExtension(encoded.Replace('\\', '/')) };
            name = f[0];
            revision = f.Length > 1 ? f[1] : "";
            type = f.Length > 2 ? f[2] : "";
            dataset = f.Length > 3 ? f[3] : "";
        }

        public void Initialize(int argc, string[] argv) => throw new NXException(3, "No Teamcenter server is available to the NX stand-in");
    }

    public class UFUf
    {
        public void IsUgmanagerActive(out bool active) => active = false;   // Ugmgr.Initialize never succeeds here
    }

    public class UFDraw
    {
        public void AskDisplayState(out int state) => state = Nx.S.displayState;
        public void SetDisplayState(int state) => Nx.S.displayState = state;
    }

    public class UFModl
    {
        public void AskBodyType(Tag body, out int type) => type = Nx.Get<Body>(body).sheet ? UFConstants.UF_MODL_SHEET_BODY : UFConstants.UF_MODL_SOLID_BODY;

        // Distance between the bodies' boxes (a face and a point: the exact distance); a Null object with a given guess
        // stands for that point.
        public void AskMinimumDist(Tag obj1, Tag obj2, int guess1Given, double[] guess1, int guess2Given, double[] guess2, out double distance, double[] point1, double[] point2)
        {
            if (obj2 == Tag.Null && guess2Given != 0 && NXOpen.Utilities.NXObjectManager.Get(obj1) is Face face)
            {
                distance = face.Distance(guess2, point1);
                Array.Copy(guess2, point2, 3);
                return;
            }
            // NX measures the true geometry. This stub measures bounding boxes, so two bodies
            // whose boxes overlap give distance 0 even when the bodies themselves are apart. For
            // example, boxes spanning x 0..10 and x 12..20, overlapping on y and z, give points at
            // x 10 and x 12 and a distance of 2.
            Box a = BoxOf(obj1, guess1Given, guess1), b = BoxOf(obj2, guess2Given, guess2);
            double sum = 0;
            for (int i = 0; i < 3; i++)
            {
                double lo = Math.Max(a.Lo[i], b.Lo[i]), hi = Math.Min(a.Hi[i], b.Hi[i]);
                // where the boxes overlap on this axis, both points sit in the middle of the overlap
                point1[i] = lo <= hi ? (lo + hi) / 2 : a.Hi[i] < b.Lo[i] ? a.Hi[i] : a.Lo[i];
                point2[i] = lo <= hi ? (lo + hi) / 2 : a.Hi[i] < b.Lo[i] ? b.Lo[i] : b.Hi[i];
                sum += (point1[i] - point2[i]) * (point1[i] - point2[i]);
            }
            distance = Math.Sqrt(sum);
        }

        static Box BoxOf(Tag t, int given, double[] point) =>
            t != Tag.Null ? Nx.Get<Body>(t).Box : given != 0 ? Box.Of(new[] { point }) : throw new NXException(3, "No object and no point given");
    }

    // Facet models: each face polygon of a body, split into a fan when it has more edges than allowed, in the
    // coordinates the body is seen in (for an occurrence: of the assembly it occurs in).
    public class UFFacet
    {
        public struct Parameters { public int max_facet_edges; }

        internal class Model : NXObject { internal double[][][] facets; }

        public void AskDefaultParameters(out Parameters parameters) => parameters = new Parameters { max_facet_edges = 3 };

        public void FacetSolid(Tag solid, ref Parameters parameters, out Tag model)
        {
            var body = Nx.Get<Body>(solid);
            var xf = body.comp?.Abs ?? Xf.Identity;
            // Of the facet parameters, only max_facet_edges is read, and it is raised to at least
            // 3. Stored face polygons are reused as they are rather than tessellated. For example,
            // a hexagon with max 3 becomes the 4 triangles (p0,p1,p2) through (p0,p4,p5).
            int max = Math.Max(3, parameters.max_facet_edges);
            model = new Model
            {
                facets = body.faces.Select(f => f.Select(xf.Apply).ToArray()).SelectMany(p => p.Length <= max ? new[] { p }
                    : Enumerable.Range(1, p.Length - 2).Select(i => new[] { p[0], p[i], p[i + 1] })).ToArray()
            }.Tag;
        }

        // Next facet id of the model after facet_id (UF_FACET_NULL_FACET_ID: the first); UF_FACET_NULL_FACET_ID at the end.
        public void CycleFacets(Tag model, ref int facet_id) =>
            facet_id = facet_id + 1 < Nx.Get<Model>(model).facets.Length ? facet_id + 1 : UFConstants.UF_FACET_NULL_FACET_ID;

        public void AskVerticesOfFacet(Tag model, int facet_id, out int num_vertices, double[,] vertices)
        {
            var f = Nx.Get<Model>(model).facets[facet_id];
            num_vertices = f.Length;
            for (int i = 0; i < f.Length; i++)
                for (int j = 0; j < 3; j++)
                    vertices[i, j] = f[i][j];
        }
    }

    public class UFCsys
    {
        public void AskMatrixValues(Tag matrix, double[] values) => Array.Copy(Nx.Get<SmartMatrix>(matrix).values, values, 9);
    }

    // Colour palette of the stand-in: colours 1..216 are the 6x6x6 RGB cube.
    public class UFDisp
    {
        public void AskColor(int color, int model, out string name, double[] values)
        {
            if (color < 1 || color > 216 || model != UFConstants.UF_DISP_rgb_model)
                throw new NXException(3, "No colour " + color + " in model " + model);
            int c = color - 1;
            values[0] = c / 36 / 5.0;
            values[1] = c / 6 % 6 / 5.0;
            values[2] = c % 6 / 5.0;
            name = "Colour " + color;
        }
    }

    public class UFRoute
    {
        public void AskStockStockData(Tag stock, out Tag body) => throw Nx.None("routing stock");
    }

    public class UFUi
    {
        // NX's main window, which parents the add-ins' windows: the stand-in's is a plain window, made on the first call
        // (on the calling thread) and never shown.
        static System.Windows.Forms.Form main;
        public IntPtr GetDefaultParent() => (main ?? (main = new System.Windows.Forms.Form { Text = "NX" })).Handle;
    }

    public class UFUndo
    {
        public void DeleteAllMarks() => Nx.S.DeleteAllMarks();
    }

    public class UFVec3
    {
        public void Midpt(double[] a, double[] b, double[] mid)
        {
            for (int i = 0; i < 3; i++)
                mid[i] = (a[i] + b[i]) / 2;
        }
    }
}

namespace UFunWrapper
{
    // Stand-in for the UFunWrapper attribute reader: an NX object's attributes as "TITLE=VALUE".
    public static class Attributes
    {
        public static string[] GetAttributes(uint tag) =>
            NXOpen.UF.Nx.Get<NXOpen.NXObject>((NXOpen.Tag)tag).attributes.Select(a => a.Key + "=" + a.Value).ToArray();
    }
}
