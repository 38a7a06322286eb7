namespace MileLin
{
    /// <summary>
    /// How a component move is applied: RealMove (a component not overridden) changes the
    /// component placement (C.Mat); the overrides change only its render placement (MatR), which
    /// OverridePropagate passes on to its children and Override does not. The first three are, in
    /// order, the items of the viewer's "Position Type" menu. Undefined keeps the last mode; Plan
    /// is the placement as planned, which the file does not store as an override.
    /// </summary>
    public enum TransformMode { RealMove, OverridePropagate, Override, Undefined, Plan, NotOverridden = RealMove }

    public delegate void delegatePostDisplay();

    /// <summary>
    /// An instance of a part inside its owning part: the instanced part, its placement matrix
    /// (16 values, column-major as MELNOTORMath), instance name, attribute strings and id.
    /// </summary>
    public class ComponenteBly
    {
        public ParteBly Part;
        public ParteBly OwningPart;
        public double[] Mat = MELNOTORMath.IdentiMat();
        public string instanceName;
        /// <summary>Name of the instanced part and its reference set, as the NX exporter reads them.</summary>
        public string nomeParte, refSetName;
        public string[] attributes;
        public uint idCompo;
        public bool useAbsoluteHandle;
        public bool useCenterofGravity;
        public bool permitHandle = true;

        public ComponenteBly()
        {
        }

        public ComponenteBly(ParteBly Part_)
        {
            Part = Part_;
        }
    }
}
