// Stand-in for the Siemens NX host API (NXOpen.Features, NXOpen.GeometricAnalysis): linked bodies, Boolean
// features and the interference check, on bodies measured by their bounding boxes. See Session.cs.
using System.Collections.Generic;
using System.Linq;

namespace NXOpen.Features
{
    public class Feature : NXObject
    {
        public enum BooleanType { Subtract }

        // Features that use this one's bodies (a Boolean using a linked body as tool or target).
        public Feature[] GetChildren() =>
            OwningPart.objects.OfType<BooleanFeature>().Where(b => b != this && this is BodyFeature f && b.Tools.Concat(b.Targets).Intersect(f.bodies).Any()).ToArray();

        public void MakeCurrentFeature() => ((Part)OwningPart).Features.current = this;
    }

    public class BodyFeature : Feature
    {
        internal readonly List<Body> bodies = new List<Body>();
        public Body[] GetBodies() => bodies.ToArray();
    }

    public class BooleanFeature : BodyFeature
    {
        internal BooleanType operation;
        internal double tolerance;
        internal bool copyTools;
        internal List<Body> Targets => bodies;
        internal readonly List<Body> Tools = new List<Body>();
    }

    // A WAVE linked body: a copy of a source body, carried into this part through an assembly context.
    internal class LinkedBody : BodyFeature
    {
        internal Body source;
        internal XformContext xform;

        internal override void Delete()
        {
            base.Delete();
            foreach (var b in bodies)
                part.Remove(b);
        }
    }

    public class FeatureCollection : TaggedObjectCollection<Feature>
    {
        internal Feature current;
        internal FeatureCollection(BasePart p) : base(p) { }
        public BooleanBuilder CreateBooleanBuilder(BooleanFeature feature) => new BooleanBuilder((Part)part, feature);
    }

    // Makes a Boolean feature, or edits the given one. A subtract needs every tool to share volume with a target;
    // tools not kept (CopyTools false) leave the part.
    public class BooleanBuilder
    {
        readonly Part part;
        readonly BooleanFeature feature;

        internal BooleanBuilder(Part p, BooleanFeature f)
        {
            part = p;
            feature = f;
            if (f == null)
                return;
            Tolerance = f.tolerance;
            Operation = f.operation;
            CopyTools = f.copyTools;
            Targets.AddRange(f.Targets);
            Tools.AddRange(f.Tools);
        }

        public double Tolerance { get; set; }
        public Feature.BooleanType Operation { get; set; }
        public bool CopyTools { get; set; }
        public List<Body> Targets { get; } = new List<Body>();
        public List<Body> Tools { get; } = new List<Body>();

        public NXObject Commit()
        {
            if (Tools.Any(t => !Targets.Any(g => t.Box.Overlap(g.Box) > 0)))
                throw new NXException(670030, "Tool body completely outside target body");
            var f = feature ?? part.Add(new BooleanFeature());
            if (!f.copyTools)
                foreach (var t in f.Tools.Select(Proto))
                    t.part.Add(t);
            f.operation = Operation;
            f.tolerance = Tolerance;
            f.copyTools = CopyTools;
            f.Targets.Clear();
            f.Targets.AddRange(Targets);
            f.Tools.Clear();
            f.Tools.AddRange(Tools);
            if (!CopyTools)
                foreach (var t in Tools.Select(Proto))
                    t.part.Remove(t);
            return f;
        }

        static Body Proto(Body b) => (Body)b.proto ?? b;

        public void Destroy() { }
    }
}

namespace NXOpen.GeometricAnalysis
{
    public class SimpleInterference
    {
        public enum InterferenceMethod { InterferenceSolid }
        public enum FaceInterferenceMethod { FirstPairOnly }
        public enum Result { NoInterference, InterferenceExists, OnlyEdgesOrFacesInterfere, CannotPerformCheck }

        public InterferenceMethod InterferenceType { get; set; }
        public FaceInterferenceMethod FaceInterferenceType { get; set; }
        public SelectBody FirstBody { get; } = new SelectBody();
        public SelectBody SecondBody { get; } = new SelectBody();

        public Result PerformCheck()
        {
            Body a = FirstBody.Value, b = SecondBody.Value;
            if (a == null || b == null || !a.Points().Any() || !b.Points().Any())
                return Result.CannotPerformCheck;
            double overlap = a.Box.Overlap(b.Box);
            return overlap > 1e-9 ? Result.InterferenceExists : overlap >= -1e-9 ? Result.OnlyEdgesOrFacesInterfere : Result.NoInterference;
        }

        public void Destroy() { }
    }
}
