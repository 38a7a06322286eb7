/*
 * Wraps an Edge with the orientation flag of an oriented edge record. The flag is either read from
 * STEP lines or given as a bool, and ClonaEdgeF deep-copies the wrapped edge.
 */
namespace DrataTec
{
    public class EdgeF
    {
        public string versoEF;
        public int ORIENTED_EDGE;
        public Edge EF;
        public EdgeF()
        {
            ORIENTED_EDGE = 0;
        }
        public EdgeF(bool verso_, Edge E_)
        {
            if (verso_)
            {
                versoEF = ".T.";
            }
            else
            {
                versoEF = ".F.";
            }
            EF = E_;
            ORIENTED_EDGE = 0;

        }

        /// <summary>
        /// Oriented edge fields are 3, the edge curve handed to the new Edge, and 4, the
        /// orientation. For example, ORIENTED_EDGE('',*,*,#9,.F.) gives EDGE_CURVE 9 and ".F.".
        /// </summary>
        public void LeggiDatiEdgeF(string[] StepL)
        {
            string[] campi = GM.CampiFunzione(StepL[ORIENTED_EDGE]);
            EF = new Edge();
            EF.EDGE_CURVE = GM.NumeroRiga(campi[3]);
            versoEF = campi[4];
            EF.LeggiDatiEdge(StepL);
        }
        public EdgeF ClonaEdgeF()
        {
            EdgeF EF2 = new EdgeF();
            EF2.versoEF = this.versoEF;
            if (this.EF != null)
            {
                EF2.EF = this.EF.ClonaEdge();
            }
            return EF2;
        }
    }
}
