// Stand-in for the Siemens NX host API (NXOpen), which cannot be had here: a plain in-memory NX session that lets
// the project's NX code (Any2BlyC, NX2Bly3dLib2, NX2GL, OpenAssembly) run without NX. It holds only the members those files call.
// Parts are read from part files in the stand-in's own plain text format (one item a line, '#' starts a comment,
// numbers with '.' decimals, lengths in the part's units, angles in radians):
//   units mm|inch
//   body NAME solid|sheet LAYER COLOR            a body; the "face" lines after it are its faces
//   face x y z x y z x y z ...                   corners of one face (a planar polygon) of the last body
//   face disc x y z nx ny nz r                   a planar face bounded by a circle: centre, normal, radius
//   face cylinder x y z ax ay az r h             the side of a cylinder: base centre, axis, radius, height
//                                                (faces face outwards: corners counterclockwise seen from there)
//   line LAYER COLOR VIEW x1 y1 z1 x2 y2 z2       VIEW is "-" for a model curve, else the view or sheet it belongs to
//   arc LAYER COLOR VIEW cx cy cz r start end Xx Xy Xz Yx Yy Yz          (X, Y: axes of the arc's plane)
//   ellipse LAYER COLOR VIEW cx cy cz rx ry start end Xx Xy Xz Yx Yy Yz
//   spline LAYER COLOR VIEW ORDER NPOLES knots(NPOLES+ORDER) then NPOLES times x y z w
//   component NAME REFSET LAYER x y z Xx Xy Xz Yx Yy Yz FILE   a component: the part FILE placed at origin x y z with
//                                                axes X, Y (relative to this part); FILE is the rest of the line
//   suppress                                     suppresses the last component
//   blank                                        blanks the last body or curve
//   refset NAME MEMBER...                        a reference set holding bodies and components by name
//   sheet NAME / view NAME none|associative      a drawing sheet and its drafting views (extracted edges option)
//   attr TITLE=VALUE                             an attribute of the last body, curve or component, else of the part
// A component finds its part among the loaded parts by file name; opening components reads the part files that the
// load options point to. Bodies are measured by their bounding boxes (distance, interference). The stand-in has no
// Teamcenter, no assembly sequences or explosions, no routing and no position overrides.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using NXOpen.Assemblies;
using NXOpen.Drawings;

// NX 6 or later, which the NX2Bly viewer path (MileLin's NX2Bly) wants.
[assembly: System.Reflection.AssemblyVersion("6.0.0.0")]

namespace NXOpen
{
    public enum Tag : uint { Null = 0 }

    public class NXException : Exception
    {
        public int ErrorCode { get; }
        internal NXException(int code, string message) : base(message) { ErrorCode = code; }
    }

    public struct Point3d { public double X, Y, Z; }

    public struct Matrix3x3 { public double Xx, Xy, Xz, Yx, Yy, Yz, Zx, Zy, Zz; }

    public class Session
    {
        public enum MarkVisibility { Visible, Invisible }
        public enum LibraryUnloadOption { Explicitly = 1, AtTermination = 2 }
        public enum UndoMarkId { }

        static Session current;
        public static Session GetSession() => current ?? (current = new Session());

        internal readonly Dictionary<Tag, TaggedObject> objects = new Dictionary<Tag, TaggedObject>();
        uint lastTag, lastMark;
        // Undo journal: every undoable change leaves the action that reverses it; a mark is a position in it.
        readonly List<Action> journal = new List<Action>();
        readonly Dictionary<UndoMarkId, int> marks = new Dictionary<UndoMarkId, int>();
        readonly Dictionary<UndoMarkId, string> markNames = new Dictionary<UndoMarkId, string>();
        internal int displayState = 1;

        Session()
        {
            Parts = new PartCollection(this);
            Libufun.Register();
        }

        public PartCollection Parts { get; }
        public NXOpen.Preferences.SessionPreferences Preferences { get; } = new NXOpen.Preferences.SessionPreferences();
        public UpdateManager UpdateManager { get; } = new UpdateManager();

