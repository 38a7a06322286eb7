/*
 * Turns an in-memory tree of parts, components and B-rep models into an ISO 10303-21 (STEP) text
 * file, and can fill that tree with generated test solids. ScriviStep optionally merges the
 * assembly into one part, then emits each entity through the NL property, which hands out
 * consecutive '#n=' numbers from num_linea. Because entities cite numbers handed out later, the
 * text is built twice in identical order: pass one stores each number on its owning object, pass
 * two reuses those numbers, and only pass two is saved. WriteEdgeData and WriteEdgeCartesianPoint
 * append to the same Testo list and advance the same counter. The CompilaStruttura methods replace
 * Parti with one generated part.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace DrataTec
{
    /// <summary>
    /// Each write stores entity numbers on the parts, components, models, faces, edges, vertices
    /// and colours it visits, so those objects keep the numbering of the most recent ScriviStep
    /// call.
    /// </summary>
    public class StepAssembly
    {
        /// <summary>
        /// Root of the assembly tree: flattening starts here, and in the context section this part
        /// is labelled TOP_LEVEL_ASSEMBLY_PART.
        /// </summary>
        public StepPart TOPAss;
        /// <summary>
        /// Parts written to the file; each gets its own product, definition, shape representation
        /// and context entities. Flattening replaces the contents with one merged part.
        /// </summary>
        public List<StepPart> Parti;
        /// <summary>
        /// Next entity number; NL returns it and increments it, and ScriviStep resets it to 10 at
        /// the start of each pass.
        /// </summary>
        public int num_linea;
        /// <summary>
        /// Lines of the file being built; some entries contain embedded CRLF pairs, which
        /// File.WriteAllLines writes unchanged, so one entry can span several physical lines.
        /// </summary>
        public List<String> Testo;
        /// <summary>
        /// Coordinates of the CARTESIAN_POINT used by the shared AXIS2_PLACEMENT_3D that every
        /// SHAPE_REPRESENTATION and ITEM_DEFINED_TRANSFORMATION cites.
        /// </summary>
        public double[] position;
        /// <summary>
        /// Written as the Z axis DIRECTION of that shared placement; default (0,0,1).
        /// </summary>
        public double[] Direction1;
        /// <summary>
        /// Written as the X axis DIRECTION of the shared placement; default (1,0,0).
        /// </summary>
        public double[] Direction2;
        /// <summary>
        /// When true and there is more than one part, ScriviStep merges all component models into a
        /// single part before writing; with one part nothing is merged.
        /// </summary>
        public bool flattern = true;

        /// <summary>
        /// Starts with an empty part list and the identity placement: origin at 0, Z axis (0,0,1),
        /// X axis (1,0,0).
        /// </summary>
        public StepAssembly()
        {
            Parti = new List<StepPart>();
            // Forces en-US formatting on the calling thread, so doubles turned into text use '.'
            // as the decimal separator, as STEP requires; this also changes the culture for
            // everything run later on that thread.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);
            position = new double[] { 0, 0, 0 };
            Direction1 = new double[] { 0, 0,1 };
            Direction2 = new double[] { 1, 0, 0};
        }
        /// <summary>
        /// Takes the shared placement from a caller-supplied origin and matrix. matrix must hold at
        /// least nine values; position_ is cloned, so later changes to the caller's array do not
        /// move the placement.
        /// </summary>
        public StepAssembly(double[] position_, double[] matrix)
        {
            Parti = new List<StepPart>();
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US", false);
            position = (double[])position_.Clone();
            // Elements 6..8 become the Z axis and elements 0..2 the X axis; elements 3..5 are not
            // read. With matrix = {1,0,0, 0,1,0, 0,0,1}, Direction1 = (0,0,1) and Direction2 =
            // (1,0,0), matching the default constructor.
            Direction1 = new double[] { matrix[6],matrix[7],matrix[8]};
            Direction2 = new double[] { matrix[0], matrix[1], matrix[2] };
        }

        /// <summary>
        /// Walks the component tree below P depth first and copies every component's models into
        /// FlatPart, moved into the coordinates of the starting part. Mat is the accumulated
        /// transform from the start down to P; for each component it is combined with the
        /// component's own placement and passed down, so a model three levels deep is moved by all
        /// three placements. The models of P itself are not copied, only those of its components.
        /// </summary>
        private void AggiungiModelliInCascata(StepPart P, double[] Mat, StepPart FlatPart)
        {
            double[] Mat2;
            double[] ResMat;
            for (int c = 0; c < P.SC.Count; c++)
            {
                // Builds the component's placement matrix from its point and its two axis
                // directions via GM.GetMat.
                Mat2 = GM.GetMat(P.SC[c].punto, P.SC[c].Direction1, P.SC[c].Direction2);
                // ResMat is a fresh 16-element array on every iteration, so each component gets
                // its own combined matrix and earlier results are not overwritten.
                GM.MultMatrix(Mat2, Mat, ResMat = new double[16]);
                for (int i = 0; i < P.SC[c].SP.ML.Count; i++)
                {

                    // Works on a clone so the model held by the component's part is not
                    // transformed; each visit adds a separate transformed copy to FlatPart.
                    StepModel ML = P.SC[c].SP.ML[i].ClonaModello();
                    // Passes a copy of ResMat so whatever TrasformaModello does with the array
                    // cannot affect the matrix used for the following models and for the recursive
                    // call.
                    ML.TrasformaModello((double[])ResMat.Clone());
                    FlatPart.ML.Add(ML);
                }
                // Recurses with the combined matrix so grandchildren are placed relative to this
                // component; recursion ends at parts that have no components.
                AggiungiModelliInCascata(P.SC[c].SP, (double[])ResMat.Clone(), FlatPart);
            }
        }
        /// <summary>
        /// Writes all parts to FileName as a STEP file and returns true; exceptions from writing
        /// the file propagate to the caller. Entities are written top down, from assembly links and
        /// products through styles, solids, faces, loops, edges and curves to placements,
        /// directions, points and units, so most references point forward. Both passes assign the
        /// same numbers because the sequence of NL reads depends only on the structure, not on the
        /// stored numbers; pass one writes stale references, pass two the right ones.
        /// </summary>
        public bool ScriviStep(string FileName)
        {
            // Numbers of shared entities not owned by any part. They are declared outside the pass
            // loop so the values recorded in pass one survive into pass two; all start at 0, which
            // is what pass one writes wherever they are cited before being set.
            int NLAPP = 0;
            int A_PLA_ORIGIN = 0;
            int A_PLA_DIR_Z = 0;
            int A_PLA_DIR_X = 0;
            int LENGTH_UNIT = 0;
            int DEGREE_UNIT = 0;
            int DIMENSIONAL_EXPONENTS = 0;
            int PLANE_ANGLE_MEASURE = 0;
            int SOLID_ANGLE_UNIT = 0;
            int RADIAN_UNIT = 0;
            int A_PLA_ORIGIN2 = 0;

            //-------accorpa le parti tutte in una come speirmentazione----------
            Testo = new List<string>();                         //documento testo col codice richiesto
            String BASEDIR = Path.GetDirectoryName(FileName);
            string curDir = AppDomain.CurrentDomain.BaseDirectory;
            string str = curDir.TrimEnd(Path.DirectorySeparatorChar);
            str = str.Substring(0, str.LastIndexOf(Path.DirectorySeparatorChar));
            String LibDir = Path.Combine(str, "StepLib");
            // Flattening needs TOPAss set. Afterwards Parti holds only FlatPart, which receives
            // models but no components here, so it has no component occurrences to write and,
            // being the only part, is labelled TOP_LEVEL_ASSEMBLY_PART.
            if ((flattern) && (Parti.Count > 1))
            {
                StepPart FlatPart = new StepPart();
                // Identity 4x4 matrix: the top assembly's own coordinates become the reference
                // frame for every flattened model.
                double[] Ma = new double[] { 1, 0, 0, 0,
                                         0, 1, 0, 0,
                                         0, 0, 1, 0,
                                         0, 0, 0, 1};
                AggiungiModelliInCascata(TOPAss, Ma, FlatPart);
                // Only the list is emptied; the original part objects are left as they were, since
                // the flattened models are clones.
                Parti.Clear();
                Parti.Add(FlatPart);
            }


            // Two identical passes. Example: a part's PRODUCT is cited by
            // PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE before the PRODUCT line exists;
            // pass one writes whatever the field held and records, say, 57, and pass two writes
            // #57. Any change that reads NL a different number of times in the two passes breaks
            // every later reference.
            for (int pass = 0; pass < 2; pass++)
            {
                // Numbering starts at #10 in both passes, so the same entity gets the same number
                // each time.
                num_linea = 10;               // linea di partenza
                Testo.Clear();

                // Fixed header section; it reads no entity numbers and is identical in both
                // passes.
                Testo.Add("ISO-10303-21;");                                    //riga0
                Testo.Add("HEADER;");                                          //riga1
                Testo.Add("/* Generated by software containing ST-Developer"); //riga2
                Testo.Add(" * from STEP Tools, Inc. (www.steptools.com) ");    //riga3
                Testo.Add(" */");                                             //riga4
                Testo.Add("/* OPTION: using custom schema-name function */"); //riga5
                Testo.Add("");
                Testo.Add("FILE_DESCRIPTION(");
                Testo.Add("/* description */ (''),");
                Testo.Add("/* implementation_level */ '2;1');");
                Testo.Add("");
                Testo.Add("FILE_NAME(");
                Testo.Add("/* name */ 'test.stp',");
                Testo.Add("/* time_stamp */ '2009-03-06T16:56:07+01:00',");
                Testo.Add("/* author */ ('Northwind Design'),");
                Testo.Add("/* organization */ (''),");
                Testo.Add("/* preprocessor_version */ 'ST-DEVELOPER v11',");
                Testo.Add("/* originating_system */ 'StepLib',");
                Testo.Add("/* authorisation */ '');");
                Testo.Add("");
                // Declares the AUTOMOTIVE_DESIGN schema; the entity names written in the data
                // section are checked against it by readers.
                Testo.Add("FILE_SCHEMA (('AUTOMOTIVE_DESIGN { 1 0 10303 214 1 1 1 1 }'));");
                Testo.Add("ENDSEC;");
                Testo.Add("");
                // Start of the data section; from here on every entity line begins with NL.
                Testo.Add("DATA;");
                //------------generazione CONTEXT_DEPENDENT_SHAPE_REPRESENTATION----45
                foreach (StepPart SP in Parti)
                {
                    for (int i = 0; i < SP.SC.Count; i++)
                    {
                        // One per component occurrence, linking its REPRESENTATION_RELATIONSHIP to
                        // its PRODUCT_DEFINITION_SHAPE; both are numbered later in the pass, so
                        // these references are only right in pass two.
                        Testo.Add(NL + "CONTEXT_DEPENDENT_SHAPE_REPRESENTATION(#" +
                                         SP.SC[i].REPRESENTATION_RELATIONSHIP + ",#" +
                                         SP.SC[i].PRODUCT_DEFINITION_SHAPE + ");");//(#73,#53);
                    }
                }
                //-----------------generazione NEXT_ASSEMBLY_USAGE_OCCURRENCE---39
                foreach (StepPart SP in Parti)
                {
                    for (int i = 0; i < SP.SC.Count; i++)
                    {
                        // Links the parent and child PRODUCT_DEFINITIONs through the component's
                        // ParentPart and SP; the number stored here is what the component's
                        // PRODUCT_DEFINITION_SHAPE cites further down.
                        SP.SC[i].NEXT_ASSEMBLY_USAGE_OCCURRENCE = num_linea;
                        Testo.Add(NL + "NEXT_ASSEMBLY_USAGE_OCCURRENCE('" +
                                             SP.SC[i].ID + "',' ','" +
                                             SP.SC[i].Name + "',#" +
                                             SP.SC[i].ParentPart.PRODUCT_DEFINITION + ",#" +
                                             SP.SC[i].SP.PRODUCT_DEFINITION + ",$);");//#50,#34
                    }
                }
                //-------------generazione REPRESENTATION_RELATIONSHIP------37
                foreach (StepPart SP in Parti)
                {
                    for (int i = 0; i < SP.SC.Count; i++)
                    {
                        // Complex entity spread over five list entries; only the first carries NL,
                        // so the group is a single numbered instance. It ties the child's shape
                        // representation to the parent's and names the ITEM_DEFINED_TRANSFORMATION
                        // that places the child.
                        SP.SC[i].REPRESENTATION_RELATIONSHIP = num_linea;
                        Testo.Add(NL + "(");
                        Testo.Add("REPRESENTATION_RELATIONSHIP(' ',' ',#" +
                                            SP.SC[i].SP.SHAPE_REPRESENTATION + ",#" +
                                            SP.SC[i].ParentPart.SHAPE_REPRESENTATION + ")");//#40,#66
                        Testo.Add("REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION(#" + SP.SC[i].ITEM_DEFINED_TRANSFORMATION + ")");
                        Testo.Add("SHAPE_REPRESENTATION_RELATIONSHIP()");
                        Testo.Add(");");
                    }
                }
                //----------------generazione ITEM_DEFINED_TRANSFORMATION e SHAPE_DEFINITION_REPR--------32
                foreach (StepPart SP in Parti)
                {
                    for (int i = 0; i < SP.SC.Count; i++)
                    {
                        SP.SC[i].ITEM_DEFINED_TRANSFORMATION = num_linea;
                        // Maps the shared origin placement A_PLA_ORIGIN onto the component's own
                        // AXIS2_PLACEMENT_3D, which carries the component's point and axes.
                        Testo.Add(NL + "ITEM_DEFINED_TRANSFORMATION(' ',' ',#" + A_PLA_ORIGIN + ",#" + SP.SC[i].AXIS2_PLACEMENT_3D + ");");

                        // C is the same component; its SHAPE_DEFINITION_REPRESENTATION ties the
                        // occurrence's PRODUCT_DEFINITION_SHAPE to the child part's shape
                        // representation.
                        StepComponent C = SP.SC[i];
                        C.SHAPE_DEFINITION_REPRESENTATION = num_linea;
                        Testo.Add(NL + "SHAPE_DEFINITION_REPRESENTATION(#" + C.PRODUCT_DEFINITION_SHAPE + ",#" + C.SP.SHAPE_REPRESENTATION + ");");
                    }
                }
                //-----------generazione SHAPE_REPRESENTATION_RELATI-----28
                foreach (StepPart SP in Parti)
                {
                    // Parts without models get no BREP representation. For the rest the
                    // relationship line points at the ADVANCED_BREP_SHAPE_REPRESENTATION written
                    // directly after it, e.g. relationship #120 and representation #121.
                    if (SP.ML.Count != 0)
                    {
                        Testo.Add(NL + "SHAPE_REPRESENTATION_RELATIONSHIP('None',\r\n" +
                                         "'relationship between " + SP.PartName + "-None and " + SP.PartName + "-None',#" +
                                         SP.SHAPE_REPRESENTATION + ",#" + SP.ADVANCED_BREP_SHAPE_REPRESENTATION + ");");
                        // Comma list of the part's solid numbers, e.g. two models numbered 140 and
                        // 220 give '#140,#220'.
                        String L2 = "";
                        for (int LL = 0; LL < SP.ML.Count; LL++)
                        {
                            if (LL != 0) L2 += ",";
                            L2 += "#" + SP.ML[LL].MANIFOLD_SOLID_BREP;
                        }
                        SP.ADVANCED_BREP_SHAPE_REPRESENTATION = num_linea;
                        Testo.Add(NL + "ADVANCED_BREP_SHAPE_REPRESENTATION('" + SP.PartName + "-None',(" + L2 + "),#" + SP.GEOMETRIC_REPRESENTATION_CONTEXT + ");");//#5
                    }
                }
                //----------- generazioneDEF_SHAPE_SHAPE_REPRESENTATION 8
                foreach (StepPart SP in Parti)
                {
                    // The part's own PRODUCT_DEFINITION_SHAPE is numbered without being stored;
                    // each component then gets one whose stored number
                    // CONTEXT_DEPENDENT_SHAPE_REPRESENTATION and SHAPE_DEFINITION_REPRESENTATION
                    // cite.
                    Testo.Add(NL + "PRODUCT_DEFINITION_SHAPE('','',#" + SP.PRODUCT_DEFINITION + ");");
                    for (int i = 0; i < SP.SC.Count; i++)
                    {
                        SP.SC[i].PRODUCT_DEFINITION_SHAPE = num_linea;
                        // Cites the component's NEXT_ASSEMBLY_USAGE_OCCURRENCE, already recorded
                        // earlier in this same pass.
                        Testo.Add(NL + "PRODUCT_DEFINITION_SHAPE(' ','NAUO PRDDFN',#" + SP.SC[i].NEXT_ASSEMBLY_USAGE_OCCURRENCE + ");");

                    }
                }
                //--- generazione PRODUCT_DEFINITION 7
                foreach (StepPart SP in Parti)
                {
                    // Product chain per part: definition, then formation, then product, then
                    // product context, each written after the entity that cites it.
                    SP.PRODUCT_DEFINITION = num_linea;
                    Testo.Add(NL + "PRODUCT_DEFINITION(' ','',#" + SP.PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE + ",#" + SP.PRODUCT_DEFINITION_CONTEXT + ");");
                }
                foreach (StepPart SP in Parti)
                {
                    SP.PRODUCT_DEFINITION_CONTEXT = num_linea;
                    // Every part context cites the one APPLICATION_CONTEXT held in NLAPP, numbered
                    // further down.
                    Testo.Add(NL + "PRODUCT_DEFINITION_CONTEXT('part definition',#" + NLAPP + ",'design');");
                }
                foreach (StepPart SP in Parti)
                {
                    SP.PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE = num_linea;
                    Testo.Add(NL + "PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE(' ',' ',#" +
                                                         SP.PRODUCT + ",.NOT_KNOWN.);");
                }

                foreach (StepPart SP in Parti)
                {
                    // Category line cites SP.PRODUCT, which is assigned by the next loop.
                    Testo.Add(NL + "PRODUCT_RELATED_PRODUCT_CATEGORY('part','',(#" + SP.PRODUCT + "));");
                }
                foreach (StepPart SP in Parti)
                {
                    SP.PRODUCT = num_linea;
                    Testo.Add(NL + "PRODUCT('" + SP.PartName + "','" + SP.PartName + "',' ',(#" + SP.PRODUCT_CONTEXT + "));");
                }
                foreach (StepPart SP in Parti)
                {
                    SP.PRODUCT_CONTEXT = num_linea;
                    Testo.Add(NL + "PRODUCT_CONTEXT(' ',#" + NLAPP + ",'mechanical');");
                }




                // APPLICATION_PROTOCOL_DEFINITION cites the APPLICATION_CONTEXT that follows it
                // directly; NLAPP is set between the two lines so it equals that context's number.
                Testo.Add(NL + "APPLICATION_PROTOCOL_DEFINITION('international standard',\r\n" +
                                     "'automotive_design',2001,#" + NLAPP + ");");
                NLAPP = num_linea;
                Testo.Add(NL + "APPLICATION_CONTEXT('core data for automotive mechanical design processes');");
                foreach (StepPart SP in Parti)
                {
                    // Each part's shape representation holds only the shared origin placement and
                    // cites its own GEOMETRIC_REPRESENTATION_CONTEXT, written near the end.
                    SP.SHAPE_REPRESENTATION = num_linea;
                    Testo.Add(NL + "SHAPE_REPRESENTATION('" + SP.PartName + "-None',(#" + A_PLA_ORIGIN + "),#" + SP.GEOMETRIC_REPRESENTATION_CONTEXT + ");");
                }
                //------------------------generazione STILE_DEI_MODELLI 24-----------                
                foreach (StepPart SP in Parti)
                {
                    // Styling, one chain per model: layer assignment, styled item, style
                    // assignment, surface style usage, side style, fill area, fill style, fill
                    // colour and colour. Each stage cites the next and stores its number on the
                    // model's SCol, so every model in every part needs an SCol here.
                    for (int k = 0; k < SP.ML.Count; k++)
                    {
                        SP.ML[k].SCol.PRESENTATION_LAYER_ASSIGNMENT = num_linea;
                        Testo.Add(NL + "PRESENTATION_LAYER_ASSIGNMENT('" + SP.ML[k].SCol.Layer + "','Layer " + SP.ML[k].SCol.Layer + "',(#"
                                                                                     + SP.ML[k].MANIFOLD_SOLID_BREP + "));");//#23,#24
                    }
                }
                foreach (StepPart SP in Parti)
                {
                    for (int k = 0; k < SP.ML.Count; k++)
                    {
                        SP.ML[k].SCol.STYLED_ITEM = num_linea;
                        // The styled item binds the style assignment to the model's
                        // MANIFOLD_SOLID_BREP; its number is later gathered into the part's
                        // presentation representation.
                        Testo.Add(NL + "STYLED_ITEM('',(#" + SP.ML[k].SCol.PRESENTATION_STYLE_ASSIGNMENT + "),#" + SP.ML[k].MANIFOLD_SOLID_BREP + ");");
                    } 
                }
                foreach (StepPart SP in Parti)
                {
                    for (int k = 0; k < SP.ML.Count; k++)
                    {
                        SP.ML[k].SCol.PRESENTATION_STYLE_ASSIGNMENT = num_linea;
                        Testo.Add(NL + "PRESENTATION_STYLE_ASSIGNMENT((#" + SP.ML[k].SCol.SURFACE_STYLE_USAGE + "));");
                    }
                }
                foreach (StepPart SP in Parti)
                {
                    for (int k = 0; k < SP.ML.Count; k++)
                    {
                        SP.ML[k].SCol.SURFACE_STYLE_USAGE = num_linea;
                        Testo.Add(NL + "SURFACE_STYLE_USAGE(.BOTH.,#" + SP.ML[k].SCol.SURFACE_SIDE_STYLE + ");");
                    }
                }
                foreach (StepPart SP in Parti)
                {
                    for (int k = 0; k < SP.ML.Count; k++)
                    {
                        SP.ML[k].SCol.SURFACE_SIDE_STYLE = num_linea;
                        Testo.Add(NL + "SURFACE_SIDE_STYLE('',(#" + SP.ML[k].SCol.SURFACE_STYLE_FILL_AREA + "));");
                    }
                }
                foreach (StepPart SP in Parti)
                {
                    for (int k = 0; k < SP.ML.Count; k++)
                    {
                        SP.ML[k].SCol.SURFACE_STYLE_FILL_AREA = num_linea;
                        Testo.Add(NL + "SURFACE_STYLE_FILL_AREA(#" + SP.ML[k].SCol.FILL_AREA_STYLE + ");");
                    }
                }
                foreach (StepPart SP in Parti)
                {
                    for (int k = 0; k < SP.ML.Count; k++)
                    {
                        SP.ML[k].SCol.FILL_AREA_STYLE = num_linea;
                        Testo.Add(NL + "FILL_AREA_STYLE('',(#" + SP.ML[k].SCol.FILL_AREA_STYLE_COLOUR + "));");
                    }
                }
                foreach (StepPart SP in Parti)
                {
                    for (int k = 0; k < SP.ML.Count; k++)
                    {
                        SP.ML[k].SCol.FILL_AREA_STYLE_COLOUR = num_linea;
                        Testo.Add(NL + "FILL_AREA_STYLE_COLOUR('',#" + SP.ML[k].SCol.COLOUR_RGB + ");");   ///#6
                    }
                }
                foreach (StepPart SP in Parti)
                {
                    for (int k = 0; k < SP.ML.Count; k++)
                    {
                        SP.ML[k].SCol.COLOUR_RGB = num_linea;
                        // The colour entity text comes ready-made from ColorString; only the
                        // number prefix is added here.
                        Testo.Add(NL + SP.ML[k].SCol.ColorString);
                    }
                }

                //------------------------generazione MANIFOLD_SOLID_BREP 22---------------
                foreach (StepPart SP in Parti)
                {
                    for (int i = 0; i < SP.ML.Count; i++)
                    {
                        // Each model is one MANIFOLD_SOLID_BREP whose CLOSED_SHELL follows in the
                        // next section; the layer and style lines above cite this number.
                        SP.ML[i].MANIFOLD_SOLID_BREP = num_linea;
                        Testo.Add(NL + "MANIFOLD_SOLID_BREP('" + SP.ML[i].Nome + "',#" + SP.ML[i].CLOSED_SHELL + ");");
                    }
                }
                //------------------------generazione  ELENCO DI FACCE CHIUSE 21----
                foreach (StepPart SP in Parti)
                {
                    for (int i = 0; i < SP.ML.Count; i++)
                    {

                        // Joins the face numbers, adding a CRLF after every tenth. Tracing the
                        // counter: entries 1..10 go on the first line; at the 11th the comma is
                        // written, CountR is 10, so a line break is added and the count restarts
                        // at 1.
                        String LaSequenza = "";
                        int CountR = 0;
                        for (int j = 0; j < SP.ML[i].AFL.Count; j++)
                        {
                            if (j != 0) LaSequenza += ",";
                            if (CountR == 10) { LaSequenza += "\r\n"; CountR = 0; }
                            CountR++;
                            LaSequenza += "#" + SP.ML[i].AFL[j].ADVANCED_FACE;
                        }
                        SP.ML[i].CLOSED_SHELL = num_linea;
                        Testo.Add(NL + "CLOSED_SHELL('',(" + LaSequenza + "));");
                    }
                }
                //-----------------------generazione  FACCE 20------------------
                foreach (StepPart SP in Parti)
                {
                    // Faces, surfaces, bounds, loops, oriented edges, vertices and curves are all
                    // written inside this model loop, so one model's topology stays together in
                    // the file.
                    for (int i = 0; i < SP.ML.Count; i++)
                    {
                        for (int j = 0; j < SP.ML[i].AFL.Count; j++)
                        {
                            String LaSequenza = "";
                            int CountR = 0;
                            // Same ten-per-line wrapping, applied to the bound list of one face.
                            for (int k = 0; k < SP.ML[i].AFL[j].BL.Count; k++)
                            {
                                if (k != 0) LaSequenza += ",";
                                if (CountR == 10) { LaSequenza += "\r\n"; CountR = 0; }
                                CountR++;
                                LaSequenza += "#" + SP.ML[i].AFL[j].BL[k].FACE_OUTER_BOUND;
                            }
                            SP.ML[i].AFL[j].ADVANCED_FACE = num_linea;
                            // versoAF is written as the face's same-sense flag; the generators
                            // below set it to '.T.' or '.F.'.
                            Testo.Add(NL + "ADVANCED_FACE('',(" + LaSequenza + "),#" + SP.ML[i].AFL[j].F.TYPE_SURFACE + "," + SP.ML[i].AFL[j].versoAF + ");");
                        }
                        // Iterates FL, not AFL: surface numbers are stored on the Faccia objects
                        // and ADVANCED_FACE reads them through AF.F, so every face's F must also
                        // be in FL for its reference to be set.
                        for (int j = 0; j < SP.ML[i].FL.Count; j++)
                        {
                            SP.ML[i].FL[j].TYPE_SURFACE = num_linea;
                            // Control point grid as nested lists, one parenthesised row per
                            // CARTESIAN_POINTS[k]; a 2x2 grid numbered 500..503 gives
                            // '(#500,#501),(#502,#503)'.
                            if (SP.ML[i].FL[j].TipoF == FaceType.B_SPLINE_SURFACE)
                            {
                                String LaSequenza = "";
                                for (int k = 0; k < SP.ML[i].FL[j].CARTESIAN_POINTS.Count; k++)
                                {
                                    if (k != 0) LaSequenza += ",";
                                    LaSequenza += "(";
                                    for (int l = 0; l < SP.ML[i].FL[j].CARTESIAN_POINTS[k].Count; l++)
                                    {
                                        if (l != 0) LaSequenza += ",";
                                        LaSequenza += "#" + SP.ML[i].FL[j].CARTESIAN_POINTS[k][l];
                                    }
                                    LaSequenza += ")";
                                }
                                Testo.Add(NL + "(BOUNDED_SURFACE()B_SPLINE_SURFACE(" + SP.ML[i].FL[j].gradoU + "," +
                                                 SP.ML[i].FL[j].gradoV + ",(" + LaSequenza + ")));");
                            }
                            else if (SP.ML[i].FL[j].TipoF == FaceType.B_SPLINE_SURFACE_WITH_KNOTS)
                            {
                                // Same grid, but rows are separated by a comma and line break, and
                                // each row's opening parenthesis is added together with its first
                                // point.
                                String LaSequenza = "";
                                for (int k = 0; k < SP.ML[i].FL[j].CARTESIAN_POINTS.Count; k++)
                                {
                                    if (k != 0) LaSequenza += ",\r\n";
                                    for (int l = 0; l < SP.ML[i].FL[j].CARTESIAN_POINTS[k].Count; l++)
                                    {
                                        if (l != 0) LaSequenza += ",";
                                        else LaSequenza += "(";
                                        LaSequenza += "#" + SP.ML[i].FL[j].CARTESIAN_POINTS[k][l] + "";
                                    }
                                    LaSequenza += ")";
                                }
                                // The keyword is the FaceType member name from Convert.ToString,
                                // so these enum names must read exactly as STEP entity names; the
                                // same holds for EdgeType in WriteEdgeData.
                                Testo.Add(NL + Convert.ToString(SP.ML[i].FL[j].TipoF) + "('',"
                                    + SP.ML[i].FL[j].gradoU + "," + SP.ML[i].FL[j].gradoV + ",(\r\n" + LaSequenza + ")\r\n);");

                            }
                            else if (SP.ML[i].FL[j].TipoF == FaceType.SURFACE_OF_REVOLUTION)
                            {
                                // A swept surface cites its profile curve BE.EDGE and an axis.
                                // WriteEdgeData writes that curve right here, after TYPE_SURFACE
                                // was taken, so the surface keeps its number, and it sets BE.EDGE
                                // for pass two.
                                Testo.Add(NL + Convert.ToString(SP.ML[i].FL[j].TipoF) + "('',#" + SP.ML[i].FL[j].BE.EDGE + ",#" + SP.ML[i].FL[j].AXIS1_PLACEMENT + ");");
                                WriteEdgeData(SP.ML[i].FL[j].BE);
                            }
                            else if (SP.ML[i].FL[j].TipoF == FaceType.SURFACE_OF_LINEAR_EXTRUSION)
                            {
                                // Same for extrusion, with the sweep direction given by the face's
                                // VECTOR, written in the placement section.
                                Testo.Add(NL + Convert.ToString(SP.ML[i].FL[j].TipoF) + "('',#" + SP.ML[i].FL[j].BE.EDGE + ",#" + SP.ML[i].FL[j].VECTOR + ");");
                                WriteEdgeData(SP.ML[i].FL[j].BE);
                            }
                            else
                                Testo.Add(NL + Convert.ToString(SP.ML[i].FL[j].TipoF) + "('',#" + SP.ML[i].FL[j].AXIS2_PLACEMENT_3D + ");");
                        }
                        //------------- generazione CURVA DI BOUND OUTER 17----------
                        for (int j = 0; j < SP.ML[i].AFL.Count; j++)
                        {

                            // A face with one bound writes FACE_OUTER_BOUND; with several, every
                            // bound is written as a plain FACE_BOUND. Either way the number goes
                            // into FACE_OUTER_BOUND, which ADVANCED_FACE reads.
                            if (SP.ML[i].AFL[j].BL.Count == 1)
                            {
                                SP.ML[i].AFL[j].BL[0].FACE_OUTER_BOUND = num_linea;
                                Testo.Add(NL + "FACE_OUTER_BOUND('',#" + SP.ML[i].AFL[j].BL[0].EDGE_LOOP + "," +
                                                    SP.ML[i].AFL[j].BL[0].versoB + ");");
                            }
                            else
                                for (int k = 0; k < SP.ML[i].AFL[j].BL.Count; k++)
                                {
                                    SP.ML[i].AFL[j].BL[k].FACE_OUTER_BOUND = num_linea;
                                    Testo.Add(NL + "FACE_BOUND('',#" + SP.ML[i].AFL[j].BL[k].EDGE_LOOP + "," +
                                                     SP.ML[i].AFL[j].BL[k].versoB + ");");
                                }
                        }
                        //-----------CICLO DI CURVA DI ORIENTED----16------------
                        for (int j = 0; j < SP.ML[i].AFL.Count; j++)
                        {

                            for (int k = 0; k < SP.ML[i].AFL[j].BL.Count; k++)
                            {
                                // A bound with edges becomes an EDGE_LOOP listing its oriented
                                // edges; a bound with a vertex V becomes a VERTEX_LOOP. Both store
                                // into EDGE_LOOP, the field the face bound cites.
                                if (SP.ML[i].AFL[j].BL[k].ELB.Count != 0)
                                {
                                    String LaSequenza = "";
                                    for (int l = 0; l < SP.ML[i].AFL[j].BL[k].ELB.Count; l++)
                                    {
                                        if (l != 0) LaSequenza += ",";
                                        LaSequenza += "#" + SP.ML[i].AFL[j].BL[k].ELB[l].ORIENTED_EDGE;
                                    }
                                    SP.ML[i].AFL[j].BL[k].EDGE_LOOP = num_linea;
                                    Testo.Add(NL + "EDGE_LOOP('',(" + LaSequenza + "));");
                                }
                                if (SP.ML[i].AFL[j].BL[k].V != null)
                                {
                                    SP.ML[i].AFL[j].BL[k].EDGE_LOOP = num_linea;
                                    Testo.Add(NL + "VERTEX_LOOP('',#" + SP.ML[i].AFL[j].BL[k].V.VERTEX_POINT + ");");
                                }
                            }
                        }
                        //----------------generazione ORIENTED EDGE 15------------&-
                        for (int j = 0; j < SP.ML[i].AFL.Count; j++)
                        {
                            for (int k = 0; k < SP.ML[i].AFL[j].BL.Count; k++)
                                for (int l = 0; l < SP.ML[i].AFL[j].BL[k].ELB.Count; l++)
                                {
                                    // Oriented edges are numbered per bound entry, so an edge used
                                    // by two faces gets two ORIENTED_EDGE lines but only one
                                    // EDGE_CURVE, which both cite.
                                    SP.ML[i].AFL[j].BL[k].ELB[l].ORIENTED_EDGE = num_linea;
                                    Testo.Add(NL + "ORIENTED_EDGE('',*,*,#" + SP.ML[i].AFL[j].BL[k].ELB[l].EF.EDGE_CURVE + "," + SP.ML[i].AFL[j].BL[k].ELB[l].versoEF + ");");
                                }
                        }

                        //-----------------generazione VERTEX_POINT-14 -----------12----
                        for (int j = 0; j < SP.ML[i].VL.Count; j++)
                        {
                            // Only vertices in the model's VL get numbers, so each vertex an edge
                            // uses must be listed there for EDGE_CURVE to cite a current number.
                            SP.ML[i].VL[j].VERTEX_POINT = num_linea;
                            Testo.Add(NL + "VERTEX_POINT('',#" + SP.ML[i].VL[j].CARTESIAN_POINT + ");");
                        }
                        //-------------------- generazione EDGE CURVE 13-----------11 ----
                        for (int j = 0; j < SP.ML[i].EL.Count; j++)
                        {
                            SP.ML[i].EL[j].EDGE_CURVE = num_linea;
                            // Uses the edge's first two vertices as start and end; a closed circle
                            // passes the same vertex twice, as the generators do. versoE is
                            // written as the same-sense flag.
                            Testo.Add(NL + "EDGE_CURVE('',#" + SP.ML[i].EL[j].VL[0].VERTEX_POINT + ",#" + SP.ML[i].EL[j].VL[1].VERTEX_POINT + ",#" + SP.ML[i].EL[j].EDGE + "," + SP.ML[i].EL[j].versoE + ");");
                        }
                        for (int j = 0; j < SP.ML[i].EL.Count; j++)
                        {
                            // Curve geometry for every edge, written after all EDGE_CURVE lines;
                            // WriteEdgeData sets EDGE, which EDGE_CURVE cites.
                            WriteEdgeData(SP.ML[i].EL[j]);
                        }
                        //--------------------- generazione VECTOR 10------------9---
                        for (int j = 0; j < SP.ML[i].EL.Count; j++)
                        {
                            // Only LINE edges need a VECTOR; its magnitude is written as 1 and its
                            // DIRECTION is numbered later.
                            if (SP.ML[i].EL[j].TipoE == EdgeType.LINE)
                            {
                                SP.ML[i].EL[j].VECTOR = num_linea;
                                Testo.Add(NL + "VECTOR('',#" + SP.ML[i].EL[j].DIRECTION + ",1.);");
                            }
                        }
                    }
                }
                //-------------------------generazione AXIS_2_PLACEMENT 8-----7-----
                A_PLA_ORIGIN = num_linea;
                // Shared origin placement, cited by every SHAPE_REPRESENTATION and
                // ITEM_DEFINED_TRANSFORMATION; its point and two directions are numbered further
                // down.
                Testo.Add(NL + "AXIS2_PLACEMENT_3D('',#" + A_PLA_ORIGIN2 + ",#" + A_PLA_DIR_Z + ",#" + A_PLA_DIR_X + ");");
                //--------------------------AssembleAxis2p
                foreach (StepPart SP in Parti)
                {
                    for (int i = 0; i < SP.SC.Count; i++)
                    {
                        // Placement of each component occurrence, cited by its
                        // ITEM_DEFINED_TRANSFORMATION.
                        SP.SC[i].AXIS2_PLACEMENT_3D = num_linea;
                        Testo.Add(NL + "AXIS2_PLACEMENT_3D('',#" + SP.SC[i].CARTESIAN_POINT + ",#" + SP.SC[i].DIRECTION1 + ",#" + SP.SC[i].DIRECTION2 + ");");
                    }
                }
                //--------------------------AX2p vettori
                foreach (StepPart SP in Parti)
                {
                    for (int i = 0; i < SP.ML.Count; i++)
                    {
                        for (int j = 0; j < SP.ML[i].EL.Count; j++)
                        {
                            // Curves other than lines and B-splines, e.g. circles and ellipses,
                            // get an AXIS2_PLACEMENT_3D. When DIRECTION2 holds -1 the text ',#-1'
                            // becomes ',$', STEP's mark for an omitted optional value; DIRECTION2
                            // is only set below when Direction2 is not null.
                            if ((SP.ML[i].EL[j].TipoE != EdgeType.LINE) &&
                                (SP.ML[i].EL[j].TipoE != EdgeType.B_SPLINE_CURVE_WITH_KNOTS) &&
                                (SP.ML[i].EL[j].TipoE != EdgeType.B_SPLINE_CURVE))
                            {
                                SP.ML[i].EL[j].AXIS2_PLACEMENT_3D = num_linea;
                                Testo.Add(NL + "AXIS2_PLACEMENT_3D('',#" + SP.ML[i].EL[j].CARTESIAN_POINT + ",#" + SP.ML[i].EL[j].DIRECTION1 + (",#" + SP.ML[i].EL[j].DIRECTION2).Replace("#-1", "$") + ");");
                            }
                        }
                        // Surface placements by type: revolution needs an AXIS1_PLACEMENT with a
                        // point and one direction, linear extrusion a VECTOR, and the rest an
                        // AXIS2_PLACEMENT_3D; B-spline surfaces need none.
                        for (int j = 0; j < SP.ML[i].FL.Count; j++)
                            if ((SP.ML[i].FL[j].TipoF != FaceType.B_SPLINE_SURFACE_WITH_KNOTS) &&
                                (SP.ML[i].FL[j].TipoF != FaceType.B_SPLINE_SURFACE))
                            {
                                if (SP.ML[i].FL[j].TipoF == FaceType.SURFACE_OF_REVOLUTION)
                                {
                                    SP.ML[i].FL[j].AXIS1_PLACEMENT = num_linea;
                                    Testo.Add(NL + "AXIS1_PLACEMENT('',#" + SP.ML[i].FL[j].CARTESIAN_POINT + ",#" + SP.ML[i].FL[j].DIRECTION1 + ");");
                                }
                                else if (SP.ML[i].FL[j].TipoF == FaceType.SURFACE_OF_LINEAR_EXTRUSION)
                                {
                                    SP.ML[i].FL[j].VECTOR = num_linea;
                                    Testo.Add(NL + "VECTOR('',#" + SP.ML[i].FL[j].DIRECTION1 + ",1.);");
                                }
                                else
                                {
                                    SP.ML[i].FL[j].AXIS2_PLACEMENT_3D = num_linea;
                                    Testo.Add(NL + "AXIS2_PLACEMENT_3D('',#" + SP.ML[i].FL[j].CARTESIAN_POINT + ",#" + SP.ML[i].FL[j].DIRECTION1 + ",#" + SP.ML[i].FL[j].DIRECTION2 + ");");
                                }
                            }
                    }
                }
                //--------------------------generazione DIREZIONI ASSS z DIREZIONE------7------5---
                A_PLA_DIR_Z = num_linea;
                // Axes of the shared placement from Direction1 and Direction2, each coordinate
                // formatted by GM.DD.
                Testo.Add(NL + "DIRECTION('',(" + GM.DD(Direction1[0]) + "," + GM.DD(Direction1[1]) + "," + GM.DD(Direction1[2]) + "));");
                A_PLA_DIR_X = num_linea;
                Testo.Add(NL + "DIRECTION('',(" + GM.DD(Direction2[0])
                                              + "," + GM.DD(Direction2[1]) + "," + GM.DD(Direction2[2]) + "));");
                //-----------------------generazione DERTTORI facce----esd=EDGE
                foreach (StepPart SP in Parti)
                {
                    for (int i = 0; i < SP.SC.Count; i++)
                    {
                        SP.SC[i].DIRECTION1 = num_linea;
                        // Components without axes get (0,0,1) and (1,0,0); the defaults are stored
                        // on the component, so later calls see them as already set.
                        if (SP.SC[i].Direction1 == null) SP.SC[i].Direction1 = new double[] { 0, 0, 1 };
                        if (SP.SC[i].Direction2 == null) SP.SC[i].Direction2 = new double[] { 1, 0, 0 };
                        Testo.Add(NL + "DIRECTION('',(" + GM.DD(SP.SC[i].Direction1[0]) + "," +
                                                GM.DD(SP.SC[i].Direction1[1]) + "," +
                                                GM.DD(SP.SC[i].Direction1[2]) + "));");
                        SP.SC[i].DIRECTION2 = num_linea;
                        Testo.Add(NL + "DIRECTION('',(" + GM.DD(SP.SC[i].Direction2[0]) + "," +
                                                GM.DD(SP.SC[i].Direction2[1]) + "," +
                                                GM.DD(SP.SC[i].Direction2[2]) + "));");
                    }
                }
                // Directions follow the placement rules above: every non-B-spline face gets
                // DIRECTION1, and only faces using AXIS2_PLACEMENT_3D also get DIRECTION2.
                foreach (StepPart SP in Parti)
                {
                    for (int i = 0; i < SP.ML.Count; i++)
                    {
                        for (int j = 0; j < SP.ML[i].FL.Count; j++)

                            if ((SP.ML[i].FL[j].TipoF != FaceType.B_SPLINE_SURFACE_WITH_KNOTS) &&
                                (SP.ML[i].FL[j].TipoF != FaceType.B_SPLINE_SURFACE))
                            {
                                SP.ML[i].FL[j].DIRECTION1 = num_linea;
                                Testo.Add(NL + "DIRECTION('',(" + GM.DD(SP.ML[i].FL[j].Direction1[0]) + "," + GM.DD(SP.ML[i].FL[j].Direction1[1]) + "," + GM.DD(SP.ML[i].FL[j].Direction1[2]) + "));");
                                if ((SP.ML[i].FL[j].TipoF != FaceType.SURFACE_OF_REVOLUTION) &&
                                    (SP.ML[i].FL[j].TipoF != FaceType.SURFACE_OF_LINEAR_EXTRUSION))
                                {
                                    SP.ML[i].FL[j].DIRECTION2 = num_linea;
                                    Testo.Add(NL + "DIRECTION('',(" + GM.DD(SP.ML[i].FL[j].Direction2[0])
                                        + "," + GM.DD(SP.ML[i].FL[j].Direction2[1]) + "," + GM.DD(SP.ML[i].FL[j].Direction2[2]) + "));");
                                }
                            }
                        for (int j = 0; j < SP.ML[i].EL.Count; j++)
                        {
                            // A line's Direction1 feeds its VECTOR; circles and ellipses get one
                            // or two axis directions for their AXIS2_PLACEMENT_3D.
                            if (SP.ML[i].EL[j].TipoE == EdgeType.LINE)
                            {
                                SP.ML[i].EL[j].DIRECTION = num_linea;
                                Testo.Add(NL + "DIRECTION('',(" + GM.DD(SP.ML[i].EL[j].Direction1[0]) + "," + GM.DD(SP.ML[i].EL[j].Direction1[1]) + "," + GM.DD(SP.ML[i].EL[j].Direction1[2]) + "));");
                            }
                            else
                                if ((SP.ML[i].EL[j].TipoE == EdgeType.CIRCLE) ||
                                    (SP.ML[i].EL[j].TipoE == EdgeType.ELLIPSE))
                                {
                                    SP.ML[i].EL[j].DIRECTION1 = num_linea;
                                    Testo.Add(NL + "DIRECTION('',(" + GM.DD(SP.ML[i].EL[j].Direction1[0]) + "," + GM.DD(SP.ML[i].EL[j].Direction1[1]) + "," + GM.DD(SP.ML[i].EL[j].Direction1[2]) + "));");
                                    if (SP.ML[i].EL[j].Direction2 != null)
                                    {
                                        SP.ML[i].EL[j].DIRECTION2 = num_linea;
                                        Testo.Add(NL + "DIRECTION('',(" + GM.DD(SP.ML[i].EL[j].Direction2[0]) + "," + GM.DD(SP.ML[i].EL[j].Direction2[1])
                                            + "," + GM.DD(SP.ML[i].EL[j].Direction2[2]) + "));");
                                    }
                                }
                        }
                    }
                }
                //-------------------generazione CARTESIAN POINT--plane und axis placement-6-4-----              
                A_PLA_ORIGIN2 = num_linea;
                // Origin point of the shared placement, taken from position.
                Testo.Add(NL + "CARTESIAN_POINT('',(" + GM.DD(position[0]) + "," + GM.DD(position[1]) + "," + GM.DD(position[2]) + "));");

                foreach (StepPart SP in Parti)
                {
                    for (int i = 0; i < SP.SC.Count; i++)
                    {
                        SP.SC[i].CARTESIAN_POINT = num_linea;
                        // Missing component points default to the origin and are stored back, like
                        // the directions above.
                        if (SP.SC[i].punto == null) SP.SC[i].punto = new double[] { 0, 0, 0 };
                        Testo.Add(NL + "CARTESIAN_POINT('',(" + GM.DD(SP.SC[i].punto[0]) + "," + GM.DD(SP.SC[i].punto[1]) +
                                                        "," + GM.DD(SP.SC[i].punto[2]) + "));");
                    }
                }
                foreach (StepPart SP in Parti)
                {
                    for (int i = 0; i < SP.ML.Count; i++)
                    {
                        for (int j = 0; j < SP.ML[i].EL.Count; j++)
                        {
                            // Points per model: edge points first (one per ordinary curve, one per
                            // control point for B-splines), then vertex points, then surface
                            // points.
                            WriteEdgeCartesianPoint(SP.ML[i].EL[j]);
                        }
                        for (int j = 0; j < SP.ML[i].VL.Count; j++)
                        {
                            SP.ML[i].VL[j].CARTESIAN_POINT = num_linea;
                            Testo.Add(NL + "CARTESIAN_POINT('',(" + GM.DD(SP.ML[i].VL[j].vpunto[0]) + "," + GM.DD(SP.ML[i].VL[j].vpunto[1]) + "," + GM.DD(SP.ML[i].VL[j].vpunto[2]) + "));");
                        }
                        for (int j = 0; j < SP.ML[i].FL.Count; j++)
                            if ((SP.ML[i].FL[j].TipoF == FaceType.B_SPLINE_SURFACE) ||
                                (SP.ML[i].FL[j].TipoF == FaceType.B_SPLINE_SURFACE_WITH_KNOTS))
                            {
                                for (int k = 0; k < SP.ML[i].FL[j].CARTESIAN_POINTS.Count; k++)
                                {
                                    for (int l = 0; l < SP.ML[i].FL[j].CARTESIAN_POINTS[k].Count; l++)
                                    {
                                        // Each control point stores its number in the
                                        // CARTESIAN_POINTS cell that held the previous pass's
                                        // value; coordinates come from the parallel punti[k][l]
                                        // array, so both must have the same shape.
                                        SP.ML[i].FL[j].CARTESIAN_POINTS[k][l] = num_linea;
                                        Testo.Add(NL + "CARTESIAN_POINT('',(" + GM.DD(SP.ML[i].FL[j].punti[k][l][0]) + "," + GM.DD(SP.ML[i].FL[j].punti[k][l][1]) + "," + GM.DD(SP.ML[i].FL[j].punti[k][l][2]) + "));");
                                    }
                                }
                            }
                            else
                            {
                                // Swept surfaces first write their profile curve's points;
                                // extrusions have no placement, so they get no point of their own.
                                if ((SP.ML[i].FL[j].TipoF == FaceType.SURFACE_OF_REVOLUTION) ||
                                    (SP.ML[i].FL[j].TipoF == FaceType.SURFACE_OF_LINEAR_EXTRUSION))
                                {
                                    WriteEdgeCartesianPoint(SP.ML[i].FL[j].BE);
                                }
                                if (SP.ML[i].FL[j].TipoF != FaceType.SURFACE_OF_LINEAR_EXTRUSION)
                                {
                                    SP.ML[i].FL[j].CARTESIAN_POINT = num_linea;
                                    Testo.Add(NL + "CARTESIAN_POINT('',(" + GM.DD(SP.ML[i].FL[j].punto[0]) + "," + GM.DD(SP.ML[i].FL[j].punto[1])
                                        + "," + GM.DD(SP.ML[i].FL[j].punto[2]) + "));");
                                }
                            }
                    }
                }



                //------------------generazione GEOMETRIC_PRESENTATION - BASED SURF MODEL 31-- 
                foreach (StepPart SP in Parti)
                {
                    // Lists the STYLED_ITEM of each model; a part with no models gets an empty
                    // list '()'.
                    String LaSequenza = "";
                    for (int k = 0; k < SP.ML.Count; k++)
                    {
                        if (k != 0) LaSequenza += ",";
                        LaSequenza += "#" + SP.ML[k].SCol.STYLED_ITEM;
                    }
                    Testo.Add(NL + "MECHANICAL_DESIGN_GEOMETRIC_PRESENTATION_REPRESENTATION('',(" +
                                      LaSequenza + "),#" + SP.GEOMETRIC_REPRESENTATION_CONTEXT + ");");
                }
                //-----------------------generazione CONTEXT DEFINITION 32--26-35---
                for (int i = 0; i < Parti.Count; i++)
                {
                    // Per part a complex context entity, followed directly by its
                    // UNCERTAINTY_MEASURE_WITH_UNIT, which is why the context cites
                    // UncertaintyMeasureWithUnit that is set a line later: context #300 cites
                    // #301.
                    Parti[i].GEOMETRIC_REPRESENTATION_CONTEXT = num_linea;
                    Testo.Add(NL + "(");
                    Testo.Add("GEOMETRIC_REPRESENTATION_CONTEXT(3)");
                    Testo.Add("GLOBAL_UNCERTAINTY_ASSIGNED_CONTEXT((#" + Parti[i].UncertaintyMeasureWithUnit + "))");
                    Testo.Add("GLOBAL_UNIT_ASSIGNED_CONTEXT((#" + LENGTH_UNIT + ",#" + DEGREE_UNIT + ",#" + SOLID_ANGLE_UNIT + "))");
                    // A single part, including a flattened one, is labelled top level; with
                    // several parts only the one that is TOPAss is.
                    if ((Parti.Count == 1) || (Parti[i] == TOPAss))
                    {
                        Testo.Add("REPRESENTATION_CONTEXT('" + Parti[i].PartName + "','TOP_LEVEL_ASSEMBLY_PART')");
                    }
                    else
                    {
                        Testo.Add("REPRESENTATION_CONTEXT('" + Parti[i].PartName + "','COMPONENT_PART')");
                    }
                    Testo.Add(");");
                    Parti[i].UncertaintyMeasureWithUnit = num_linea;
                    // Length tolerance in LENGTH_UNIT, which is millimetres, so 2.E-005 mm.
                    Testo.Add(NL + "UNCERTAINTY_MEASURE_WITH_UNIT(LENGTH_MEASURE(2.E-005),#" + LENGTH_UNIT + ",'DISTANCE_ACCURACY_VALUE','Maximum Tolerance applied to model');");
                }
                // Units shared by all contexts; each is numbered after it is first cited, e.g. the
                // degree unit cites PLANE_ANGLE_MEASURE and DIMENSIONAL_EXPONENTS written right
                // after it.
                SOLID_ANGLE_UNIT = num_linea;
                Testo.Add(NL + "(NAMED_UNIT(*)SI_UNIT($,.STERADIAN.)SOLID_ANGLE_UNIT());");
                DEGREE_UNIT = num_linea;
                Testo.Add(NL + "(CONVERSION_BASED_UNIT('DEGREE',#" + PLANE_ANGLE_MEASURE + ")NAMED_UNIT(#" + DIMENSIONAL_EXPONENTS + ")PLANE_ANGLE_UNIT());");
                DIMENSIONAL_EXPONENTS = num_linea;
                Testo.Add(NL + "DIMENSIONAL_EXPONENTS(0.,0.,0.,0.,0.,0.,0.);");
                PLANE_ANGLE_MEASURE = num_linea;
                // Conversion factor that defines the DEGREE unit in terms of RADIAN_UNIT.
                Testo.Add(NL + "PLANE_ANGLE_MEASURE_WITH_UNIT(PLANE_ANGLE_MEASURE(0.0174532925),#" + RADIAN_UNIT + ");");
                RADIAN_UNIT = num_linea;
                Testo.Add(NL + "(NAMED_UNIT(*)PLANE_ANGLE_UNIT()SI_UNIT($,.RADIAN.));");
                LENGTH_UNIT = num_linea;
                Testo.Add(NL + "(LENGTH_UNIT()NAMED_UNIT(*)SI_UNIT(.MILLI.,.METRE.));");
                // End of data and of file; nothing after this is numbered.
                Testo.Add("ENDSEC;");
                Testo.Add("END-ISO-10303-21;");
            }
            // Only the second pass's text reaches the file; WriteAllLines overwrites FileName if
            // it exists.
            File.WriteAllLines(FileName, Testo.ToArray());
            return true;
        }
        /// <summary>
        /// Writes one curve entity for E and stores its number in E.EDGE. Lines cite a point and a
        /// VECTOR, circles and ellipses their placement, B-splines their degree and control points.
        /// </summary>
        public void WriteEdgeData(Edge E)
        {
            E.EDGE = num_linea;
            if (E.TipoE == EdgeType.LINE)
            {
                Testo.Add(NL + Convert.ToString(E.TipoE) + "('',#" + E.CARTESIAN_POINT + ",#" + E.VECTOR + ");");
            }
            else
            {
                if ((E.TipoE == EdgeType.CIRCLE) || (E.TipoE == EdgeType.ELLIPSE))
                {
                    Testo.Add(NL + Convert.ToString(E.TipoE) + "('',#" + E.AXIS2_PLACEMENT_3D + ");");
                }
                else
                    if ((E.TipoE == EdgeType.B_SPLINE_CURVE_WITH_KNOTS) || (E.TipoE == EdgeType.B_SPLINE_CURVE))
                    {
                        // Plain B_SPLINE_CURVE is a complex entity needing the extra closing
                        // parenthesis added at the end; the WITH_KNOTS form uses the enum name as
                        // keyword. Degree 3 with points #700,#701 gives
                        // '(BOUNDED_CURVE()B_SPLINE_CURVE(3,(#700,#701)));'.
                        String goption = "(BOUNDED_CURVE()B_SPLINE_CURVE(";
                        if (E.TipoE == EdgeType.B_SPLINE_CURVE_WITH_KNOTS)
                        {
                            goption = Convert.ToString(E.TipoE) + "('',";

                        }
                        String LaSequenza = "";

                        // Loops over punti but reads CARTESIAN_POINTs, so both lists must be at
                        // least as long; the numbers come from WriteEdgeCartesianPoint.
                        for (int k = 0; k < E.punti.Count; k++)
                        {
                            if (k != 0) LaSequenza += ",";
                            LaSequenza += "#" + E.CARTESIAN_POINTs[k];
                        }
                        Testo.Add(NL + goption + E.grado + ",(" + LaSequenza + "))" + (E.TipoE == EdgeType.B_SPLINE_CURVE ? ")" : "") + ";");
                    }
            }
        }
        /// <summary>
        /// Writes the points a curve cites: one per control point for B-splines, stored into
        /// CARTESIAN_POINTs[k], or the single point E.punto, stored into CARTESIAN_POINT, for other
        /// curves.
        /// </summary>
        public void WriteEdgeCartesianPoint(Edge E)
        {
            if ((E.TipoE == EdgeType.B_SPLINE_CURVE_WITH_KNOTS) || (E.TipoE == EdgeType.B_SPLINE_CURVE))
            {
                for (int k = 0; k < E.punti.Count; k++)
                {

                    E.CARTESIAN_POINTs[k] = num_linea;
                    Testo.Add(NL + "CARTESIAN_POINT('',(" + GM.DD(E.punti[k][0]) + "," + GM.DD(E.punti[k][1]) + "," + GM.DD(E.punti[k][2]) + "));");
                }
            }
            else
            {
                E.CARTESIAN_POINT = num_linea;
                Testo.Add(NL + "CARTESIAN_POINT('',(" + GM.DD(E.punto[0]) + "," + GM.DD(E.punto[1]) + "," + GM.DD(E.punto[2]) + "));");
            }
        }
        public String NL
        {
            // Each read returns the current number as '#n=' and advances the counter, so it must
            // be read exactly once per entity and at the same places in both passes; a stray read,
            // even from a debugger watch, shifts every later number.
            get { return "#" + (num_linea++) + "="; }
        }
        /// <summary>
        /// Treats two models as the same when any of four entity numbers is non-zero and equal in
        /// both, checked in order; zero counts as unset and never matches.
        /// </summary>
        private bool IsSameModel(StepModel ML, StepModel ML2)
        {
            //se è tipo brep o altro----------------------------------------------------
            if ((ML.CLOSED_SHELL != 0) && (ML.CLOSED_SHELL == ML2.CLOSED_SHELL)) return true;
            if ((ML.SHELL_BASED_SURFACE_MODEL != 0) && (ML.SHELL_BASED_SURFACE_MODEL == ML2.SHELL_BASED_SURFACE_MODEL)) return true;
            if ((ML.MANIFOLD_SOLID_BREP != 0) && (ML.MANIFOLD_SOLID_BREP == ML2.MANIFOLD_SOLID_BREP)) return true;
            if ((ML.BREP_WITH_VOIDS != 0) && (ML.BREP_WITH_VOIDS == ML2.BREP_WITH_VOIDS)) return true;
            return false;
        }
        /// <summary>
        /// For each colour, assigns it to every face whose ADVANCED_FACE number equals REF_LINE and
        /// to every model whose solid or shell number does. The search over parts stops after the
        /// first part in which a model matched, though the rest of that part is still checked.
        /// Matching uses the numbers currently stored in the objects.
        /// </summary>
        private void AssociaColori(List<StepColor> SColL)
        {
            foreach (StepColor SC in SColL)
            {
                bool found = false;
                foreach (StepPart SP in Parti)
                {
                    foreach (StepModel ML in SP.ML)
                    {
                        foreach (AdvancedFace AF in ML.AFL)
                        {
                            if (AF.ADVANCED_FACE == SC.REF_LINE)
                            {
                                AF.SCol = SC;
                            }
                        }
                        if ((ML.MANIFOLD_SOLID_BREP == SC.REF_LINE) ||
                            (ML.SHELL_BASED_SURFACE_MODEL == SC.REF_LINE))
                        {
                            ML.SCol = SC;
                            found = true;
                        }
                    }
                    if (found) break;
                }
            }
        }

        /// <summary>
        /// Builds a disc of radius R from z=-Z to z=0 pierced by a grid of stepped holes, as one
        /// model in a new part named 'Test'. Grid positions are 50 apart and only those
        /// GM.IsInTable accepts get a hole. Each hole is a narrow bore of radius 7 from the bottom
        /// up to z=-8 and a wider bore of radius 12 from z=-8 to the top, taking 7 and 12 from the
        /// argument slot that gets R for the rims.
        /// </summary>
        public void CompilaStrutturaCirc(double R, double Z)
        {
            Parti.Clear();
            StepPart SP0 = new StepPart("Test");
            StepModel MLA;
            AdvancedFace AF;
            List<Edge> EL = new List<Edge>();
            Bound BL;
            List<Vertex> VL = new List<Vertex>();
            double pfRaggio = 10;
            double pDist = 50;
            double tHole = 12; //foro diametro
            double tHole2 = 7;
            // Holes per row: with R=100, (100-12-10)/50 = 1.56 truncates to 1, so 1*2+1 = 3; the
            // count is odd.
            int nFori = (int)(Math.Truncate(((R - tHole - pfRaggio) / pDist)) * 2 + 1);
            int nFori2 = (int)(Math.Truncate(((R - tHole - pfRaggio) / pDist)) * 2 + 1);
            // Offset that centres the grid: with R=100 and 3 holes, (200-2*50)/2 = 50, so centres
            // fall at 50+50i-100 = -50, 0, 50.
            double teHole = (((R * 2) - (nFori - 1) * pDist) / 2);
            double teHole2 = (((R * 2) - (nFori2 - 1) * pDist) / 2);

            // Seam vertices of the two outer rims; each circle edge starts and ends on one vertex
            // lying on the circle at +x from its centre.
            VL.Add(new Vertex(new double[] { R, 0, -Z }));
            VL.Add(new Vertex(new double[] { R, 0, 0 }));
            // Four vertices per accepted hole, at x = centre + radius: narrow bore at z=-Z and
            // z=-8, wide bore at z=-8 and z=0. The ff-th accepted hole owns VL[2+4ff..5+4ff].
            for (int i = 0; i < nFori; i++)
            {
                for (int j = 0; j < nFori2; j++)
                {
                    if (GM.IsInTable(R, teHole, teHole2, i, j))
                    {
                        VL.Add(new Vertex(new double[] { teHole + pDist * i + tHole2 - R, teHole2 + pDist * j - R, -Z }));
                        VL.Add(new Vertex(new double[] { teHole + pDist * i + tHole2 - R, teHole2 + pDist * j - R, -8 }));
                        VL.Add(new Vertex(new double[] { teHole + pDist * i + tHole - R, teHole2 + pDist * j - R, -8 }));
                        VL.Add(new Vertex(new double[] { teHole + pDist * i + tHole - R, teHole2 + pDist * j - R, 0 }));
                    }
                }
            }
            EL.Add(new Edge(EdgeType.CIRCLE, VL[0], VL[0], new double[] { 0, 0, -Z }, new double[] { 0, 0, -1 }, R));
            EL.Add(new Edge(EdgeType.CIRCLE, VL[1], VL[1], new double[] { 0, 0, 0 }, new double[] { 0, 0, 1 }, R));
            // ff counts accepted holes; the same nested loop and IsInTable test are repeated for
            // edges, bottom face, top face and hole faces, so IsInTable must give the same answer
            // each time or the indexes stop lining up.
            int ff = 0;
            for (int i = 0; i < nFori; i++)
            {
                for (int j = 0; j < nFori2; j++)
                {
                    if (GM.IsInTable(R, teHole, teHole2, i, j))
                    {
                        // Edges of hole ff: EL[2+4ff] narrow at the bottom, EL[3+4ff] narrow at
                        // z=-8, EL[4+4ff] wide at z=-8, EL[5+4ff] wide at the top.
                        EL.Add(new Edge(EdgeType.CIRCLE, VL[2 + ff * 4],
                        VL[2 + ff * 4],
                        new double[] { teHole + pDist * i - R, teHole2 + pDist * j - R, -Z },
                        new double[] { 0, 0, -1 }, tHole2));
                        EL.Add(new Edge(EdgeType.CIRCLE, VL[3 + ff * 4],
                        VL[3 + ff * 4],
                        new double[] { teHole + pDist * i - R, teHole2 + pDist * j - R, -8 },
                        new double[] { 0, 0, 1 }, tHole2));
                        EL.Add(new Edge(EdgeType.CIRCLE, VL[4 + ff * 4],
                        VL[4 + ff * 4],
                        new double[] { teHole + pDist * i - R, teHole2 + pDist * j - R, -8 },
                        new double[] { 0, 0, -1 }, tHole));
                        EL.Add(new Edge(EdgeType.CIRCLE, VL[5 + ff * 4],
                        VL[5 + ff * 4],
                        new double[] { teHole + pDist * i - R, teHole2 + pDist * j - R, 0 },
                        new double[] { 0, 0, 1 }, tHole));
                        ff++;
                    }
                }
            }
            MLA = new StepModel();
            foreach (Vertex V in VL)
            {
                MLA.VL.Add(V);
            }
            foreach (Edge E in EL)
            {
                MLA.EL.Add(E);
            }
            // Bottom face: the outer rim plus, for each hole, its bottom circle as an extra bound
            // with flag false.
            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, -1 }, new double[] { 0, 0, -Z }, 0, 0);
            BL = new Bound();
            BL.ELB.Add(new EdgeF(true, EL[0]));
            AF.BL.Add(BL);
            ff = 0;
            for (int i = 0; i < nFori; i++)
            {
                for (int j = 0; j < nFori2; j++)
                {
                    if (GM.IsInTable(R, teHole, teHole2, i, j))
                    {
                        BL = new Bound();
                        BL.ELB.Add(new EdgeF(false, EL[2 + ff * 4]));
                        AF.BL.Add(BL);
                        ff++;
                    }
                }
            }
            MLA.AFL.Add(AF);
            MLA.FL.Add(AF.F);
            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            // Top face at z=0: the upper rim plus each hole's wide top circle as an extra bound.
            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, 1 }, new double[] { 0, 0, 0 }, 0, 0);
            BL = new Bound();
            BL.ELB.Add(new EdgeF(true, EL[1]));
            AF.BL.Add(BL);
            ff = 0;
            for (int i = 0; i < nFori; i++)
            {
                for (int j = 0; j < nFori2; j++)
                {
                    if (GM.IsInTable(R, teHole, teHole2, i, j))
                    {
                        BL = new Bound();
                        BL.ELB.Add(new EdgeF(false, EL[5 + ff * 4]));
                        AF.BL.Add(BL);
                        ff++;
                    }
                }
            }
            MLA.AFL.Add(AF);
            MLA.FL.Add(AF.F);
            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            // Outer wall bounded by both rims, each with flag false.
            AF.F = new Faccia(FaceType.CYLINDRICAL_SURFACE, new double[] { 0, 0, 1 }, new double[] { 0, 0, -Z }, R, 0);
            BL = new Bound();
            BL.ELB.Add(new EdgeF(false, EL[0]));
            AF.BL.Add(BL);
            BL = new Bound();
            BL.ELB.Add(new EdgeF(false, EL[1]));
            AF.BL.Add(BL);
            MLA.AFL.Add(AF);
            MLA.FL.Add(AF.F);
            ff = 0;
            for (int i = 0; i < nFori; i++)
            {
                for (int j = 0; j < nFori2; j++)
                {
                    if (GM.IsInTable(R, teHole, teHole2, i, j))
                    {
                        // Bore walls use versoAF '.F.', marking the face normal as opposite to the
                        // surface's; the step ring at z=-8 faces +z and is bounded by the narrow
                        // and wide circles at that height.
                        AF = new AdvancedFace();
                        AF.versoAF = ".F.";
                        AF.F = new Faccia(FaceType.CYLINDRICAL_SURFACE, new double[] { 0, 0, 1 }, new double[] { teHole + pDist * i - R, teHole2 + pDist * j - R, -Z }, tHole2, 0);
                        BL = new Bound();
                        BL.ELB.Add(new EdgeF(true, EL[2 + ff * 4]));
                        AF.BL.Add(BL);
                        BL = new Bound();
                        BL.ELB.Add(new EdgeF(true, EL[3 + ff * 4]));
                        AF.BL.Add(BL);
                        MLA.AFL.Add(AF);
                        MLA.FL.Add(AF.F);
                        AF = new AdvancedFace();
                        AF.versoAF = ".T.";
                        AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, 1 }, new double[] { teHole + pDist * i - R, teHole2 + pDist * j - R, -8 }, 0, 0);
                        BL = new Bound();
                        BL.ELB.Add(new EdgeF(false, EL[3 + ff * 4]));
                        AF.BL.Add(BL);
                        BL = new Bound();
                        BL.ELB.Add(new EdgeF(false, EL[4 + ff * 4]));
                        AF.BL.Add(BL);
                        MLA.AFL.Add(AF);
                        MLA.FL.Add(AF.F);
                        AF = new AdvancedFace();
                        AF.versoAF = ".F.";
                        AF.F = new Faccia(FaceType.CYLINDRICAL_SURFACE, new double[] { 0, 0, 1 }, new double[] { teHole + pDist * i - R, teHole2 + pDist * j - R, -8 }, tHole, 0);
                        BL = new Bound();
                        BL.ELB.Add(new EdgeF(true, EL[4 + ff * 4]));
                        AF.BL.Add(BL);
                        BL = new Bound();
                        BL.ELB.Add(new EdgeF(true, EL[5 + ff * 4]));
                        AF.BL.Add(BL);
                        MLA.AFL.Add(AF);
                        MLA.FL.Add(AF.F);

                        ff++;
                    }
                }
            }
            // All vertices, edges and faces go into one model of one part; TOPAss is not set here.
            SP0.ML.Add(MLA);
            Parti.Add(SP0);
        }
        /// <summary>
        /// Builds an X by Y box from z=-Z to z=0 with a grid of the same stepped holes, 50 apart,
        /// as one model in a new part named 'Test'; every grid position gets a hole. Holes are
        /// numbered row-major, h = i*nFori2 + j, and own vertices VL[8+4h..11+4h] and edges
        /// EL[12+4h..15+4h].
        /// </summary>
        public void CompilaStrutturaRect(double X, double Y, double Z, bool foroCentrale)
        {
            Parti.Clear();
            StepPart SP0 = new StepPart("Test");
            StepModel MLA;
            AdvancedFace AF;
            List<Edge> EL = new List<Edge>();
            Bound BL;
            List<Vertex> VL = new List<Vertex>();
            double tot;
            double tot2;
            double pDist = 50;
            double tHole = 12; //foro diametro
            double tHole2 = 7;
            // Even count of holes each way, plus one with foroCentrale. With X=200: (100-12-1)/50
            // = 1.74 truncates to 1, giving 2 holes, or 3 with a central one.
            int nFori = (int)(Math.Truncate(((X / 2 - tHole - 1) / pDist))) * 2;
            int nFori2 = (int)(Math.Truncate(((Y / 2 - tHole - 1) / pDist))) * 2;
            if (foroCentrale)
            {
                nFori++;
                nFori2++;
            }
            // Centring offset: X=200 with 3 holes gives (200-100)/2 = 50 and centres -50, 0, 50;
            // with 2 holes, (200-50)/2 = 75 and centres -25, 25.
            tot = ((X - (nFori - 1) * pDist) / 2);
            tot2 = ((Y - (nFori2 - 1) * pDist) / 2);

            // Corners 0..3 on the bottom counter-clockwise from (-X/2,-Y/2); corners 4..7 on the
            // top starting at (X/2,-Y/2).
            VL.Add(new Vertex(new double[] { -X / 2, -Y / 2, -Z }));
            VL.Add(new Vertex(new double[] { X / 2, -Y / 2, -Z }));
            VL.Add(new Vertex(new double[] { X / 2, Y / 2, -Z }));
            VL.Add(new Vertex(new double[] { -X / 2, Y / 2, -Z }));
            VL.Add(new Vertex(new double[] { X / 2, -Y / 2, 0 }));
            VL.Add(new Vertex(new double[] { X / 2, Y / 2, 0 }));
            VL.Add(new Vertex(new double[] { -X / 2, Y / 2, 0 }));
            VL.Add(new Vertex(new double[] { -X / 2, -Y / 2, 0 }));
            for (int i = 0; i < nFori; i++)
            {
                for (int j = 0; j < nFori2; j++)
                {
                    VL.Add(new Vertex(new double[] { tot + pDist * i + tHole2 - X / 2, tot2 + pDist * j - Y / 2, -Z }));
                    VL.Add(new Vertex(new double[] { tot + pDist * i + tHole2 - X / 2, tot2 + pDist * j - Y / 2, -8 }));
                    VL.Add(new Vertex(new double[] { tot + pDist * i + tHole - X / 2, tot2 + pDist * j - Y / 2, -8 }));
                    VL.Add(new Vertex(new double[] { tot + pDist * i + tHole - X / 2, tot2 + pDist * j - Y / 2, 0 }));
                }
            }
            // Edges 0..3 ring the bottom, 4..7 ring the top (7 to 4, 4 to 5, 5 to 6, 6 to 7) and
            // 8..11 are the verticals 5-2, 1-4, 6-3 and 0-7.
            EL.Add(new Edge(EdgeType.LINE, VL[0], VL[1], null, null, 0));
            EL.Add(new Edge(EdgeType.LINE, VL[1], VL[2], null, null, 0));
            EL.Add(new Edge(EdgeType.LINE, VL[2], VL[3], null, null, 0));
            EL.Add(new Edge(EdgeType.LINE, VL[3], VL[0], null, null, 0));
            EL.Add(new Edge(EdgeType.LINE, VL[7], VL[4], null, null, 0));
            EL.Add(new Edge(EdgeType.LINE, VL[4], VL[5], null, null, 0));
            EL.Add(new Edge(EdgeType.LINE, VL[5], VL[6], null, null, 0));
            EL.Add(new Edge(EdgeType.LINE, VL[6], VL[7], null, null, 0));
            EL.Add(new Edge(EdgeType.LINE, VL[5], VL[2], null, null, 0));
            EL.Add(new Edge(EdgeType.LINE, VL[1], VL[4], null, null, 0));
            EL.Add(new Edge(EdgeType.LINE, VL[6], VL[3], null, null, 0));
            EL.Add(new Edge(EdgeType.LINE, VL[0], VL[7], null, null, 0));
            for (int i = 0; i < nFori; i++)
            {
                for (int j = 0; j < nFori2; j++)
                {
                    EL.Add(new Edge(EdgeType.CIRCLE, VL[8 + (i * nFori2 + j) * 4],
                    VL[8 + (i * nFori2 + j) * 4],
                    new double[] { tot + pDist * i - X / 2, tot2 + pDist * j - Y / 2, -Z },
                    new double[] { 0, 0, -1 }, tHole2));
                    EL.Add(new Edge(EdgeType.CIRCLE, VL[9 + (i * nFori2 + j) * 4],
                    VL[9 + (i * nFori2 + j) * 4],
                    new double[] { tot + pDist * i - X / 2, tot2 + pDist * j - Y / 2, -8 },
                    new double[] { 0, 0, 1 }, tHole2));
                    EL.Add(new Edge(EdgeType.CIRCLE, VL[10 + (i * nFori2 + j) * 4],
                    VL[10 + (i * nFori2 + j) * 4],
                    new double[] { tot + pDist * i - X / 2, tot2 + pDist * j - Y / 2, -8 },
                    new double[] { 0, 0, -1 }, tHole));
                    EL.Add(new Edge(EdgeType.CIRCLE, VL[11 + (i * nFori2 + j) * 4],
                    VL[11 + (i * nFori2 + j) * 4],
                    new double[] { tot + pDist * i - X / 2, tot2 + pDist * j - Y / 2, 0 },
                    new double[] { 0, 0, 1 }, tHole));
                }
            }
            MLA = new StepModel();
            foreach (Vertex V in VL)
            {
                MLA.VL.Add(V);
            }
            foreach (Edge E in EL)
            {
                MLA.EL.Add(E);
            }
            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, -1 }, new double[] { 0, 0, -Z }, 0, 0);
            BL = new Bound();
            // Bottom loop walks edges 3, 2, 1, 0 all with flag false; taking false as from second
            // vertex to first, it runs 0, 3, 2, 1 and back to 0.
            BL.ELB.Add(new EdgeF(false, EL[3]));
            BL.ELB.Add(new EdgeF(false, EL[2]));
            BL.ELB.Add(new EdgeF(false, EL[1]));
            BL.ELB.Add(new EdgeF(false, EL[0]));
            AF.BL.Add(BL);
            for (int i = 0; i < nFori; i++)
            {
                for (int j = 0; j < nFori2; j++)
                {
                    BL = new Bound();
                    BL.ELB.Add(new EdgeF(false, EL[12 + (i * nFori2 + j) * 4]));
                    AF.BL.Add(BL);
                }
            }
            MLA.AFL.Add(AF);
            MLA.FL.Add(AF.F);
            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, 1 }, new double[] { 0, 0, 0 }, 0, 0);
            BL = new Bound();
            BL.ELB.Add(new EdgeF(true, EL[4]));
            BL.ELB.Add(new EdgeF(true, EL[5]));
            BL.ELB.Add(new EdgeF(true, EL[6]));
            BL.ELB.Add(new EdgeF(true, EL[7]));
            AF.BL.Add(BL);
            MLA.AFL.Add(AF);
            MLA.FL.Add(AF.F);
            // These hole bounds are added after the top face was put into MLA.AFL; they still
            // belong to it because AF.BL is the list that face holds.
            for (int i = 0; i < nFori; i++)
            {
                for (int j = 0; j < nFori2; j++)
                {
                    BL = new Bound();
                    BL.ELB.Add(new EdgeF(false, EL[15 + (i * nFori2 + j) * 4]));
                    AF.BL.Add(BL);
                }
            }
            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { 1, 0, 0 }, new double[] { X / 2, 0, -Z / 2 }, 0, 0);
            BL = new Bound();
            // +X side: with false as reversed, edges 5, 9, 1, 8 chain vertices 5, 4, 1, 2 and back
            // to 5.
            BL.ELB.Add(new EdgeF(false, EL[5]));
            BL.ELB.Add(new EdgeF(false, EL[9]));
            BL.ELB.Add(new EdgeF(true, EL[1]));
            BL.ELB.Add(new EdgeF(false, EL[8]));
            AF.BL.Add(BL);
            MLA.AFL.Add(AF);
            MLA.FL.Add(AF.F);
            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 1, 0 }, new double[] { 0, Y / 2, -Z / 2 }, 0, 0);
            BL = new Bound();
            // +Y side chains 6, 5, 2, 3 and back to 6; the -X and -Y sides below chain 7, 6, 3, 0
            // and 7, 0, 1, 4 the same way.
            BL.ELB.Add(new EdgeF(false, EL[6]));
            BL.ELB.Add(new EdgeF(true, EL[8]));
            BL.ELB.Add(new EdgeF(true, EL[2]));
            BL.ELB.Add(new EdgeF(false, EL[10]));
            AF.BL.Add(BL);
            MLA.AFL.Add(AF);
            MLA.FL.Add(AF.F);
            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { -1, 0, 0 }, new double[] { -X / 2, 0, -Z / 2 }, 0, 0);
            BL = new Bound();
            BL.ELB.Add(new EdgeF(false, EL[7]));
            BL.ELB.Add(new EdgeF(true, EL[10]));
            BL.ELB.Add(new EdgeF(true, EL[3]));
            BL.ELB.Add(new EdgeF(true, EL[11]));
            AF.BL.Add(BL);
            MLA.AFL.Add(AF);
            MLA.FL.Add(AF.F);
            AF = new AdvancedFace();
            AF.versoAF = ".T.";
            AF.F = new Faccia(FaceType.PLANE, new double[] { 0, -1, 0 }, new double[] { 0, -Y / 2, -Z / 2 }, 0, 0);
            BL = new Bound();
            BL.ELB.Add(new EdgeF(false, EL[11]));
            BL.ELB.Add(new EdgeF(true, EL[0]));
            BL.ELB.Add(new EdgeF(true, EL[9]));
            BL.ELB.Add(new EdgeF(false, EL[4]));
            AF.BL.Add(BL);
            MLA.AFL.Add(AF);
            MLA.FL.Add(AF.F);
            for (int i = 0; i < nFori; i++)
            {
                for (int j = 0; j < nFori2; j++)
                {
                    // Per hole the same three faces as in the disc: narrow bore wall, step ring at
                    // z=-8, wide bore wall.
                    AF = new AdvancedFace();
                    AF.versoAF = ".F.";
                    AF.F = new Faccia(FaceType.CYLINDRICAL_SURFACE, new double[] { 0, 0, 1 }, new double[] { tot + pDist * i - X / 2, tot2 + pDist * j - Y / 2, -Z }, tHole2, 0);
                    BL = new Bound();
                    BL.ELB.Add(new EdgeF(true, EL[12 + (i * nFori2 + j) * 4]));
                    AF.BL.Add(BL);
                    BL = new Bound();
                    BL.ELB.Add(new EdgeF(true, EL[13 + (i * nFori2 + j) * 4]));
                    AF.BL.Add(BL);
                    MLA.AFL.Add(AF);
                    MLA.FL.Add(AF.F);

                    AF = new AdvancedFace();
                    AF.versoAF = ".T.";
                    AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, 1 },
                                      new double[] { tot + pDist * i - X / 2, tot2 + pDist * j - Y / 2, -8 }, 0, 0);
                    BL = new Bound();
                    BL.ELB.Add(new EdgeF(false, EL[13 + (i * nFori2 + j) * 4]));
                    AF.BL.Add(BL);
                    BL = new Bound();
                    BL.ELB.Add(new EdgeF(false, EL[14 + (i * nFori2 + j) * 4]));
                    AF.BL.Add(BL);
                    MLA.AFL.Add(AF);
                    MLA.FL.Add(AF.F);
                    AF = new AdvancedFace();
                    AF.versoAF = ".F.";
                    AF.F = new Faccia(FaceType.CYLINDRICAL_SURFACE, new double[] { 0, 0, 1 },
                                      new double[] { tot + pDist * i - X / 2, tot2 + pDist * j - Y / 2, -8 }, tHole, 0);
                    BL = new Bound();
                    BL.ELB.Add(new EdgeF(true, EL[14 + (i * nFori2 + j) * 4]));
                    AF.BL.Add(BL);
                    BL = new Bound();
                    BL.ELB.Add(new EdgeF(true, EL[15 + (i * nFori2 + j) * 4]));
                    AF.BL.Add(BL);
                    MLA.AFL.Add(AF);
                    MLA.FL.Add(AF.F);
                }
            }
            SP0.ML.Add(MLA);
            Parti.Add(SP0);
        }
        /// <summary>
        /// Builds two identical cylinders of radius 12.5 from z=0 to z=25, each as its own model in
        /// one part named 'Test'; each iGiro pass creates new vertex, edge and face objects, so the
        /// two models share no objects.
        /// </summary>
        public void CompilaStrutturaSimp(double X, double Y, double Z)
        {
            Parti.Clear();
            StepPart SP0 = new StepPart("Test");
            for (int iGiro = 0; iGiro < 2; iGiro++)
            {
                StepModel MLA;
                AdvancedFace AF;
                List<Edge> EL = new List<Edge>();
                Bound BL;
                List<Vertex> VL = new List<Vertex>();
                double pfRaggio = 12.5;
                VL.Add(new Vertex(new double[] { pfRaggio, 0, 0 }));
                VL.Add(new Vertex(new double[] { pfRaggio, 0, 25 }));
                // Closed circles at both ends, each starting and ending on its seam vertex at x =
                // 12.5.
                EL.Add(new Edge(EdgeType.CIRCLE, VL[0], VL[0], new double[] { 0, 0, 0 }, new double[] { 0, 0, -1 }, pfRaggio));
                EL.Add(new Edge(EdgeType.CIRCLE, VL[1], VL[1], new double[] { 0, 0, 25 }, new double[] { 0, 0, 1 }, pfRaggio));
                MLA = new StepModel();
                foreach (Vertex V in VL)
                {
                    MLA.VL.Add(V);
                }
                foreach (Edge E in EL)
                {
                    MLA.EL.Add(E);
                }
                AF = new AdvancedFace();
                AF.versoAF = ".T.";
                AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, -1 }, new double[] { 0, 0, 0 }, 0, 0);
                BL = new Bound();
                BL.ELB.Add(new EdgeF(true, EL[0]));
                AF.BL.Add(BL);
                MLA.AFL.Add(AF);
                MLA.FL.Add(AF.F);
                AF = new AdvancedFace();
                AF.versoAF = ".T.";
                AF.F = new Faccia(FaceType.PLANE, new double[] { 0, 0, 1 }, new double[] { 0, 0, 25 }, 0, 0);
                BL = new Bound();
                BL.ELB.Add(new EdgeF(true, EL[1]));
                AF.BL.Add(BL);
                MLA.AFL.Add(AF);
                MLA.FL.Add(AF.F);
                AF = new AdvancedFace();
                AF.versoAF = ".T.";
                AF.F = new Faccia(FaceType.CYLINDRICAL_SURFACE, new double[] { 0, 0, 1 }, new double[] { 0, 0, 0 }, pfRaggio, 0);
                BL = new Bound();
                BL.ELB.Add(new EdgeF(false, EL[0]));
                AF.BL.Add(BL);
                BL = new Bound();
                BL.ELB.Add(new EdgeF(false, EL[1]));
                AF.BL.Add(BL);
                MLA.AFL.Add(AF);
                MLA.FL.Add(AF.F);
                SP0.ML.Add(MLA);
            }
            Parti.Add(SP0);
        }
    }
}
