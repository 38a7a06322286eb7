/*
 * Holds a loop made of a single vertex, resolved through StepL and cached in its slot. punto reads
 * through VERTEX_POINT to the underlying CARTESIAN_POINT coordinates, so it throws
 * NullReferenceException if the vertex is missing.
 */
namespace DrataTec
{
    public class VERTEX_LOOP
    {
        public VERTEX_POINT VERTEX_POINT;
        public double[] punto
        {get{ return VERTEX_POINT.punto;}}
        

        public VERTEX_LOOP(StepAssembly2 SA,object[] StepL,string S)
        {
            //#409=VERTEX_LOOP('',#410);
            
            string[] campi;
           
            campi = GM.CampiFunzione(S);
            int IDt = GM.NumeroRiga(campi[1]);
            if (StepL[IDt] is string)
            {
                VERTEX_POINT = new VERTEX_POINT(StepL , (string)StepL[IDt]);
                StepL[IDt] = VERTEX_POINT;
            }
            else
                VERTEX_POINT = (VERTEX_POINT)StepL[IDt];
           
            
        }
    }
}
