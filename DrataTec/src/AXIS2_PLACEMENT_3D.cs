/*
 * Builds a placement from one point and two optional directions. Each is resolved through StepL
 * with the same parse-once rule: a record string is parsed, then its slot is overwritten with the
 * object so that other references reuse it.
 */
namespace DrataTec
{
    public class AXIS2_PLACEMENT_3D
    {
        public CARTESIAN_POINT CARTESIAN_POINT;
        public DIRECTION DIRECTION1;
        public DIRECTION DIRECTION2;

        public double[] Direction1
        {
            get
            {
                return DIRECTION1.Direction;
            }
        }
        public double[] Direction2
        {
            get
            {
                return DIRECTION2.Direction;
            }
        }
        public double[] punto
        {
            get
            {
                return CARTESIAN_POINT.point;
            }
        }

        public AXIS2_PLACEMENT_3D(object[] StepL, string S)
        {
            //#165=AXIS2_PLACEMENT_3D('',#166,#167,#168);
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
            // A negative index from GM.NumeroRiga leaves DIRECTION1 null, and reading the
            // Direction1 property then throws NullReferenceException.
            if (IDt < 0)
            {
                DIRECTION1 = null;
            }
            else
            {
                if (StepL[IDt] is string)
                {
                    DIRECTION1 = new DIRECTION((string)StepL[IDt]);
                    StepL[IDt] = DIRECTION1;
                }
                else
                    DIRECTION1 = (DIRECTION)StepL[IDt];
            }
            IDt = GM.NumeroRiga(campi[3]);
            // The same rule applies as for the first direction: a negative index leaves DIRECTION2
            // null, so callers reading Direction2 must check for it first.
            if (IDt < 0)
            {
                DIRECTION2 = null;
            }
            else
            {
                if (StepL[IDt] is string)
                {
                    DIRECTION2 = new DIRECTION((string)StepL[IDt]);
                    StepL[IDt] = DIRECTION2;
                }
                else
                    DIRECTION2 = (DIRECTION)StepL[IDt];
            }
        }
    }
}
