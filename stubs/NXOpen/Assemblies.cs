// Stand-in for the Siemens NX host API (NXOpen.Assemblies): components, their placements and the opening of their
// parts. See Session.cs for what the stand-in is and its part file format.
using System.Collections.Generic;
using System.Linq;

namespace NXOpen
{
    public enum PositionOverrideType { None }
}

namespace NXOpen.Assemblies
{
    // A component as its parent part stores it: the child part's file, name, reference set, layer and placement.
    internal class Instance : NXObject
    {
        internal string file, refset;
        internal int layer;
        internal bool suppressed;
        internal Xf xf;
    }

    // A component occurrence in the assembly tree of the part that owns it (OwningPart). The root component stands
    // for the owning part itself; every other one for an instance in its parent's part.
    public class Component : DisplayableObject
    {
        internal readonly BasePart tree;
        internal readonly Component parent;
        internal readonly Instance inst;
        internal string refset;
        readonly Dictionary<NXObject, NXObject> occurrences = new Dictionary<NXObject, NXObject>();

        internal Component(BasePart tree, Component parent, Instance inst)
        {
            this.tree = tree;
            this.parent = parent;
            this.inst = inst;
            name = inst?.name ?? "";
            if (inst != null)
            {
                layer = inst.layer;
                foreach (var a in inst.attributes)
                    attributes[a.Key] = a.Value;
            }
        }

        public override BasePart OwningPart => tree;
        public override bool IsOccurrence => true;
        public override NXObject Prototype => Part;
        internal BasePart Part => inst == null ? tree : Session.GetSession().Parts.Find(inst.file);
        internal override int UfType => UF.UFConstants.UF_component_type;
        internal override bool Alive => tree.Alive && (inst == null || inst.Alive && parent.Alive && parent.Part == inst.part);
        internal override void Delete() => inst.part.Remove(inst);

        public string DisplayName => inst == null ? System.IO.Path.GetFileNameWithoutExtension(tree.FullPath.Replace('\\', '/'))
            : System.IO.Path.GetFileNameWithoutExtension(inst.file.Replace('\\', '/'));
        public Component Parent => parent;
        public bool IsSuppressed => inst != null && inst.suppressed;
        public string ReferenceSet => refset ?? inst?.refset ?? EntirePartRefsetName;
        public string EmptyPartRefsetName => "Empty";
        public string EntirePartRefsetName => "Entire Part";
        public PositionOverrideType GetPositionOverrideType() => PositionOverrideType.None;

        // Placement relative to the parent component.
        internal Xf Local => inst?.xf ?? Xf.Identity;
        internal Xf Abs => parent == null ? Local : parent.Abs.Then(Local);

        public void GetPosition(out Point3d origin, out Matrix3x3 matrix)
        {
            origin = Local.Origin;
            matrix = Local.Matrix;
        }

        public Component[] GetChildren() => Children().ToArray();
        public NXObject FindOccurrence(NXObject proto) => proto.part != null && proto.part == Part ? Occ(proto) : null;

        internal IEnumerable<Component> Children() =>
            Part == null ? new Component[0] : Part.objects.OfType<Instance>().Select(i => (Component)Occ(i)).ToList();
        internal IEnumerable<Component> Below() => Children().SelectMany(c => new[] { c }.Concat(c.Below()));

        // The occurrence under this component of an object of its part: a child component for an instance.
        internal NXObject Occ(NXObject proto)
        {
            if (!occurrences.TryGetValue(proto, out NXObject o))
                occurrences[proto] = o = proto is Instance i ? new Component(tree, this, i) : ((DisplayableObject)proto).OccurrenceIn(this);
            return o;
        }

        // Whether this component shows its part's member (body or component) of that name.
        internal bool Shows(string member)
        {
            if (inst == null)
                return true;
            var rs = Part?.objects.OfType<RefSet>().FirstOrDefault(r => r.name == ReferenceSet);
            return !blanked && !IsSuppressed && ReferenceSet != EmptyPartRefsetName && (rs == null || rs.members.Contains(member)) && parent.Shows(name);
        }
    }

    public class ComponentAssembly
    {
        public enum OpenOption { WholeAssembly, OpenSubassemblies, Existing, Specified, Partial }
        public enum OpenComponentStatus { PartNotFound }

        readonly BasePart part;
        internal ComponentAssembly(BasePart p) { part = p; }

        public Component RootComponent => part.objects.OfType<Instance>().Any() ? part.root ?? (part.root = new Component(part, null, null)) : null;

        // Loads the parts of the given components (with WholeAssembly, OpenSubassemblies and Partial, or when the load
        // options load all components: of everything below them too). The status lists the components whose part
        // file was not found.
        public PartLoadStatus OpenComponents(OpenOption option, Component[] components, out OpenComponentStatus[] status)
        {
            var load = new PartLoadStatus();
            var failed = new List<OpenComponentStatus>();
            bool whole = option == OpenOption.WholeAssembly || option == OpenOption.OpenSubassemblies || option == OpenOption.Partial;
            foreach (var c in components)
                if (!Open(c, whole, load, failed))
                    break;
            status = failed.ToArray();
            return load;
        }

        internal bool Open(Component c, bool whole, PartLoadStatus load, List<OpenComponentStatus> failed)
        {
            var parts = Session.GetSession().Parts;
            if (c.inst != null && !c.IsSuppressed && c.Part == null && parts.LoadFor(c.inst) == null)
            {
                load.NumberUnloadedParts++;
                failed.Add(OpenComponentStatus.PartNotFound);
                return !parts.LoadOptions.AbortOnFailure;
            }
            if (whole || parts.LoadOptions.ComponentsToLoad == LoadOptions.LoadComponents.All)
                foreach (var child in c.Children())
                    if (!Open(child, true, load, failed))
                        return false;
            return true;
        }

        public Component AddComponent(BasePart child, string refset, string name, Point3d origin, Matrix3x3 matrix, int layer, out PartLoadStatus status) =>
            Add(child.FullPath, refset, name, origin, matrix, layer, out status);

        public Component AddComponent(string file, string refset, string name, Point3d origin, Matrix3x3 matrix, int layer, out PartLoadStatus status)
        {
            var parts = Session.GetSession().Parts;
            if (parts.Find(file) == null)
                parts.Load(file);
            return Add(file, refset, name, origin, matrix, layer, out status);
        }

        Component Add(string file, string refset, string name, Point3d origin, Matrix3x3 matrix, int layer, out PartLoadStatus status)
        {
            status = new PartLoadStatus();
            var i = part.Add(new Instance { file = file, refset = refset, layer = layer < 0 ? part.Layers.workLayer : layer, xf = Xf.From(origin, matrix) });
            i.name = name;
            return (Component)RootComponent.Occ(i);
        }

        // The occurrences in this assembly of a component of one of its subassemblies.
        public Component[] MapComponentsFromSubassembly(Component c)
        {
            var chain = new List<Instance>();
            for (var x = c; x.inst != null; x = x.parent)
                chain.Add(x.inst);
            return (RootComponent?.Below() ?? new Component[0]).Where(x =>
            {
                foreach (var i in chain)
                {
                    if (x.inst != i)
                        return false;
                    x = x.parent;
                }
                return x.Part == c.tree;
            }).ToArray();
        }

        public void ReplaceReferenceSetInOwners(string refset, Component[] components)
        {
            foreach (var c in components)
                c.refset = refset;
        }
    }
}
