/*
 * Pairs a part with a sphere flag, an integer diameter and a colour; the constructor keeps the
 * caller's array, replacing the default three-element one.
 */
using MileLin;

namespace JalvoVo
{
    public class ParteSferaGuideLine
    {
        public ParteBly Part;
        public bool sfera;  // proxy o indux
        public int diam;    // proxy o indux
        public float[] colore = new float[3];

        public ParteSferaGuideLine(ParteBly Part_, bool sfera_, int diam_, float[] color_)
        {
            Part = Part_;
            sfera = sfera_;
            diam = diam_;
            colore = color_;
        }
    }
}