        internal Tag Register(TaggedObject o) { var t = (Tag)(++lastTag); objects[t] = o; return t; }
        internal void Journal(Action undo) { if (marks.Count > 0) journal.Add(undo); }

        public UndoMarkId SetUndoMark(MarkVisibility visibility, string name)
        {
            var id = (UndoMarkId)(++lastMark);
            marks[id] = journal.Count;
            markNames[id] = name;
            return id;
        }
        public void SetUndoMarkName(UndoMarkId id, string name) { Mark(id); markNames[id] = name; }
        public void DeleteUndoMark(UndoMarkId id, string name) { Mark(id); marks.Remove(id); markNames.Remove(id); }

        public void UndoToMark(UndoMarkId id, string name)
        {
            int pos = Mark(id);
            for (int i = journal.Count - 1; i >= pos; i--)
                journal[i]();
            journal.RemoveRange(pos, journal.Count - pos);
            foreach (var later in marks.Where(m => m.Value > pos).Select(m => m.Key).ToList())
                marks.Remove(later);
        }
        internal void DeleteAllMarks() { marks.Clear(); markNames.Clear(); journal.Clear(); }
        int Mark(UndoMarkId id) => marks.TryGetValue(id, out int pos) ? pos : throw new NXException(1, "Invalid undo mark " + id);
    }

    public class PartCollection
    {
        readonly Session session;
        internal readonly List<Part> loaded = new List<Part>();
        internal PartCollection(Session s) { session = s; }

        public Part Display { get; private set; }
        public Part Work { get; private set; }
        public LoadOptions LoadOptions { get; } = new LoadOptions();

        public FileNew FileNew() => new FileNew(this);

        // A part is known by its file name: "C:\parts\gear.prt", "gear.prt" and "GEAR" name the same part.
        internal static string Key(string name) => Path.GetFileNameWithoutExtension(name.Replace('\\', '/')).ToUpperInvariant();
        internal Part Find(string name) => loaded.FirstOrDefault(p => Key(p.FullPath) == Key(name));

        public BasePart FindObject(string name) => Find(name) ?? throw new NXException(3520016, "No part named " + name + " is loaded");

        internal Part Create(string file, BasePart.Units units)
        {
            if (Find(file) != null || File.Exists(file))
                throw new NXException(641058, "Part " + file + " already exists");
            var p = new Part(file, units);
            loaded.Add(p);
            return p;
        }

        public BasePart NewBaseDisplay(string file, BasePart.Units units)
        {
            var p = Create(file, units);
            Display = Work = p;
            return p;
        }

        public BasePart OpenDisplay(string file, out PartLoadStatus status)
        {
            status = new PartLoadStatus();
            var p = Find(file) ?? Load(file);
            Display = Work = p;
            if (LoadOptions.ComponentsToLoad == LoadOptions.LoadComponents.All && p.ComponentAssembly.RootComponent != null)
                p.ComponentAssembly.Open(p.ComponentAssembly.RootComponent, true, status, new List<ComponentAssembly.OpenComponentStatus>());
            return p;
        }

        public void SetDisplay(BasePart part, bool useLastWork, bool fullLoad, out PartLoadStatus status)
        {
            status = new PartLoadStatus();
            Display = Work = (Part)part;
        }

        public void SetWork(BasePart part) => Work = (Part)part;

        public void CloseAll(BasePart.CloseModified closeModified, PartCloseResponses responses)
        {
            loaded.Clear();
            Display = Work = null;
        }

        internal void Close(Part p)
        {
            loaded.Remove(p);
            if (Display == p) Display = null;
            if (Work == p) Work = Display;
        }

        internal Part Load(string file)
        {
            if (!File.Exists(file))
                throw new NXException(641002, "File not found: " + file);
            var p = PartFile.Read(file);
            p.partial = LoadOptions.UsePartialLoading;
            loaded.Add(p);
            return p;
        }

