/*
 * Reads a complex curve record and stores the real curve in SC, with the BOUNDED_CURVE object
 * acting only as its holder. A record that mentions B_SPLINE_CURVE is parsed into a
 * B_SPLINE_CURVE_WITH_KNOTS with points, knots and weights. Otherwise a SURFACE_CURVE part
 * supplies a reference that SA.LeggiCurva resolves. Each referenced entity goes through StepL,
 * where it is parsed once and cached in its slot.
 */
using System;
using MileLin;

namespace DrataTec
{
    public class BOUNDED_CURVE : STEP_CURVE
    {
        public STEP_CURVE SC;
        public BOUNDED_CURVE(StepAssembly2 SA, object[] StepL, string S)
        {


            int p;

            int IDt;
            //#879=(BOUNDED_CURVE()B_SPLINE_CURVE(3,(#880,#881,#882),.U.)B_SPLINE_CURVE_WITH_KNOTS((4,1,4),(0.,0.603480316974825,1.111962422566),
            //.UNSPECIFIED.)CURVE()GEOMETRIC_REPRESENTATION_ITEM()RATIONAL_B_SPLINE_CURVE((1.,1.,1.,1.))REPRESENTATION_ITEM('')SURFACE_CURVE('',#886,(#323),.PCURVE_S1.));;;;;;;;;;
            p = S.IndexOf("B_SPLINE_CURVE");
            // IndexOf returns the first occurrence, which can also lie inside
            // B_SPLINE_CURVE_WITH_KNOTS or RATIONAL_B_SPLINE_CURVE. Any of these names therefore
            // selects the spline branch.
            if (p >= 0)
            {
                string Sp;
                B_SPLINE_CURVE_WITH_KNOTS B11 = new B_SPLINE_CURVE_WITH_KNOTS();

                SC = B11;

                // Parsing starts at p, so the items read below come from that section and not from
                // text before it.
                string[] campi = GM.CampiFunzione(S.Substring(p));
                B11.isClosed = campi[3] == ".T.";
                B11.grado = Convert.ToInt32(campi[0]);
                string[] CampiPunti = GM.CampiFunzione(campi[1]);
                B11.CARTESIAN_POINTs = new CARTESIAN_POINT[CampiPunti.Length];
                for (int i = 0; i < CampiPunti.Length; i++)
                {

                    IDt = GM.NumeroRiga(CampiPunti[i]);
                    if (StepL[IDt] is string)
                    {
                        B11.CARTESIAN_POINTs[i] = new CARTESIAN_POINT((string)StepL[IDt]);
                        StepL[IDt] = B11.CARTESIAN_POINTs[i];
                    }
                    else
                        B11.CARTESIAN_POINTs[i] = (CARTESIAN_POINT)StepL[IDt];

                }
                if (S.Contains("B_SPLINE_CURVE_WITH_KNOTS"))
                {
                    Sp = S.Substring(S.IndexOf("B_SPLINE_CURVE_WITH_KNOTS"));
                    campi = GM.CampiFunzione(Sp);

                    B11.multiplicicy = GM.IntegerArray(GM.CampiFunzione(campi[0]));
                    B11.knot = GM.DoubleArray(GM.CampiFunzione(campi[1]));
                }

                if (S.Contains("RATIONAL_B_SPLINE_CURVE"))
                {
                    Sp = S.Substring(S.IndexOf("RATIONAL_B_SPLINE_CURVE"));
                    campi = GM.CampiFunzione(Sp);
                    // The weights are cut after the first ')', so any text that follows
                    // RATIONAL_B_SPLINE_CURVE's own list is dropped before the values are
                    // converted.
                    if (campi[0].Contains(")"))
                        campi[0] = campi[0].Substring(0, campi[0].IndexOf(")") + 1);
                    //((1.,1.,1.,1.))
                    B11.rationalVals = GM.DoubleArray(GM.CampiFunzione(campi[0]));
                }

                campi = null;
                CampiPunti = null;
                Sp = null;
            }
            else
            {
                p = S.IndexOf("SURFACE_CURVE");

                if (p >= 0)
                {
                    string[] campi = GM.CampiFunzione(S.Substring(p));
                    IDt = GM.NumeroRiga(campi[0]);
                    if (StepL[IDt] is string)
                    {

                        //#25=...(TOROIDAL_SURFACE('',#26,76.5,33.);;;;;(PARAMETER_VALUE(0.)),(PARAMETER_VALUE(140.)))SURFACE_OF_REVOLUTION('',#28,#29)

                        SC = SA.LeggiCurva( ((string)StepL[IDt]).Split('(')[0].Trim(), (string)StepL[IDt]);
                        StepL[IDt] = SC;

                    }
                    else
                        SC = (STEP_CURVE)StepL[IDt];

                    // SC stays null when the record has neither section. When resolution yields
                    // null, the index is reported through Macro.g_f_f.
                    if (SC == null)
                    {
                        Macro.g_f_f("II=" + IDt);
                    }
                }
            }






        }




    }
}
