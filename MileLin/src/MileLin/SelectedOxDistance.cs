/*
 * Holds one selected reference: a type code (-1, 0 or 1), a coordinate triple, and an edge, face
 * and model. Dispose clears Selected on each one that is set and drops the face and model, but
 * keeps ERDef.
 */
using System.Windows.Forms;
using OpenTK;
using OpenTK.Graphics;

namespace MileLin
{
    public class SelectedOxDistance
    {
        public int type = -1; // -1 nessuno/ 0 punto su cilindro/ 1 punto su line
        public double[] Axis = new double[3];
        public EdgeBlyR ERDef;
        public FacciaBlyR FRDef;
        public ModelloBlyR MRDef;

        public void Dispose()
        {
            if (ERDef != null) ERDef.Selected = false;
            if (MRDef != null) MRDef.Selected = false;
            if (FRDef != null) FRDef.Selected = false;
            
            MRDef = null;
            FRDef = null;
        }

    }
}
