/*
 * Holds one curve of a STEP model, either read from record lines by LeggiDatiEdge or built
 * directly from two vertices, and moved by a transform matrix. Reading starts from EDGE_CURVE,
 * which is the edge with its two vertices, or from EDGE, which is the curve itself. It passes
 * through a SURFACE_CURVE wrapper if there is one, then parses lines, circles, ellipses and
 * B-spline curves into coordinates, directions, radii, degree, knots and control points. The
 * integer fields are entity numbers used as indices into the record list; Init zeroes them.
 * ClonaEdge copies the parsed geometry so that the copy can be moved on its own.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DrataTec
{
    public enum EdgeType
    {
        LINE,
        CIRCLE,
        ELLIPSE,
        B_SPLINE_CURVE_WITH_KNOTS,
        B_SPLINE_CURVE
        
    }
    public class Edge
    {
        public EdgeType TipoE;
        public int DIRECTION;
        public int DIRECTION1;
        public int DIRECTION2;
        public int AXIS2_PLACEMENT_3D;
        public int CARTESIAN_POINT;
        public int VECTOR;
        public int EDGE;
        public int EDGE_CURVE;
        /// <summary>
        /// grado, multiplicicy, knot, rationalVals and isClosed are filled only for B-spline
        /// curves.
        /// </summary>
        public int grado;
        public bool isClosed;
        public int [] multiplicicy;
        public double [] knot;
        public double []  rationalVals;
        /// <summary>
        /// Holds the sense flag text of the edge curve, such as ".T.". It stays null when reading
        /// starts at EDGE without an edge curve.
        /// </summary>
        public string versoE;
        /// <summary>
        /// CARTESIAN_POINTs and punti run in parallel: punti[j] holds the coordinates of the point
        /// whose entity number is CARTESIAN_POINTs[j].
        /// </summary>
        public List<int> CARTESIAN_POINTs = new List<int>();
        public List<double[]> punti = new List<double[]>();
        /// <summary>
        /// Holds the start vertex, then the end vertex; when both references in the record match,
        /// both entries are the same object.
        /// </summary>
        public List<Vertex> VL = new List<Vertex>();
        /// <summary>
        /// R1 is the radius or the first semi-axis; R2 equals R1 for a circle and is the second
        /// semi-axis for an ellipse.
        /// </summary>
        public double R1;
        public double R2;
        public double[] punto;
        public double[] Direction1;
        public double[] Direction2;
        /// <summary>
        /// Expects StepL[n] to be the text of entity #n, beginning with its entity name, and needs
        /// EDGE_CURVE or EDGE set first.
        /// </summary>
        public void LeggiDatiEdge(string[] StepL)
        {
            // Edge curve fields are 1 start vertex, 2 end vertex, 3 curve geometry and 4 sense.
            // For example, EDGE_CURVE('',#5,#6,#7,.T.) gives vertices #5 and #6, EDGE 7 and versoE
            // ".T.".
            if (EDGE_CURVE != 0)
            {
                string[] campi = GM.CampiFunzione(StepL[EDGE_CURVE]);
                Vertex VE = new Vertex();
                VE.VERTEX_POINT = GM.NumeroRiga(campi[1]);
                VE.LeggiDatiVertex(StepL);
                VL.Add(VE);
                // Comparing the reference text avoids reading the same vertex twice and still
                // keeps VL at two entries.
                if (campi[1] == campi[2])
                {
                    VL.Add(VE);
                }
                else
                {
                    VE = new Vertex();
                    VE.VERTEX_POINT = GM.NumeroRiga(campi[2]);
                    VE.LeggiDatiVertex(StepL);
                    VL.Add(VE);
                }
                EDGE = GM.NumeroRiga(campi[3]);
                versoE = campi[4];
            }
            // A surface curve wraps the 3D curve in field 1, so EDGE is redirected to that curve
            // before its type is examined.
            if (StepL[EDGE].StartsWith("SURFACE_CURVE"))
            {
                string[] campi = GM.CampiFunzione(StepL[EDGE]);
                EDGE = GM.NumeroRiga(campi[1]);

            }
            // A complex record lists several entity groups on one line. It is recognised by
            // containing both names and is parsed from the B_SPLINE_CURVE group onward.
            if ((StepL[EDGE].Contains("BOUNDED_CURVE")) &&
                    (StepL[EDGE].Contains("B_SPLINE_CURVE")))
            {
                TipoE = EdgeType.B_SPLINE_CURVE;
                // Because the substring starts at the group name, no name field comes first: field
                // 0 is the degree, 1 the control point list and 3 the closed flag.
                string[] campi = GM.CampiFunzione(
                    StepL[EDGE].Substring(StepL[EDGE].IndexOf("B_SPLINE_CURVE")));
                isClosed = (campi[3] == ".T.");
                grado = Convert.ToInt32(campi[0]);
                string[] cps = GM.CampiFunzione(campi[1]);
                for (int j = 0; j < cps.Length; j++)
                {
                    CARTESIAN_POINTs.Add(GM.NumeroRiga(cps[j]));
                }
                // Each point record keeps its coordinates in field 1, so
                // CARTESIAN_POINT('',(1.,2.,0.)) gives {1,2,0}.
                for (int j = 0; j <CARTESIAN_POINTs.Count ; j++)
                {
                    campi = GM.CampiFunzione(StepL[CARTESIAN_POINTs[j]]);
                    cps = GM.CampiFunzione(campi[1]);
                    punti.Add(GM.DoubleArray(cps));
                }
                string s;
                if (StepL[EDGE].Contains("B_SPLINE_CURVE_WITH_KNOTS"))
                {
                    s = StepL[EDGE].Substring(StepL[EDGE].IndexOf("B_SPLINE_CURVE_WITH_KNOTS"));
                    campi = GM.CampiFunzione(s);
                    multiplicicy = GM.IntegerArray(GM.CampiFunzione(campi[0]));
                    knot = GM.DoubleArray(GM.CampiFunzione(campi[1]));
                }
                if (StepL[EDGE].Contains("RATIONAL_B_SPLINE_CURVE"))
                {
                    s = StepL[EDGE].Substring(StepL[EDGE].IndexOf("RATIONAL_B_SPLINE_CURVE"));
                    campi = GM.CampiFunzione(s);
                    // Field 0 can carry the rest of the record after the weights list, because
                    // CampiFunzione splits up to the line's last ')'. Cutting after the first ')'
                    // keeps only the list: "(1.,0.5,1.)) REPRESENTATION_ITEM('')" becomes
                    // "(1.,0.5,1.)".
                    if (campi[0].Contains(")"))
                    {
                        campi[0] = campi[0].Substring(0, campi[0].IndexOf(")") + 1);
                    }
                    rationalVals = GM.DoubleArray(GM.CampiFunzione(campi[0]));

                }
                return;
            }
            string tipostr =
            StepL[EDGE].Substring(0, StepL[EDGE].IndexOf("(")).Trim();
            // Tries every value from 0 to 99 by its enum name. If no name matches, TipoE is left
            // as (EdgeType)99, which the next check reports.
            for (int i = 0; i < 100; i++)
            {
                TipoE = (EdgeType)i;
                if (Convert.ToString(TipoE) == tipostr)
                {
                    break;
                }
            }
            // An unknown curve type shows a message box and returns with TipoE 99 and no geometry
            // read.
            if (TipoE == (EdgeType)99)
            {
                MessageBox.Show("Edge Type not Considered: "
                    + tipostr + "\r\n" + StepL[EDGE]);
                return;
            }

            string[] campi1 = GM.CampiFunzione(StepL[EDGE]);
            // LINE fields are 1 point and 2 vector, and the vector's field 1 is its direction.
            // Only that direction is kept, not the vector's magnitude.
            if (TipoE == EdgeType.LINE)
            {
                CARTESIAN_POINT = GM.NumeroRiga(campi1[1]);
                VECTOR = GM.NumeroRiga(campi1[2]);
                campi1 = GM.CampiFunzione(StepL[VECTOR]);
                DIRECTION = GM.NumeroRiga(campi1[1]);
                campi1 = GM.CampiFunzione(StepL[DIRECTION]);
                string[] dirs = GM.CampiFunzione(campi1[1]);
                this.Direction1 = GM.DoubleArray(dirs);
                campi1 = GM.CampiFunzione(StepL[CARTESIAN_POINT]);
                dirs = GM.CampiFunzione(campi1[1]);
                this.punto = GM.DoubleArray(dirs);
                
            }
            else if ((TipoE == EdgeType.CIRCLE) || (TipoE == EdgeType.ELLIPSE))
            {
                // Field 1 is the placement; field 2 is the circle's radius, or fields 2 and 3 are
                // the ellipse's semi-axes.
                R1 = GM.Double(campi1[2]);
                if (TipoE == EdgeType.ELLIPSE)
                {
                    R2 = GM.Double(campi1[3]);
                }
                else
                {
                    R2 = R1;
                }
                // Placement fields are 1 origin, 2 axis and 3 reference direction.
                AXIS2_PLACEMENT_3D = GM.NumeroRiga(campi1[1]);
                campi1 = GM.CampiFunzione(StepL[AXIS2_PLACEMENT_3D]);
                CARTESIAN_POINT = GM.NumeroRiga(campi1[1]);
                DIRECTION1 = GM.NumeroRiga(campi1[2]);
                DIRECTION2 = GM.NumeroRiga(campi1[3]);
                campi1 = GM.CampiFunzione(StepL[CARTESIAN_POINT]);
                string[] dirs = GM.CampiFunzione(campi1[1]);
                this.punto = GM.DoubleArray(dirs);
                campi1 = GM.CampiFunzione(StepL[DIRECTION1]);
                dirs = GM.CampiFunzione(campi1[1]);
                this.Direction1 = GM.DoubleArray(dirs);
                // The reference direction may be '$'. NumeroRiga then returns -1, which skips it
                // and leaves Direction2 null.
                if ((this.DIRECTION2 >= 0 ) && (StepL[DIRECTION2].Length > 0))
                {
                    campi1 = GM.CampiFunzione(StepL[DIRECTION2]);
                    dirs = GM.CampiFunzione(campi1[1]);
                    Direction2 = GM.DoubleArray(dirs);

                }
                
            }
            else if ((TipoE == EdgeType.B_SPLINE_CURVE_WITH_KNOTS) ||
                (TipoE == EdgeType.B_SPLINE_CURVE))
            {
                // Field 0 is the name in both records: degree 1, control points 2, closed flag
                // 4, and with knots also multiplicities 6, knots 7.
                int deltaCampi = 1;
                if (TipoE == EdgeType.B_SPLINE_CURVE)
                {
                    deltaCampi = 1;
                }
                else
                {
                    multiplicicy = GM.IntegerArray(GM.CampiFunzione(campi1[6]));
                    knot = GM.DoubleArray(GM.CampiFunzione(campi1[7]));
                }
                isClosed = (campi1[3 + deltaCampi] == ".T.");
                grado = Convert.ToInt32(campi1[0 + deltaCampi]);
                string[] cps = GM.CampiFunzione(campi1[deltaCampi + 1]);
                for (int j = 0; j < cps.Length; j++)
                {
                    CARTESIAN_POINTs.Add(GM.NumeroRiga(cps[j]));
                }
                for (int j = 0; j <CARTESIAN_POINTs.Count ; j++)
                {
                    campi1 = GM.CampiFunzione(StepL[CARTESIAN_POINTs[j]]);
                    cps = GM.CampiFunzione(campi1[1]);
                    punti.Add(GM.DoubleArray(cps));
                }
            }
        }
        /// <summary>
        /// Copies geometry arrays, vertices and control points, so moving the copy leaves this edge
        /// unchanged. Entity numbers other than EDGE stay at Init's zeros, and DIRECTION2 becomes
        /// -1 when there is no Direction2. When both VL entries share one vertex, the copy gets two
        /// separate vertex copies.
        /// </summary>
        public Edge ClonaEdge()
        {
            Edge E2 = new Edge();
            if (this.punto != null)
            {
                E2.punto = (double[])this.punto.Clone();
            }
            if (this.Direction1 != null)
            {
                E2.Direction1 = (double[])this.Direction1.Clone();
            }
            if (this.Direction2 != null)
            {
                E2.Direction2 = (double[])this.Direction2.Clone();
            }
            else
            {
                E2.DIRECTION2 = -1;
            }
            E2.grado = this.grado;
            E2.R1 = this.R1;
            E2.R2 = this.R2;
            E2.isClosed = this.isClosed;
            E2.knot = this.knot == null ? null : (double[])this.knot.Clone();
            E2.multiplicicy = this.multiplicicy == null ? null : (int[])this.multiplicicy.Clone();
            E2.rationalVals = this.rationalVals == null ? null : (double[])this.rationalVals.Clone();
            E2.TipoE = this.TipoE;
            E2.EDGE = this.EDGE; 
            if (this.versoE != null)
            {
                E2.versoE = (string) this.versoE.Clone();
            }
            foreach (var item in VL)
            {
                E2.VL.Add(item.ClonaVertex());
            }
            foreach (var item in punti)
            {
                E2.punti.Add((double[])item.Clone());
                // Takes the entity number at the same position as the point just copied, which
                // keeps both lists in step.
                E2.CARTESIAN_POINTs.Add(CARTESIAN_POINTs[E2.CARTESIAN_POINTs.Count]);
            }
            return E2;
        }
        /// <summary>
        /// Builds an edge from two vertices with sense ".T.". For LINE, punto is the midpoint and
        /// Direction1 the unit vector from V1 to V2: V1 (0,0,0) and V2 (2,0,0) give punto (1,0,0)
        /// and Direction1 (1,0,0). For CIRCLE, punto_ is the centre and Direction1_ the axis. Both
        /// arrays are stored, not copied, so normalising Direction1 also changes the caller's
        /// array. Direction2 is the unit vector from the centre to V1. Other types set only the
        /// vertices and the sense.
        /// </summary>
        public Edge(EdgeType TipoE_, Vertex V1, Vertex V2, double[] punto_, double[] Direction1_, double raggio_)
        {
            TipoE = TipoE_;
            VL.Add(V1);
            VL.Add(V2);
            versoE = ".T.";
            if (TipoE == EdgeType.LINE)
            {
                this.punto = new double[3] {(V1.vpunto[0] + V2.vpunto[0]) / 2,  (V1.vpunto[1] + V2.vpunto[1]) / 2,
                    (V1.vpunto[2] + V2.vpunto[2]) / 2};
                this.Direction1 = new double[3] { V2.vpunto[0] - V1.vpunto[0],  V2.vpunto[1] - V1.vpunto[1],
                    V2.vpunto[2] - V1.vpunto[2]  };
                double normaDue = MileLin.MELNOTORMath.
                    Sqrt(MileLin.MELNOTORMath.Pow(Direction1[0], 2) +
                    MileLin.MELNOTORMath.Pow(Direction1[1], 2) +
                    MileLin.MELNOTORMath.Pow(Direction1[2], 2));
                for (int i = 0; i < 3; i++)
                {
                    Direction1[i] /= normaDue;
                }
            }
            else if (TipoE == EdgeType.CIRCLE)
            {
                this.punto = punto_;
                this.Direction1 = Direction1_;
                double normaDue = MileLin.MELNOTORMath.
                    Sqrt(MileLin.MELNOTORMath.Pow(Direction1[0], 2) +
                    MileLin.MELNOTORMath.Pow(Direction1[1], 2) +
                    MileLin.MELNOTORMath.Pow(Direction1[2], 2));
                for (int i = 0; i < 3; i++)
                {
                    Direction1[i] /= normaDue;
                }
                this.Direction2 = new double[3] { V1.vpunto[0] - punto[0],  V1.vpunto[1] - punto[1],
                    V1.vpunto[2] - punto[2]  };
                normaDue = MileLin.MELNOTORMath.
                    Sqrt(MileLin.MELNOTORMath.Pow(Direction2[0], 2) +
                    MileLin.MELNOTORMath.Pow(Direction2[1], 2) +
                    MileLin.MELNOTORMath.Pow(Direction2[2], 2));
                for (int i = 0; i < 3; i++)
                {
                    Direction2[i] /= normaDue;
                }
            }
        }
        
        /// <summary>
        /// With EDGE_CURVE at 0, LeggiDatiEdge skips the edge curve step and starts at EDGE.
        /// </summary>
        public void Init()
        {
            DIRECTION1 = 0;
            DIRECTION2 = 0;
            this.AXIS2_PLACEMENT_3D = 0;
            this.CARTESIAN_POINT = 0;
            this.VECTOR = 0;
            this.EDGE = 0;
            this.EDGE_CURVE = 0;
        }


        public Edge()
        {

            Init();

        }
        /// <summary>
        /// Applies a matrix in the layout built by GM.GetMat. B-spline curves move their control
        /// points and other curves move punto. Directions are rotated without translation, and
        /// every array is updated in place, so a non-B-spline edge needs punto set.
        /// </summary>
        public void MuoviEdge(double[] Mat)
        {
            if (TipoE == EdgeType.B_SPLINE_CURVE_WITH_KNOTS ||
                TipoE == EdgeType.B_SPLINE_CURVE)
            {
                for (int i = 0; i < punti.Count; i++)
                {
                    GM.TransformPoint(punti[i], Mat, punti[i]);
                }
            }
            else
            {
                GM.TransformPoint(punto, Mat, punto);
            }
            if (Direction1 != null)
            {
                GM.TransformVector(Direction1, Mat, Direction1);    
            }
            if (Direction2 != null)
            {
                GM.TransformVector(Direction2, Mat, Direction2);    
            }
        }

    }
}
