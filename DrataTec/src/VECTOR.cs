/*
 * Holds a vector as its DIRECTION only, resolved from the record's second item through StepL and
 * cached in that slot. The Direction property returns that object's components.
 */
namespace DrataTec
{
    public class VECTOR
    {
        public DIRECTION DIRECTION;
        public double[] Direction
        {
            get
            {
                return DIRECTION.Direction;
            }
        }
        public VECTOR(object[] StepL,string S)
        {
            //#10=VECTOR('',#11,1.);
            string[] campi = GM.CampiFunzione(S);
            int IDt = GM.NumeroRiga(campi[1]);
            if (StepL[IDt] is string)
            {
                DIRECTION = new DIRECTION((string)StepL[IDt]);
                StepL[IDt] = DIRECTION;
            }
            else
            {
                DIRECTION = (DIRECTION)StepL[IDt];
            }
        }
    }
}
