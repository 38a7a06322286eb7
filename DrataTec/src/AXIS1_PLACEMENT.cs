/*
 * Builds an axis from a point and a direction and resolves both references through StepL. A slot
 * that still holds a record string is parsed and replaced with the new object, so a point or
 * direction shared by several entities becomes one instance. The Direction and punto properties
 * pass straight through to those objects.
 */
namespace DrataTec
{
    public class AXIS1_PLACEMENT
    {
        public CARTESIAN_POINT CARTESIAN_POINT;

        public DIRECTION DIRECTION;


        public double[] Direction
        {
            get
            {
                return DIRECTION.Direction;
            }
        }
        public double[] punto
        {
            get
            {
                return CARTESIAN_POINT.point;
            }
        }

        public AXIS1_PLACEMENT(object[] StepL, string S)
        {
            //#1556=AXIS1_PLACEMENT('',#1557,#1558);
            string[] campi = GM.CampiFunzione(S);

            int IDt = GM.NumeroRiga(campi[1]);
            if (StepL[IDt] is string)
            {
                CARTESIAN_POINT = new CARTESIAN_POINT((string)StepL[IDt]);
                StepL[IDt] = CARTESIAN_POINT;
            }
            else
                CARTESIAN_POINT = (CARTESIAN_POINT)StepL[IDt];

            IDt = GM.NumeroRiga(campi[2]);
            if (StepL[IDt] is string)
            {
                DIRECTION = new DIRECTION((string)StepL[IDt]);
                StepL[IDt] = DIRECTION;
            }
            else
                DIRECTION = (DIRECTION)StepL[IDt];
        }
    }
}