        // Finds a component's part file the way the load options say, and loads it; null when it is nowhere.
        internal Part LoadFor(Instance inst)
        {
            string name = Path.GetFileName(inst.file.Replace('\\', '/'));
            IEnumerable<string> candidates;
            switch (LoadOptions.ComponentLoadMethod)
            {
                case LoadOptions.LoadMethod.FromDirectory:
                    candidates = new[] { Path.Combine(Path.GetDirectoryName(inst.part.FullPath), name) };
                    break;
                case LoadOptions.LoadMethod.SearchDirectories:
                    LoadOptions.GetSearchDirectories(out string[] dirs, out bool[] sub);
                    candidates = dirs.SelectMany((d, i) => Directory.Exists(d)
                        ? Directory.EnumerateFiles(d, "*", sub[i] ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                            .Where(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase))
                        : new string[0]);
                    break;
                default:
                    candidates = new[] { inst.file };
                    break;
            }
            string found = candidates.FirstOrDefault(File.Exists);
            return found == null ? null : Load(found);
        }
    }

    public class LoadOptions
    {
        public enum LoadMethod { FromDirectory, SearchDirectories, AsSaved }
        public enum LoadComponents { None, All }
        public enum Parent { Partial }

        public LoadMethod ComponentLoadMethod { get; set; } = LoadMethod.AsSaved;
        public LoadComponents ComponentsToLoad { get; set; } = LoadComponents.All;
        public bool UsePartialLoading { get; set; }
        public bool LoadLatest { get; set; }
        public bool UseLightweightRepresentations { get; set; }
        public bool AbortOnFailure { get; set; }
        public bool AllowSubstitution { get; set; }
        public bool GenerateMissingPartFamilyMembers { get; set; }
        public bool ReferenceSetOverride { get; set; }

        bool interpartData;
        Parent interpartParent;
        string[] searchDirs = new string[0];
        bool[] searchSubDirs = new bool[0];

        public void SetInterpartData(bool load, Parent parent) { interpartData = load; interpartParent = parent; }

        public void GetSearchDirectories(out string[] dirs, out bool[] subDirs)
        {
            dirs = (string[])searchDirs.Clone();
            subDirs = (bool[])searchSubDirs.Clone();
        }

        public void SetSearchDirectories(string[] dirs, bool[] subDirs)
        {
            if (dirs.Length != subDirs.Length)
                throw new NXException(1, "Search directories and flags differ in number");
            searchDirs = (string[])dirs.Clone();
            searchSubDirs = (bool[])subDirs.Clone();
        }

        // The options file holds one "Name=value" line per option, and one "SearchDirectory=flag|folder" per folder.
        public void Save(string file)
        {
            var lines = GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(this)).ToList();
            lines.Add("InterpartData=" + interpartData + "|" + interpartParent);
            lines.AddRange(searchDirs.Select((d, i) => "SearchDirectory=" + searchSubDirs[i] + "|" + d));
            File.WriteAllLines(file, lines);
        }

