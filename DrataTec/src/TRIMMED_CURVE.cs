/*
 * Holds a trimmed curve: the basis curve in SC, resolved by SA.LeggiCurva, and two end points that
 * LeggiP reads through StepL. EqualsTo compares two trimmed curves by their end points, in either
 * order.
 */
using System;
using MileLin;

namespace DrataTec
{
    public class TRIMMED_CURVE : STEP_CURVE
    {
        //#191=TRIMMED_CURVE('',#192,(PARAMETER_VALUE(0.)),(PARAMETER_VALUE(45.)),.T.,.PARAMETER.);
        public STEP_CURVE SC;
        public CARTESIAN_POINT P1;
        public CARTESIAN_POINT P2;

        public bool EqualsTo(TRIMMED_CURVE a)
        {

            // The end points must match within 0.0001, either in the same order (P1 with P1, P2
            // with P2) or reversed (P1 with P2, P2 with P1); for example, a curve from A to B
            // equals one from B to A. Both curves need P1 and P2 set, because their points are
            // read directly.
            if (MELNOTORMath.Vec3Distance(a.P1.point, this.P1.point) > 0.0001)
            {
                if (MELNOTORMath.Vec3Distance(a.P1.point, this.P2.point) > 0.0001) return false;

                if (MELNOTORMath.Vec3Distance(a.P2.point, this.P1.point) < 0.0001) return true;
                else
                    return false;

            }
            else if (MELNOTORMath.Vec3Distance(a.P2.point, this.P2.point) < 0.0001) return true;
            else
                return false;

        }

        /// <summary>
        /// Accepts either "(#n)" or a list holding "PARAMETER_VALUE(..)" and a reference, taking
        /// the comma item that holds the reference in that case.
        /// </summary>
        private void LeggiP(string S, object[] StepL, ref CARTESIAN_POINT P )
        {
            //#207=TRIMMED_CURVE('',#208,(PARAMETER_VALUE(0.)),(PARAMETER_VALUE(1.122731407205)),.T.,.PARAMETER.);
            int IDt;
  
            // For "(PARAMETER_VALUE(0.)),(#12)" the item holding "#12" is used; a
            // record with a parameter value only leaves the point unset.
            if(S.Contains("PARAMETER_VALUE"))
            {
                IDt = -1;
                foreach (string item in S.Split(','))
                {
                    // Trimming the parentheses turns (#12) into #12, while (PARAMETER_VALUE(0.))
                    // becomes PARAMETER_VALUE(0. and is skipped.
                    string t = item.Trim().Trim('(', ')').Trim();
                    if (t.StartsWith("#"))
                    {
                        IDt = Convert.ToInt32(t.Replace("#", ""));
                        break;
                    }
                }
                // P is left as it was, so a fresh field stays null.
                if (IDt < 0) return;
            }
            else
             IDt = Convert.ToInt32(S.Trim().TrimStart('(').TrimEnd(')').Replace("#", ""));

            //119, 40(PARAMETER_VALUE(0.)),
            //119, 40(#1790),

            if (StepL[IDt] is string)
            {
                P = new CARTESIAN_POINT((string)StepL[IDt]);
                StepL[IDt] = P;
            }
            else
                P = (CARTESIAN_POINT)StepL[IDt];

        }

        public TRIMMED_CURVE(StepAssembly2 SA, object[] StepL, string S)
        {
            string[] campi = GM.CampiFunzione(S);
            int IDt = GM.NumeroRiga(campi[1]);
            if (StepL[IDt] is string)
            {
                SC = SA.LeggiCurva( ((string)StepL[IDt]).Split('(')[0].Trim(), (string)StepL[IDt]);
                StepL[IDt] = SC;
            }
            else
                SC = (STEP_CURVE)StepL[IDt];
            // P1 and P2 are passed by ref, so LeggiP writes the fields directly.
            LeggiP(campi[2], StepL , ref P1);
            LeggiP(campi[3], StepL , ref P2);
            

        }
    }
}
