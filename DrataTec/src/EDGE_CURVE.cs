/*
 * Builds an edge from two vertices, a curve and a sense flag, resolving and caching each reference
 * through StepL. Both constructors add the new edge to SA.EDGE_CURVEL. The StepL caching in
 * ORIENTED_EDGE is what keeps an edge used by two faces from being listed twice.
 */
using System;
using MileLin;

namespace DrataTec
{
    public class EDGE_CURVE
    {
        public VERTEX_POINT VERTEX_POINT1;
        public VERTEX_POINT VERTEX_POINT2;

        public STEP_CURVE SC;
        public bool versoE;

        public MELNOTORCurve Curve;

        public EDGE_CURVE(StepAssembly2 SA)
        {
            SA.EDGE_CURVEL.Add(this);
        }
        public EDGE_CURVE(StepAssembly2 SA , object[] StepL, string S)
        {
            SA.EDGE_CURVEL.Add(this);
            string[] campi;
            //#160=EDGE_CURVE('',#134,#138,#157,.T.);
            campi = GM.CampiFunzione(S);
            int IDt = GM.NumeroRiga(campi[1]);
            if (StepL[IDt] is string)
            {
                VERTEX_POINT1 = new VERTEX_POINT(StepL, (string)StepL[IDt]);
                StepL[IDt] = VERTEX_POINT1;
            }
            else
                VERTEX_POINT1 = (VERTEX_POINT)StepL[IDt];
            var IDtOld = IDt;
            IDt = GM.NumeroRiga(campi[2]);
            // When both ends share an index, VERTEX_POINT2 is the same instance as VERTEX_POINT1.
            if(IDtOld != IDt)
            {
                if (StepL[IDt] is string)
                {
                    VERTEX_POINT2 = new VERTEX_POINT(StepL, (string)StepL[IDt]);
                    StepL[IDt] = VERTEX_POINT2;
                }
                else
                    VERTEX_POINT2 = (VERTEX_POINT)StepL[IDt];
            }
            else
                VERTEX_POINT2 = VERTEX_POINT1;
          

            IDt = GM.NumeroRiga(campi[3]);
            if (StepL[IDt] is string)
            {
                SC = SA.LeggiCurva((string)StepL[IDt]);
                StepL[IDt] = SC;
            }
            else
            { SC = (STEP_CURVE)StepL[IDt];
             }
            if (SC == null)
            {
                // When SA.LeggiCurva cannot build a curve it yields null, and the raw record is
                // then shown in a message box before parsing continues.
                System.Windows.Forms.MessageBox.Show(S);
            }
            // Only .F. after trimming gives false.
            versoE = campi[4].Trim() != ".F.";
          
            



        }



    }
}
