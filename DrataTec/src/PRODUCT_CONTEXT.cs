/*
 * Splits the context record into fields and keeps none of them.
 */
using MileLin;
namespace DrataTec
{
    class PRODUCT_CONTEXT
    {
        public PRODUCT_CONTEXT(string S)
        {
            string[] funz = GM.CampiFunzione(S);
        }
    }
}
