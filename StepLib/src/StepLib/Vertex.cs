/*
 * Stores a vertex's coordinates in vpunto, copied from an array or read from StepL via its two
 * indices.
 */
namespace StepLib
{
    public class Vertex
    {
        public int CARTESIAN_POINT;
        public int VERTEX_POINT;
        public double[] vpunto;
        public Vertex(double[] vpunto_)
        {
            // Copies the array so later edits to the caller's array leave the vertex unchanged.
            vpunto = (double [])vpunto_.Clone();
        }
        public Vertex()
        {

        }
        /// <summary>
        /// Needs VERTEX_POINT set to a StepL index; that entry's second field yields
        /// CARTESIAN_POINT, whose entry's nested second field yields vpunto.
        /// </summary>
        public void LeggiDatiVertex(string[] StepL)

        {
            string[] a;
            a = GM.CampiFunzione(StepL[VERTEX_POINT]);

            CARTESIAN_POINT = GM.NumeroRiga(a[1]);

            a = GM.CampiFunzione(StepL[CARTESIAN_POINT]);
            string[] b = GM.CampiFunzione(a[1]);
            vpunto = GM.DoubleArray(b);

        }

        public Vertex ClonaVertex()
        {
            Vertex vrtx = new Vertex();
            vrtx.vpunto = (double[])vpunto.Clone();
                vrtx.CARTESIAN_POINT = CARTESIAN_POINT;
            return vrtx;
        }


    }
}
