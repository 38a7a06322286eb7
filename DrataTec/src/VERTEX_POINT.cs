/*
 * Wraps a CARTESIAN_POINT resolved from campi[1] through StepL. A newly parsed point is cached in
 * its slot, so vertices that share a point share the same instance.
 */
namespace DrataTec
{
    public class VERTEX_POINT
    {
        //#153=VERTEX_POINT('',#114);
        public CARTESIAN_POINT CARTESIAN_POINT;
        public double[] punto
        { get { return CARTESIAN_POINT.point; }}

        /// <summary>
        /// Leaves CARTESIAN_POINT null, so punto throws NullReferenceException until the point is
        /// set.
        /// </summary>
        public VERTEX_POINT()
        { }
        public VERTEX_POINT(object[] StepL,string S)
        {
            
             string[] campi;
           
            campi = GM.CampiFunzione(S);
            int IDt = GM.NumeroRiga(campi[1]);
            if (StepL[IDt] is string)
            {
                CARTESIAN_POINT = new CARTESIAN_POINT((string)StepL[IDt]);
                StepL[IDt] = CARTESIAN_POINT;
            }
            else
                CARTESIAN_POINT = (CARTESIAN_POINT)StepL[IDt];
       }
    }
}
