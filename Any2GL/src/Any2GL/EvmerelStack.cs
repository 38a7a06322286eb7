/*
 * Keeps a list of aligned components and sorts it along the axis stored in their matrices.
 */
using System.Collections.Generic;
using Any2GL;
using MELNOTOR;

namespace Any2GL
{
    public class EvmerelStack
    {
        public List<Componente> Componenti = new List<Componente>();

        /// <summary>
        /// Comparison for List.Sort: B1 comes first when B2 lies ahead along B1's axis, so
        /// components at 0 and 10 along that axis sort with the one at 0 first.
        /// </summary>
        public static int SortBeils(Componente B1, Componente B2)
        {
            if (B1 == B2)
                return 0;
            double[] B1B2 = new double[3];
            B1B2[0] = B2.compoMat[12] - B1.compoMat[12];
            B1B2[1] = B2.compoMat[13] - B1.compoMat[13];
            B1B2[2] = B2.compoMat[14] - B1.compoMat[14];
            double proiezione = B1.compoMat[8] * B1B2[0] +
                    B1.compoMat[9] * B1B2[1] +
                    B1.compoMat[10] * B1B2[2];
            if (proiezione < 0)
                return 1;
            if (proiezione == 0)
                return 0;
            return -1;

        }
        public void OrdinaBreils()
        {
            Componenti.Sort(SortBeils);
        }
    }
}
