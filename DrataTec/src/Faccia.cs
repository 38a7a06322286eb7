/*
 * Holds one surface of a STEP model, either read from record lines by LeggiDatiFaccia or built
 * from an axis, a point and two values, and deep-copied by ClonaFaccia. TYPE_SURFACE must hold the
 * surface record's entity number before reading. The record text then selects one of several
 * cases: a complex bounded B-spline surface, a B-spline surface with knots, a surface of
 * revolution or linear extrusion built on a swept Edge, or a placement-based surface such as a
 * plane, cylinder, cone, sphere or torus. Entity numbers are followed through StepL to fill the
 * origin, directions, radii, degrees, knots and control point grids.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DrataTec
{
    public enum FaceType
    {
        PLANE,
        CYLINDRICAL_SURFACE,
        CONICAL_SURFACE,
        SPHERICAL_SURFACE,
        TOROIDAL_SURFACE,
        DEGENERATE_TOROIDAL_SURFACE,
        B_SPLINE_SURFACE,
        B_SPLINE_SURFACE_WITH_KNOTS,
        SURFACE_OF_REVOLUTION,
        SURFACE_OF_LINEAR_EXTRUSION
    }
    public class Faccia
    {
        public FaceType TipoF;
        /// <summary>
        /// The swept curve, set only for surfaces of revolution and of linear extrusion.
        /// </summary>
        public Edge BE;
        public int gradoU;
        public int gradoV;
        public bool closedU;
        public bool closedV;
        public double offset;
        /// <summary>
        /// multi_u, multi_v, kU, kV and rationalVals are filled only for B-spline surfaces;
        /// rationalVals holds one weight array per control point row.
        /// </summary>
        public int[] multi_u;
        public int[] multi_v;
        public double[] kU;
        public double[] kV;
        public double[][] rationalVals;
        /// <summary>
        /// These integers are entity numbers used as indices into the record list.
        /// </summary>
        public int CARTESIAN_POINT;
        public int DIRECTION1;
        public int DIRECTION2;
        public int TYPE_SURFACE;
        public int AXIS1_PLACEMENT;
        public int AXIS2_PLACEMENT_3D;
        public int VECTOR;
        public double[] Direction1;
        public double[] Direction2;
        public double[] punto;
        /// <summary>
        /// R1 is the radius of a cylinder, sphere or cone, or the major radius of a torus. R2 is a
        /// torus's minor radius or a cone's semi-angle.
        /// </summary>
        public double R1;
        public double R2;

        public void Init()
        {
            TYPE_SURFACE = 0;
            this.AXIS2_PLACEMENT_3D = 0;
            this.AXIS1_PLACEMENT = 0;
        }
        public bool versoF = true;
        /// <summary>
        /// CARTESIAN_POINTS and punti are grids of the same shape: punti[i][j] holds the
        /// coordinates of entity CARTESIAN_POINTS[i][j].
        /// </summary>
        public List<List<int>> CARTESIAN_POINTS = new List<List<int>>();
        public List<List<double[]>> punti = new List<List<double[]>>();
        public Faccia()
        {
            Init();
        }
        /// <summary>
        /// Clones the input arrays and scales the axis to unit length for Direction1. Direction2 is
        /// a perpendicular vector from GM.AskPerpendicular and is not scaled. For example, axis
        /// (0,0,2) becomes (0,0,1), with Direction2 (0,1,0).
        /// </summary>
        public Faccia(FaceType TipoF_, double[] asse_, double[] punto_, double raggio1, double value2)
        {
            Init();
            TipoF = TipoF_;
            R1 = raggio1;
            R2 = value2;
            punto = (double[])punto_.Clone();
            Direction1 = (double[])asse_.Clone();
            double normaUno = MileLin.MELNOTORMath.
                Sqrt(MileLin.MELNOTORMath.Pow(Direction1[0], 2) +
                MileLin.MELNOTORMath.Pow(Direction1[1], 2) +
                MileLin.MELNOTORMath.Pow(Direction1[2], 2));
            for (int i = 0; i < 3; i++)
            {
                Direction1[i] /= normaUno;
            }
            GM.AskPerpendicular(Direction1,ref Direction2);
        }

        /// <summary>
        /// useDeg says whether the cone angle in the record is in degrees; it affects only the
        /// CONICAL_SURFACE branch.
        /// </summary>
        public void LeggiDatiFaccia(string[] StepL, bool useDeg)
        {
            // A complex record that holds both names is parsed from its B_SPLINE_SURFACE group
            // onward. Field 0 is the U degree, 1 the V degree, 2 the control point grid, and 4 and
            // 5 the closed flags.
            if ((StepL[TYPE_SURFACE].Contains("BOUNDED_SURFACE")) &&
                (StepL[TYPE_SURFACE].Contains("B_SPLINE_SURFACE")))
            {
                TipoF = FaceType.B_SPLINE_SURFACE;
                string s = StepL[TYPE_SURFACE].Substring(StepL[TYPE_SURFACE].IndexOf("B_SPLINE_SURFACE"));
                string[] campi = GM.CampiFunzione(s);
                gradoU = GM.NumeroRiga(campi[0]);
                gradoV = GM.NumeroRiga(campi[1]);
                closedU = (campi[4] == ".T.");
                closedV = (campi[5] == ".T.");
                List<int> cpoints;
                bool isOld = true;
                // Reads the consecutive fields from 2 onward that start with '(' as control point
                // grids, each inner list being one row, so "((#1,#2),(#3,#4))" gives rows [1,2]
                // and [3,4]. The first field that does not start with '(' ends the scan, and no
                // later field is read.
                for (int i = 2; i < campi.Length; i++)
                {
                    if (campi[i].StartsWith("(") && isOld != false)
                    {


                        string[] cps = GM.CampiFunzione(campi[i]);
                        for (int j = 0; j < cps.Length; j++)
                        {
                            cpoints = new List<int>();
                            string[] po = GM.CampiFunzione(cps[j]);
                            for (int k = 0; k < po.Length; k++)
                            {
                                cpoints.Add(GM.NumeroRiga(po[k]));
                            }
                            CARTESIAN_POINTS.Add(cpoints);
                        }
                    }
                    else
                    {
                        isOld = false;
                        continue;
                    }

                }
                // Loads each control point's coordinates from field 1 of its record.
                for (int i = 0; i < CARTESIAN_POINTS.Count; i++)
                {
                    punti.Add(new List<double[]>());
                    for (int j = 0; j < CARTESIAN_POINTS[i].Count; j++)
                    {
                        campi = GM.CampiFunzione(StepL[CARTESIAN_POINTS[i][j]]);
                        string[] cps = GM.CampiFunzione(campi[1]);
                        punti[i].Add(GM.DoubleArray(cps));
                    }

                }
                // Fields 0 to 3 of this group are the U multiplicities, V multiplicities, U knots
                // and V knots.
                if (StepL[TYPE_SURFACE].Contains("B_SPLINE_SURFACE_WITH_KNOTS"))
                {
                    s = StepL[TYPE_SURFACE].Substring(StepL[TYPE_SURFACE].IndexOf("B_SPLINE_SURFACE_WITH_KNOTS"));
                    campi = GM.CampiFunzione(s);
                    multi_u = GM.IntegerArray(GM.CampiFunzione(campi[0]));
                    multi_v = GM.IntegerArray(GM.CampiFunzione(campi[1]));
                    kU = GM.DoubleArray(GM.CampiFunzione(campi[2]));
                    kV = GM.DoubleArray(GM.CampiFunzione(campi[3]));
                }
                if (StepL[TYPE_SURFACE].Contains("RATIONAL_B_SPLINE_SURFACE"))
                {
                    s = StepL[TYPE_SURFACE].Substring(StepL[TYPE_SURFACE].IndexOf("RATIONAL_B_SPLINE_SURFACE"));
                    campi = GM.CampiFunzione(s);
                    // Field 0 is the weight grid. Each row is cut after its first ')' because the
                    // last row can carry the rest of the record, as in the curve reader.
                    campi = GM.CampiFunzione(campi[0]);
                    rationalVals = new double[campi.Length][];
                    for (int i = 0; i < campi.Length; i++)
                    {
                        if (campi[i].Contains(")"))
                        {
                            campi[i] = campi[i].Substring(0, campi[i].IndexOf(")") + 1);
                        }
                        string[] cps1 = GM.CampiFunzione(campi[i]);
                        rationalVals[i] = GM.DoubleArray(cps1);

                    }
                }



            }
            else
            {
                // The entity name before the first '(' is matched against the FaceType names. If
                // none matches, TipoF is left as (FaceType)99, and the method shows a message and
                // returns without reading anything.
                string tipostr =
                StepL[TYPE_SURFACE].Substring(0, StepL[TYPE_SURFACE].IndexOf("(")).Trim();
                for (int i = 0; i < 100; i++)
                {
                    TipoF = (FaceType)i;
                    if (Convert.ToString(TipoF) == tipostr)
                    {
                        break;
                    }
                }
                if (TipoF == (FaceType)99)
                {
                    MessageBox.Show("Face Type not Considered: "
                        + StepL[TYPE_SURFACE]);
                    return;
                }
                string[] campi = GM.CampiFunzione(StepL[TYPE_SURFACE]);
                // With the name at field 0, the fields are 1 and 2 degrees, 3 control point grid,
                // 5 and 6 closed flags, 8 and 9 multiplicities, and 10 and 11 knots.
                if (TipoF == FaceType.B_SPLINE_SURFACE_WITH_KNOTS)
                {
                    gradoU = GM.NumeroRiga(campi[1]);
                    gradoV = GM.NumeroRiga(campi[2]);
                    closedU = (campi[5] == ".T.");
                    closedV = (campi[6] == ".T.");
                    multi_u = GM.IntegerArray(GM.CampiFunzione(campi[8]));
                    multi_v = GM.IntegerArray(GM.CampiFunzione(campi[9]));
                    kU = GM.DoubleArray(GM.CampiFunzione(campi[10]));
                    kV = GM.DoubleArray(GM.CampiFunzione(campi[11]));
                    string[] cps = GM.CampiFunzione(campi[3]);
                    for (int i = 0; i < cps.Length; i++)
                    {
                        CARTESIAN_POINTS.Add(new List<int>());
                        string[] po = GM.CampiFunzione(cps[i]);
                        for (int j = 0; j < po.Length; j++)
                        {
                            CARTESIAN_POINTS[i].Add(GM.NumeroRiga(po[j]));
                        }
                    }
                    for (int i = 0; i < CARTESIAN_POINTS.Count; i++)
                    {
                        punti.Add(new List<double[]>());
                        for (int j = 0; j < CARTESIAN_POINTS[i].Count; j++)
                        {
                            campi = GM.CampiFunzione(StepL[CARTESIAN_POINTS[i][j]]);
                            cps = GM.CampiFunzione(campi[1]);
                            punti[i].Add(GM.DoubleArray(cps));
                        }

                    }
                }
                else if (TipoF == FaceType.SURFACE_OF_REVOLUTION)
                {
                    // Revolution fields are 1, the swept curve read as an Edge from its curve
                    // record, and 2, an axis placement whose fields 1 and 2 give the origin and
                    // the axis direction.
                    BE = new Edge();
                    BE.EDGE = GM.NumeroRiga(campi[1]);
                    AXIS1_PLACEMENT = GM.NumeroRiga(campi[2]);
                    BE.LeggiDatiEdge(StepL);
                    campi = GM.CampiFunzione(StepL[AXIS1_PLACEMENT]);
                    CARTESIAN_POINT = GM.NumeroRiga(campi[1]);
                    DIRECTION1 = GM.NumeroRiga(campi[2]);
                    campi = GM.CampiFunzione(StepL[CARTESIAN_POINT]);
                    string[] dirs = GM.CampiFunzione(campi[1]);
                    punto = GM.DoubleArray(dirs);
                    campi = GM.CampiFunzione(StepL[DIRECTION1]);
                    dirs = GM.CampiFunzione(campi[1]);
                    Direction1 = GM.DoubleArray(dirs);
                }
                else if (TipoF == FaceType.SURFACE_OF_LINEAR_EXTRUSION)
                {
                    // Extrusion fields are 1 swept curve and 2 vector. Only the vector's direction
                    // is kept, in Direction1.
                    BE = new Edge();
                    BE.EDGE = GM.NumeroRiga(campi[1]);
                    BE.LeggiDatiEdge(StepL);
                    VECTOR = GM.NumeroRiga(campi[2]);
                    campi = GM.CampiFunzione(StepL[VECTOR]);
                    DIRECTION1 = GM.NumeroRiga(campi[1]);
                    campi = GM.CampiFunzione(StepL[DIRECTION1]);
                    string[] dirs = GM.CampiFunzione(campi[1]);
                    Direction1 = GM.DoubleArray(dirs);
                }
                else
                {
                    // Placement surfaces keep the placement in field 1; a PLANE reads no radius.
                    AXIS2_PLACEMENT_3D = GM.NumeroRiga(campi[1]);
                    if ((TipoF == FaceType.CYLINDRICAL_SURFACE) ||
                     (TipoF == FaceType.SPHERICAL_SURFACE))
                    {
                        R1 = GM.Double(campi[2]);
                    }
                    if ((TipoF == FaceType.CONICAL_SURFACE) ||
                        (TipoF == FaceType.TOROIDAL_SURFACE) ||
                        (TipoF == FaceType.DEGENERATE_TOROIDAL_SURFACE))
                    {
                        R1 = GM.Double(campi[2]);
                        R2 = GM.Double(campi[3]);
                        if (TipoF == FaceType.CONICAL_SURFACE)
                        {
                            // With useDeg the angle becomes radians, so 30 gives about 0.5236;
                            // otherwise R2 keeps the record value.
                            if (useDeg)
                            {
                                R2 = GM.Double(campi[3]) * (Math.PI / 180.0);
                            }
                            else
                            {
                                R2 = GM.Double(campi[3]);
                                try
                                {
                                    campi[3] = (Convert.ToSingle(campi[3]) *(180.0 / Math.PI)).ToString();
                                }
                                catch (Exception )
                                {
                                }
                            }
                        }
                    }
                    // Placement fields 1 to 3 give the origin, the axis and the reference
                    // direction.
                    campi = GM.CampiFunzione(StepL[this.AXIS2_PLACEMENT_3D]);
                    CARTESIAN_POINT = GM.NumeroRiga(campi[1]);
                    DIRECTION1 = GM.NumeroRiga(campi[2]);
                    DIRECTION2 = GM.NumeroRiga(campi[3]);
                    campi = GM.CampiFunzione(StepL[CARTESIAN_POINT]);
                    string[] dirs = GM.CampiFunzione(campi[1]);
                    punto = GM.DoubleArray(dirs);
                    campi = GM.CampiFunzione(StepL[DIRECTION1]);
                    dirs = GM.CampiFunzione(campi[1]);
                    Direction1 = GM.DoubleArray(dirs);
                    campi = GM.CampiFunzione(StepL[DIRECTION2]);
                    dirs = GM.CampiFunzione(campi[1]);
                    Direction2 = GM.DoubleArray(dirs);
                }

            }
        }

        /// <summary>
        /// Deep-copies the geometry, knots, weights, grids and swept curve. TYPE_SURFACE is kept,
        /// DIRECTION2 is always -1, and the other entity numbers stay at their defaults.
        /// </summary>
        public Faccia ClonaFaccia()
        {
            Faccia F2 = new Faccia();
            F2.TYPE_SURFACE = this.TYPE_SURFACE;
            F2.TipoF = this.TipoF;
            F2.gradoU = this.gradoU;
            F2.gradoV = this.gradoV;
            F2.closedU = this.closedU;
            F2.closedV = this.closedV;
            F2.R1 = this.R1;
            F2.R2 = this.R2;
            if (this.multi_u != null) F2.multi_u = (int[])this.multi_u.Clone();
            if (this.multi_v != null) F2.multi_v = (int[])this.multi_v.Clone();
            if (this.kU != null) F2.kU = (double[])this.kU.Clone();
            if (this.kV != null) F2.kV = (double[])this.kV.Clone();
            if (this.rationalVals != null)
            {
                F2.rationalVals = new double[this.rationalVals.Length][];
                for (int i = 0; i < this.rationalVals.Length; i++)
                {
                    F2.rationalVals[i] = this.rationalVals[i] == null ? null : (double[])this.rationalVals[i].Clone();
                }
            }

            if (punto != null)
            {
                F2.punto = (double[])this.punto.Clone();
            }
            List<double[]> v1 = new List<double[]>();
            foreach (var item in this.punti)
            {
                v1 = new List<double[]>();
                foreach (var item1 in item)
                {
                    v1.Add((double[])item1.Clone());
                }
                F2.punti.Add(v1);
            }
            List<int> v2;
            foreach (var item in this.CARTESIAN_POINTS)
            {
                v2 = new List<int>();
                F2.CARTESIAN_POINTS.Add(v2);
                foreach (var item1 in item)
                {
                    v2.Add(item1);
                }
            }
            if (this.Direction1 != null)
            {
                F2.Direction1 = (double[])this.Direction1.Clone();
            }

            if (this.Direction2 != null)
            {
                F2.Direction2 = (double[])this.Direction2.Clone();
            }
            F2.DIRECTION2 = -1;
            if (this.BE != null)
            {
                F2.BE = BE.ClonaEdge();
            }
            return F2;
        }

    }

    
}
