/*
 * Declares Asse, an empty class with only a parameterless constructor.
 */
namespace StepLib
{
    public class Asse
    {
        public Asse()
        { }

    }
}
