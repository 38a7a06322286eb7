/*
 * Parses surface records into small typed objects that derive from an empty SURFACE base. Most of
 * them keep the placement reference as a raw index from GM.NumeroRiga, so the placement object is
 * not built here. Only SURFACE_OF_LINEAR_EXTRUSION takes StepL; it resolves its VECTOR and caches
 * it in the slot.
 */
using System;

namespace DrataTec
{
    //x100      48 C               11       31

    public class SURFACE
    {
        //placeholder classe
        public SURFACE()
        {
        }
    }
    /// <summary>
    /// Keeps only the placement index taken from campi[1].
    /// </summary>
    public class PLANE : SURFACE

    {
        /// <summary>
        /// Holds the index of the placement record, not the placement object.
        /// </summary>
        public int AXIS2_PLACEMENT_3D_;
        //x100      48 #148=PLANE('',#145);
        public PLANE(string S)
        {
            string[] campi;
           

           
            campi = GM.CampiFunzione(S);
            AXIS2_PLACEMENT_3D_ = GM.NumeroRiga(campi[1]);
           
        }
    }
    public class CYLINDRICAL_SURFACE : SURFACE
    {
        public int AXIS2_PLACEMENT_3D_;
        public double R1;
        //x100      84 C               11       33#777=CYLINDRICAL_SURFACE('',#704,69.5);
        public CYLINDRICAL_SURFACE(string S)
        {
            string[] campi;
            
            //#827=CYLINDRICAL_SURFACE('',#825,14.5);

            campi = GM.CampiFunzione(S);
            AXIS2_PLACEMENT_3D_ = GM.NumeroRiga(campi[1]);
            R1 = GM.Double(campi[2]);
        }
    }

    public class CONICAL_SURFACE : SURFACE
    {
        public int AXIS2_PLACEMENT_3D_;
        public double R1;
        public double R2;

        /// <param name="S"></param>
        /// <param name="useDeg"> se true il dato è in gradi</param>
        public CONICAL_SURFACE(string S, bool useDeg )
        {
            //#15=CONICAL_SURFACE('',#12,0.,0.392699081699);
            //#1553=CONICAL_SURFACE('',#1551,25.5,0.887282221226302);
            string[] campi;
           
            campi = GM.CampiFunzione(S);
            AXIS2_PLACEMENT_3D_ = GM.NumeroRiga(campi[1]);
            R1 = GM.Double(campi[2]);
            R2 = GM.Double(campi[3]);

            // With useDeg, the second value is converted from degrees to radians; for example, 45
            // becomes 45 × π/180 ≈ 0.7854. Otherwise the value is kept as read.
            if (useDeg)
                R2 *= (Double)Math.PI / 180.0d;
        }
    }

    public class SPHERICAL_SURFACE : SURFACE
    {
        //#34=SPHERICAL_SURFACE('',#30,35.);

        public int AXIS2_PLACEMENT_3D_;
        public double R1;

        //#893=SPHERICAL_SURFACE('',#891,31.5);
        public SPHERICAL_SURFACE(string S)
        {
            string[] campi;
            
            campi = GM.CampiFunzione(S);
            AXIS2_PLACEMENT_3D_ = GM.NumeroRiga(campi[1]);
            R1 = GM.Double(campi[2]);
        }
    }

    public class TOROIDAL_SURFACE : SURFACE
    {
        //#26=TOROIDAL_SURFACE('',#23,76.5,33.);
        public int AXIS2_PLACEMENT_3D_;
        public double R1;
        public double R2;
        public TOROIDAL_SURFACE(string S)
        {
            string[] campi;
         
            campi = GM.CampiFunzione(S);
            // Both radii are stored as read: R1 from campi[2] and R2 from campi[3].
            AXIS2_PLACEMENT_3D_ = GM.NumeroRiga(campi[1]);
            R1 = GM.Double(campi[2]);
            R2 = GM.Double(campi[3]);
        }
    }

    public class SURFACE_OF_REVOLUTION : SURFACE
    {
        /*
#393=SURFACE_OF_REVOLUTION('',#391,#392);
#747=SURFACE_OF_REVOLUTION('',#745,#746);
        */
        public Int32 field1;
        public Int32 AXIS1_PLACEMENT_;
        public SURFACE_OF_REVOLUTION(string S)
        {
           
            string[] campi = GM.CampiFunzione(S);
            // Both fields hold raw StepL indices, field1 from campi[1] and AXIS1_PLACEMENT_ from
            // campi[2]; neither referenced record is parsed here.
            field1 = GM.NumeroRiga(campi[1]);
            AXIS1_PLACEMENT_ = GM.NumeroRiga(campi[2]);
           
        }
    }

    public class SURFACE_OF_LINEAR_EXTRUSION : SURFACE
{
        //#94=SURFACE_OF_LINEAR_EXTRUSION('',#90,#91);
    public Int32 field1;
    public VECTOR VECTOR;

    public SURFACE_OF_LINEAR_EXTRUSION(object[] StepL ,string S)
    {
        //C      41 #657=SURFACE_OF_LINEAR_EXTRUSION('',#609,#658);
        //x100      41 C               11       48 #852=SURFACE_OF_LINEAR_EXTRUSION('',#850,#851);
        //x100      42 C               11       54 #1302=SURFACE_OF_LINEAR_EXTRUSION('',#1301,#1517);
        string[] campi;



        campi = GM.CampiFunzione(S);
        field1 = GM.NumeroRiga(campi[1]);
        // field1 stays a raw index. The second reference is resolved to a VECTOR and written back
        // into StepL, so a shared vector is built once.
        int IDt = GM.NumeroRiga(campi[2]);
        if (StepL[IDt] is string)
        {
            VECTOR = new VECTOR(StepL, (string)StepL[IDt]);
            StepL[IDt] = VECTOR;
        }
        else
        {
            VECTOR = (VECTOR)StepL[IDt];
        }
    }

}
}
