/*
 * Reads a STEP-style model, held as an array of record strings indexed by entity number, into a
 * tree of faces, bounds, oriented edges, edges and vertices, and can also build edges and faces
 * directly from geometry. Control runs from AdvancedFace to its Bound list, then to each EdgeF and
 * its Edge, then to the edge's Vertex objects; the face's surface goes into a Faccia shared
 * through a caller-supplied list. Before any Leggi method runs, the caller must set the matching
 * entity-number field, because each method looks up its record with that number. The Clona methods
 * build deep copies of the parsed geometry, and MuoviEdge transforms an edge in place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using System.Windows;

using Microsoft.Win32;


namespace StepLib
{
    /// <summary>
    /// Holds one curve: its type, the entity numbers of the records it was read from, and its
    /// geometry. LINE and conic curves use punto and the direction arrays, while B-spline curves
    /// use punti. ExtraDataE keeps the remaining parameters as text.
    /// </summary>
    public class Edge
    {
        public EdgeType TipoE;
        public List<int> CARTESIAN_POINTs = new List<int>();
        public int DIRECTION;
        public int DIRECTION1;
        public int DIRECTION2;
        public int AXIS2_PLACEMENT_3D;
        public int CARTESIAN_POINT;
        public int VECTOR;
        public int EDGE;
        public int EDGE_CURVE;
        public int grado;
        public string versoE;
        public double[] punto; //begin Point
        public double[] Direction1;
        public double[] Direction2;
        public string ExtraDataE;
        public List<double[]> punti = new List<double[]>();
        public List<Vertex> VL = new List<Vertex>();
        /// <summary>
        /// Builds an edge from two vertices instead of from records, with orientation ".T.". For a
        /// LINE, punto is the midpoint and Direction1 is the unit vector from V1 to V2: V1 (0,0,0)
        /// and V2 (2,0,0) give punto (1,0,0) and Direction1 (1,0,0) after dividing by the length 2.
        /// The last three arguments are used only for CIRCLE.
        /// </summary>
        public Edge(EdgeType TipoE_, Vertex V1, Vertex V2, double[] punto_, double[] Direction1_, double raggio_)
        {
            TipoE = TipoE_;

            VL.Add(V1);
            VL.Add(V2);
            versoE = ".T.";
            ExtraDataE = "";
            if (TipoE == EdgeType.LINE)
            {
                punto = new double[3]{(V1.vpunto[0] + V2.vpunto[0]) / 2,
		                              (V1.vpunto[1] + V2.vpunto[1]) / 2,
		                              (V1.vpunto[2] + V2.vpunto[2]) / 2};
                Direction1 = new double[3]{V2.vpunto[0] - V1.vpunto[0],
                                           V2.vpunto[1] - V1.vpunto[1],
                                           V2.vpunto[2] - V1.vpunto[2]};
                double value = Math.Sqrt(Math.Pow(Direction1[0], 2) + Math.Pow(Direction1[1], 2) + Math.Pow(Direction1[2], 2));
                for (int ii = 0; ii < 3; ii++)
                    Direction1[ii] /= value;
            }
            else if (TipoE == EdgeType.CIRCLE)
            {
                // The caller's arrays are stored, not copied, so the normalisation below also
                // changes the Direction1_ array passed in.
                punto = punto_;
                Direction1 = Direction1_;
                double value = Math.Sqrt(Math.Pow(Direction1[0], 2) + Math.Pow(Direction1[1], 2) + Math.Pow(Direction1[2], 2));
                for (int ii = 0; ii < 3; ii++)
                    Direction1[ii] /= value;
                // The reference direction points from the centre to the start vertex. With centre
                // (0,0,0) and V1 at (3,0,0), Direction2 becomes (1,0,0).
                Direction2 = new double[3]{V1.vpunto[0] - punto[0],
		                                   V1.vpunto[1] - punto[1],
		                                   V1.vpunto[2] - punto[2]};
                value = Math.Sqrt(Math.Pow(Direction2[0], 2) + Math.Pow(Direction2[1], 2) + Math.Pow(Direction2[2], 2));
                for (int ii = 0; ii < 3; ii++)
                    Direction2[ii] /= value;
                // Only the radius is kept, as text, with a leading comma so it can be appended
                // after the placement field.
                ExtraDataE = "," + GM.DD(raggio_);
            }
        }

        /// <summary>
        /// Clears the entity numbers; DIRECTION, grado and the geometry arrays are left as they
        /// are.
        /// </summary>
        public void Init()
        {
            DIRECTION1 = 0;
            DIRECTION2 = 0;
            AXIS2_PLACEMENT_3D = 0;
            CARTESIAN_POINT = 0;
            VECTOR = 0;
            EDGE = 0;
            EDGE_CURVE = 0;
        }

        public Edge()
        {
            Init();
        }

        /// <summary>
        /// Transforms the geometry in place with the matrix Mat. B-spline edges move their control
        /// points, and every other type moves punto, which must already be set. Vertices in VL are
        /// not moved here.
        /// </summary>
        public void MuoviEdge(double[] Mat)
        {
            if (TipoE == EdgeType.B_SPLINE_CURVE_WITH_KNOTS || TipoE == EdgeType.B_SPLINE_CURVE)
            {
                for (int i = 0; i < punti.Count; i++)
                    GM.TransformPoint(punti[i], Mat, punti[i]);
            }
            else
                GM.TransformPoint(punto, Mat, punto);
            if (Direction1 != null)
                GM.TransformVector(Direction1, Mat, Direction1);
            if (Direction2 != null)
                GM.TransformVector(Direction2, Mat, Direction2);
        }

        /// <summary>
        /// Fills the edge from the records. When EDGE_CURVE is set, that record gives both
        /// vertices, the curve number and the sense; otherwise EDGE must already hold the curve's
        /// entity number, which is how Faccia reads swept curves.
        /// </summary>
        public void LeggiDatiEdge(string[] StepL)
        {
            if (EDGE_CURVE != 0)
            {
                string[] E = GM.CampiFunzione(StepL[EDGE_CURVE]);
                //start vertex!!!
                Vertex V = new Vertex();
                V.VERTEX_POINT = GM.NumeroRiga(E[1]);

                V.LeggiDatiVertex(StepL);
                VL.Add(V);
                // When the start and end fields hold the same text, the edge is closed and the
                // same Vertex object is added twice, so the record is read only once.
                if (E[1] == E[2])
                    VL.Add(V);
                else
                {
                    V = new Vertex();
                    V.VERTEX_POINT = GM.NumeroRiga(E[2]);
                    V.LeggiDatiVertex(StepL);
                    VL.Add(V);
                }
                EDGE = GM.NumeroRiga(E[3]);
                versoE = E[4];
            }

            string id;
            string[] P;
            // A B-spline written as a complex record starts with the bounded-curve prefix; after
            // the prefix is cut off, the remaining text is parsed as the field list.
            if (StepL[EDGE].StartsWith("(BOUNDED_CURVE()B_SPLINE_CURVE"))
            {
                TipoE = EdgeType.B_SPLINE_CURVE;
                id = StepL[EDGE].Substring("(BOUNDED_CURVE()B_SPLINE_CURVE".Length);
                P = GM.CampiFunzione(id);
            }
            else
            {
                // The type name is the text before the first bracket, matched against the EdgeType
                // names by trying the values 0 to 99 in order. The loop stops at the first match;
                // if no name matches, TipoE ends up holding the value 99.
                id = StepL[EDGE].Substring(0, StepL[EDGE].IndexOf("(")).Trim();
                for (int i = 0; i < 100; i++)
                {
                    TipoE = (EdgeType)i;
                    if (Convert.ToString(TipoE) == id)
                        break;
                }
                if (TipoE == EdgeType.Cartesian_Point_Curve)
                {
                    // A message box is shown, but reading goes on with the fields of the record.
                    System.Windows.Forms.MessageBox.Show("Edge Type not Considered: " + id + "\r\n" + StepL[EDGE]);
                }
                P = GM.CampiFunzione(StepL[EDGE]);
            }
            if (TipoE == EdgeType.LINE)
            {
                // A LINE gives a point and a vector, and the vector gives a direction; only that
                // direction is read, not the vector's length field.
                CARTESIAN_POINT = GM.NumeroRiga(P[1]);
                VECTOR = GM.NumeroRiga(P[2]);
                P = GM.CampiFunzione(StepL[VECTOR]);
                DIRECTION = GM.NumeroRiga(P[1]);
                P = GM.CampiFunzione(StepL[DIRECTION]);
                string[] Q = GM.CampiFunzione(P[1]);
                Direction1 = GM.DoubleArray(Q);
                P = GM.CampiFunzione(StepL[CARTESIAN_POINT]);
                Q = GM.CampiFunzione(P[1]);
                punto = GM.DoubleArray(Q);
            }
            else if (TipoE == EdgeType.CIRCLE || TipoE == EdgeType.ELLIPSE)
            {
                // Parameters after the placement, such as the radius or the two semi-axes, are
                // saved before P is reused for the placement record.
                for (int i = 2; i < P.Length; i++)
                    ExtraDataE += "," + P[i];
                // The placement fields are location, axis and reference direction, in that order.
                AXIS2_PLACEMENT_3D = GM.NumeroRiga(P[1]);
                P = GM.CampiFunzione(StepL[AXIS2_PLACEMENT_3D]);
                CARTESIAN_POINT = GM.NumeroRiga(P[1]);
                DIRECTION1 = GM.NumeroRiga(P[2]);
                DIRECTION2 = GM.NumeroRiga(P[3]);
                string[] Q = GM.CampiFunzione(StepL[CARTESIAN_POINT]);
                punto = GM.DoubleArray(GM.CampiFunzione(Q[1]));
                P = GM.CampiFunzione(StepL[DIRECTION1]);
                Q = GM.CampiFunzione(P[1]);
                Direction1 = GM.DoubleArray(Q);
                // The reference direction is read only when its entity number is not negative.
                if (DIRECTION2 >= 0)
                {
                    P = GM.CampiFunzione(StepL[DIRECTION2]);
                    Q = GM.CampiFunzione(P[1]);
                    Direction2 = GM.DoubleArray(Q);
                }
            }
            else if (TipoE == EdgeType.B_SPLINE_CURVE_WITH_KNOTS || TipoE == EdgeType.B_SPLINE_CURVE)
            {
                // A named record has the entity name as field 0, so the degree is at 1; after the
                // bounded-curve prefix is removed, the degree is at 0. The control point list comes
                // right after the degree, and all later fields are kept as raw text; a plain named
                // B_SPLINE_CURVE gets the bracket that closes the complex form it is written in.
                int start = 1;
                if (TipoE == EdgeType.B_SPLINE_CURVE && StepL[EDGE].StartsWith("(BOUNDED_CURVE()B_SPLINE_CURVE"))
                    start = 0;
                grado = Convert.ToInt32(P[start]);
                for (int i = start + 2; i < P.Length; i++)
                    ExtraDataE += "," + P[i];
                if (start == 1 && TipoE == EdgeType.B_SPLINE_CURVE)
                    ExtraDataE += ")";
                // The control-point field is itself a list; each entry becomes an entity number,
                // and the coordinates of each point are then read from its own record in the same
                // order.
                string[] Q = GM.CampiFunzione(P[start + 1]);
                for (int i = 0; i < Q.Length; i++)
                    CARTESIAN_POINTs.Add(GM.NumeroRiga(Q[i]));
                for (int ii = 0; ii < CARTESIAN_POINTs.Count; ii++)
                {
                    P = GM.CampiFunzione(StepL[CARTESIAN_POINTs[ii]]);
                    string[] Q1 = GM.CampiFunzione(P[1]);
                    punti.Add(GM.DoubleArray(Q1));
                }
            }
        }

        /// <summary>
        /// Deep-copies the geometry, the vertices and the type. Of the entity numbers, only EDGE is
        /// copied, so Init leaves the others at 0, and DIRECTION2 is set to -1 when the edge has no
        /// reference direction.
        /// </summary>
        public Edge ClonaEdge()
        {
            Edge Eout = new Edge();
            if (punto != null)
                Eout.punto = (double[])punto.Clone();
            if (Direction1 != null)
                Eout.Direction1 = (double[])Direction1.Clone();
            if (Direction2 != null)
                Eout.Direction2 = (double[])Direction2.Clone();
            else
                Eout.DIRECTION2 = -1;
            Eout.ExtraDataE = ExtraDataE;
            Eout.grado = grado;
            Eout.TipoE = TipoE;
            Eout.EDGE = EDGE;
            if (versoE != null)
                Eout.versoE = (string)versoE.Clone();
            foreach (Vertex V in VL)
                Eout.VL.Add(V.ClonaVertex());
            foreach (double[] V in punti)
            {
                Eout.punti.Add((double[])V.Clone());
                // This copies the entity number at the same index as the control point just added,
                // so CARTESIAN_POINTs must have at least as many entries as punti.
                Eout.CARTESIAN_POINTs.Add(CARTESIAN_POINTs[Eout.CARTESIAN_POINTs.Count]);
            }
            return Eout;
        }

    }

    /// <summary>
    /// Pairs a face's bounds with its surface, read from an ADVANCED_FACE record; OSI holds a
    /// styling item attached from outside this file.
    /// </summary>
    public class AdvancedFace
    {
        public Faccia F;
        public List<Bound> BL = new List<Bound>();
        public int ADVANCED_FACE;
        public string versoAF;
        public OVER_RIDING_STYLED_ITEM OSI;

        public void Init()
        {
            ADVANCED_FACE = 0;
        }

        /// <summary>
        /// Field 1 lists the bounds, field 2 is the surface and field 3 is the sense. Every bound
        /// is read before the surface is looked up.
        /// </summary>
        public void LeggiDatiAdvancedFace(string[] StepL, bool useDeg, List<Faccia> FL)
        {
            string[] AF = GM.CampiFunzione(StepL[ADVANCED_FACE]);
            versoAF = AF[3];

            string[] FB = GM.CampiFunzione(AF[1]);

            for (int ii = 0; ii < FB.Length; ii++)
            {
                Bound B = new Bound();
                B.FACE_OUTER_BOUND = GM.NumeroRiga(FB[ii]);

                B.LeggiDatiBound(StepL);
                BL.Add(B);
            }

            F = new Faccia();
            F.TYPE_SURFACE = GM.NumeroRiga(AF[2]);

            // Faces that point to the same surface record share one Faccia object from FL. The
            // early return skips both parsing it again and adding it to FL a second time.
            for (int ii = 0; ii < FL.Count; ii++)
            {
                if (FL[ii].TYPE_SURFACE == F.TYPE_SURFACE)
                {
                    F = FL[ii];
                    return;
                }
            }

            F.LeggiDatiFaccia(StepL, useDeg);
            FL.Add(F);
        }

        /// <summary>
        /// The bounds and the style item are copied, but F is not, so the copy's F stays null.
        /// </summary>
        public AdvancedFace ClonaAdvancedFace()
        {
            AdvancedFace AFout = new AdvancedFace();
            if (versoAF != null)
                AFout.versoAF = (string)versoAF.Clone();
            AFout.ADVANCED_FACE = ADVANCED_FACE;
            for (int ii = 0; ii < BL.Count; ii++)
                AFout.BL.Add(BL[ii].ClonaBound());
            if (OSI != null)
                AFout.OSI = OSI.Clone(AFout);
            return AFout;
        }
    }

    /// <summary>
    /// Holds a surface: its type, its placement (punto, Direction1, Direction2), control-point
    /// grids for B-spline surfaces, the swept curve BE for swept surfaces, and leftover parameters
    /// as text in ExtraData.
    /// </summary>
    public class Faccia
    {
        public FaceType TipoF;
        public Edge BE;
        public List<List<int>> CARTESIAN_POINTS = new List<List<int>>();
        public int gradoU;
        public int gradoV;
        public int CARTESIAN_POINT;
        public int DIRECTION1;
        public int DIRECTION2;
        public int TYPE_SURFACE;
        public int AXIS1_PLACEMENT; //For SURFACE_OF_REVOLUTION
        public int AXIS2_PLACEMENT_3D; // For Primitives 3D
        public int VECTOR; //For SURFACE_OF_LINEAR_EXTRUSION
        public string ExtraData;
        public double[] Direction1;
        public double[] Direction2; // punto Direction1 cross Direction2 = outside normal 
        public double[] punto;
        public List<List<double[]>> punti = new List<List<double[]>>();

        public void Init()
        {
            TYPE_SURFACE = 0;
            AXIS2_PLACEMENT_3D = 0;
            AXIS1_PLACEMENT = 0;
        }

        public Faccia()
        {
            Init();
        }

        /// <summary>
        /// Builds a surface from an axis and a point. Sphere and cylinder keep raggio1 as their
        /// parameter; a cone keeps raggio1 and value2. Both input arrays are cloned, and the axis
        /// is scaled to unit length.
        /// </summary>
        public Faccia(FaceType TipoF_,
                      double[] asse_,
                      double[] punto_,
                      double raggio1,
                      double value2)
        {
            Init();
            TipoF = TipoF_;
            ExtraData = "";
            if (TipoF == FaceType.SPHERICAL_SURFACE || TipoF == FaceType.CYLINDRICAL_SURFACE)
                ExtraData = "," + GM.DD(raggio1);
            if (TipoF == FaceType.CONICAL_SURFACE)
                ExtraData = "," + GM.DD(raggio1) + "," + GM.DD(value2);
            punto = (double[])punto_.Clone();
            Direction1 = (double[])asse_.Clone();
            double value = Math.Sqrt(Math.Pow(Direction1[0], 2) + Math.Pow(Direction1[1], 2) + Math.Pow(Direction1[2], 2));
	        for (int ii=0;ii<3;ii++)
		        Direction1[ii] /= value;
	        //crea Direzione Ortogonale
	        GM.AskPerpendicular(Direction1, ref Direction2);
        }

        /// <summary>
        /// Parses the surface record at TYPE_SURFACE. It handles the complex bounded B-spline form
        /// first, then the named forms selected by type.
        /// </summary>
        public void LeggiDatiFaccia(string[] StepL, bool useDeg)
        {
            if (StepL[TYPE_SURFACE].StartsWith("(BOUNDED_SURFACE()B_SPLINE_SURFACE"))
            {
                TipoF = FaceType.B_SPLINE_SURFACE;
                string id = StepL[TYPE_SURFACE].Substring("(BOUNDED_SURFACE()B_SPLINE_SURFACE".Length);
                string[] P = GM.CampiFunzione(id);
                // After the prefix is removed, the two degrees are at fields 0 and 1.
                gradoU = GM.NumeroRiga(P[0]);
                gradoV = GM.NumeroRiga(P[1]);
                ExtraData = "";
                for (int i = 2; i < P.Length; i++)
                {
                    // A bracketed field is read as the grid of point references (a list of rows)
                    // only while nothing has been appended to ExtraData. Once any other field has
                    // been kept as text, later bracketed fields are kept as text too.
                    if (P[i].StartsWith("(") && ExtraData.Length == 0)
                    {
                        string[] Q = GM.CampiFunzione(P[i]);
                        for (int j = 0; j < Q.Length; j++)
                        {
                            List<int> punti_ = new List<int>();
                            string[] R1 = GM.CampiFunzione(Q[j]);
                            for (int k = 0; k < R1.Length; k++)
                                punti_.Add(GM.NumeroRiga(R1[k]));
                            CARTESIAN_POINTS.Add(punti_);
                        }
                    }
                    else
                        ExtraData += "," + P[i];
                }
                // Each row of entity numbers is turned into a row of coordinate arrays, so punti
                // has the same shape as CARTESIAN_POINTS.
                for (int ii = 0; ii < CARTESIAN_POINTS.Count; ii++)
                {
                    punti.Add(new List<double[]>());
                    for (int jj = 0; jj < CARTESIAN_POINTS[ii].Count; jj++)
                    {
                        P = GM.CampiFunzione(StepL[CARTESIAN_POINTS[ii][jj]]);
                        string[] Q = GM.CampiFunzione(P[1]);
                        punti[ii].Add(GM.DoubleArray(Q));
                    }
                }
            }
            else
            {
                // The name is matched against the FaceType names the same way Edge matches curve
                // types, stopping at the first match among 0 to 99.
                string id = StepL[TYPE_SURFACE].Substring(0, StepL[TYPE_SURFACE].IndexOf("(")).Trim();
                for (int i = 0; i < 100; i++)
                {
                    TipoF = (FaceType)i;
                    if (Convert.ToString(TipoF) == id)
                        break;
                }
                if (TipoF == FaceType.Cartesian_Point_Curve)
                {
                    System.Windows.Forms.MessageBox.Show("Face Type not Considered: " + StepL[TYPE_SURFACE]);
                }
                string[] P = GM.CampiFunzione(StepL[TYPE_SURFACE]);
                // In the named form, field 0 is the entity name, so the degrees are at 1 and 2 and
                // the grid is at 3. Everything after the grid is kept as text.
                if (TipoF == FaceType.B_SPLINE_SURFACE_WITH_KNOTS)
                {
                    gradoU = GM.NumeroRiga(P[1]);
                    gradoV = GM.NumeroRiga(P[2]);
                    ExtraData = "";
                    for (int i = 4; i < P.Length; i++)
                        ExtraData += "," + P[i];
                    string[] Q = GM.CampiFunzione(P[3]);
                    for (int ii = 0; ii < Q.Length; ii++)
                    {
                        CARTESIAN_POINTS.Add(new List<int>());
                        string[] R = GM.CampiFunzione(Q[ii]);
                        for (int jj = 0; jj < R.Length; jj++)
                            CARTESIAN_POINTS[ii].Add(GM.NumeroRiga(R[jj]));

                    }
                    for (int ii = 0; ii < CARTESIAN_POINTS.Count; ii++)
                    {
                        punti.Add(new List<double[]>());
                        for (int jj = 0; jj < CARTESIAN_POINTS[ii].Count; jj++)
                        {
                            P = GM.CampiFunzione(StepL[CARTESIAN_POINTS[ii][jj]]);
                            string[] R = GM.CampiFunzione(P[1]);
                            punti[ii].Add(GM.DoubleArray(R));
                        }
                    }
                }
                else if (TipoF == FaceType.SURFACE_OF_REVOLUTION)
                {
                    // The swept profile is read as an Edge whose EDGE is set directly, so no
                    // vertices are read for it.
                    BE = new Edge();
                    BE.EDGE = GM.NumeroRiga(P[1]);
                    AXIS1_PLACEMENT = GM.NumeroRiga(P[2]);
                    BE.LeggiDatiEdge(StepL);
                    // The axis placement gives only a location and an axis; Direction2 is not set
                    // for this type.
                    P = GM.CampiFunzione(StepL[AXIS1_PLACEMENT]);
                    CARTESIAN_POINT = GM.NumeroRiga(P[1]);
                    DIRECTION1 = GM.NumeroRiga(P[2]);
                    P = GM.CampiFunzione(StepL[CARTESIAN_POINT]);
                    string[] Q = GM.CampiFunzione(P[1]);
                    punto = GM.DoubleArray(Q);
                    P = GM.CampiFunzione(StepL[DIRECTION1]);
                    Q = GM.CampiFunzione(P[1]);
                    Direction1 = GM.DoubleArray(Q);
                }
                else if (TipoF == FaceType.SURFACE_OF_LINEAR_EXTRUSION)
                {
                    // For an extrusion, only the sweep direction is read from the vector; punto
                    // stays unset.
                    BE = new Edge();
                    BE.EDGE = GM.NumeroRiga(P[1]);
                    BE.LeggiDatiEdge(StepL);
                    VECTOR = GM.NumeroRiga(P[2]);
                    P = GM.CampiFunzione(StepL[VECTOR]);
                    DIRECTION1 = GM.NumeroRiga(P[1]);
                    P = GM.CampiFunzione(StepL[DIRECTION1]);
                    string[] Q = GM.CampiFunzione(P[1]);
                    Direction1 = GM.DoubleArray(Q);
                }
                else
                {
                    // Every other surface type is taken to have an axis placement in field 1 and
                    // its size parameters after it.
                    AXIS2_PLACEMENT_3D = GM.NumeroRiga(P[1]);

                    if (TipoF == FaceType.CYLINDRICAL_SURFACE || TipoF == FaceType.SPHERICAL_SURFACE)
                        ExtraData = "," + P[2];
                    if (TipoF == FaceType.CONICAL_SURFACE || TipoF == FaceType.TOROIDAL_SURFACE)
                    {
                        // When useDeg is false the cone angle is taken as radians and
                        // converted to degrees, so 0.5 becomes about 28.65. If the text does not
                        // parse, it is kept unchanged.
                        if (useDeg || TipoF == FaceType.TOROIDAL_SURFACE)
                            ExtraData = "," + P[2] + "," + P[3];
                        else
                        {
                            try
                            {
                                // If the conversion fails, the catch leaves P[3] as it was.
                                P[3] = (Convert.ToDouble(P[3], CultureInfo.InvariantCulture) * 180 / Math.PI).ToString(CultureInfo.InvariantCulture);
                            }
                            catch (Exception)
                            { }
                            ExtraData = "," + P[2] + "," + P[3];
                        }
                    }

                    P = GM.CampiFunzione(StepL[AXIS2_PLACEMENT_3D]);

                    CARTESIAN_POINT = GM.NumeroRiga(P[1]);

                    DIRECTION1 = GM.NumeroRiga(P[2]);

                    DIRECTION2 = GM.NumeroRiga(P[3]);

                    P = GM.CampiFunzione(StepL[CARTESIAN_POINT]);
                    string[] Q = GM.CampiFunzione(P[1]);
                    punto = GM.DoubleArray(Q);
                    P = GM.CampiFunzione(StepL[DIRECTION1]);
                    Q = GM.CampiFunzione(P[1]);
                    Direction1 = GM.DoubleArray(Q);
                    // Unlike the edge reader, this reads the reference direction without checking
                    // its entity number.
                    P = GM.CampiFunzione(StepL[DIRECTION2]);
                    Q = GM.CampiFunzione(P[1]);
                    Direction2 = GM.DoubleArray(Q);
                }
            }
        }

        /// <summary>
        /// Deep-copies the type, degrees, geometry, grids and swept curve, and keeps TYPE_SURFACE.
        /// DIRECTION2 is set to -1 whether or not Direction2 exists.
        /// </summary>
        public Faccia ClonaFaccia()
        {
            Faccia Fout = new Faccia();
            Fout.TYPE_SURFACE = TYPE_SURFACE;
            Fout.TipoF = TipoF;
            Fout.gradoU = gradoU;
            Fout.gradoV = gradoV;
            if (ExtraData != null)
                Fout.ExtraData = (string)ExtraData.Clone();
            if (punto != null)
                Fout.punto = (double[])punto.Clone();
            List<double[]> AL = new List<double[]>();
            foreach (List<double[]> j in punti)
            {
                AL = new List<double[]>();
                foreach (double[] V in j)
                    AL.Add((double[])V.Clone());
                Fout.punti.Add(AL);
            }
            List<int> ALI;
            foreach (List<int> j in CARTESIAN_POINTS)
            {
                ALI = new List<int>();
                Fout.CARTESIAN_POINTS.Add(ALI);
                foreach (int V in j)
                    ALI.Add(V);
            }
            if (Direction1 != null)
                Fout.Direction1 = (double[])Direction1.Clone();
            if (Direction2 != null)
                Fout.Direction2 = (double[])Direction2.Clone();
            Fout.DIRECTION2 = -1;
            if (BE != null)
                Fout.BE = BE.ClonaEdge();
            return Fout;
        }

    }

    /// <summary>
    /// An edge used inside a loop, with its own orientation flag versoEF, which is separate from
    /// the sense stored on the edge itself.
    /// </summary>
    public class EdgeF
    {
        public string versoEF;
        public int ORIENTED_EDGE;
        public Edge EF;

        /// <summary>
        /// Reads the ORIENTED_EDGE record. Field 3 is the edge-curve number handed to a new Edge,
        /// and field 4 is the orientation.
        /// </summary>
        public void LeggiDatiEdgeF(string[] StepL)
        {
            string[] E = GM.CampiFunzione(StepL[ORIENTED_EDGE]);
            EF = new Edge();
            EF.EDGE_CURVE = GM.NumeroRiga(E[3]);

            versoEF = E[4];

            EF.LeggiDatiEdge(StepL);
        }

        /// <summary>
        /// The Edge is deep-copied, so a clone does not share edge geometry with the source, even
        /// when several oriented edges used one Edge.
        /// </summary>
        public EdgeF ClonaEdgeF()
        {
            EdgeF EFout = new EdgeF();
            EFout.versoEF = versoEF;
            if (EF != null)
                EFout.EF = EF.ClonaEdge();
            return EFout;
        }

        public EdgeF()
        {
            ORIENTED_EDGE = 0;
        }

        /// <summary>
        /// Wraps an existing Edge without copying it, and turns the flag into ".T." or ".F.".
        /// </summary>
        public EdgeF(bool verso_, Edge E_)
        {
            if (verso_)
                versoEF = ".T.";
            else
                versoEF = ".F.";
            EF = E_;
            ORIENTED_EDGE = 0;
        }
    }

    /// <summary>
    /// One face boundary: either a loop of oriented edges in ELB, or a single vertex in V when the
    /// loop is a vertex loop.
    /// </summary>
    public class Bound
    {
        public List<EdgeF> ELB = new List<EdgeF>();
        public string versoB;
        public int EDGE_LOOP;
        public int FACE_OUTER_BOUND;
        public Vertex V;// if just one vertex

        /// <summary>
        /// FACE_OUTER_BOUND must be set first. Its record gives the loop number in field 1 and the
        /// orientation in field 2; despite the name, any bound record with that field order is
        /// read.
        /// </summary>
        public void LeggiDatiBound(string[] StepL)
        {
            string[] B = GM.CampiFunzione(StepL[FACE_OUTER_BOUND]);
            EDGE_LOOP = GM.NumeroRiga(B[1]);

            versoB = B[2];

            B = GM.CampiFunzione(StepL[EDGE_LOOP]);
            // A vertex loop leaves ELB empty. Any other loop is read as a list of oriented edges,
            // kept in record order.
            if (StepL[EDGE_LOOP].StartsWith("VERTEX_LOOP"))
            {
                V = new Vertex();
                V.VERTEX_POINT = GM.NumeroRiga(B[1]);

                V.LeggiDatiVertex(StepL);
            }
            else
            {
                string[] EL = GM.CampiFunzione(B[1]);

                for (int ii = 0; ii < EL.Length; ii++)
                {
                    EdgeF E = new EdgeF();
                    E.ORIENTED_EDGE = GM.NumeroRiga(EL[ii]);

                    E.LeggiDatiEdgeF(StepL);
                    ELB.Add(E);
                }
            }
        }

        /// <summary>
        /// Only the orientation, the oriented edges and the vertex are copied. EDGE_LOOP and
        /// FACE_OUTER_BOUND stay 0 from the constructor.
        /// </summary>
        public Bound ClonaBound()
        {
            Bound Bout = new Bound();
            Bout.versoB = versoB;
            foreach (EdgeF EL in ELB)
                Bout.ELB.Add(EL.ClonaEdgeF());
            if (V != null)
                Bout.V = V.ClonaVertex();
            return Bout;
        }

        public Bound()
        {
            EDGE_LOOP = 0;
            FACE_OUTER_BOUND = 0;
            versoB = ".T.";
        }
    }
}
