/*
 * Parses a point record in two steps, first the outer items and then the list in the second item,
 * into a double array of coordinates.
 */
namespace DrataTec
{
    public class CARTESIAN_POINT
    {
        //#114=CARTESIAN_POINT('',(28.,-45.795925700491598,-17.06812267013));
        public double[] point;
        public CARTESIAN_POINT(string S)
        {
          
            string[] campi = GM.CampiFunzione(S);
            campi = GM.CampiFunzione(campi[1]);
            point = GM.DoubleArray(campi);
        }
    }
}
