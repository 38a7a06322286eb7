/*
 * Splits the record into fields and stores none of them.
 */
using MileLin;
namespace DrataTec
{
    public class PRODUCT_DEFINITION_CONTEXT
    {
        public PRODUCT_DEFINITION_CONTEXT(object[] StepL, string S)
        {
            string[] funz = GM.CampiFunzione(S);
        }
    }
}
