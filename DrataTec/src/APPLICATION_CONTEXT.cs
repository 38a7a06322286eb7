/*
 * Splits the entity text into fields but keeps nothing from them.
 */
using MileLin;
namespace DrataTec
{
    class APPLICATION_CONTEXT
    {
        public APPLICATION_CONTEXT(string S)
        {
            string[] funz = GM.CampiFunzione(S);
        }
    }
}
