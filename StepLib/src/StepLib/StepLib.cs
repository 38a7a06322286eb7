/*
 * Builds in-memory solid models from the lines of a STEP file, where StepL is indexed directly by
 * the numbers GM.NumeroRiga yields. StepPart.LeggiDatiParte starts from its
 * ADVANCED_BREP_SHAPE_REPRESENTATION line and makes a Modello for each MANIFOLD_SOLID_BREP it
 * references, and each Modello loads its faces. It then scans every line for styled items to
 * attach colours, and finally calls CompilaVL so that faces share edge and vertex objects. A
 * Modello can also be built by AggiungiCubo, copied by ClonaModello and moved by a 4x4 matrix,
 * while StepComponent reads a part's placement. Each entity-number field must be set before the
 * read method that starts from it runs.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace StepLib
{
    /// <summary>
    /// One solid body: its faces AFL with their surfaces in FL, its edges EL and vertices VL, plus
    /// the entity numbers it was read from. The int fields are positions in StepL, and 0 marks one
    /// not yet read.
    /// </summary>
    public class Modello
    {
        /// <summary>
        /// Holds an entire COLOUR_RGB line, not just the colour values. LeggiDatiParte copies
        /// StepL[COLOUR_RGB] here, replacing the default set by the constructor.
        /// </summary>
        public string ColorString;
        public string Nome;
        //Parametri opzionali per visualizzazione Modello
        public int Layer;
        public int PRESENTATION_LAYER_ASSIGNMENT;
        /// <summary>
        /// This field and SURFACE_STYLE_USAGE through COLOUR_RGB are filled by
        /// StepPart.LeggiDatiParte from a STYLED_ITEM that targets this model. STYLED_ITEM and
        /// PRESENTATION_LAYER_ASSIGNMENT are only set by the constructor or copied by ClonaModello.
        /// </summary>
        public int PRESENTATION_STYLE_ASSIGNMENT;
        public int STYLED_ITEM;
        public int SURFACE_STYLE_USAGE;
        public int SURFACE_SIDE_STYLE;
        public int SURFACE_STYLE_FILL_AREA;
        public int FILL_AREA_STYLE;
        public int FILL_AREA_STYLE_COLOUR;
        public int COLOUR_RGB;

        /// <summary>
        /// Entry point for LeggiDatiModello. The caller must set this to the solid's line number
        /// first; with the default 0, StepL[0] is read.
        /// </summary>
        public int MANIFOLD_SOLID_BREP;
        public int CLOSED_SHELL;

        /// <summary>
        /// Field 0 of the solid line gives Nome and field 1 gives the closed shell. Field 1 of the
        /// shell line is itself a list of face references, split again so that each entry yields
        /// one AdvancedFace. Faces are appended, so a second call adds the same faces again.
        /// </summary>
        public void LeggiDatiModello(String[] StepL, Boolean useDeg)
        {
            String[] Campi_Funzione;
            Campi_Funzione = GM.CampiFunzione(StepL[MANIFOLD_SOLID_BREP]);
            // Trim only strips quotes at the ends, e.g. 'Body1' gives Body1, and quotes inside the
            // name stay.
            Nome = Campi_Funzione[0].Trim('\'');
            CLOSED_SHELL = GM.NumeroRiga(Campi_Funzione[1]);
            Campi_Funzione = GM.CampiFunzione(StepL[CLOSED_SHELL]);
            String[] Facce_Macchina = GM.CampiFunzione(Campi_Funzione[1]);

            for (Int32 i = 0; i < Facce_Macchina.Length; ++i)
            {
                AdvancedFace AF = new AdvancedFace();
                AF.ADVANCED_FACE = GM.NumeroRiga(Facce_Macchina[i]);
                // FL is passed in so the face can use this model's shared surface list.
                // ClonaModello relies on every AF.F being found in FL.
                AF.LeggiDatiAdvancedFace(StepL, useDeg, FL);
                AFL.Add(AF);
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so all four lists exist, empty, on
        /// every new Modello.
        /// </summary>
        public List<AdvancedFace> AFL = new List<AdvancedFace>(); //Advanced Face List
        public List<Faccia> FL = new List<Faccia>(); //Face List
        public List<Vertex> VL = new List<Vertex>(); //Vertex List
        public List<Edge> EL = new List<Edge>(); //Edge List

        /// <summary>
        /// Layer starts at 1 and every entity number at 0. ColorString gets a default COLOUR_RGB
        /// line, so a model has a colour even when no styled item refers to it.
        /// </summary>
        public Modello()
        {
            // Inizializzazioni per la visualizzazione della faccia, se non le ho ancora inizializzate
            Layer = 1;
            MANIFOLD_SOLID_BREP = 0;
            PRESENTATION_LAYER_ASSIGNMENT = 0;
            PRESENTATION_STYLE_ASSIGNMENT = 0;
            STYLED_ITEM = 0;
            PRESENTATION_STYLE_ASSIGNMENT = 0;
            SURFACE_STYLE_USAGE = 0;
            SURFACE_SIDE_STYLE = 0;
            SURFACE_STYLE_FILL_AREA = 0;
            FILL_AREA_STYLE = 0;
            FILL_AREA_STYLE_COLOUR = 0;
            COLOUR_RGB = 0;
            MANIFOLD_SOLID_BREP = 0;
            CLOSED_SHELL = 0;
            Nome = "";
            ColorString = "COLOUR_RGB('Medium Steel',0.596063172350652,0.666666666666667,0.686259250782025);";
        }

        /// <summary>
        /// Surfaces in FL are cloned first, so that each cloned AdvancedFace can be relinked to the
        /// clone at the same position: a face whose F is FL[2] gets Mod.FL[2]. If some AF.F is not
        /// in FL, IndexOf gives -1 and the indexer throws. Edges and vertices are then rebuilt from
        /// the cloned faces.
        /// </summary>
        public Modello ClonaModello()
        {
            Modello Mod = new Modello();
            Mod.CLOSED_SHELL = CLOSED_SHELL;
            Mod.Nome = Nome;

            foreach (Faccia F in FL)
            {
                Faccia F1 = F.ClonaFaccia();
                Mod.FL.Add(F1);
            }

            foreach (AdvancedFace AF in AFL)
            {
                AdvancedFace AF1 = AF.ClonaAdvancedFace();
                AF1.F = Mod.FL[FL.IndexOf(AF.F)];
                Mod.AFL.Add(AF1);
            }

            if (this.ColorString != null)
            {
                Mod.ColorString = (String)ColorString.Clone();
            }

            foreach (Edge E in EL)
            {
                Mod.EL.Add(E.ClonaEdge());
            }

            // EL is emptied before CompilaVL, which only appends. As a result, the copy's edge
            // list holds only the edges reached through the cloned faces' bounds, and its VL
            // starts empty.
            Mod.EL.Clear();
            Mod.CompilaVL();

            Mod.Layer = Layer;
            Mod.PRESENTATION_LAYER_ASSIGNMENT = PRESENTATION_LAYER_ASSIGNMENT;
            Mod.PRESENTATION_STYLE_ASSIGNMENT = PRESENTATION_STYLE_ASSIGNMENT;
            Mod.STYLED_ITEM = STYLED_ITEM;
            Mod.SURFACE_STYLE_USAGE = SURFACE_STYLE_USAGE;
            Mod.SURFACE_SIDE_STYLE = SURFACE_SIDE_STYLE;
            Mod.SURFACE_STYLE_FILL_AREA = SURFACE_STYLE_FILL_AREA;
            Mod.FILL_AREA_STYLE = FILL_AREA_STYLE;
            Mod.FILL_AREA_STYLE_COLOUR = FILL_AREA_STYLE_COLOUR;
            Mod.COLOUR_RGB = COLOUR_RGB;
            Mod.MANIFOLD_SOLID_BREP = MANIFOLD_SOLID_BREP;
            Mod.FILL_AREA_STYLE = FILL_AREA_STYLE;
            Mod.FILL_AREA_STYLE_COLOUR = FILL_AREA_STYLE_COLOUR;

            return Mod;
        }

        /// <summary>
        /// Links shared topology after faces are read. Pass one walks every bound of every face and
        /// keys edges by EDGE: the first Edge seen for a key goes into EL, and later references to
        /// that key are pointed at it. For example, two faces both naming edge 57 end up holding
        /// one object. Pass two merges edge vertices into VL by CARTESIAN_POINT. EL and VL are
        /// appended to, never cleared here.
        /// </summary>
        public void CompilaVL() // Compila la lista dei vertici e dei lati
        {
            //====================================ELENCO VERTICI====================// 
            //INIZIALIZZAZIONE E DIMENSIONAMENTO
            Int32 iv, i, j, k;
            // ELKEY and EL1 are parallel lists: ELKEY[n] is the EDGE key of EL1[n], so IndexOf on
            // a key finds the Edge to reuse.
            List<Int32> ELKEY = new List<Int32>();
            List<Edge> EL1 = new List<Edge>();
            for (i = 0; i < AFL.Count; i++)
            {
                for(j = 0; j < AFL[i].BL.Count; j++)
                {
                    for(k = 0; k < AFL[i].BL[j].ELB.Count; k++)
                    {
                        iv = ELKEY.IndexOf(AFL[i].BL[j].ELB[k].EF.EDGE);
                        if(iv == -1)
                        {
                            EL1.Add(AFL[i].BL[j].ELB[k].EF);
                            ELKEY.Add(AFL[i].BL[j].ELB[k].EF.EDGE);
                            EL.Add(AFL[i].BL[j].ELB[k].EF);
                        }
                        else{AFL[i].BL[j].ELB[k].EF = EL1[iv];}
                    }
                    // A bound's own V, when present, is added to VL without any duplicate check.
                    if(AFL[i].BL[j].V != null)
                    {
                        VL.Add(AFL[i].BL[j].V);
                    }
                }
            }
            // CONTROLLA CHE VL NON CONTENGA GIA UN VERTICE
            for (i = 0; i < EL.Count; i++)
            {
                for(j = 0; j < EL[i].VL.Count; j++)
                {
                    // This is a linear search. break leaves k at the match, while finishing the
                    // loop leaves k equal to VL.Count, which the test below uses to tell the two
                    // cases apart.
                    for (k = 0; k < VL.Count; k++)
                    {
                        if (EL[i].VL[j].CARTESIAN_POINT == VL[k].CARTESIAN_POINT)
                        {
                            break;
                        }
                    }
                    if (k == VL.Count)
                    {
                        VL.Add(EL[i].VL[j]);
                    }
                    else
                    {
                        // The edge now holds the VL object itself, so a change to that Vertex is
                        // seen by every edge holding it.
                        EL[i].VL[j] = VL[k];
                    }
                }
            }
        }

        /// <summary>
        /// Appends a box X wide, Y deep and Z tall as six planar faces, centred on the origin in x
        /// and y and spanning z from -Z to 0. Example with X=10, Y=4, Z=2: V[0]=(-5,-2,-2) and
        /// V[5]=(5,2,0). Vertices and edges go straight into VL and EL, with no CompilaVL call and
        /// no check against existing entries.
        /// </summary>
        public void AggiungiCubo(double X, double Y, double Z)
        {
            //Aggiungo un cubo
            AdvancedFace AF;
            List<Edge> EDGELIST = new List<Edge>();
            Bound BD;
            List<Vertex> V = new List<Vertex>();
            // V[0] to V[3] form the bottom loop at z=-Z. V[4] to V[7] form the top loop at z=0,
            // starting at (+X/2,-Y/2).
            V.Add(new Vertex(new double[3] { -X/2, -Y/2, -Z}));
            V.Add(new Vertex(new double[3] { +X/2, -Y/2, -Z}));
            V.Add(new Vertex(new double[3] { +X/2, +Y/2, -Z }));
            V.Add(new Vertex(new double[3] { -X/2, +Y/2, -Z }));
            V.Add(new Vertex(new double[3] { +X/2, -Y/2, 0}));
            V.Add(new Vertex(new double[3] { +X/2, +Y/2, 0}));
            V.Add(new Vertex(new double[3] { -X/2, +Y/2, 0 }));
            V.Add(new Vertex(new double[3] { -X/2, -Y/2, 0 }));
            // Edges 0 to 3 trace the bottom loop, 4 to 7 the top loop starting from V[7], and 8 to
            // 11 are the vertical sides. The face bounds below refer to edges by these indices.
            EDGELIST.Add(new Edge(EdgeType.LINE, V[0], V[1], null, null, 0)); //EDGE0
            EDGELIST.Add(new Edge(EdgeType.LINE, V[1], V[2], null, null, 0)); //EDGE1
            EDGELIST.Add(new Edge(EdgeType.LINE, V[2], V[3], null, null, 0)); //EDGE2
            EDGELIST.Add(new Edge(EdgeType.LINE, V[3], V[0], null, null, 0)); //EDGE3
            EDGELIST.Add(new Edge(EdgeType.LINE, V[7], V[4], null, null, 0)); //EDGE4
            EDGELIST.Add(new Edge(EdgeType.LINE, V[4], V[5], null, null, 0)); //EDGE5
            EDGELIST.Add(new Edge(EdgeType.LINE, V[5], V[6], null, null, 0)); //EDGE6
            EDGELIST.Add(new Edge(EdgeType.LINE, V[6], V[7], null, null, 0)); //EDGE7
            EDGELIST.Add(new Edge(EdgeType.LINE, V[5], V[2], null, null, 0)); //EDGE8
            EDGELIST.Add(new Edge(EdgeType.LINE, V[1], V[4], null, null, 0)); //EDGE9
            EDGELIST.Add(new Edge(EdgeType.LINE, V[6], V[3], null, null, 0)); //EDGE10
            EDGELIST.Add(new Edge(EdgeType.LINE, V[0], V[7], null, null, 0)); //EDGE11
            foreach(Vertex Item in V)
            {
                VL.Add(Item);
            }
            foreach (Edge Item in EDGELIST)
            {
                EL.Add(Item);
            }
            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            // Each face gets a plane from a normal and a point on it. This first one is the bottom
            // plane z=-Z with normal -z, followed by the top, +x, +y, -x and -y faces.
            AF.F = new Faccia(FaceType.PLANE, new Double[3] { 0, 0, -1 },
                new Double[3] {0, 0, -Z}, 0, 0);
            BD = new Bound();
            // The bottom bound lists edges 3, 2, 1, 0 in that order, each with false. The top
            // bound lists 4 to 7 with true.
            BD.ELB.Add(new EdgeF(false, EDGELIST[3]));
            BD.ELB.Add(new EdgeF(false, EDGELIST[2]));
            BD.ELB.Add(new EdgeF(false, EDGELIST[1]));
            BD.ELB.Add(new EdgeF(false, EDGELIST[0]));
            AF.BL.Add(BD);
            AFL.Add(AF);
            FL.Add(AF.F);
            
            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new Double[3] { 0, 0, 1 },
                new Double[3] { 0, 0, 0}, 0, 0);
            BD = new Bound();
            BD.ELB.Add(new EdgeF(true, EDGELIST[4]));
            BD.ELB.Add(new EdgeF(true, EDGELIST[5]));
            BD.ELB.Add(new EdgeF(true, EDGELIST[6]));
            BD.ELB.Add(new EdgeF(true, EDGELIST[7]));
            AF.BL.Add(BD);
            AFL.Add(AF);
            FL.Add(AF.F);

            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new Double[3] { 1, 0, 0 },
                new Double[3] {X/2, 0, -Z/2}, 0, 0);
            BD = new Bound();
            BD.ELB.Add(new EdgeF(false, EDGELIST[5]));
            BD.ELB.Add(new EdgeF(false, EDGELIST[9]));
            BD.ELB.Add(new EdgeF(true, EDGELIST[1]));
            BD.ELB.Add(new EdgeF(false, EDGELIST[8]));
            AF.BL.Add(BD);
            AFL.Add(AF);
            FL.Add(AF.F);

            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new Double[3] { 0, 1, 0 },
                new Double[3] { 0, Y / 2, -Z / 2 }, 0, 0); 
            BD = new Bound();
            BD.ELB.Add(new EdgeF(false, EDGELIST[6]));
            BD.ELB.Add(new EdgeF(true, EDGELIST[8]));
            BD.ELB.Add(new EdgeF(true, EDGELIST[2]));
            BD.ELB.Add(new EdgeF(false, EDGELIST[10]));
            AF.BL.Add(BD);
            AFL.Add(AF);
            FL.Add(AF.F);

            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new Double[3] { -1, 0, 0 },
                new Double[3] { -X / 2, 0, -Z / 2 }, 0, 0);
            BD = new Bound();
            BD.ELB.Add(new EdgeF(false, EDGELIST[7]));
            BD.ELB.Add(new EdgeF(true, EDGELIST[10]));
            BD.ELB.Add(new EdgeF(true, EDGELIST[3]));
            BD.ELB.Add(new EdgeF(true, EDGELIST[11]));
            AF.BL.Add(BD);
            AFL.Add(AF);
            FL.Add(AF.F);

            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new Double[3] { 0, -1, 0 },
                new Double[3] { 0, -Y / 2, -Z / 2 }, 0, 0); 
            BD = new Bound();
            BD.ELB.Add(new EdgeF(false, EDGELIST[11]));
            BD.ELB.Add(new EdgeF(true, EDGELIST[0]));
            BD.ELB.Add(new EdgeF(true, EDGELIST[9]));
            BD.ELB.Add(new EdgeF(false, EDGELIST[4]));
            AF.BL.Add(BD);
            AFL.Add(AF);
            FL.Add(AF.F);
        }
        /// <summary>
        /// Applies a 16-element matrix in place to edges, vertices and face geometry. As
        /// MuoviModello shows, the translation sits at Mat[12] to Mat[14]. Points use
        /// GM.TransformPoint and directions use GM.TransformVector.
        /// </summary>
        public void TrasformaModello(double[] Mat) //Traforma il modello secondo Matrice
        {
            //Applico movimento ai Lati
            for (int i = 0; i < EL.Count; ++i)
            {
                EL[i].MuoviEdge(Mat);
            }

            //Applico movimento ai vertici
            for (int i = 0; i < VL.Count; ++i)
            {
                // Source and destination are the same array, so vpunto is overwritten in place.
                GM.TransformPoint(VL[i].vpunto, Mat, VL[i].vpunto);
            }

            //Applico movimento a tutti gli elementi di Face
            for (int i = 0; i < FL.Count; ++i)
            {
                switch (FL[i].TipoF)
                {
                    case FaceType.B_SPLINE_SURFACE:
                    case FaceType.B_SPLINE_SURFACE_WITH_KNOTS:
                        for (int j = 0; j < FL[i].punti.Count; ++j)
                        {
                            for (int l = 0; l < FL[i].punti[j].Count; ++l)
                            {
                                GM.TransformPoint(FL[i].punti[j][l], Mat, FL[i].punti[j][l]);
                            }
                        }
                        // continue skips the punto and direction updates below, so B-spline faces
                        // are moved only through their punti grid.
                        continue;
                    case FaceType.SURFACE_OF_REVOLUTION:
                    case FaceType.SURFACE_OF_LINEAR_EXTRUSION:
                        // break, unlike continue, lets these faces fall through to the punto and
                        // direction updates after BE is moved.
                        FL[i].BE.MuoviEdge(Mat);
                        break;
                }
                // Null parts are skipped, so a face lacking a point or a direction passes through
                // unchanged.
                if (FL[i].punto != null)
                {
                    GM.TransformPoint(FL[i].punto, Mat, FL[i].punto);
                }
                if (FL[i].Direction1 != null)
                {
                    GM.TransformVector(FL[i].Direction1, Mat, FL[i].Direction1);
                }
                if (FL[i].Direction2 != null)
                {
                    GM.TransformVector(FL[i].Direction2, Mat, FL[i].Direction2);
                }
            }
        }
        /// <summary>
        /// Translates the model by building an identity matrix and setting Mat[12] to Mat[14] from
        /// Delta, which needs at least three entries. For example, Delta {5, 0, -2} gives
        /// Mat[12]=5, Mat[13]=0, Mat[14]=-2.
        /// </summary>
        public void MuoviModello(double[] Delta)
        {
            double[] Mat = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
            Mat[12] = Delta[0];
            Mat[13] = Delta[1];
            Mat[14] = Delta[2];
            TrasformaModello(Mat);
        }

    }
    /// <summary>
    /// A part read from STEP: its solid models ML and its child components SC. The int fields hold
    /// entity numbers used as StepL indices, and ADVANCED_BREP_SHAPE_REPRESENTATION must be set
    /// before LeggiDatiParte.
    /// </summary>
    public class StepPart
    {
        public List<Modello> ML;
        public List<StepComponent> SC;
        public Boolean TopLevel;
        public Boolean hasModel;
        public String PartName;
        public String ExternalFile; //File dell'assembly
        #region PARAMETRI OPZIONALI PER AUTOCAD
        public int PRODUCT;
        public int PRODUCT_CONTEXT;
        public int PRODUCT_DEFINITION;
        public int PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE;
        public int PRODUCT_DEFINITION_CONTEXT;
        public int PRODUCT_DEFINITION_SHAPE;
        public int SHAPE_DEFINITION_REPRESENTATION;
        public int GEOMETRIC_REPRESENTATION_CONTEXT;
        public int UncertaintyMeasureWithUnit;
        #endregion

        #region PARAMETRI OPZIONALI PER MASTERCAM
        public int Product;
	    public int ProductContext;
	    public int DocumentType;
	    public int ExternalSource;
	    public int IdentificationRole;
	    public int DocumentFile;
	    public int ProductDefinitionFormationW;
	    public int ProductDefinitionContest;
	    public int PropertyDefinitionShape;
	    public int PropertyDefinition;
	    public int ProductDefinitionRow;
	    public int ADVANCED_BREP_SHAPE_REPRESENTATION; //Serve anche per AutoCAD
        public int SHAPE_REPRESENTATION;
        #endregion

        //Parametri di visualizzazione
        public int APPLIED_EXTERNAL_IDENTIFICATION_ASSIGNMENT;
        public int IDENTIFICATION_ROLE;
        public int EXTERNAL_SOURCE;
        public int DOCUMENT_FILE;
        public int DOCUMENT_TYPE;
        public int APPLIED_DOCUMENT_REFERENCE;
        public int PROPERTY_DEFINITION_REPRESENTATION;
        public int PROPERTY_DEFINITION;

        /// <summary>
        /// Reads in a fixed order: name, then models, then colours, then shared topology. Colours
        /// must come after the models because styled items are matched against each model's
        /// MANIFOLD_SOLID_BREP and each face's ADVANCED_FACE. CompilaVL comes last so it sees the
        /// complete face lists.
        /// </summary>
        public void LeggiDatiParte(String[] StepL, Boolean useDeg)
        {
            String[] Campi_Funzione;
            //12/06/13 gestione PartName
            Campi_Funzione = GM.CampiFunzione(StepL[ADVANCED_BREP_SHAPE_REPRESENTATION]);
            // All quotes are removed and the text from the last hyphen on is dropped, so
            // 'Bracket-A-01' gives Bracket-A. A name without a hyphen is kept whole.
            PartName = Campi_Funzione[0].Replace("'", "");
            if (PartName.LastIndexOf("-") >= 0)
            {
                PartName = PartName.Substring(0, PartName.LastIndexOf("-"));
            }
            //FINE 12/06/13
            String[] Modelli = GM.CampiFunzione(Campi_Funzione[1]);
            for (Int32 m = 0; m < Modelli.Length; m++)
            {
                // Only references whose line begins with MANIFOLD_SOLID_BREP become models; other
                // items of the representation are skipped.
                if (StepL[GM.NumeroRiga(Modelli[m])].StartsWith("MANIFOLD_SOLID_BREP"))
                {
                    Modello ML1 = new Modello();
                    ML1.MANIFOLD_SOLID_BREP = GM.NumeroRiga(Modelli[m]);
                    ML1.LeggiDatiModello(StepL, useDeg);
                    ML.Add(ML1);
                }
            }

            //LETTURA COLORI

            MELNOTOR.Macro.g_f_f("NM=" + PartName + "    " + ML.Count);

            // Scans every line once, matching by prefix, so only lines that begin exactly with the
            // entity name count. OVER_RIDING_STYLED_ITEM does not start with STYLED_ITEM, so the
            // two branches never overlap.
            for (Int32 i = 0; i < StepL.Length; ++i)
            {
                if (StepL[i].StartsWith("STYLED_ITEM")) //12:20 31/08/2012
                {//PARTE PERMANENTE
                    Campi_Funzione = GM.CampiFunzione(StepL[i]);
                    // Field 2 names the styled item's target, and only the model with that
                    // MANIFOLD_SOLID_BREP number takes the colour.
                    Int32 M_C = GM.NumeroRiga(Campi_Funzione[2]);
                    foreach (Modello Mod in ML)
                    {
                        if (Mod.MANIFOLD_SOLID_BREP == M_C)
                        {
                            // Follows seven references in a fixed field pattern, storing each
                            // number on the model: presentation style, surface style usage, side
                            // style, fill area, fill area style, fill colour, then COLOUR_RGB.
                            Modelli = GM.CampiFunzione(Campi_Funzione[1]);
                            Mod.PRESENTATION_STYLE_ASSIGNMENT = GM.NumeroRiga(Modelli[0]);
                            Campi_Funzione = GM.CampiFunzione(StepL[Mod.PRESENTATION_STYLE_ASSIGNMENT]);
                            Modelli = GM.CampiFunzione(Campi_Funzione[0]);
                            Mod.SURFACE_STYLE_USAGE = GM.NumeroRiga(Modelli[0]);
                            Campi_Funzione = GM.CampiFunzione(StepL[Mod.SURFACE_STYLE_USAGE]);
                            Mod.SURFACE_SIDE_STYLE = GM.NumeroRiga(Campi_Funzione[1]);
                            Campi_Funzione = GM.CampiFunzione(StepL[Mod.SURFACE_SIDE_STYLE]);
                            Modelli = GM.CampiFunzione(Campi_Funzione[1]);
                            Mod.SURFACE_STYLE_FILL_AREA = GM.NumeroRiga(Modelli[0]);
                            Campi_Funzione = GM.CampiFunzione(StepL[Mod.SURFACE_STYLE_FILL_AREA]);
                            Mod.FILL_AREA_STYLE = GM.NumeroRiga(Campi_Funzione[0]);
                            Campi_Funzione = GM.CampiFunzione(StepL[Mod.FILL_AREA_STYLE]);
                            Modelli = GM.CampiFunzione(Campi_Funzione[1]);
                            Mod.FILL_AREA_STYLE_COLOUR = GM.NumeroRiga(Modelli[0]);
                            Campi_Funzione=GM.CampiFunzione(StepL[Mod.FILL_AREA_STYLE_COLOUR]);
                            Mod.COLOUR_RGB=GM.NumeroRiga(Campi_Funzione[1]);
                            Mod.ColorString = StepL[Mod.COLOUR_RGB];
                        }
                    }
                }
                else if (StepL[i].StartsWith("OVER_RIDING_STYLED_ITEM")) //12:20 31/08/2012
                {//PARTE TEMPORANEA
                    // Same chain as above, but the target in field 2 is matched against each
                    // face's ADVANCED_FACE. The colour goes into a new OVER_RIDING_STYLED_ITEM on
                    // that face, replacing any earlier one.
                    Campi_Funzione = GM.CampiFunzione(StepL[i]);
                    Int32 M_C = GM.NumeroRiga(Campi_Funzione[2]);
                    foreach (Modello Mod in ML)
                    {
                        foreach (AdvancedFace AF in Mod.AFL)
                        {
                            if (AF.ADVANCED_FACE == M_C)
                            {
                                AF.OSI = new OVER_RIDING_STYLED_ITEM();
                                AF.OSI.AF = AF;//12/06/2013
                                Modelli = GM.CampiFunzione(Campi_Funzione[1]);
                                AF.OSI.PRESENTATION_STYLE_ASSIGNMENT = GM.NumeroRiga(Modelli[0]);
                                Campi_Funzione = GM.CampiFunzione(StepL[AF.OSI.PRESENTATION_STYLE_ASSIGNMENT]);
                                Modelli = GM.CampiFunzione(Campi_Funzione[0]);
                                AF.OSI.SURFACE_STYLE_USAGE = GM.NumeroRiga(Modelli[0]);
                                Campi_Funzione = GM.CampiFunzione(StepL[AF.OSI.SURFACE_STYLE_USAGE]);
                                AF.OSI.SURFACE_SIDE_STYLE = GM.NumeroRiga(Campi_Funzione[1]);
                                Campi_Funzione = GM.CampiFunzione(StepL[AF.OSI.SURFACE_SIDE_STYLE]);
                                Modelli = GM.CampiFunzione(Campi_Funzione[1]);
                                AF.OSI.SURFACE_STYLE_FILL_AREA = GM.NumeroRiga(Modelli[0]);
                                Campi_Funzione = GM.CampiFunzione(StepL[AF.OSI.SURFACE_STYLE_FILL_AREA]);
                                AF.OSI.FILL_AREA_STYLE = GM.NumeroRiga(Campi_Funzione[0]);
                                Campi_Funzione = GM.CampiFunzione(StepL[AF.OSI.FILL_AREA_STYLE]);
                                Modelli = GM.CampiFunzione(Campi_Funzione[1]);
                                AF.OSI.FILL_AREA_STYLE_COLOUR = GM.NumeroRiga(Modelli[0]);
                                Campi_Funzione = GM.CampiFunzione(StepL[AF.OSI.FILL_AREA_STYLE_COLOUR]);
                                AF.OSI.COLOUR_RGB = GM.NumeroRiga(Campi_Funzione[1]);
                                AF.OSI.ColorString = StepL[AF.OSI.COLOUR_RGB];
                            }
                        }
                    }
                }
            }
            //OTTIMIZZAZIONE 12/06/13------------------------------------------
            foreach (Modello Mod in ML)
            {
                Mod.CompilaVL();
            }

            foreach (Modello Mod in ML)
            {
                // Diagnostics only: logs each model's face count and how many of its faces are
                // cylindrical, e.g. "String=-FL=6    0-".
                MELNOTOR.Macro.g_f_f("FL=" + Mod.FL.Count);
                Int32 NCil = 0;
                foreach (Faccia F in Mod.FL)
                {
                    if (F.TipoF == FaceType.CYLINDRICAL_SURFACE)
                    {
                        ++NCil;
                    }
                }
                MELNOTOR.Macro.g_f_f("FL=" + Mod.FL.Count + "    " + NCil);
            }
            //------------------------------------------------------------------
        }

        /// <summary>
        /// Both constructors create empty SC and ML lists, which LeggiDatiParte and the
        /// StepComponent constructor add to.
        /// </summary>
        public StepPart()
        {
            SC = new List<StepComponent>();
            ML = new List<Modello>();
        }
        public StepPart(String PartName_)
        {
            PartName = PartName_;
            SC = new List<StepComponent>();
            ML = new List<Modello>();
        }
    }
    /// <summary>
    /// One placement of a part inside an assembly: the parent and child product definitions it
    /// links, plus the point and two directions of its placement. PRODUCT_DEFINITION_SHAPE and
    /// REPRESENTATION_RELATIONSHIP must be set before LeggiDatiComponente.
    /// </summary>
    public class StepComponent
    {
        public Int32 PRODUCT_DEFINITION;

        public Int32 level;
        public StepPart ParentPart;
        public String ID;
        public String ComponentPartName;
        public String ParentName;
        public String Name;
        public double[] Direction1;
        public double[] Direction2;
        public double[] punto;
        public int PART_SHAPE_REPRESENTATION;
        public int PARENT_PRODUCT_DEFINITION;
        public int PRODUCT_DEFINITION_SHAPE;
        public int REPRESENTATION_RELATIONSHIP;
        public int NEXT_ASSEMBLY_USAGE_OCCURRENCE;
        public int AXIS2_PLACEMENT_3D;
        public int DIRECTION1;
        public int DIRECTION2;
        public int CARTESIAN_POINT;
        public int ITEM_DEFINED_TRANSFORMATION;

        /// <summary>
        /// Starts as an empty part so SP is not null before the full constructor replaces it.
        /// </summary>
        public StepPart SP = new StepPart();

        public StepComponent()
        {
        }
        /// <summary>
        /// Copies the name and the three arrays, so later changes to the caller's arrays do not
        /// reach this component, then registers itself in ParentPart.SC. Any null argument other
        /// than Part_ throws.
        /// </summary>
        public StepComponent(String Name_, double[] punto_, double[] Direction1_,
            double[] Direction2_, StepPart Part_, StepPart ParentPart_)
        {
            Name = (string)(Name_.Clone());
            punto = (double[])(punto_.Clone());
            Direction1 = (double[])(Direction1_.Clone());
            Direction2 = (double[])(Direction2_.Clone());
            SP = Part_;
            ParentPart = ParentPart_;
            ParentPart.SC.Add(this);
        }

        /// <summary>
        /// Walks from PRODUCT_DEFINITION_SHAPE to the component's product name, and through
        /// REPRESENTATION_RELATIONSHIP to its placement. Any exception ends the read silently:
        /// fields assigned before the failure keep their new values and the rest keep their old
        /// ones.
        /// </summary>
        public void LeggiDatiComponente(String[] StepL)
        {
            try
            {
                String[] Campi_Funzione;
                Campi_Funzione = GM.CampiFunzione(StepL[PRODUCT_DEFINITION_SHAPE]);

                // Field 2 points either to a NEXT_ASSEMBLY_USAGE_OCCURRENCE, which supplies ID,
                // Name and the parent and child product definitions, or directly to the product
                // definition.
                if (StepL[GM.NumeroRiga(Campi_Funzione[2])].Contains("NEXT_ASSEMBLY_USAGE_OCCURRENCE"))
                {
                    NEXT_ASSEMBLY_USAGE_OCCURRENCE = GM.NumeroRiga(Campi_Funzione[2]);
                    Campi_Funzione = GM.CampiFunzione(StepL[NEXT_ASSEMBLY_USAGE_OCCURRENCE]);
                    ID = Campi_Funzione[0];
                    Name = Campi_Funzione[2];
                    PARENT_PRODUCT_DEFINITION = GM.NumeroRiga(Campi_Funzione[3]);
                    PRODUCT_DEFINITION = GM.NumeroRiga(Campi_Funzione[4]);
                }
                else
                {
                    PRODUCT_DEFINITION = GM.NumeroRiga(Campi_Funzione[2]);
                }
                Campi_Funzione = GM.CampiFunzione(StepL[PRODUCT_DEFINITION]);
                Int32 NU = GM.NumeroRiga(Campi_Funzione[2]);
                GM.NumeroRiga(Campi_Funzione[3]);
                Campi_Funzione = GM.CampiFunzione(StepL[NU]);
                Int32 NU_PRODUCT = GM.NumeroRiga(Campi_Funzione[2]);
                Campi_Funzione = GM.CampiFunzione(StepL[NU_PRODUCT]);
                // Stored without the quote removal that StepPart.LeggiDatiParte applies to
                // PartName.
                ComponentPartName = Campi_Funzione[0];
                String[] Modelli = GM.CampiFunzione(Campi_Funzione[3]);
                GM.NumeroRiga(Modelli[0]);
                // REPRESENTATION_RELATIONSHIP defaults to 0, which passes this test, so an unset
                // value reads StepL[0].
                if (REPRESENTATION_RELATIONSHIP >= 0)
                {
                    // Drops the line's first character and keeps the text up to and including the
                    // first ')', so only that first parenthesised group is parsed for
                    // PART_SHAPE_REPRESENTATION.
                    String SSR = StepL[this.REPRESENTATION_RELATIONSHIP].Substring(1);
                    SSR = SSR.Substring(0, SSR.IndexOf(")") + 1);
                    String TDIT;
                    //"SHAPE_REPRESENTATION_RELATIONSHIP("
                    Campi_Funzione = GM.CampiFunzione(SSR);
                    PART_SHAPE_REPRESENTATION = GM.NumeroRiga(Campi_Funzione[2]);
                    //SHAPE_REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION
                    TDIT = StepL[this.REPRESENTATION_RELATIONSHIP].Substring(StepL[this.REPRESENTATION_RELATIONSHIP].IndexOf("REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION"));
                    TDIT = TDIT.Substring(0, TDIT.IndexOf(")") + 1);
                    Campi_Funzione = GM.CampiFunzione(TDIT);
                    MELNOTOR.Macro.g_f_f("ITEM_DEFINED_TRANSFORMATION");
                    ITEM_DEFINED_TRANSFORMATION = GM.NumeroRiga(Campi_Funzione[0]);
                    Campi_Funzione = GM.CampiFunzione(StepL[this.ITEM_DEFINED_TRANSFORMATION]);
                    // Field 3 of the transformation gives the AXIS2_PLACEMENT_3D, whose fields 1
                    // to 3 give the point and the two direction entities. Field 1 of each of those
                    // lines is turned into a double array.
                    AXIS2_PLACEMENT_3D = GM.NumeroRiga(Campi_Funzione[3]);
                    Campi_Funzione = GM.CampiFunzione(StepL[this.AXIS2_PLACEMENT_3D]);
                    CARTESIAN_POINT = GM.NumeroRiga(Campi_Funzione[1]);
                    DIRECTION1 = GM.NumeroRiga(Campi_Funzione[2]);
                    DIRECTION2 = GM.NumeroRiga(Campi_Funzione[3]);
                    Campi_Funzione = GM.CampiFunzione(StepL[CARTESIAN_POINT]);
                    String[] Attrib;
                    Attrib = GM.CampiFunzione(Campi_Funzione[1]);
                    punto = GM.DoubleArray(Attrib);
                    Campi_Funzione = GM.CampiFunzione(StepL[DIRECTION1]);
                    Attrib = GM.CampiFunzione(Campi_Funzione[1]);
                    Direction1 = GM.DoubleArray(Attrib);
                    Campi_Funzione = GM.CampiFunzione(StepL[DIRECTION2]);
                    Attrib = GM.CampiFunzione(Campi_Funzione[1]);
                    Direction2 = GM.DoubleArray(Attrib);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
