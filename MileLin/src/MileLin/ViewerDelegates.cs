namespace MileLin
{
    /// <summary>
    /// Callback with no arguments used by the viewer hooks (AfterSelection, AfterRenderFunc, ...).
    /// </summary>
    public delegate void delegatefunc();

    /// <summary>
    /// Callback that receives every object hit along the picking ray, nearest first.
    /// </summary>
    public delegate void AfterSelFunc(Utility.TraceObjR[] OA);
}

namespace MileLin.Annotations
{
    /// <summary>
    /// Places a note on screen. screenpos is the projected anchor, imgsize the text size in pixels;
    /// the callback writes the chosen pixel (picpixel) and 3D point (pp), or sets skip to hide it.
    /// Returns false to keep the default placement.
    /// </summary>
    public delegate bool CercaPunto(Notes N, double[] screenpos, int[] imgsize, double[] picpixel, double[] pp, ref bool skip);

    /// <summary>
    /// Receives each polyline a note draws, so it can be marked or collected.
    /// </summary>
    public delegate void MarcaArray(Poliline linee);
}
