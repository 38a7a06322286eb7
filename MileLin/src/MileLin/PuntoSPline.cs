/*
 * Holds a copied 3D point paired with a FacciaBlyR and an end flag.
 */
namespace MileLin
{
    public class PuntoSPline
    {
        public FacciaBlyR SPline;
        public bool end;
        public double[] Pt;

        public PuntoSPline(FacciaBlyR SP_,double[] Pt_, bool end_)
        {
            Pt = new double[3];
            SPline = SP_;
            end = end_;
            Pt[0] = Pt_[0]; Pt[1] = Pt_[1]; Pt[2] = Pt_[2];
        }
    }
}
