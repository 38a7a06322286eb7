namespace MileLin
{
    /// <summary>
    /// What a click picks; the values combine.
    /// </summary>
    [System.Flags]
    public enum SelectionType
    {
        None = 0,
        ComponentSelection = 1,
        ModelSelection = 2,
        FaceSelection = 4,
        LoopSelection = 8,
        PointSelection = 16,
        ColorSelection = 32
    }

    /// <summary>
    /// Box selection: off, objects fully inside the box, or objects the box touches.
    /// </summary>
    public enum BoxSelectionType { None, Internal, Intersect }

    public enum MesureType { }
}
