/*
 * Declares an empty class that has only a parameterless constructor and holds no state.
 */
namespace JalvoVo
{
    public class Pila
    {
        public Pila()
        {
        }
    }
}
