/*
 * Holds a direction vector, built either from three given components or from the list in a
 * record's second item.
 */
namespace DrataTec
{
    public class DIRECTION
    {
        public double[] Direction;
        public DIRECTION(double x,double y,double z)
        {
            Direction = new double[] { x, y, z };
        }
        public DIRECTION(string S)
        {
            //(-1.,0.,0.)
            string[] campi = GM.CampiFunzione(S);
            campi = GM.CampiFunzione(campi[1]);
            Direction = GM.DoubleArray(campi);
            
        }
    }
}
