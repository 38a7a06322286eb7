/*
 * Turns '#' into spaces and keeps field 0, without its quotes, as PartName.
 */
using System;
using MileLin;
namespace DrataTec
{
    public class PRODUCT
    {
        public string PartName;
        public PRODUCT(object[] StepL, string S)
        {
            string[] funz = GM.CampiFunzione(S.Replace('#', ' '));
            this.PartName = funz[0].Trim('\'');
            int[] funz2 = GM.IntegerArray(GM.CampiFunzione(funz[3]));
          
        }
    }
}
