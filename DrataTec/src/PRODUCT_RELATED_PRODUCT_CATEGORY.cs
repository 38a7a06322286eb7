/*
 * Turns '#' into spaces and stores the integer list parsed from field 2 in fileds2.
 */
using System;
using MileLin;
namespace DrataTec
{
    class PRODUCT_RELATED_PRODUCT_CATEGORY
    {
        public int[] fileds2;
        public PRODUCT_RELATED_PRODUCT_CATEGORY(string S)
        {
            string[] funz = GM.CampiFunzione(S.Replace('#', ' '));
            fileds2 = GM.IntegerArray(GM.CampiFunzione(funz[2]));
        }
    }
}
