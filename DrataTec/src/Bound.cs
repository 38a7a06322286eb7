/*
 * Reads one face bound from STEP record lines indexed by entity number. It follows the bound
 * record to its loop, then builds either a single Vertex or a list of oriented edges, and each of
 * these reads its own records. FACE_OUTER_BOUND must hold the bound record's number before
 * LeggiDatiBound runs, and ClonaBound deep-copies the parsed geometry.
 */
using System;
using System.Collections.Generic;

namespace DrataTec
{
    public class Bound
    {
        public string versoB;
        public int EDGE_LOOP;
        public int FACE_OUTER_BOUND;
        public List<EdgeF> ELB = new List<EdgeF>();
        public Vertex V;
        public Bound()
        {
            EDGE_LOOP = 0;
            FACE_OUTER_BOUND = 0;
            versoB = ".T.";
        }
        /// <summary>
        /// Field 1 of the bound record is the loop reference and field 2 is the orientation flag.
        /// In the loop record, field 1 is either the vertex reference or the list of oriented edge
        /// references.
        /// </summary>
        public void LeggiDatiBound(string[] StepL)
        {
            string[] campi = GM.CampiFunzione(StepL[FACE_OUTER_BOUND]);
            EDGE_LOOP = GM.NumeroRiga(campi[1]);
            versoB = campi[2];
            campi = GM.CampiFunzione(StepL[EDGE_LOOP]);
            if (StepL[EDGE_LOOP].StartsWith("VERTEX_LOOP"))
            {
                V = new Vertex();
                V.VERTEX_POINT = GM.NumeroRiga(campi[1]);
                V.LeggiDatiVertex(StepL);
            }
            else
            {
                string[] campi1 = GM.CampiFunzione(campi[1]);
                for (int j = 0; j < campi1.Length; j++)
                {
                    EdgeF EF = new EdgeF();
                    EF.ORIENTED_EDGE = GM.NumeroRiga(campi1[j]);
                    EF.LeggiDatiEdgeF(StepL);
                    ELB.Add(EF);
                }
            }

        }
        /// <summary>
        /// Entity numbers are not copied, so the clone keeps the constructor's zeros and cannot be
        /// read again from StepL.
        /// </summary>
        public Bound ClonaBound()
        {
            Bound B2 = new Bound();
            B2.versoB = this.versoB;
            foreach (var item in this.ELB)
            {
                B2.ELB.Add(item.ClonaEdgeF());
            }
            if (V != null)
            {
                B2.V = V.ClonaVertex();
            }
            return B2;
        }

    }
}
