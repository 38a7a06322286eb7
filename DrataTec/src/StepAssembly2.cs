/*
 * Reads a STEP exchange file into an object table indexed by entity number, and turns each entry
 * into a typed object. StepAssembly2.LeggiStepFile first sizes the table and detects degree angle
 * units. It then stores each entity's joined text as a string, calls LeggiRiga on every entry
 * still holding a string, and finally copies STYLED_ITEM colours onto the faces or models they
 * point at. The entity constructors all share this one table: if an entry they reference is still
 * a string, they parse it and write the object back; otherwise they cast what is already there, so
 * each entity is built once and shared by every reference. Objects of interest are also collected
 * in the StepAssembly2 lists. BREP_WITH_VOIDS and ORIENTED_CLOSED_SHELL remove the shells they
 * wrap from STEP_MODELL.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace DrataTec
{
    /// <summary>
    /// Holds one point read through a VERTEX_POINT entry; the two int fields keep the entity
    /// numbers the point was read from.
    /// </summary>
    public class Vertex
    {
        #region Costruttori
        public Vertex(double[] vpunto_)
        {
            // Clones the array so that later changes by the caller do not move this vertex.
            vpunto = (double[])vpunto_.Clone();
        }
        public Vertex()
        { 
        }
        #endregion
        #region campi
        public int CARTESIAN_POINT;
        public int VERTEX_POINT;
        public double[] vpunto;
        #endregion
        #region lettura vertex
        /// <summary>
        /// VERTEX_POINT must be set to the vertex's entity number before the call, and StepL here
        /// is raw entity text indexed by entity number. Field 1 of the vertex names its
        /// CARTESIAN_POINT, and field 1 of that entry is the coordinate list. For vertex #10
        /// pointing at #11, CARTESIAN_POINT becomes 11 and vpunto is read from #11's coordinate
        /// field.
        /// </summary>
        public void LeggiDatiVertex(string[] StepL)
        {
            var campi=GM.CampiFunzione(StepL[VERTEX_POINT]);
            CARTESIAN_POINT = GM.NumeroRiga(campi[1]);
            campi = GM.CampiFunzione(StepL[CARTESIAN_POINT]);
            var campiVP = GM.CampiFunzione(campi[1]);
            vpunto = GM.DoubleArray(campiVP);
        }
        /// <summary>
        /// Copies the coordinates into a new array; VERTEX_POINT is not copied and stays 0 in the
        /// clone.
        /// </summary>
        public Vertex ClonaVertex()
        {
            Vertex nuovo=new Vertex();
            nuovo.vpunto = (double[])vpunto.Clone();
            nuovo.CARTESIAN_POINT=this.CARTESIAN_POINT;
            return nuovo;
        }
        #endregion
    }
    /// <summary>
    /// Owns the entity table StepL and the lists of parsed structures. Entity constructors receive
    /// this instance so they can register what they parse and call back into LeggiCurva,
    /// LeggiSuperficie and LeggiModello.
    /// </summary>
    public class StepAssembly2
    {
        #region campi
        /// <summary>
        /// Set during the first pass of LeggiStepFile, before any entity is built, so that it is
        /// already known when CONICAL_SURFACE is constructed with it.
        /// </summary>
        bool useDeg = false;
        /// <summary>
        /// The index is the STEP entity number. After the join pass a slot holds raw text; after
        /// conversion it holds the parsed object, or null for numbers never used or keywords no
        /// branch handles.
        /// </summary>
        public object[] StepL;
        //Strutture
        public List<STEP_MODEL> STEP_MODELL = new List<STEP_MODEL>();
        public List<CONTEXT_DEPENDENT_SHAPE_REPRESENTATION> CONTEXT_DEPENDENT_SHAPE_REPRESENTATIONL = new List<CONTEXT_DEPENDENT_SHAPE_REPRESENTATION>();
        public List<SHAPE_REPRESENTATION_RELATIONSHIP> SHAPE_REPRESENTATION_RELATIONSHIPL = new List<SHAPE_REPRESENTATION_RELATIONSHIP>();
        public List<PRODUCT> PRODUCTL = new List<PRODUCT>();
        public List<SHAPE_DEFINITION_REPRESENTATION> SHAPE_DEFINITION_REPRESENTATIONL = new List<SHAPE_DEFINITION_REPRESENTATION>();
        public List<SHAPE_REPRESENTATION> SHAPE_REPRESENTATIONL = new List<SHAPE_REPRESENTATION>();
        public List<ADVANCED_FACE> ADVANCED_FACEL = new List<ADVANCED_FACE>();
        public List<EDGE_CURVE> EDGE_CURVEL = new List<EDGE_CURVE>();
        public List<STEP_CURVE> STEP_CURVEL = new List<STEP_CURVE>();
        public List<STYLED_ITEM> STYLED_ITEML = new List<STYLED_ITEM>();
        #endregion
        #region Legegi Stepfile a struttura 
        /// <summary>
        /// Any exception is caught, logged and shown in a message box, leaving the table and lists
        /// as far as they were filled. The lists are not cleared, so a second call on one instance
        /// appends to them.
        /// </summary>
        public void LeggiStepFile(string Filename) 
        {
            //Precalcolo per la formazione della tabella con i dati da importare
                try
                {
                    StringBuilder textStep = new StringBuilder();
                    int p1,p2,lnumMax,length,l;
                    string[] StepF = File.ReadAllLines(Filename);
                    string[] sss=null;
                    lnumMax = 0;
                    length = 0;
                    System.Diagnostics.Stopwatch timespan = new System.Diagnostics.Stopwatch();
                    timespan.Start();
                    // Scans backwards for the largest entity number, to size StepL, and for a
                    // degree conversion unit. Spaces are removed before the unit test, so
                    // "CONVERSION_BASED_UNIT ( 'DEGREE'" also matches.
                    for (l = StepF.Length - 1; l >= 0; l--)
                    {
                        if (!useDeg && StepF[l].Replace(" ", "").Contains("CONVERSION_BASED_UNIT('DEGREE'"))
                        {
                            useDeg = true;
                        }
                        p2 = StepF[l].IndexOf("=");
                        if (p2 >= 0)
                        {
                            p1 = StepF[l].IndexOf("#");
                            if (p1 >= 0)
                            {
                                //Prendo solo il primo # perchè poi potrebbe essercene più d'uno nella riga es#2=NOME("#parametri","percento#")
                                if (p2 - p1 >= length)
                                {
                                    // A number is parsed only when the span from '#' to '=' is at
                                    // least as long as the longest seen so far, since a shorter id
                                    // cannot be larger. For "#123=..." the span is 4, giving
                                    // lnumMax 124; a later "#99=" has span 3 and is skipped.
                                    length = p2 - p1;
                                    lnumMax = Math.Max(lnumMax, int.Parse(StepF[l].Substring(p1 + 1, (length - 1))) + 1);
                                }
                            }
                        }

                    }
                    // One slot per number up to the largest found, so slot n holds entity #n.
                    StepL = new object[lnumMax];
                    l = 0;
                    timespan.Stop();
                    MileLin.Macro.g_f_f("F1=" + timespan.ElapsedMilliseconds);
                    timespan.Reset();
                    timespan.Start();
                    // Joins each entity's possibly multi-line text: a line starting with '#' and
                    // containing '=' opens a new entity, and the following lines are appended
                    // until the next one. l stays 0 until the first entity, so header lines and
                    // the header's own ENDSEC; are ignored.
                    foreach (var S in StepF)
                    {
                        if (S.Length == 0) continue;
                        // The data section's ENDSEC; flushes the last entity, which no following
                        // '#' line would otherwise store.
                        if (l != 0 && S == "ENDSEC;")
                        {
                            if (sss == null)
                            {
                                break;
                            }
                            StepL[l] = textStep.ToString();
                            break;
                        }
                        if (S.StartsWith("#") && S.Contains("="))
                        {
                            if (sss != null)
                            {
                                // Stores the text gathered for the previous entity before this one
                                // starts.
                                StepL[l] = textStep.ToString();
                            }
                            // Splits at the first '=' only, so an '=' inside the entity's strings
                            // stays in its text.
                            sss = S.Split(new char[] { '=' }, 2);
                            l = GM.NumeroRiga(sss[0].Trim());
                            if (l >= StepL.Length)
                            {
                                MileLin.Macro.g_f_f("DDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDD" + l + "    " + StepL.Length);
                                // Grows the table when an id exceeds the first pass's estimate.
                                Array.Resize(ref StepL, l + 1);
                            }
                            // Keeps only the text after '='; for example "#5=LINE('',#6,#7);"
                            // leaves "LINE('',#6,#7);" for slot 5.
                            textStep.Length = 0;
                            textStep.Append(sss[1].Trim());
                        }
                        else if (l != 0)
                        {
                            textStep.Append(S);
                        }
                    }
                    // Converts entries in number order. Constructors may already have replaced
                    // later entries they referenced, and the string test skips those. LeggiRiga's
                    // result overwrites the slot, so an unhandled keyword leaves null.
                    for (l = 0; l < StepL.Length; l++)
                    {
                        if (StepL[l] != null && StepL[l] is string)
                        {
                            StepL[l] = LeggiRiga((string)StepL[l], l);

                        }
                    }
                    object scr;
                    // Runs after conversion, so the slot at REF_LINE holds a built object or null
                    // rather than text. Styled items pointing at anything other than a face or a
                    // model are ignored.
                    for (int i = 0; i < STYLED_ITEML.Count; i++)
                    {
                        scr = StepL[STYLED_ITEML[i].REF_LINE];
                        if (scr is ADVANCED_FACE) ((ADVANCED_FACE)scr).rgb = STYLED_ITEML[i].rgb;
                        if (scr is STEP_MODEL) ((STEP_MODEL)scr).rgb = STYLED_ITEML[i].rgb;
                    }
                }
                catch (Exception es)
                {
                    MileLin.Macro.g_f_f(es.Message + "\r\n" + es.StackTrace);
                    System.Windows.Forms.MessageBox.Show(es.Message);
                }
        }
        #endregion
        #region LeggiRiga per il file Step
        /// <summary>
        /// Dispatches on the keyword before the first '(', returns the built object, and also adds
        /// some kinds to the registry lists. Complex entities written as (A(...)B(...)) have an
        /// empty keyword and are matched by substring on the whole text. Models are tried first,
        /// then topology, curves and surfaces, then the remaining kinds; null means the keyword is
        /// not handled.
        /// </summary>
        private object LeggiRiga(string S, int nr)
        {
            string f = S.Split('(')[0].Trim();
            // LeggiModello writes the slot itself and adds the model to STEP_MODELL; a non-null
            // result ends the dispatch.
            var oreturn=LeggiModello(f, S, nr);
            if(oreturn!=null)
            {
                return oreturn;
            }            
            if (f == "VERTEX_POINT")
            {
                return new VERTEX_POINT(StepL, S);
            }
            if (f == "AXIS2_PLACEMENT_3D")
            {
                return new AXIS2_PLACEMENT_3D(StepL, S);
            }
            if (f == "AXIS1_PLACEMENT")
            {
                return new AXIS1_PLACEMENT(StepL, S);
            }
            if (f == "DIRECTION")
            {
                return new DIRECTION(S);
            }
            if (f == "CARTESIAN_POINT")
            {
                 return new CARTESIAN_POINT(S);
            }
            if (f == "FACE_OUTER_BOUND")
            {
                return new FACE_OUTER_BOUND(this, StepL, S);
            }
            if (f == "FACE_BOUND")
            {
                return new FACE_BOUND(this, StepL, S);
            }
            if(f=="ADVANCED_FACE")
            {
                ADVANCED_FACE advf  = new ADVANCED_FACE(this, StepL, S);
                // Faces built here enter ADVANCED_FACEL. Faces that a model constructor parsed
                // first were registered by it and are no longer strings, so the conversion loop
                // does not reach this branch for them.
                ADVANCED_FACEL.Add(advf);
                return advf;
            } 
            if (f == "CURVE_BOUNDED_SURFACE")
            {
                var advf = new CURVE_BOUNDED_SURFACE(this, StepL, S);
                // Listed in ADVANCED_FACEL alongside ordinary faces, since CURVE_BOUNDED_SURFACE
                // is stored and used as an ADVANCED_FACE.
                ADVANCED_FACEL.Add(advf);
                return advf;
            } 
            if (f == "VECTOR")
            {
                return new VECTOR(StepL, S);
            } 
            if (f == "EDGE_LOOP")
            {
                return new EDGE_LOOP(this, StepL, S);
            } 
            if (f == "ORIENTED_EDGE")
            {
                return new ORIENTED_EDGE(this, StepL, S);
            }
            if (f == "EDGE_CURVE")
            {
                
                return new EDGE_CURVE(this, StepL, S);
            }
            // Curves are tried before the complex-entity tests, so a complex entity whose text
            // contains BOUNDED_CURVE becomes a curve here.
            var readCurva = LeggiCurva(f, S);
            if (readCurva != null)
            {
                return readCurva;
            }
            var readSuperficie = LeggiSuperficie(f, S);
            if (readSuperficie != null)
            {
                return readSuperficie;
            }
            if (f == "")
            {
                // The tests run in this order, so text containing more than one of these names
                // goes to the first match.
                if (S.Contains("REPRESENTATION_RELATIONSHIP"))
                {
                   return new Macro1(this, StepL, S);
                } 
                if (S.Contains("GEOMETRIC_REPRESENTATION_CONTEXT"))
                {
                    return new Macro2(this, StepL, S);
                } 
                if (S.Contains("CONVERSION_BASED_UNIT") || S.Contains("LENGTH_UNIT") || S.Contains("NAMED_UNIT"))
                {
                    return new Macro3(this, StepL, S);
                } 
            }
            else
            {
                if (f == "SHAPE_REPRESENTATION_RELATIONSHIP")
                {
                    SHAPE_REPRESENTATION_RELATIONSHIP rel = new SHAPE_REPRESENTATION_RELATIONSHIP(this, StepL, S);
                    SHAPE_REPRESENTATION_RELATIONSHIPL.Add(rel);
                    return rel;
                } 
                if (f == "SHAPE_DEFINITION_REPRESENTATION")
                {
                    SHAPE_DEFINITION_REPRESENTATION sdr= new SHAPE_DEFINITION_REPRESENTATION(this, StepL, S);
                    SHAPE_DEFINITION_REPRESENTATIONL.Add(sdr);
                    return sdr;
                } 
                // Four representation keywords share SHAPE_REPRESENTATION and its list.
                if (f == "SHAPE_REPRESENTATION" || f == "ADVANCED_BREP_SHAPE_REPRESENTATION" || f == "GEOMETRICALLY_BOUNDED_SURFACE_SHAPE_REPRESENTATION" || f == "MANIFOLD_SURFACE_SHAPE_REPRESENTATION")
                {
                    SHAPE_REPRESENTATION sr = new SHAPE_REPRESENTATION(this, StepL, S);
                    SHAPE_REPRESENTATIONL.Add(sr);
                    return sr;
                } 
                if (f == "PRODUCT_DEFINITION_SHAPE")
                {
                    return new PRODUCT_DEFINITION_SHAPE(StepL, S);
                } 
                if (f == "PRODUCT_DEFINITION")
                {
                    return new PRODUCT_DEFINITION(StepL, S);
                } 
                if (f == "PRODUCT_DEFINITION_CONTEXT")
                {
                     return new PRODUCT_DEFINITION_CONTEXT(StepL, S);
                } 
                if (f == "PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE")
                {
                    return new PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE(StepL, S);
                } 
                if (f == "PRODUCT_RELATED_PRODUCT_CATEGORY")
                {
                    return new PRODUCT_RELATED_PRODUCT_CATEGORY(S);
                } 
                if (f == "PRODUCT")
                {
                    var prodotto  = new PRODUCT(StepL, S);
                    PRODUCTL.Add(prodotto);
                    return prodotto;
                } 
                if (f == "PRODUCT_CONTEXT")
                {
                    return new PRODUCT_CONTEXT(S);
                } 
                if (f == "APPLICATION_PROTOCOL_DEFINITION")
                {
                    return new APPLICATION_PROTOCOL_DEFINITION(S);
                } 
                if (f == "APPLICATION_CONTEXT")
                {
                     return new APPLICATION_CONTEXT(S);
                } 
                if (f == "DRAUGHTING_PRE_DEFINED_COLOUR")
                {
                    return new DRAUGHTING_PRE_DEFINED_COLOUR(S);
                } 
                if (f == "PRESENTATION_LAYER_ASSIGNMENT")
                {
                    return new PRESENTATION_LAYER_ASSIGNMENT(S);
                } 
                if (f == "STYLED_ITEM" || f == "OVER_RIDING_STYLED_ITEM")
                {
                    // Both styled-item keywords are kept in STYLED_ITEML for the colour pass at
                    // the end of LeggiStepFile.
                    STYLED_ITEM stitem = new STYLED_ITEM(StepL, S);
                    STYLED_ITEML.Add(stitem);
                    return stitem;
                } 
                if (f == "PRESENTATION_STYLE_ASSIGNMENT")
                {
                    return new PRESENTATION_STYLE_ASSIGNMENT(StepL, S);
                } 
                if (f == "SURFACE_STYLE_USAGE")
                {
                    return new SURFACE_STYLE_USAGE(StepL, S);
                } 
                if (f == "SURFACE_SIDE_STYLE")
                {
                    return new SURFACE_SIDE_STYLE(StepL, S);
                } 
                if (f == "SURFACE_STYLE_FILL_AREA")
                {
                    return new SURFACE_STYLE_FILL_AREA(StepL, S);
                } 
                if (f == "FILL_AREA_STYLE")
                {
                    return new FILL_AREA_STYLE(StepL, S);
                } 
                if (f == "FILL_AREA_STYLE_COLOUR")
                {
                    return new FILL_AREA_STYLE_COLOUR(StepL, S);
                } 
                if (f == "COLOUR_RGB")
                {
                    return new COLOUR_RGB(S);
                } 
                if (f == "CONTEXT_DEPENDENT_SHAPE_REPRESENTATION")
                {
                    CONTEXT_DEPENDENT_SHAPE_REPRESENTATION r = new CONTEXT_DEPENDENT_SHAPE_REPRESENTATION(this, StepL, S);
                    CONTEXT_DEPENDENT_SHAPE_REPRESENTATIONL.Add(r);
                    return r;
                } 
                if (f == "NEXT_ASSEMBLY_USAGE_OCCURRENCE")
                {
                    return new NEXT_ASSEMBLY_USAGE_OCCURRENCE(StepL, S);
                } 
                if (f == "ITEM_DEFINED_TRANSFORMATION")
                {
                    return new ITEM_DEFINED_TRANSFORMATION(StepL, S);
                } 
                if (f == "PRODUCT_CATEGORY_RELATIONSHIP")
                {
                    return new PRODUCT_CATEGORY_RELATIONSHIP(S);
                } 
                if (f == "VERTEX_LOOP")
                {
                    return new VERTEX_LOOP(this, StepL, S);
                } 
                if (f == "DIMENSIONAL_EXPONENTS")
                {
                    return new DIMENSIONAL_EXPONENTS(S);
                } 
                if (f == "COMPOSITE_CURVE")
                {
                    return new COMPOSITE_CURVE(this, StepL, S);
                } 
                if (f == "COMPOSITE_CURVE_SEGMENT")
                {
                    return new COMPOSITE_CURVE_SEGMENT(this, StepL, S);
                } 
                if (f == "OUTER_BOUNDARY_CURVE" || f == "BOUNDARY_CURVE")
                {
                    return new BOUNDARY_CURVE(this, StepL, S);
                } 
                if (f == "LENGTH_MEASURE_WITH_UNIT")
                {
                    return new LENGTH_MEASURE_WITH_UNIT(this, StepL, S);
                } 
            }
            return null;
        }
        #endregion
        #region metodi lettura curve
        /// <summary>
        /// Takes the keyword from the text itself, for callers that hold only an entity string.
        /// </summary>
        public STEP_CURVE LeggiCurva(string S)
        {
            return LeggiCurva(S.Split('(')[0].Trim(), S);
        }
        /// <summary>
        /// Every curve built here, whichever caller asked for it, is added to STEP_CURVEL; an
        /// unknown keyword returns null and adds nothing. Three B-spline keywords share one class,
        /// and an unnamed complex entity counts as BOUNDED_CURVE when its text contains that name.
        /// </summary>
        public STEP_CURVE LeggiCurva(string N,string S)
        {
            STEP_CURVE SC;
            if (N == "LINE")
            {
                SC = new LINE(StepL, S);
            }
            else if (N == "CIRCLE")
            {
                SC = new CIRCLE(StepL, S);
            }
            else if (N == "ELLIPSE")
            {
                SC = new ELLIPSE(StepL, S);
            }
            else if (N == "B_SPLINE_CURVE_WITH_KNOTS" || N == "B_SPLINE_CURVE" || N == "QUASI_UNIFORM_CURVE")
            {
                SC = new B_SPLINE_CURVE_WITH_KNOTS(StepL, S);
            }
            else if (N == "" && S.Contains("BOUNDED_CURVE"))
            {
                SC = new BOUNDED_CURVE(this, StepL, S);
            }
            else if (N == "TRIMMED_CURVE")
            {
                SC = new TRIMMED_CURVE(this, StepL, S);
            }
            else if (N == "SURFACE_CURVE")
            {
                SC = new SURFACE_CURVE(this, StepL, S);
            }
            else
            {
                return null;
            }
            STEP_CURVEL.Add(SC);
            return SC;
        }
        #endregion
        #region Metodi Lettura Superfici
        /// <summary>
        /// Builds a surface from its keyword or returns null; unlike curves, surfaces are not
        /// collected in a list here. Only CONICAL_SURFACE receives useDeg, and only some
        /// constructors receive the table to resolve references.
        /// </summary>
        public SURFACE LeggiSuperficie(string N, string S)
        {
            if(N=="PLANE")
            {
                return new PLANE(S);
            }
            else if (N == "CYLINDRICAL_SURFACE")
            {
                return new CYLINDRICAL_SURFACE(S);
            }
            else if (N == "CONICAL_SURFACE")
            {
                return new CONICAL_SURFACE(S, useDeg);
            }
            else if (N == "TOROIDAL_SURFACE" || N == "DEGENERATE_TOROIDAL_SURFACE")
            {
                return new TOROIDAL_SURFACE(S);
            }
            else if (N == "SPHERICAL_SURFACE")
            {
                return new SPHERICAL_SURFACE(S);
            }
            else if (N == "B_SPLINE_SURFACE_WITH_KNOTS" || N == "RATIONAL_B_SPLINE_SURFACE" || N == "QUASI_UNIFORM_SURFACE")
            {
                return new B_SPLINE_SURFACE_WITH_KNOTS(S);
            }
            else if (N == "SURFACE_OF_LINEAR_EXTRUSION")
            {
                return new SURFACE_OF_LINEAR_EXTRUSION(StepL, S);
            }
            else if (N == "SURFACE_OF_REVOLUTION")
            {
                return new SURFACE_OF_REVOLUTION(S);
            }
            else if (N == "OFFSET_SURFACE")
            {
                return new OFFSET_SURFACE(this, StepL, S);
            }
            else if (N == "" && S.Contains("BOUNDED_SURFACE"))
            {
                return new BOUNDED_SURFACE(S);
            }
            return null;
        }
        #endregion
        #region Metodi Lettura Solidi
        public object LeggiModello(string N, string S,int I)
        {
            if (N == "MANIFOLD_SOLID_BREP")
            {
                StepL[I] = new MANIFOLD_SOLID_BREP(this, StepL, S);
            }
            else if (N == "BREP_WITH_VOIDS")
            {
                StepL[I] = new BREP_WITH_VOIDS(this, StepL, S);
            }
            else if (N == "SHELL_BASED_SURFACE_MODEL")
            {
                StepL[I] = new SHELL_BASED_SURFACE_MODEL(this, StepL, S);
            }
            else if (N == "CLOSED_SHELL")
            {
                StepL[I] = new CLOSED_SHELL(this, StepL, S);
            }
            else if (N == "ORIENTED_CLOSED_SHELL")
            {
                StepL[I] = new ORIENTED_CLOSED_SHELL(this, StepL, S);
            }
            else if (N == "OPEN_SHELL")
            {
                StepL[I] = new OPEN_SHELL(this, StepL, S);
            }
            else if (N == "GEOMETRIC_SET")
            {
                StepL[I] = new GEOMETRIC_SET(this, StepL, S);
            }
            else
            {
                return null;
            }
            STEP_MODELL.Add((STEP_MODEL)StepL[I]);
            return StepL[I];

        }
        #endregion
    }
    /// <summary>
    /// Base for solids, shells and sets. ADVANCED_FACEs is the face list each subclass fills, rgb
    /// is set by the colour pass of LeggiStepFile, and ModelloBly is not assigned here.
    /// </summary>
    public class STEP_MODEL
    {
        #region metodo lettura advancedFace
        public double[] rgb;
        public MileLin.ModelloBly ModelloBly;
        /// <summary>
        /// Resolves each face number through StepL. Text is parsed, written back and registered in
        /// ADVANCED_FACEL, while an already built entry is cast, so a face shared by two models is
        /// one object. Each referenced entry must be an ADVANCED_FACE or its text.
        /// </summary>
        public void LeggiAdvancedFaces(StepAssembly2 SA, object[] StepL, string[] campi2)
        {
            int[] intarray = GM.IntegerArray(campi2);
            ADVANCED_FACEs = new ADVANCED_FACE[intarray.Length];
            for (int i = 0; i < ADVANCED_FACEs.Length; i++)
            {
                if (StepL[intarray[i]] is string)
                {
                    ADVANCED_FACEs[i] = new ADVANCED_FACE(SA, StepL, (string)StepL[intarray[i]]);
                    StepL[intarray[i]] = ADVANCED_FACEs[i];
                    SA.ADVANCED_FACEL.Add(ADVANCED_FACEs[i]);
                }
                else
                {
                    ADVANCED_FACEs[i] = (ADVANCED_FACE)StepL[intarray[i]];

                }
            }
        }
        public ADVANCED_FACE[] ADVANCED_FACEs;
        #endregion
    }
    public class GEOMETRIC_SET:STEP_MODEL 
    {
        #region Costruttore
        public GEOMETRIC_SET(StepAssembly2 SA, object[] StepL, string S) 
        {  
            // Removing every '#' first lets the element list convert straight to entity numbers.
            string[] campi = GM.CampiFunzione(S.Replace("#", ""));
            int[] GGssn = GM.IntegerArray(GM.CampiFunzione(campi[1]));
            List<ADVANCED_FACE> advanced_face = new List<ADVANCED_FACE>();
            int location;

            // Only elements that are faces, or whose text names ADVANCED_FACE or
            // CURVE_BOUNDED_SURFACE, are kept; other items in the set are skipped, so
            // ADVANCED_FACEs can be shorter than the element list.
            for (int i = 0; i < GGssn.Length; i++)
            {
                location = GGssn[i];
                if (StepL[location] is string)
                {
                    string SG=(string)StepL[location];
                    ADVANCED_FACE AD=null;
                    // Tested by substring on the raw text, with ADVANCED_FACE checked before
                    // CURVE_BOUNDED_SURFACE.
                    if (SG.Contains("ADVANCED_FACE"))
                    {
					    AD = new ADVANCED_FACE(SA, StepL, SG);
                    }
                    else if (SG.Contains("CURVE_BOUNDED_SURFACE"))
                    {
                        AD = new CURVE_BOUNDED_SURFACE(SA, StepL, SG);
                    }
                    if (AD != null)
                    {
                        advanced_face.Add(AD);
                        // Writing the face back stops the conversion loop in LeggiStepFile from
                        // building it a second time.
                        StepL[location] = AD;
                        SA.ADVANCED_FACEL.Add(AD);
                    }
                }
                else if (StepL[location] is ADVANCED_FACE)
                {
                    advanced_face.Add((ADVANCED_FACE)StepL[location]);
                }
            }
            ADVANCED_FACEs=advanced_face.ToArray();
        }
        #endregion
    }
    /// <summary>
    /// Keeps no values; building it only turns the table entry from text into an object.
    /// </summary>
    public class DIMENSIONAL_EXPONENTS
    {
        #region costruttore
        public DIMENSIONAL_EXPONENTS(string S)
        {
           string[] campi = GM.CampiFunzione(S);
        }
        #endregion
    }
    /// <summary>
    /// Solid with cavities: its face list merges the outer shell's faces with those of every void
    /// shell.
    /// </summary>
    public class BREP_WITH_VOIDS:STEP_MODEL 
    {
        #region campi
        public CLOSED_SHELL CLOSED_SHELL;
        public STEP_MODEL[] STEP_MODELs;
        public string Nome;
        #endregion
        #region costruttore
        public BREP_WITH_VOIDS(StepAssembly2 SA,object[] StepL,string S)
        { 
         
         string[] campi= GM.CampiFunzione(S);
         campi = GM.CampiFunzione(S);
         string x = campi[0];
         char[] c = new char[1];
         c[0] = '\'';
         // Field 0 is the quoted name, stored without its quote characters.
         Nome = x.Trim(c);
         // Field 1 is the outer CLOSED_SHELL, resolved through the table like other references.
         var locc = GM.NumeroRiga(campi[1]);
         var adf = new List<ADVANCED_FACE>();
         if (StepL[locc] is string)
         {
             CLOSED_SHELL = new CLOSED_SHELL(SA, StepL, (string)StepL[locc]);
             StepL[locc] = CLOSED_SHELL;
         }
         else
         {
             CLOSED_SHELL = (CLOSED_SHELL)StepL[locc];

         }
         adf.AddRange(CLOSED_SHELL.ADVANCED_FACEs);
         // The shell now belongs to this solid, so it leaves the top-level model list;
         // LeggiModello adds this solid itself after the constructor returns.
         SA.STEP_MODELL.Remove(CLOSED_SHELL);
         // Field 2 lists the voids. Each one that is still text is built through LeggiModello, so
         // it must use a keyword handled there.
         var campizzi=GM.CampiFunzione(campi[2]);
         STEP_MODELs = new STEP_MODEL[campizzi.Length];
         for(int i=0;i<campizzi.Length;i++)
         {
             locc = GM.NumeroRiga(campizzi[i]);
             if (StepL[locc] is string)
             {
                 var s = (string)StepL[locc];
                 string x2 = s;
                 char[] sep = new char[1];
                 sep[0] = '(';
                 string f = x2.Split(sep)[0].Trim();
                 STEP_MODELs[i] = (STEP_MODEL)SA.LeggiModello(f, s, locc);
                 StepL[locc] = STEP_MODELs[i];
             }
             else
             {
                 STEP_MODELs[i] = (STEP_MODEL)StepL[locc];
             }

             // Faces are appended in order: outer shell first, then each void in list order.
             adf.AddRange(STEP_MODELs[i].ADVANCED_FACEs);
             SA.STEP_MODELL.Remove(STEP_MODELs[i]);
             SA.STEP_MODELL.Remove(STEP_MODELs[i]); 

         }
         
         ADVANCED_FACEs=adf.ToArray();
        }
        #endregion
    }
    public class ORIENTED_CLOSED_SHELL:STEP_MODEL 
    { 
        #region campi
        public CLOSED_SHELL CLOSED_SHELL;
        #endregion
        #region costruttore
        /// <summary>
        /// Field 2 names the wrapped CLOSED_SHELL. The face array is the shell's own array, not a
        /// copy, and the shell leaves STEP_MODELL so that only this wrapper remains there.
        /// </summary>
        public ORIENTED_CLOSED_SHELL(StepAssembly2 SA,object[] StepL,string S)
        {
            string[] campi = GM.CampiFunzione(S);
            var locc = GM.NumeroRiga(campi[2]);
            if (StepL[locc] is string)
            {
                CLOSED_SHELL= new CLOSED_SHELL (SA, StepL, (string)StepL[locc]);
                StepL[locc] = CLOSED_SHELL;
            }
            else
            {
                CLOSED_SHELL = (CLOSED_SHELL)StepL[locc];
            }
            SA.STEP_MODELL.Remove(CLOSED_SHELL);
            ADVANCED_FACEs = CLOSED_SHELL.ADVANCED_FACEs;
        }
        #endregion
    }
    public class PRODUCT_CATEGORY_RELATIONSHIP
    {
        #region costruttore
        /// <summary>
        /// Keeps no values; building it only turns the table entry from text into an object.
        /// </summary>
        public PRODUCT_CATEGORY_RELATIONSHIP(string S)
        {
            string[] campi = GM.CampiFunzione(S);
        }
        #endregion
    }
    public class REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION
    {

        #region campi
        public ITEM_DEFINED_TRANSFORMATION ITEM_DEFINED_TRANSFORMATION;
        #endregion
        #region costruttore
        /// <summary>
        /// Field 0 is the transformation; it is built on first use and shared through the table.
        /// </summary>
        public REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION(object[] StepL, string S)
        {

            string[] campi = GM.CampiFunzione(S);
            var locc = GM.NumeroRiga(campi[0]);  //	ITEM_DEFINED_TRANSFORMATION
            if (StepL[locc] is string)
            {
                ITEM_DEFINED_TRANSFORMATION = new ITEM_DEFINED_TRANSFORMATION(StepL, (string)StepL[locc]);
                StepL[locc] = ITEM_DEFINED_TRANSFORMATION;
            }
            else
            {
                ITEM_DEFINED_TRANSFORMATION = (ITEM_DEFINED_TRANSFORMATION)StepL[locc];
            }
        }
        #endregion
    }
    public class REPRESENTATION_RELATIONSHIP
    {

        #region campi
        public SHAPE_REPRESENTATION PARENT_SHAPE_REPRESENTATION;
        public SHAPE_REPRESENTATION SHAPE_REPRESENTATION;
        #endregion
        #region costruttore
        /// <summary>
        /// Fields 2 and 3 name the child and parent representations. A representation first met
        /// here is also added to SHAPE_REPRESENTATIONL, because LeggiRiga will no longer see it as
        /// text and register it.
        /// </summary>
        public REPRESENTATION_RELATIONSHIP(StepAssembly2 SA, object[] StepL, string S)
        {

            string[] campi = GM.CampiFunzione(S);
            var locc = GM.NumeroRiga(campi[2]);  //	#    SHAPE_REPRESENTATION 
            if (StepL[locc] is string)
            {
                SHAPE_REPRESENTATION = new SHAPE_REPRESENTATION(SA, StepL, (string)StepL[locc]);
                StepL[locc] = SHAPE_REPRESENTATION;
                SA.SHAPE_REPRESENTATIONL.Add(SHAPE_REPRESENTATION);
            }
            else
            {
                SHAPE_REPRESENTATION = (SHAPE_REPRESENTATION)StepL[locc];
            }
            locc = GM.NumeroRiga(campi[3]);//#    SHAPE_REPRESENTATION 
            if (StepL[locc] is string)
            {
                PARENT_SHAPE_REPRESENTATION = new SHAPE_REPRESENTATION(SA, StepL, (string)StepL[locc]);
                StepL[locc] = PARENT_SHAPE_REPRESENTATION;
                SA.SHAPE_REPRESENTATIONL.Add(PARENT_SHAPE_REPRESENTATION);
            }
            else
            {
                PARENT_SHAPE_REPRESENTATION = (SHAPE_REPRESENTATION)StepL[locc];
            }
        }
        #endregion
    }
    public class LENGTH_MEASURE_WITH_UNIT
    {
        #region Costruttore
        public LENGTH_MEASURE_WITH_UNIT(StepAssembly2 SA, object[] StepL, string S)
        {
            string[] campi = GM.CampiFunzione(S);
            if (campi[0].StartsWith("LENGTH_MEASURE"))
            {
                string[] c = GM.CampiFunzione(campi[0]);
            }
        }
        #endregion
    }
    /// <summary>
    /// Reads a complex unit entity into unit. unit starts at 1, a CONVERSION_BASED_UNIT named INCH
    /// sets 2 and one named DEGREE sets 3, and an SI_UNIT whose first field is .MILLI. sets 1
    /// again; a later sub-entity overrides an earlier one.
    /// </summary>
    public class Macro3
    {
        #region Campo Metodi
        public int unit=1;
        public Macro3(StepAssembly2 SA, object[] StepL, string S)
        {
            // Drops the trailing ';' and the outer parentheses, then removes spaces after ')'.
            // This loops because one Replace leaves a space behind from a double gap. "(A(1)
            // B(2));" becomes "A(1)B(2)".
            S = S.Trim().Trim(';');
            S = S.Substring(1, S.Length - 2);
            while (S.Contains(") "))
            {
                S=S.Replace(") ", ")");
            }
            LeggiMacro3 (SA, StepL, S);
        }
        /// <summary>
        /// Handles one sub-entity per call and recurses on the rest, stopping when no ')' is left.
        /// A sub-entity ends at the first ')', or one character later when that character is also
        /// ')'. For "SI_UNIT(.MILLI.,.METRE.)NAMED_UNIT(*)", nx is 24 and the next call gets
        /// "NAMED_UNIT(*)".
        /// </summary>
        private void LeggiMacro3 (StepAssembly2 SA, object[] StepL, string S)
        {
            if (!S.Contains(")")) return;
            int nx = S.IndexOf(')') + 1;
            if (S.Length > nx && S[nx] == ')')
            {
                nx++;
            }
            // campi2 is the sub-entity's type name, the text before its '('.
            var campi2 = S.Substring(0, S.IndexOf('(')).Trim();
            var x = S.Substring(0, nx);
            var campi=GM.CampiFunzione(x);
            // Type
            if (campi2 == "CONVERSION_BASED_UNIT")
            {
                // The first argument is the unit name in quotes, compared without them.
                if (campi[0].Trim('\'') == "INCH")
                {
                    unit = 2;
                }
                else if (campi[0].Trim('\'') == "DEGREE")
                {
                    unit = 3;
                }
            }
            else if (campi2 == "LENGTH_UNIT")  //non fa niente
            {
            }
            else if (campi2 == "NAMED_UNIT")  //non fa niente
            {
            } 
            else if (campi2 == "SI_UNIT")
            {
                if (campi[0] == ".MILLI.")
                {
                    unit = 1;
                }
            }
            // Final
            S = S.Substring(nx);
            LeggiMacro3 (SA, StepL, S);
        }
        #endregion
    }
    /// <summary>
    /// Reads a complex representation context: its three global units and the context identifier
    /// and type.
    /// </summary>
    public class Macro2
    {
        #region campo
        public string name;
        public string type;
        public Macro3[] U=new Macro3[3];
        #endregion
        #region costruttore
        public Macro2(StepAssembly2 SA, object[] StepL, string S)
         {
             // Same normalisation as Macro3: no ';', no outer parentheses, no space after ')'.
             S = S.Trim().Trim(';');
             S = S.Substring(1, S.Length - 2);
             while (S.Contains(") "))
             {
                 S = S.Replace(") ", ")");
             }
             LeggiMacro2(SA, StepL, S);
         }
        #endregion
        #region metodo interno
        /// <summary>
        /// Same one-sub-entity-per-call recursion as LeggiMacro3, ending when no ')' remains.
        /// </summary>
        private void LeggiMacro2(StepAssembly2 SA, object[] StepL, string S)
        {
            if (!S.Contains(")")) return;
            int nx = S.IndexOf(')') + 1;
            // "GLOBAL_UNIT_ASSIGNED_CONTEXT((#1,#2,#3))" ends in "))", so both closing parentheses
            // stay in this sub-entity.
            if (S.Length > nx && S[nx] == ')')
            {
                nx++;
            }
            var campi2 = S.Substring(0, S.IndexOf('(')).Trim();
            var x = S.Substring(0, nx);
            var campi=GM.CampiFunzione(x);
            // Type
            if (campi2 == "GLOBAL_UNCERTAINTY_ASSIGNED_CONTEXT")
            {
            }
            else if (campi2 == "GLOBAL_UNIT_ASSIGNED_CONTEXT")
            {
                // Opens the inner reference list and resolves its first three entries as Macro3,
                // sharing them through the table. The list must hold at least three references,
                // and any beyond three are ignored.
                campi = GM.CampiFunzione(campi[0]);
                for (int i = 0; i < 3; i++)
                {
                    var locc = GM.NumeroRiga(campi[i]);
                    if (StepL[locc] is string)
                    {
                        U[i]= new Macro3(SA, StepL, (string)StepL[locc]);
                        StepL[locc] = U[i];
                    }
                    else
                    {
                        U[i]= (Macro3)StepL[locc];

                    }
                }
            }
            else if (campi2 == "REPRESENTATION_CONTEXT")
            {
                // First two fields of REPRESENTATION_CONTEXT, stored as written, quotes included.
                name = campi[0];
                type = campi[1];
            }

            // Final
            S = S.Substring(nx);
            LeggiMacro2(SA, StepL, S);
        }
        #endregion
    }
    public class ITEM_DEFINED_TRANSFORMATION
    {

        #region campi
        public AXIS2_PLACEMENT_3D AXIS2_PLACEMENT_3D;
        #endregion
        #region costruttore
        /// <summary>
        /// Only field 3 is resolved, as an AXIS2_PLACEMENT_3D built on first use; the other fields
        /// are not kept.
        /// </summary>
        public ITEM_DEFINED_TRANSFORMATION(object[] StepL, string S)
        {

            string[] campi = GM.CampiFunzione(S);
            var locc = GM.NumeroRiga(campi[3]); //	AXIS2_PLACEMENT_3D
            if (StepL[locc] is string)
            {
                AXIS2_PLACEMENT_3D = new AXIS2_PLACEMENT_3D(StepL, (string)StepL[locc]);
                StepL[locc] = AXIS2_PLACEMENT_3D;
            }
            else
            {
                AXIS2_PLACEMENT_3D = (AXIS2_PLACEMENT_3D)StepL[locc];
            }

        }
        #endregion
    }

}
