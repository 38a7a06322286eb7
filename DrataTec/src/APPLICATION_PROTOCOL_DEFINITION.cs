/*
 * Parses the entity's fields with GM.CampiFunzione and stores none of them.
 */
using MileLin;
namespace DrataTec
{
    class APPLICATION_PROTOCOL_DEFINITION
    {
        public APPLICATION_PROTOCOL_DEFINITION(string S)
        {
            string[] funz = GM.CampiFunzione(S);
        }
    }
}
