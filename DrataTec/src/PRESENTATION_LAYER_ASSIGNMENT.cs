/*
 * Splits the record into fields but stores nothing from it.
 */
using MileLin;
namespace DrataTec
{
    class PRESENTATION_LAYER_ASSIGNMENT
    {
        public PRESENTATION_LAYER_ASSIGNMENT(string S)
        {

            string[] funz3 = GM.CampiFunzione(S);

        }
    }
}
