/*
 * Reads an RGB triple from fields 1 to 3 of a colour record using invariant culture, and falls
 * back to white when parsing fails.
 */
namespace DrataTec
{
    public class COLOUR_RGB
    {
        public double[] rgb;
        public COLOUR_RGB(string S)
        {
            if (this.rgb != null)
            {
                return;
            }
            string[] funz = GM.CampiFunzione(S);
            // Each value goes through Convert.ToSingle, so it has float precision before it widens
            // to double. A missing field or unparsable text makes all three components 1.0.
            try
            {
                this.rgb = new double[]
                {
                    System.Convert.ToSingle(funz[1], System.Globalization.CultureInfo.InvariantCulture),
                    System.Convert.ToSingle(funz[2], System.Globalization.CultureInfo.InvariantCulture),
                    System.Convert.ToSingle(funz[3], System.Globalization.CultureInfo.InvariantCulture)
                };
            }
            catch (System.Exception)
            {
                this.rgb = new double[]
                {
                    1.0,
                    1.0,
                    1.0
                };
            }
        }
    }
}
