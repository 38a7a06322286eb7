/*
 * Reads the face bounds of a STEP boundary representation. A FACE_BOUND resolves its loop
 * reference through the StepL table, building an EDGE_LOOP or VERTEX_LOOP from the raw string and
 * caching it back in the slot so later references share one object. BOUNDARY_CURVE instead builds
 * an edge loop whose entries are composite curve segments, resolved and cached the same way. The
 * type field is -1 when the static StepAssembly2.NoOuterBound flag is set, and otherwise stays 0
 * until a subclass sets it.
 */
using System;
using System.Collections.Generic;
using MileLin;

namespace DrataTec
{
    public class FACE_BOUND
    {
        //Logical type;
        public int type;

        public bool versoB;
        public EDGE_LOOP EDGE_LOOP;
        public VERTEX_LOOP VERTEX_LOOP;

        public FACE_BOUND()
        {
            // Both constructors check the static flag, so BOUNDARY_CURVE, which calls this one
            // implicitly, also gets type -1 when the flag is set.
            if (StepAssembly2.NoOuterBound)
            {
                type = -1;
            }
        }

        public FACE_BOUND(StepAssembly2 SA, object[] StepL, string S)
        {
            if (StepAssembly2.NoOuterBound)
            {
                type = -1;
            }
            List<string> Campi = GM.CampiFunzione(S);
            // Orientation is true unless field 2, trimmed, is exactly ".F."; any other text,
            // including ".T.", gives true.
            versoB = Campi[2].Trim() != ".F.";
            int nr = GM.NumeroRiga(Campi[1]);

            if (StepL[nr] is string)
            {
                string s = (string)StepL[nr];
                // The choice is made by substring: any raw text containing "EDGE_LOOP" becomes an
                // edge loop, and everything else becomes a vertex loop.
                if (s.Contains("EDGE_LOOP")) 
                {
                    EDGE_LOOP = new EDGE_LOOP(SA, StepL, (string)StepL[nr]);
                    StepL[nr] = EDGE_LOOP;
                }
                else  
                {
                    VERTEX_LOOP = new VERTEX_LOOP(SA, StepL, (string)StepL[nr]);
                    StepL[nr] = VERTEX_LOOP;
                }
            }
            else
            {
                // If the slot already holds an object of neither loop type, both loop fields stay
                // null.
                if (StepL[nr] is EDGE_LOOP)
                {
                    EDGE_LOOP = (EDGE_LOOP) StepL[nr];
                }
                else  
                {
                    if (StepL[nr] is VERTEX_LOOP)
                    {
                        VERTEX_LOOP = (VERTEX_LOOP) StepL[nr];
                    }
                }
            }
        }
    }

    public class BOUNDARY_CURVE:FACE_BOUND
    {
        public BOUNDARY_CURVE(StepAssembly2 SA, object[] StepL, string S)
        {
            // '#' is removed entirely here, so a field 1 such as "(12,14)" yields the numbers 12
            // and 14, which are used as StepL indexes.
            List<string> Campi = GM.CampiFunzione(S.Replace("#", ""));
            int[] numbers = GM.IntegerArray(GM.CampiFunzione(Campi[1]));

            EDGE_LOOP = new EDGE_LOOP();
            EDGE_LOOP.ORIENTED_EDGEs = new COMPOSITE_CURVE_SEGMENT[numbers.Length];

            // Segments keep the order of the reference list, and each string slot is replaced by
            // its built segment so it is parsed only once.
            for (int i = 0; i < numbers.Length; i++)
            {
                int n=numbers[i];

                if (StepL[n] is string)
                {
                    EDGE_LOOP.ORIENTED_EDGEs[i] =
                        new COMPOSITE_CURVE_SEGMENT(SA, StepL, (string) StepL[n]);
                    StepL[n] = EDGE_LOOP.ORIENTED_EDGEs[i];
                }
                else
                {
                    EDGE_LOOP.ORIENTED_EDGEs[i] =
                        (COMPOSITE_CURVE_SEGMENT) StepL[n];
                }
            }
        }
    }
}
