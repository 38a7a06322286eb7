/*
 * Builds an in-memory boundary model from STEP entity lines held in a string array indexed by
 * entity number, and can also build a box directly. StepPart.LeggiDatiParte starts at a shape
 * representation. LeggiModelli sends each item to a StepModel reader. The readers walk shells into
 * AdvancedFace, which reads its bounds and a Faccia surface. CompilaVL then merges edges and
 * vertices that share an entity number into single instances. Faces on the same surface are shared
 * through the model's FL list, which ClonaModello relies on to remap faces by index. StepComponent
 * separately reads an assembly occurrence and its placement, and TrasformaModello and MuoviModello
 * apply a 16-element matrix to edges, vertices and face geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MileLin;

namespace DrataTec
{
	/// <summary>
	/// Holds one ADVANCED_FACE: its bounds, its surface as a Faccia and the raw same-sense flag.
	/// ADVANCED_FACE must hold the entity's index in the line array before LeggiDatiAdvancedFace is
	/// called.
	/// </summary>
	public class AdvancedFace
	{
		public List<Bound> BL = new List <Bound>();
		public Faccia F;
		/// <summary>
		/// Index into the STEP line array of this face's entity; 0 until the caller assigns it.
		/// </summary>
		public int ADVANCED_FACE = 0;
		/// <summary>
		/// Raw same-sense token from the entity, such as ".T.", kept as text.
		/// </summary>
		public string versoAF;
		public StepColor SCol = null;

		public void Init()
		{
            ADVANCED_FACE = 0;
		}

        public void LeggiDatiAdvancedFace(string[] StepL, bool useDeg, List<Faccia> FL)
        {
            // Following the STEP layout ADVANCED_FACE(name, bounds, surface, same_sense), field 1
            // is the list of bound references, field 2 the surface and field 3 the sense flag.
            string[] campi = GM.CampiFunzione(StepL[ADVANCED_FACE]);
            versoAF = campi[3];
            string[] campi2 = GM.CampiFunzione(campi[1]);
            foreach (string s in campi2)
            {
                Bound b = new Bound();
                // Each bound reads itself from the line array once its entity number is set;
                // bounds keep the order given in the file.
                b.FACE_OUTER_BOUND = GM.NumeroRiga(s);
                b.LeggiDatiBound(StepL);
                BL.Add(b);
            }
            this.F = new Faccia();
            this.F.TYPE_SURFACE = GM.NumeroRiga(campi[2]);
            // Faces are shared by surface entity number: if a face already in FL uses the same
            // surface with no offset, that instance is reused and the offset reading below is skipped.
            for (int i = 0; i < FL.Count; i++)
            {
                if (FL[i].TYPE_SURFACE == this.F.TYPE_SURFACE && FL[i].offset == this.F.offset)
                {
                    F = FL[i];
                    return;
                }
            }

            //Surface emulation 
            if (StepL[this.F.TYPE_SURFACE].StartsWith("OFFSET_SURFACE"))
            {
                campi = GM.CampiFunzione(StepL[this.F.TYPE_SURFACE]);
                this.F.TYPE_SURFACE = GM.NumeroRiga(campi[1]);
                this.F.offset = GM.Double(campi[2]);
                this.F.versoF = (campi[3] == ".T.");
            }
			
            // Only a face not found in FL reaches this point; it is read and then added so later
            // faces can reuse it.
            this.F.LeggiDatiFaccia(StepL, useDeg);
			FL.Add(this.F);

        }

		public AdvancedFace()
		{
		}
		
        /// <summary>
        /// Copies the entity number, the sense text and deep copies of the bounds, but leaves F and
        /// SCol unset; ClonaModello assigns F from its own cloned face list.
        /// </summary>
        public AdvancedFace ClonaAdvancedFace()
		{
            AdvancedFace AR = new AdvancedFace();
			if ( this.versoAF != null)
			{
               AR.versoAF = (string) this.versoAF.Clone();
			}
			AR.ADVANCED_FACE = this.ADVANCED_FACE;


			for(int i  =0; i<this.BL.Count; i++)
			{
				AR.BL.Add( this.BL[i].ClonaBound() );
			}
			
			return AR;
		}
	}
	
    //Classe Step_Part+(MANIFOLD_SOLID_BREP || SHELL_BASED_MODEL)+CLOSED_SHELL+ADVANCED_FACE+FACE_OUTER_BOUND+EDGE_LOOP+ORIENTED_EDGE+EDGE_CURVE+(LINE or CIRCLE)+VERTEX_POINT+CARTESIAN_POINT
	public class StepModel
	{
		/// <summary>
		/// Entity numbers of the solid, voided solid or surface model this model was read from; the
		/// one set by the caller selects which Leggi method applies.
		/// </summary>
		public int MANIFOLD_SOLID_BREP;
        public int BREP_WITH_VOIDS;
        public int SHELL_BASED_SURFACE_MODEL;
        public List<AdvancedFace> AFL = new List < AdvancedFace>();
        public int CLOSED_SHELL = 0;
        /// <summary>
        /// Faces of this model; AdvancedFace instances that share a surface point to the same
        /// Faccia here.
        /// </summary>
        public List<Faccia> FL = new List<Faccia>();

        /// <summary>
        /// Filled by CompilaVL or AggiungiCubo with one instance per vertex point and per edge
        /// entity.
        /// </summary>
        public List<Vertex> VL = new List<Vertex >();
        public List<Edge> EL = new List<Edge>();
        public string Nome;
        public StepColor SCol;

		public StepModel()
		{
            MANIFOLD_SOLID_BREP = 0;
            SHELL_BASED_SURFACE_MODEL = 0;
            BREP_WITH_VOIDS = 0;
            CLOSED_SHELL = 0;
			Nome = "";
			
		}
        #region per caricamento modelli step

        public void LeggiDatiModello(string[] StepL, bool useDeg)
        {
            // For MANIFOLD_SOLID_BREP(name, outer), field 0 is the quoted name and field 1 the
            // single closed shell.
            string[] campi = GM.CampiFunzione(StepL[this.MANIFOLD_SOLID_BREP]);
            this.Nome = campi[0].Trim('\'' );
            this.CLOSED_SHELL = GM.NumeroRiga(campi[1]);
            LeggiClosedShell(StepL, useDeg);
        }
        /// <summary>
        /// BREP_WITH_VOIDS(name, outer, voids): the outer shell is read into this model, and each
        /// void shell becomes its own StepModel in the returned list. The returned list does not
        /// include this model.
        /// </summary>
        public List<StepModel> LeggiDatiModello2(string[] StepL, bool useDeg)
        {
            List<StepModel> r = new List<StepModel>();
            string[] campi = GM.CampiFunzione(StepL[this.BREP_WITH_VOIDS]);
            this.Nome = campi[0].Trim('\'');
            this.CLOSED_SHELL = GM.NumeroRiga(campi[1]);
            LeggiClosedShell(StepL, useDeg);
            string[] campi2 = GM.CampiFunzione(campi[2]);
            for (int i = 0; i < campi2.Length; i++)
            {
                // Each void reference points to an oriented shell whose field 2 is the underlying
                // closed shell; the orientation flag is not read.
                string[] campi3 = GM.CampiFunzione(StepL[GM.NumeroRiga(campi2[i])]);
                StepModel ns = new StepModel();
                r.Add(ns);
                ns.CLOSED_SHELL = GM.NumeroRiga(campi3[2]);
                ns.LeggiClosedShell(StepL, useDeg);

            }
            return r;
        }
        /// <summary>
        /// Each shell listed in the surface model becomes a separate StepModel carrying the same
        /// SHELL_BASED_SURFACE_MODEL number; this model receives only the name and gets no faces.
        /// </summary>
        public List<StepModel> LeggiDatiModelloOpenShell(string[] StepL, bool useDeg)
        {
            string[] campi = GM.CampiFunzione(StepL[this.SHELL_BASED_SURFACE_MODEL]);
            this.Nome = campi[0].Trim('\'');
            string[] campi2 = GM.CampiFunzione(campi[1]);
            List<StepModel> r = new List<StepModel>();
            for(int i = 0; i < campi2.Length; i++)
            {
                StepModel ns = new StepModel();
                ns.SHELL_BASED_SURFACE_MODEL = this.SHELL_BASED_SURFACE_MODEL;
                r.Add(ns);
                ns.CLOSED_SHELL = GM.NumeroRiga(campi2[i]);
                ns.LeggiClosedShell(StepL, useDeg);
            }


            return r;
        }
        /// <summary>
        /// Reads the face list in field 1 of the shell. Every face is given this model's FL, so
        /// faces on the same surface are shared across the whole model.
        /// </summary>
        public void LeggiClosedShell(string[] StepL, bool useDeg)//Chiusura
        {
            string[] campi = GM.CampiFunzione(StepL[this.CLOSED_SHELL]);
			string[] campi2 = GM.CampiFunzione(campi[1]);
			
            foreach (string s in campi2)
            {
                AdvancedFace f = new AdvancedFace();
                f.ADVANCED_FACE = GM.NumeroRiga(s);
                f.LeggiDatiAdvancedFace(StepL, useDeg, this.FL); 
                this.AFL.Add(f);
            }
            
        }

        #endregion

        /// <summary>
        /// Faces are copied first so each cloned AdvancedFace can take the face at the same FL
        /// index as its source. This needs every AF.F to be the very instance stored in FL, which
        /// holds for faces made by LeggiDatiAdvancedFace and AggiungiCubo.
        /// </summary>
        public StepModel ClonaModello()
        {
            StepModel SMO = new StepModel();
            SMO.CLOSED_SHELL = this.CLOSED_SHELL;
            SMO.Nome = Nome;
            foreach (Faccia f in FL)
            {
                Faccia F = f.ClonaFaccia();
                SMO.FL.Add(F);
                
            }
            foreach (AdvancedFace AF in AFL)
            {
                AdvancedFace AFN = AF.ClonaAdvancedFace();
                AFN.F = SMO.FL[FL.IndexOf(AF.F)];
                SMO.AFL.Add(AFN);
            }

            // The colour object is shared with the source, not copied.
            if (SCol != null)
                SMO.SCol = SCol;

            //copio Edge
            foreach (Edge E in this.EL)
            {
                SMO.EL.Add(E.ClonaEdge());
            }
            //Compilo VL e EL del clone sulla base di SMO.AFL
            SMO.EL.Clear();
            SMO.CompilaVL();

            return SMO;
        }
        /// <summary>
        /// Merges edges and vertices that are the same STEP entity into shared instances, appending
        /// them to EL and VL. In the first pass, the first EdgeF.EF seen for an EDGE number is
        /// kept, and later ones are replaced by it. For example, two faces both using edge 120 end
        /// up with one Edge object, listed once in EL.
        /// </summary>
        public void CompilaVL()
        {
            int e;
            List<int> LID = new List<int>();
            List<Edge> LED = new List<Edge>();
            for (int i = 0; i < AFL.Count; i++)
            {
                for (int j = 0; j < AFL[i].BL.Count; j++)
                {
                    for (int k = 0; k < AFL[i].BL[j].ELB.Count; k++)
                    {
                        e = LID.IndexOf(AFL[i].BL[j].ELB[k].EF.EDGE);
                        if (e == -1)
                        {
                            LED.Add(AFL[i].BL[j].ELB[k].EF);
                            LID.Add(AFL[i].BL[j].ELB[k].EF.EDGE);
                            EL.Add(AFL[i].BL[j].ELB[k].EF);
                        }
                        else
                        {
                            AFL[i].BL[j].ELB[k].EF = LED[e];
                        }
                    }

                    // A bound may carry a lone vertex instead of edges (the torus case); it is
                    // added to VL without the point check below.
                    if (AFL[i].BL[j].V != null) //toro
                        VL.Add(AFL[i].BL[j].V);

                }
            }

            // In the second pass, each edge's vertices are matched to VL by CARTESIAN_POINT number
            // with a linear search. Edges meeting at the same point therefore share one Vertex,
            // and points not yet in VL are appended.
            for (int i = 0; i < EL.Count; i++)
            {
                for (int j = 0; j < EL[i].VL.Count; j++)
                {
                    int v = 0;
                    for (; v < VL.Count; v++)
                    {
                        if (EL[i].VL[j].CARTESIAN_POINT == VL[v].CARTESIAN_POINT)
                            break;
                    }
                    if (v == VL.Count)
                        VL.Add(EL[i].VL[j]);
                    else
                        EL[i].VL[j] = VL[v];
                }
            }
            LID.Clear();
            LED.Clear();

        }
        /// <summary>
        /// Adds a box as six planar faces. The base is X by Y centred on the origin and spans z
        /// from -Z up to 0. For example, X=10, Y=20, Z=5 gives corners from (-5,-10,-5) to
        /// (5,10,0). Vertices 0 to 3 form the bottom ring and 4 to 7 the top ring.
        /// </summary>
        public void AggiungiCubo(double X, double Y, double Z)
		{
            AdvancedFace AF;
            List <Edge > LE = new List<Edge>();
            Bound B;
            List<Vertex> LP = new List<Vertex>();
            LP.Add(new Vertex(new double[] { -X / 2, -Y / 2, -Z }));
            LP.Add(new Vertex(new double[] { X / 2, -Y / 2, -Z }));
            LP.Add(new Vertex(new double[] { X / 2, Y / 2, -Z }));
            LP.Add(new Vertex(new double[] { -X / 2, Y / 2, -Z }));
            LP.Add(new Vertex(new double[] { X / 2, -Y / 2, 0}));
            LP.Add(new Vertex(new double[] { X / 2, Y / 2, 0 }));
            LP.Add(new Vertex(new double[] { -X / 2, Y / 2, 0 }));
            LP.Add(new Vertex(new double[] { -X / 2, -Y / 2, 0 }));

            // Edges 0 to 3 run around the bottom, 4 to 7 around the top, and 8 to 11 are the
            // uprights.
            LE.Add(new Edge(EdgeType.LINE, LP[0], LP[1], null, null,0));//0
            LE.Add(new Edge(EdgeType.LINE, LP[1], LP[2], null, null,0));//1
            LE.Add(new Edge(EdgeType.LINE, LP[2], LP[3], null, null,0));//2
            LE.Add(new Edge(EdgeType.LINE, LP[3], LP[0], null, null,0 ));//3
            LE.Add(new Edge(EdgeType.LINE, LP[7], LP[4], null, null,0 ));//4
            LE.Add(new Edge(EdgeType.LINE, LP[4], LP[5], null, null,0 ));//5
            LE.Add(new Edge(EdgeType.LINE, LP[5], LP[6], null, null,0));//6
            LE.Add(new Edge(EdgeType.LINE, LP[6], LP[7], null, null,0));//7
            LE.Add(new Edge(EdgeType.LINE, LP[5], LP[2], null, null,0));//8
            LE.Add(new Edge(EdgeType.LINE, LP[1], LP[4], null,null,0));//9
            LE.Add(new Edge(EdgeType.LINE, LP[6], LP[3], null,null,0));//10
            LE.Add(new Edge(EdgeType.LINE, LP[0], LP[7], null,null,0));//11

            foreach (Vertex V in LP)
                VL.Add(V);
            foreach (Edge E in LE)
                EL.Add(E);

            AF = new AdvancedFace();
            AF.versoAF = ".T.";

            // Each face's first vector points out of the box, such as (0,0,-1) for this bottom at
            // z=-Z, and the second is a point lying on its plane.
            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, -1 }, new double[] { 0, 0, -Z },0,0);//BOTTOM

            B = new Bound();
            // All four bottom edges carry false; reading false as reversed, they chain 0, 3, 2, 1
            // and back to 0.
            B.ELB.Add(new EdgeF(false, LE[3]));//-3
            B.ELB.Add(new EdgeF(false, LE[2]));//-2
            B.ELB.Add(new EdgeF(false, LE[1]));//-1
            B.ELB.Add(new EdgeF(false, LE[0]));//0
            AF.BL.Add(B);
            AFL.Add(AF);
            FL.Add(AF.F);

            AF = new AdvancedFace();
            AF.versoAF = ".T.";

            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, 1 }, new double[] { 0, 0, 0 },0,0);//PLANE TOP

            B = new Bound();
            B.ELB.Add(new EdgeF(true, LE[4]));
            B.ELB.Add(new EdgeF(true, LE[5]));
            B.ELB.Add(new EdgeF(true, LE[6]));
            B.ELB.Add(new EdgeF(true, LE[7]));

            AF.BL.Add(B);
            AFL.Add(AF);
            FL.Add(AF.F);

            AF = new AdvancedFace();
            AF.versoAF = ".T.";

            AF.F = new Faccia(FaceType.PLANE, new double[] { 1, 0, 0 }, new double[] { X / 2, 0, -Z / 2 },0,0);//PLANE FRONT

            B = new Bound();
            // The mixed flags make the loop chain head to tail: reversed 5, reversed 9, forward 1
            // and reversed 8 visit vertices 5, 4, 1, 2 and back to 5.
            B.ELB.Add(new EdgeF(false, LE[5]));
            B.ELB.Add(new EdgeF(false, LE[9]));
            B.ELB.Add(new EdgeF(true, LE[1]));
            B.ELB.Add(new EdgeF(false, LE[8]));
            AF.BL.Add(B);
            AFL.Add(AF);
            FL.Add(AF.F);

            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 1, 0 }, new double[] { 0, Y / 2,-Z / 2 },0,0);//PLANE LEFT

            B = new Bound();
            B.ELB.Add(new EdgeF(false, LE[6]));
            B.ELB.Add(new EdgeF(true, LE[8]));
            B.ELB.Add(new EdgeF(true, LE[2]));
            B.ELB.Add(new EdgeF(false, LE[10]));
            AF.BL.Add(B);
            AFL.Add(AF);
            FL.Add(AF.F);

            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { -1, 0, 0 }, new double[] { -X / 2, 0, -Z / 2 },0,0);//PLANE BACK

            B = new Bound();
            B.ELB.Add(new EdgeF(false, LE[7]));
            B.ELB.Add(new EdgeF(true, LE[10]));
            B.ELB.Add(new EdgeF(true, LE[3]));
            B.ELB.Add(new EdgeF(true, LE[11]));
            AF.BL.Add(B);
            AFL.Add(AF);
            FL.Add(AF.F);

            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, -1, 0 }, new double[] { 0, -Y / 2, -Z / 2 },0,0);//PLANE RIGHT

            B = new Bound();
            B.ELB.Add(new EdgeF(false, LE[11]));
            B.ELB.Add(new EdgeF(true, LE[0]));
            B.ELB.Add(new EdgeF(true, LE[9]));
            B.ELB.Add(new EdgeF(false, LE[4]));
            AF.BL.Add(B);
            AFL.Add(AF);
            FL.Add(AF.F);
        }
        /// <summary>
        /// Applies a 16-element matrix in place to every edge, to every vertex through
        /// GM.TransformPoint, and to the geometry of every face. Directions go through
        /// TransformVector rather than TransformPoint.
        /// </summary>
        public void TrasformaModello(double[] Mat)
        {
            for (int i = 0; i < EL.Count; i++)
                EL[i].MuoviEdge(Mat);
            for (int i = 0; i < VL.Count; i++)
                GM.TransformPoint(VL[i].vpunto, Mat, VL[i].vpunto);

            for (int i = 0; i < FL.Count; i++)
            {

                // B-spline surfaces are defined by their control grid, so each control point is
                // transformed.
                if (FL[i].TipoF == FaceType.B_SPLINE_SURFACE || FL[i].TipoF == FaceType.B_SPLINE_SURFACE_WITH_KNOTS)
                {
                    for (int j = 0; j < FL[i].punti.Count; j++)
                    {
                        for (int k = 0; k < FL[i].punti[j].Count; k++)
                            GM.TransformPoint(FL[i].punti[j][k], Mat, FL[i].punti[j][k]);
                    }

                }
                else
                {
                    // Swept surfaces also carry the edge they sweep, which moves with the model.
                    if (FL[i].TipoF == FaceType.SURFACE_OF_REVOLUTION || FL[i].TipoF == FaceType.SURFACE_OF_LINEAR_EXTRUSION)
                        FL[i].BE.MuoviEdge(Mat);
                    if (FL[i].punto != null)
                        GM.TransformPoint(FL[i].punto, Mat, FL[i].punto);
                    if (FL[i].Direction1 != null)
                        GM.TransformVector(FL[i].Direction1, Mat, FL[i].Direction1);
                    if (FL[i].Direction2 != null)
                        GM.TransformVector(FL[i].Direction2, Mat, FL[i].Direction2);
                }
                }
        }
        /// <summary>
        /// Starts from the identity matrix and writes Delta into elements 12 to 14. For example,
        /// Delta (1,2,3) sets Mat[12], Mat[13] and Mat[14] to 1, 2 and 3, and the model then moves
        /// through TrasformaModello.
        /// </summary>
        public void MuoviModello(double[] Delta)
        {
            double[] Mat = new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
            Mat[12] = Delta[0];
            Mat[13] = Delta[1];
            Mat[14] = Delta[2];
            TrasformaModello(Mat);
        }
    }

    /// <summary>
    /// One part instance in an assembly: the StepPart it uses, its parent, its names, and its
    /// placement as a point plus two directions.
    /// </summary>
    public class StepComponent
	{
        public StepPart SP = new StepPart();
        public StepPart ParentPart;
        public string ID;
        public string ComponentPartName;
        public string ParentName;
        public string Name;
        public double[] Direction1;
        public double[] Direction2;
        public double[] punto;
        public int PART_SHAPE_REPRESENTATION;
        public int PARENT_PRODUCT_DEFINITION;
        public int PRODUCT_DEFINITION_SHAPE;
        public int SHAPE_DEFINITION_REPRESENTATION;
        public int NEXT_ASSEMBLY_USAGE_OCCURRENCE;
        /// <summary>
        /// -1 means no representation relationship is known, and LeggiDatiComponente then stops
        /// before reading the placement.
        /// </summary>
        public int REPRESENTATION_RELATIONSHIP=-1;
        public int AXIS2_PLACEMENT_3D;
		public int DIRECTION1;
		public int DIRECTION2;
		public int CARTESIAN_POINT;
		public int ITEM_DEFINED_TRANSFORMATION;
		public int PRODUCT_DEFINITION;
        public int level;

        public StepComponent()
        {
        }

        /// <summary>
        /// Walks from PRODUCT_DEFINITION_SHAPE to the product and, when a representation
        /// relationship is set, on to its placement. PRODUCT_DEFINITION_SHAPE, and
        /// REPRESENTATION_RELATIONSHIP if wanted, must be set first.
        /// </summary>
        public void LeggiDatiComponente(string[] StepL)
        {
            try
            {
                string[] campi = GM.CampiFunzione(StepL[PRODUCT_DEFINITION_SHAPE]);
                string[] campi2;
                // Field 2 of the shape definition points either to an assembly occurrence or
                // straight to the product definition. An occurrence's fields give the ID, the
                // name, and the parent and child product definitions.
                if (StepL[GM.NumeroRiga(campi[2])].Contains("NEXT_ASSEMBLY_USAGE_OCCURRENCE"))
                {
                    NEXT_ASSEMBLY_USAGE_OCCURRENCE = GM.NumeroRiga(campi[2]);
                    campi = GM.CampiFunzione(StepL[NEXT_ASSEMBLY_USAGE_OCCURRENCE]);
                    ID = campi[0];
                    Name = campi[2];
                    PARENT_PRODUCT_DEFINITION = GM.NumeroRiga(campi[3]);
                    PRODUCT_DEFINITION = GM.NumeroRiga(campi[4]);
                }
                else
                {
                    PRODUCT_DEFINITION = GM.NumeroRiga(campi[2]);
                }

                // Field 2 of the product definition leads to the formation, and its field 2 leads
                // to the product, whose field 0 is kept as ComponentPartName.
                campi = GM.CampiFunzione(StepL[PRODUCT_DEFINITION]);
                int d = GM.NumeroRiga(campi[2]); int d2 = GM.NumeroRiga(campi[3]);
                campi = GM.CampiFunzione(StepL[d]);
                int nsr = GM.NumeroRiga(campi[2]);

                campi = GM.CampiFunzione(StepL[nsr]);
                ComponentPartName = campi[0];
                campi = GM.CampiFunzione(campi[3]);
                int pproddef = GM.NumeroRiga(campi[0]);

                if (REPRESENTATION_RELATIONSHIP< 0) return ;
                // The relationship is a complex entity line starting with "(". Dropping that
                // character and cutting at the first ")" isolates the first sub-entity, whose
                // field 2 is taken as the part's shape representation.
                string nextline = StepL[REPRESENTATION_RELATIONSHIP].Substring(1);

                nextline = nextline.Substring(0, nextline.IndexOf(")")+1);
                campi = GM.CampiFunzione(nextline);
                PART_SHAPE_REPRESENTATION = GM.NumeroRiga(campi[2]);

                // The REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION sub-entity is cut out the
                // same way; its field 0 is the ITEM_DEFINED_TRANSFORMATION.
                nextline = StepL[REPRESENTATION_RELATIONSHIP].Substring(StepL[REPRESENTATION_RELATIONSHIP].IndexOf("REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION"));
                nextline = nextline.Substring(0, nextline.IndexOf(")") + 1);
                campi = GM.CampiFunzione(nextline);
                ITEM_DEFINED_TRANSFORMATION = GM.NumeroRiga(campi[0]);
                campi = GM.CampiFunzione(StepL[ITEM_DEFINED_TRANSFORMATION]);

                // Field 3 is the second placement of the transformation. In the sample below, #100
                // gives #30, whose point is (60,-30,-15).
                AXIS2_PLACEMENT_3D = GM.NumeroRiga(campi[3]);
                campi = GM.CampiFunzione(StepL[AXIS2_PLACEMENT_3D]);
                // AXIS2_PLACEMENT_3D(name, location, axis, ref_direction): the location becomes
                // punto, the axis Direction1 and the reference direction Direction2.
                CARTESIAN_POINT = GM.NumeroRiga(campi[1]);
                DIRECTION1 = GM.NumeroRiga(campi[2]);
                DIRECTION2 = GM.NumeroRiga(campi[3]);

                // Each point or direction keeps its numbers in field 1 as a nested list, which is
                // converted to doubles.
                campi = GM.CampiFunzione(StepL[CARTESIAN_POINT]);
                campi2 = GM.CampiFunzione(campi[1]);
                punto = GM.DoubleArray(campi2);

                campi = GM.CampiFunzione(StepL[DIRECTION1]);
                campi2 = GM.CampiFunzione(campi[1]);
                Direction1 = GM.DoubleArray(campi2);

                campi = GM.CampiFunzione(StepL[DIRECTION2]);
                campi2 = GM.CampiFunzione(campi[1]);
                    Direction2 = GM.DoubleArray(campi2);
            }
            catch (Exception)
            {
                // Any failure along the chain is caught here; fields already read keep their
                // values and the rest stay as they were.
                Macro.g_f_f("RRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRRR");
            }
		}
		/*
		#80=NEXT_ASSEMBLY_USAGE_OCCURRENCE('test3','test3','supplier test 3',$,#300,$);
		#300=PRODUCT_DEFINITION('DataDesign','test3',#301,#302);
		#302=PRODUCT_DEFINITION_CONTEXT('detailed design',#16,'design');
		#301=PRODUCT_DEFINITION_FORMATION('3','test3',#303);
		#303=PRODUCT('test3','test3','',(#304));
		#304=PRODUCT_CONTEXT('detail analysis',#16,'analysis');
		#90= PRODUCT_DEFINITION_SHAPE('Placement','Placement of an item',#300);
		#100 = ITEM_DEFINED_TRANSFORMATION('','',#29,#30);
		#90 = SHAPE_DEFINITION_REPRESENTATION(#200,#201);
		#200 = PRODUCT_DEFINITION_SHAPE('','',#300);
		#201 = SHAPE_REPRESENTATION('test3',(#500),#17);
		#16 = PRODUCT_CONTEXT('detail analysis',#2,'design');
		#17 = ( GEOMETRIC_REPRESENTATION_CONTEXT(3) GLOBAL_UNIT_ASSIGNED_CONTEXT ((#20,#18,#19)) REPRESENTATION_CONTEXT('n/a','n/a'));

		#29 = AXIS2_PLACEMENT_3D('',#42,#43,#44);
		#30 = AXIS2_PLACEMENT_3D('',#45,#46,#47);
		#42 = CARTESIAN_POINT('',(0.,0.,0.));
		#43 = DIRECTION('',(1.,0.,0.));
		#44 = DIRECTION('',(0.,1.,0.));
		#45 = CARTESIAN_POINT('',(60.,-30.,-15.));
		#46= DIRECTION('',(1.,0.,0.));
		#47 = DIRECTION('',(0.,1.,0.));
		*/
		public StepComponent(string Name_, double[] punto_, double[] Direction1_, double[] Direction2_, StepPart Part_, StepPart ParentPart_){
			// Copies the name and placement arrays, keeps the part and parent by reference, and
			// registers itself in the parent's SC list, so ParentPart_ and the name and array
			// arguments must be non-null.
			Name = (string)Name_.Clone();
			punto =	(double[])punto_.Clone();
			Direction1 =(double[]) Direction1_.Clone();
			Direction2 = (double[])Direction2_.Clone();
			SP = Part_;
			ParentPart = ParentPart_;
			ParentPart.SC.Add(this);
			
		}
	}
	/// <summary>
	/// One STEP part: the models read from its shape representation, its child components, and the
	/// entity numbers that locate it.
	/// </summary>
	public class StepPart
	{
        public List<StepModel> ML;
        public List<StepComponent> SC;
        public bool TopLevel;
        public bool hasModel;
        public string PartName;
        public bool duplicate;

        public int PRODUCT;
        public int PRODUCT_CONTEXT;
        public int PRODUCT_DEFINITION;
        public int PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE;
        public int PRODUCT_DEFINITION_CONTEXT;
        public int GEOMETRIC_REPRESENTATION_CONTEXT;
        public int UncertaintyMeasureWithUnit;
        public int DocumentType;
        public int ExternalSource;
        public int IdentificationRole;
        public int DocumentFile;
        public int ProductDefinitionFormationW;
        public int ProductDefinitionContest;
        public int PropertyDefinitionShape;
        public int PropertyDefinition;
        public int ProductDefinitionRow;
        /// <summary>
        /// Zero means unset. LeggiDatiParte reads nothing unless one of these two is non-zero, and
        /// it prefers ADVANCED_BREP_SHAPE_REPRESENTATION.
        /// </summary>
        public int ADVANCED_BREP_SHAPE_REPRESENTATION;
        public int SHAPE_REPRESENTATION;
        public StepPart()
		{

            SC = new List<StepComponent>();

            ML = new List<StepModel>();
		}
        public StepPart(string PartName_)
        {
            PartName = PartName_;
            SC = new List<StepComponent>();

            ML = new List<StepModel>();
        }

        #region Per il caricamento delle parti
        public void LeggiDatiParte(string[] StepL, bool useDeg)
        {
            string[] campi;

            if (this.ADVANCED_BREP_SHAPE_REPRESENTATION != 0 || this.SHAPE_REPRESENTATION != 0)
            {
                campi = GM.CampiFunzione(StepL[ADVANCED_BREP_SHAPE_REPRESENTATION == 0 ? this.SHAPE_REPRESENTATION : ADVANCED_BREP_SHAPE_REPRESENTATION]);
                if (this.PartName == null)
                {
                    // When no name was given to the constructor, the representation's name is used
                    // without quotes and cut at the last hyphen: 'Bracket-01' becomes Bracket and
                    // 'A-B-C' becomes A-B.
                    PartName = campi[0].Replace("'", "");
                    if(PartName.LastIndexOf("-") >= 0)
                        PartName = PartName.Substring(0, PartName.LastIndexOf("-"));
                }
                var campi2 = GM.CampiFunzione(campi[1]);
                // Field 1 lists the representation items. After they are read, CompilaVL merges
                // each model's shared edges and vertices.
                LeggiModelli(StepL, campi2, useDeg);
                for (int i = 0; i < ML.Count; i++)
                {
                    ML[i].CompilaVL();
                }
            }
                // Assigning null only clears this method's parameter; the caller's array is not
                // affected.
                StepL = null;
        }

        /// <summary>
        /// Dispatches each item by the entity keyword at the start of its line, so lines must be
        /// stored without their "#n=" prefix. Items of other kinds, such as placements, are
        /// skipped.
        /// </summary>
        private void LeggiModelli(string[] StepL, string[] campi2, bool useDeg)
        {
            int d;
            foreach (string s in campi2)
            {
                d = GM.NumeroRiga(s);
                if (StepL[d].StartsWith("MANIFOLD_SOLID_BREP"))
                {
                    StepModel sm = new StepModel();
                    sm.MANIFOLD_SOLID_BREP = d;
                    sm.LeggiDatiModello(StepL, useDeg);
                    ML.Add(sm);
                }
                else if (StepL[d].StartsWith("BREP_WITH_VOIDS"))
                {
                    // For a voided solid, this model holds the outer shell and is added before the
                    // void models returned by LeggiDatiModello2.
                    StepModel sm = new StepModel();
                    sm.BREP_WITH_VOIDS = d;
                    ML.Add(sm);

                    ML.AddRange(sm.LeggiDatiModello2(StepL, useDeg));
                }
                else if (StepL[d].StartsWith("SHELL_BASED_SURFACE_MODEL"))
                {
                    StepModel sm = new StepModel();
                    sm.SHELL_BASED_SURFACE_MODEL = d;
                    // Only the per-shell models are added; the container model itself is not.
                    ML.AddRange( sm.LeggiDatiModelloOpenShell(StepL, useDeg));

                }
                else if (StepL[d].StartsWith("SHAPE_REPRESENTATION"))
                {
                    // A nested shape representation is recorded on the part, and its items are
                    // read recursively into the same ML.
                    this.SHAPE_REPRESENTATION = d;
                    var campi = GM.CampiFunzione(StepL[d]);
                    var campiSub = GM.CampiFunzione(campi[1]);
                    LeggiModelli(StepL, campiSub, useDeg);

                }
            }
        }

        #endregion
    }
}