        public void Restore(string file)
        {
            var dirs = new List<string>();
            var subDirs = new List<bool>();
            foreach (var line in File.ReadAllLines(file).Where(l => l.Contains("=")))
            {
                string name = line.Substring(0, line.IndexOf('=')), value = line.Substring(name.Length + 1);
                string[] pair = value.Split(new[] { '|' }, 2);
                var prop = GetType().GetProperty(name);
                if (prop != null)
                    prop.SetValue(this, prop.PropertyType.IsEnum ? Enum.Parse(prop.PropertyType, value) : (object)bool.Parse(value));
                else if (name == "InterpartData")
                    SetInterpartData(bool.Parse(pair[0]), (Parent)Enum.Parse(typeof(Parent), pair[1]));
                else if (name == "SearchDirectory")
                {
                    subDirs.Add(bool.Parse(pair[0]));
                    dirs.Add(pair[1]);
                }
                else
                    throw new NXException(1, file + " is no load options file: " + line);
            }
            SetSearchDirectories(dirs.ToArray(), subDirs.ToArray());
        }
    }

    public class UpdateManager
    {
        readonly List<NXObject> toDelete = new List<NXObject>();
        public bool InterpartDelay { get; set; }
        public bool AssemblyConstraintsDelay { get; set; }
        public void AddToDeleteList(NXObject[] objects) => toDelete.AddRange(objects);

        public void DoUpdate(Session.UndoMarkId mark)
        {
            foreach (var o in toDelete)
                o.Delete();
            toDelete.Clear();
        }
    }

    public class PartLoadStatus
    {
        public int NumberUnloadedParts { get; internal set; }
        public void Dispose() { }
    }

    public class PartCloseResponses { }

    public enum FileNewApplication { Modeling }

    public class FileNew
    {
        readonly PartCollection parts;
        bool addMaster;
        internal FileNew(PartCollection p) { parts = p; }
        public bool MakeDisplayedPart { get; set; }
        public bool UseBlankTemplate { get; set; }
        public string TemplateFileName { get; set; }
        public BasePart.Units Units { get; set; }
        public string NewFileName { get; set; }
        public FileNewApplication Application { get; set; }
        public void SetAddMasterFlag(bool flag) => addMaster = flag;

        public NXObject Commit()
        {
            var display = parts.Display;
            var p = parts.NewBaseDisplay(NewFileName, Units);
            if (!MakeDisplayedPart && display != null)
                parts.SetDisplay(display, false, true, out _);
            return p;
        }
    }

    // Rigid placement: origin O and axes X, Y, Z (rows of the NX 3x3 matrix).
    internal sealed class Xf
    {
        public double[] O, X, Y, Z;
        public static Xf Identity => new Xf { O = new double[3], X = new double[] { 1, 0, 0 }, Y = new double[] { 0, 1, 0 }, Z = new double[] { 0, 0, 1 } };

        public static Xf From(double[] o, double[] x, double[] y) =>
            new Xf { O = o, X = x, Y = y, Z = new[] { x[1] * y[2] - x[2] * y[1], x[2] * y[0] - x[0] * y[2], x[0] * y[1] - x[1] * y[0] } };
        public static Xf From(Point3d o, Matrix3x3 m) =>
            From(new[] { o.X, o.Y, o.Z }, new[] { m.Xx, m.Xy, m.Xz }, new[] { m.Yx, m.Yy, m.Yz });

        public Point3d Origin => new Point3d { X = O[0], Y = O[1], Z = O[2] };
        public Matrix3x3 Matrix => new Matrix3x3 { Xx = X[0], Xy = X[1], Xz = X[2], Yx = Y[0], Yy = Y[1], Yz = Y[2], Zx = Z[0], Zy = Z[1], Zz = Z[2] };

        public double[] Rotate(double[] v) => Enumerable.Range(0, 3).Select(i => v[0] * X[i] + v[1] * Y[i] + v[2] * Z[i]).ToArray();
        public double[] Apply(double[] p) => Rotate(p).Select((v, i) => v + O[i]).ToArray();
        public Xf Then(Xf inner) => new Xf { O = Apply(inner.O), X = Rotate(inner.X), Y = Rotate(inner.Y), Z = Rotate(inner.Z) };

        public Xf Inverse()
        {
            var inv = new Xf { X = new[] { X[0], Y[0], Z[0] }, Y = new[] { X[1], Y[1], Z[1] }, Z = new[] { X[2], Y[2], Z[2] }, O = new double[3] };
            inv.O = inv.Rotate(O).Select(v => -v).ToArray();
            return inv;
        }

        // 4x4 as the UF calls give it: column j holds axis j (X, Y, Z) and then the origin.
        public void ToTransform(double[,] t)
        {
            for (int i = 0; i < 3; i++)
            {
                t[i, 0] = X[i]; t[i, 1] = Y[i]; t[i, 2] = Z[i]; t[i, 3] = O[i];
                t[3, i] = 0;
            }
            t[3, 3] = 1;
        }
    }

    // Axis-aligned bounding box, by which the stand-in measures bodies.
    internal sealed class Box
    {
        public double[] Lo, Hi;
        public static Box Of(IEnumerable<double[]> points)
        {
            var pts = points.ToList();
            if (pts.Count == 0)
                throw new NXException(1, "The body has no faces");
            return new Box { Lo = Enumerable.Range(0, 3).Select(i => pts.Min(p => p[i])).ToArray(), Hi = Enumerable.Range(0, 3).Select(i => pts.Max(p => p[i])).ToArray() };
        }
        // Smallest depth of overlap over the three axes: > 0 the boxes share volume, 0 they touch, < 0 they are apart.
        public double Overlap(Box b) => Enumerable.Range(0, 3).Min(i => Math.Min(Hi[i], b.Hi[i]) - Math.Max(Lo[i], b.Lo[i]));
    }

    internal static class PartFile
    {
        static readonly char[] Blanks = { ' ', '\t' };

        internal static Part Read(string path)
        {
            var part = new Part(path, BasePart.Units.Millimeters);
            NXObject last = part;
            Body body = null;
            DrawingSheet sheet = null;
            int n = 0;
            foreach (var raw in File.ReadAllLines(path))
            {
                n++;
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == '#')
                    continue;
                string[] f = line.Split(Blanks, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    switch (f[0])
                    {
                        case "units":
                            part.units = f[1] == "inch" ? BasePart.Units.Inches : BasePart.Units.Millimeters;
                            break;
                        case "attr":
                            string[] kv = line.Substring(4).Split(new[] { '=' }, 2);
                            last.SetAttribute(kv[0].Trim(), kv[1].Trim());
                            break;
                        case "blank":
                            ((DisplayableObject)last).blanked = true;
                            break;
                        case "suppress":
                            ((Instance)last).suppressed = true;
                            break;
                        case "body":
                            body = new Body { sheet = f[2] == "sheet", layer = int.Parse(f[3]), color = int.Parse(f[4]) };
                            body.name = f[1];
                            last = part.Add(body, false);
                            break;
                        case "face":
                            string kind = f[1] == "disc" || f[1] == "cylinder" ? f[1] : "polygon";
                            double[] xyz = Numbers(f, kind == "polygon" ? 1 : 2).ToArray();
                            body.faceData.Add(Tuple.Create(kind, xyz));
                            body.faces.AddRange(Face.Facets(kind, xyz));
                            break;
                        case "line":
                        case "arc":
                        case "ellipse":
                        case "spline":
                            last = part.Add(new Curve(f[0], int.Parse(f[1]), int.Parse(f[2]), f[3] == "-" ? "" : f[3], Numbers(f, 4)), false);
                            break;
                        case "component":
                            string[] c = line.Split(Blanks, 14, StringSplitOptions.RemoveEmptyEntries);
                            double[] v = Numbers(c, 4).Take(9).ToArray();
                            var inst = new Instance { refset = c[2], layer = int.Parse(c[3]), file = c[13].Trim(), xf = Xf.From(v.Take(3).ToArray(), v.Skip(3).Take(3).ToArray(), v.Skip(6).ToArray()) };
                            inst.name = c[1];
                            last = part.Add(inst, false);
                            break;
                        case "refset":
                            var rs = new RefSet { members = f.Skip(2).ToList() };
                            rs.name = f[1];
                            part.Add(rs, false);
                            break;
                        case "sheet":
                            sheet = new DrawingSheet();
                            sheet.name = f[1];
                            last = part.Add(sheet, false);
                            break;
                        case "view":
                            var view = new DraftingView();
                            view.name = f[1];
                            view.part = part;
                            view.Style.General.ExtractedEdges = f[2] == "none" ? NXOpen.Preferences.GeneralExtractedEdgesOption.None : NXOpen.Preferences.GeneralExtractedEdgesOption.Associative;
                            sheet.views.Add(view);
                            break;
                        default:
                            throw new FormatException("unknown item " + f[0]);
                    }
                }
                catch (Exception e) when (!(e is NXException))
                {
                    throw new NXException(641003, path + " line " + n + ": " + e.Message);
                }
            }
            return part;
        }

        internal static IEnumerable<double> Numbers(string[] f, int from) => f.Skip(from).Select(s => double.Parse(s, CultureInfo.InvariantCulture));

        internal static string Write(Curve c) =>
            string.Join(" ", new[] { c.kind, c.layer.ToString(), c.color.ToString(), "-" }.Concat(c.v.Select(x => x.ToString("R", CultureInfo.InvariantCulture))));
    }
}
