/*
 * Reads a STEP exchange file into a table of entity objects indexed by entity number, then copies
 * colours onto the shapes they style. LeggiStepFile first scans the lines backwards to size the
 * table and to detect degree angle units and outer face bounds. It then gathers the text of each
 * '#n=' entity, which may span several lines, into its slot. Finally it replaces every slot that
 * still holds text with the object LeggiRiga builds. Entity constructors receive the shared StepL
 * table and this reader, so a constructor can build a referenced entity early and write it back
 * into its slot, and later uses of that slot get the same object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using MileLin;
using System.Diagnostics;

namespace DrataTec {
    public class StepAssembly2 {
        /// <summary>
        /// Top-level solid and surface models. LeggiModello adds each one it builds, while
        /// BREP_WITH_VOIDS and ORIENTED_CLOSED_SHELL remove the shells they absorb so those are not
        /// listed as separate models.
        /// </summary>
        public List<STEP_MODEL> STEP_MODELL = new List<STEP_MODEL>();
        public List<CONTEXT_DEPENDENT_SHAPE_REPRESENTATION> CONTEXT_DEPENDENT_SHAPE_REPRESENTATIONL = new List<CONTEXT_DEPENDENT_SHAPE_REPRESENTATION>();
        public List<SHAPE_REPRESENTATION_RELATIONSHIP> SHAPE_REPRESENTATION_RELATIONSHIPL= new List<SHAPE_REPRESENTATION_RELATIONSHIP>();
        public List<PRODUCT_DEFINITION_SHAPE> PRODUCT_DEFINITION_SHAPEL = new List<PRODUCT_DEFINITION_SHAPE>();
        public List<PRODUCT>                  PRODUCTL = new List<PRODUCT>();
        public List<SHAPE_DEFINITION_REPRESENTATION> SHAPE_DEFINITION_REPRESENTATIONL = new List<SHAPE_DEFINITION_REPRESENTATION>();
        public List<SHAPE_REPRESENTATION> SHAPE_REPRESENTATIONL = new List<SHAPE_REPRESENTATION>();
        /// <summary>
        /// Faces are added where their text is turned into an object and written back to StepL: in
        /// LeggiRiga, STEP_MODEL.LeggiAdvancedFaces and GEOMETRIC_SET. The list therefore also
        /// holds faces reached only through a model.
        /// </summary>
        public List<ADVANCED_FACE> ADVANCED_FACEL = new List<ADVANCED_FACE>();
        public List<EDGE_CURVE> EDGE_CURVEL = new List<EDGE_CURVE>();
        public List<STEP_CURVE> STEP_CURVEL = new List<STEP_CURVE>();
        /// <summary>
        /// Collected while parsing and read at the end of LeggiStepFile, which copies each colour
        /// onto the referenced face, model or curve.
        /// </summary>
        public List<STYLED_ITEM> STYLED_ITEML = new List<STYLED_ITEM>();
        public List<GEOMETRIC_CURVE_SET> GEOMETRIC_CURVE_SETL = new List<GEOMETRIC_CURVE_SET>();

        /// <summary>
        /// Static, so one value is shared by all readers. Each call to LeggiStepFile resets it to
        /// true and clears it if any line mentions FACE_OUTER_BOUND.
        /// </summary>
        internal static bool NoOuterBound;
        /// <summary>
        /// Set by the first pass of LeggiStepFile and handed to CONICAL_SURFACE in LeggiSuperficie,
        /// so it must be known before any entity is parsed. Nothing here sets it back to false, so
        /// a reader used for a second file keeps true once it has been set.
        /// </summary>
        internal bool useDeg=false;
        /// <summary>
        /// Entity table indexed by the number after '#'. A slot holds the entity's raw text until
        /// it is parsed, then the built object, or null if no entity has that number or no branch
        /// of LeggiRiga returned an object for it.
        /// </summary>
        public object[] StepL ;
        /// <summary>
        /// Works in three passes over the lines, followed by the colour step. The order matters:
        /// the table must exist before text is stored, and every entity's text must be stored
        /// before any constructor follows a reference to it.
        /// </summary>
        public void LeggiStepFile(ProgressReport Reader, string Filename) {
            StringBuilder SB=new StringBuilder();
            Int32 nr,coord, massimodigiti=0, massimonumero=0;
            

            Stopwatch Tempo = new Stopwatch();
            string[] Campi = null;

            string[] L1 = File.ReadAllLines(Filename);

            massimonumero = 0;
            massimodigiti = 0;
            Tempo.Start();
            NoOuterBound = true;
            // Backward scan that sizes StepL and sets the two flags. For '#123=LINE(...)' the '='
            // is at 4 and the '#' at 0, so width 4 is recorded and 123+1 = 124 becomes the size. A
            // later '#45=' has width 3 and is not parsed, since only lines at least as wide as the
            // widest so far are read.
            for (int i = L1.Length - 1; i >= 0; i--) {
                if (!useDeg) {
                    // Spaces are removed and the line is upper-cased so that spaced or lower-case
                    // forms of the degree unit also match.
                    if (L1[i].Replace(" ","").ToUpper().Contains("CONVERSION_BASED_UNIT('DEGREE'")) {
                        useDeg = true;
                    }
                }
                if (NoOuterBound) {
                    if (L1[i].Contains("FACE_OUTER_BOUND"))
                        NoOuterBound = false;
                }
                coord = L1[i].IndexOf("=");
                if (coord >= 0) {
                    nr = L1[i].IndexOf("#");
                    
                    if (nr >= 0) {
                        if (coord - nr >= massimodigiti) {
                            massimodigiti = coord - nr;
                            // Equal widths still go through Math.Max, so of '#123' and '#999' the
                            // larger number wins, giving a size of 1000.
                            massimonumero = Math.Max(massimonumero, int.Parse(L1[i].Substring(nr+1, massimodigiti-1))+1);
                        }
                    }
                }
            }
            Macro.g_f_f ("useDeg=" + useDeg);
            StepL = new object[massimonumero];
            nr = 0;

            Tempo.Stop();
            Macro.g_f_f ("F1=" + Tempo.ElapsedMilliseconds);
            Tempo.Reset();
            Tempo.Start();

            string BK;

            // Second pass: joins each entity's text into SB and stores it at StepL[nr] when the
            // next entity starts or the data section ends. nr stays 0 until the first entity line,
            // so header lines are not collected.
            for (int i = 0; i < L1.Length; i++) {
                BK = L1[i];
                // The line is dropped from L1 once copied, so processed lines can be released
                // while the rest of the file is read.
                L1[i] = null;
                if (BK.Length == 0) continue;
                // The header section also ends with ENDSEC;, but nr is still 0 there. Only an
                // ENDSEC; after some entity ends the pass and stores the last entity's text.
                if((nr!=0)&&(BK =="ENDSEC;")) {
                    if (Campi == null) break;
                    StepL[nr] = SB.ToString();
                    break;
                }
                
                if ((BK.StartsWith("#")) && (BK.Contains("="))) { 
                    // Store the previous entity's text before SB is reused for this one.
                    if (Campi != null) StepL[nr] = SB.ToString();
                    Campi = BK.Split('=');
                    nr = GM.NumeroRiga(Campi[0].Trim());
                    // The first pass can underestimate, so the table grows to fit any larger
                    // entity number found here.
                    if (nr >= StepL.Length) {
                        Macro.g_f_f("DDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDD" + nr + "    " + StepL.Length);
                        Array.Resize<object>(ref StepL, nr + 1);
                    }
                    SB.Length = 0;
                    // Only the text after '#n=' is kept as the entity's text, and continuation
                    // lines are appended to it.
                    for (int j = 1; j < Campi.Length; j++)
                        SB.Append(Campi[j].Trim());
                } else if(nr!=0)
                    SB.Append(BK);
            }
            
            // Every index in the table is parsed, including entries stored after a resize. Constructors may already
            // have replaced referenced entries with objects, which is why only strings are parsed.
            for (nr = 0; nr < StepL.Length; nr++) {
                if (StepL[nr] != null && StepL[nr] is string) {
                    StepL[nr] = LeggiRiga( ((string)StepL[nr]), nr);
                }
            }

            object QF;
            // Runs after every entity is built, so REF_LINE points at an object. A styled item
            // that targets any other type leaves its colour unused.
            for (int j = 0; j < STYLED_ITEML.Count; j++) {
                QF = StepL[STYLED_ITEML[j].REF_LINE];
                if (QF is ADVANCED_FACE)
                    ((ADVANCED_FACE)QF).rgb = STYLED_ITEML[j].rgb;
                else if (QF is STEP_MODEL)
                    ((STEP_MODEL)QF).rgb = STYLED_ITEML[j].rgb;
                else if (QF is STEP_CURVE)
                    ((STEP_CURVE)QF).rgb = STYLED_ITEML[j].rgb;
            }
        }
        /// <summary>
        /// Builds the object for one entity, choosing by the name before the first '('. Models are
        /// tried first, then topology, curves and surfaces. Text starting with '(' has an empty
        /// name and is a complex entity, told apart by the group names it contains. Returns null
        /// when no branch returns an object.
        /// </summary>
        private object LeggiRiga(String S,int nr) {
            object OT;
            String TITLE = S.Split('(')[0].Trim();
            OT = LeggiModello(TITLE, S, nr);
            // LeggiModello has already written the model into StepL[nr]; returning it here stores
            // the same object again.
            if (OT != null) return OT;

            if (TITLE == "VERTEX_POINT") {
                return new VERTEX_POINT(StepL, S);
            } else if (TITLE == "AXIS2_PLACEMENT_3D") {
                return new AXIS2_PLACEMENT_3D(StepL, nr);
            } else if (TITLE == "AXIS1_PLACEMENT") {
                return new AXIS1_PLACEMENT(StepL, S);
            } else if (TITLE == "DIRECTION") {
                return new DIRECTION(S);
            } else if (TITLE == "CARTESIAN_POINT") {
                return new CARTESIAN_POINT(S);
            } else if (TITLE == "FACE_OUTER_BOUND") {
                return new FACE_OUTER_BOUND(this, StepL, S);
            } else if (TITLE == "FACE_BOUND") {
                return new FACE_BOUND(this, StepL, S);
            } else if (TITLE == "ADVANCED_FACE") {
                // Faces built here are also added to ADVANCED_FACEL.
                ADVANCED_FACE AF = new ADVANCED_FACE(this, StepL, S);
                ADVANCED_FACEL.Add(AF);
                return AF;
            } else if (TITLE == "CURVE_BOUNDED_SURFACE") {
                CURVE_BOUNDED_SURFACE CBS= new CURVE_BOUNDED_SURFACE(this,StepL,S);
                // CURVE_BOUNDED_SURFACE is an ADVANCED_FACE, so it goes into the same face list.
                ADVANCED_FACEL.Add((ADVANCED_FACE)CBS);
                return CBS;
            } else if (TITLE == "VECTOR") {
                return new VECTOR(StepL, S);
            } else if (TITLE == "EDGE_LOOP") {
                return new EDGE_LOOP(this, StepL, S);
            } else if (TITLE == "ORIENTED_EDGE") {
                return new ORIENTED_EDGE(this, StepL, S);
            } else if (TITLE == "EDGE_CURVE") {
                return new EDGE_CURVE(this, StepL, S);
            }
            // Curves go through LeggiCurva, which also records them in STEP_CURVEL; surfaces are
            // not listed anywhere.
            STEP_CURVE SC = this.LeggiCurva(TITLE, S);
            if (SC != null)
                return SC;
            SURFACE SF = this.LeggiSuperficie(TITLE, S);
            if (SF != null)
                return SF;

            // A complex entity such as "(LENGTH_UNIT() NAMED_UNIT(*) SI_UNIT(.MILLI.,.METRE.))"
            // has no name before '(', so the groups it contains decide the type.
            // REPRESENTATION_RELATIONSHIP is tested first, so text naming both it and a unit group
            // becomes Macro1.
            if (TITLE == "") {
                if (S.Contains("REPRESENTATION_RELATIONSHIP"))
                    return new Macro1(this, StepL, S);
                if (S.Contains("GEOMETRIC_REPRESENTATION_CONTEXT"))
                    return new Macro2(this, StepL, S);
                if (S.Contains("CONVERSION_BASED_UNIT") || S.Contains("LENGTH_UNIT") || S.Contains("NAMED_UNIT")){
                    return new Macro3(this, StepL, S);
                }
            } else if (TITLE == "SHAPE_REPRESENTATION_RELATIONSHIP") {
                SHAPE_REPRESENTATION_RELATIONSHIP SRR = new SHAPE_REPRESENTATION_RELATIONSHIP(this, StepL, S,nr);
                return SRR;
            } else if (TITLE == "SHAPE_DEFINITION_REPRESENTATION") {
                SHAPE_DEFINITION_REPRESENTATION SDR = new SHAPE_DEFINITION_REPRESENTATION(this, StepL, S,nr);
                return SDR;
            } else if ((TITLE == "SHAPE_REPRESENTATION")||
                       (TITLE == "ADVANCED_BREP_SHAPE_REPRESENTATION")||
                       (TITLE == "GEOMETRICALLY_BOUNDED_SURFACE_SHAPE_REPRESENTATION") ||
                       (TITLE == "MANIFOLD_SURFACE_SHAPE_REPRESENTATION")) {
                SHAPE_REPRESENTATION SR = new SHAPE_REPRESENTATION(this, StepL, nr);
                return SR;
            } else if (TITLE == "PRODUCT_DEFINITION_SHAPE") {
                PRODUCT_DEFINITION_SHAPE PDS = new PRODUCT_DEFINITION_SHAPE(this, StepL,nr);
                return PDS;
            } else if (TITLE == "PRODUCT_DEFINITION") {
                return new PRODUCT_DEFINITION(StepL, S);
            } else if (TITLE == "PRODUCT_DEFINITION_CONTEXT") {
                return new PRODUCT_DEFINITION_CONTEXT(StepL, S);
            } else if ((TITLE == "PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE")||
                       (TITLE == "PRODUCT_DEFINITION_FORMATION")) {
                return new PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE(StepL, S);
            } else if (TITLE == "PRODUCT_RELATED_PRODUCT_CATEGORY") {
                return new PRODUCT_RELATED_PRODUCT_CATEGORY(S);
            } else if (TITLE == "PRODUCT") {
                PRODUCT PR = new PRODUCT(StepL, S);
                PRODUCTL.Add(PR);
                return PR;
            } else if (TITLE == "PRODUCT_CONTEXT") {
                return new PRODUCT_CONTEXT(S);
            } else if (TITLE == "APPLICATION_PROTOCOL_DEFINITION") {
                return new APPLICATION_PROTOCOL_DEFINITION(S);
            } else if (TITLE == "APPLICATION_CONTEXT") {
                return new APPLICATION_CONTEXT(S);
            } else if (TITLE == "DRAUGHTING_PRE_DEFINED_COLOUR") {
                return new RGB(S);
            } else if (TITLE == "PRESENTATION_LAYER_ASSIGNMENT") {
                return new PRESENTATION_LAYER_ASSIGNMENT(S);
            } else if ((TITLE == ("STYLED_ITEM"))||
                       (TITLE == ("OVER_RIDING_STYLED_ITEM"))) {
                STYLED_ITEM ST = new STYLED_ITEM(StepL, S);
                STYLED_ITEML.Add(ST);
                return ST;
            } else if (TITLE == "PRESENTATION_STYLE_ASSIGNMENT") {
                return new PRESENTATION_STYLE_ASSIGNMENT(StepL, S);
            } else if (TITLE == "SURFACE_STYLE_USAGE") {
                return new SURFACE_STYLE_USAGE(StepL, S);
            } else if (TITLE == "SURFACE_SIDE_STYLE") {
                return new SURFACE_SIDE_STYLE(StepL, S);
            } else if (TITLE == "SURFACE_STYLE_FILL_AREA") {
                return new SURFACE_STYLE_FILL_AREA(StepL, S);
            } else if (TITLE == "FILL_AREA_STYLE") {
                return new FILL_AREA_STYLE(StepL, S);
            } else if (TITLE == "FILL_AREA_STYLE_COLOUR") {
                return new FILL_AREA_STYLE_COLOUR(StepL, S);
            } else if (TITLE == "COLOUR_RGB") {
                return new RGB(S);
            } else if (TITLE == "CONTEXT_DEPENDENT_SHAPE_REPRESENTATION") {
                CONTEXT_DEPENDENT_SHAPE_REPRESENTATION CDSR = new CONTEXT_DEPENDENT_SHAPE_REPRESENTATION(this, StepL, nr);
                return CDSR;
            } else if (TITLE == "NEXT_ASSEMBLY_USAGE_OCCURRENCE") {
                return new NEXT_ASSEMBLY_USAGE_OCCURRENCE(this,StepL, S, nr);
            } else if (TITLE == "ITEM_DEFINED_TRANSFORMATION") {
                return new ITEM_DEFINED_TRANSFORMATION(StepL, S);
            } else if (TITLE == "PRODUCT_CATEGORY_RELATIONSHIP") {
                return new PRODUCT_CATEGORY_RELATIONSHIP(S);
            } else if (TITLE == "VERTEX_LOOP") {
                return new VERTEX_LOOP(this, StepL, S);
            } else if (TITLE == "DIMENSIONAL_EXPONENTS") {
                return new DIMENSIONAL_EXPONENTS(S);
            } else if (TITLE == "COMPOSITE_CURVE") {
                return new COMPOSITE_CURVE(this, StepL, S);
            } else if (TITLE == "COMPOSITE_CURVE_SEGMENT") {
                return new COMPOSITE_CURVE_SEGMENT(this, StepL, S);
            } else if ((TITLE == "OUTER_BOUNDARY_CURVE")||
                       (TITLE == "BOUNDARY_CURVE")) {
                return new BOUNDARY_CURVE(this, StepL, S);
            } else if (TITLE == "LENGTH_MEASURE_WITH_UNIT") {
                return new LENGTH_MEASURE_WITH_UNIT(this, StepL, S);
            } else if (TITLE == "GEOMETRIC_CURVE_SET") {
                return new GEOMETRIC_CURVE_SET(this, StepL, S);
            } else if (TITLE == "APPLIED_DOCUMENT_REFERENCE") {
                new APPLIED_DOCUMENT_REFERENCE(this, StepL, S);
            }
            return null;
        }

        /// <summary>
        /// Takes the whole entity text and derives the name the same way LeggiRiga does.
        /// </summary>
        public STEP_CURVE LeggiCurva(string S) {
            return LeggiCurva(S.Split('(')[0].Trim(), S);
        }
        /// <summary>
        /// Funzione che inserisce in una lista le curve così da poter compensare nelle righe successive eventuali riferimenti non indicizzati 
        /// </summary>
        public STEP_CURVE LeggiCurva(string N,string S) {
            // Returns null without listing anything when N is not a curve type, so LeggiRiga can
            // go on to surfaces. A nameless text counts as a curve only if it mentions
            // BOUNDED_CURVE.
            STEP_CURVE SC;
            if (N == "LINE"){
                SC = new LINE(StepL, S);
            }else if (N == "CIRCLE"){
                SC = new CIRCLE(StepL, S);
            }else if (N == "ELLIPSE") {
                SC = new ELLIPSE(StepL, S);
            }else if ((N == "B_SPLINE_CURVE_WITH_KNOTS")||
                      (N == "B_SPLINE_CURVE")||
                      (N == "QUASI_UNIFORM_CURVE")) {
                // Plain and quasi-uniform B-spline curves are read with the same class as
                // B_SPLINE_CURVE_WITH_KNOTS.
                SC = new B_SPLINE_CURVE_WITH_KNOTS(StepL, S);
            } else if ((N == "") && (S.Contains("BOUNDED_CURVE")))  {
                SC = new BOUNDED_CURVE(this, StepL, S);
            }else if (N=="TRIMMED_CURVE") {
                SC = new TRIMMED_CURVE(this, StepL, S);
            }else if (N=="SURFACE_CURVE"){
                SC = new SURFACE_CURVE(this, StepL, S);
            }else {
                return null;
            }
            STEP_CURVEL.Add(SC);
            return SC;
        }
        /// <summary>
        /// Builds a surface by name or returns null. A nameless text is a surface only if it
        /// mentions BOUNDED_SURFACE, and LeggiRiga tries curves first, so a text that also mentions
        /// BOUNDED_CURVE becomes a curve.
        /// </summary>
        public SURFACE LeggiSuperficie(String N, string S) {
            if (N == "PLANE") {
                return new PLANE(S);
            } else if (N == "CYLINDRICAL_SURFACE") {
                return new CYLINDRICAL_SURFACE(S);
            } else if (N == "CONICAL_SURFACE") {
                // Only the cone receives useDeg, which the first pass of LeggiStepFile set.
                return new CONICAL_SURFACE(S, useDeg);
            } else if ((N == "TOROIDAL_SURFACE")||
                       (N == "DEGENERATE_TOROIDAL_SURFACE")) {
                return new TOROIDAL_SURFACE(S);
            } else if (N == "SPHERICAL_SURFACE") {
                return new SPHERICAL_SURFACE(S);
            } else if ((N == "B_SPLINE_SURFACE_WITH_KNOTS")||
                       (N=="RATIONAL_B_SPLINE_SURFACE")||
                       (N=="QUASI_UNIFORM_SURFACE")) {
                    return new B_SPLINE_SURFACE_WITH_KNOTS(S);
            } else if (N == "SURFACE_OF_LINEAR_EXTRUSION") {
                return new SURFACE_OF_LINEAR_EXTRUSION(StepL, S);
            } else if (N == "SURFACE_OF_REVOLUTION") {
                return new SURFACE_OF_REVOLUTION(S);
            } else if (N == "OFFSET_SURFACE") {
                return new OFFSET_SURFACE(this, StepL, S);
            }else if ((N=="") &&(S.Contains("BOUNDED_SURFACE"))){
                return new BOUNDED_SURFACE(S);
            } 
            return null;
        }
        /// <summary>
        /// Builds solid and shell models, writes each one into StepL[I] itself and adds it to
        /// STEP_MODELL. This lets callers such as BREP_WITH_VOIDS build a nested model early and
        /// share the slot. For other names it returns null and changes nothing.
        /// </summary>
        public object LeggiModello(String N, string S, int I) {
            if (N == "MANIFOLD_SOLID_BREP") {
                StepL[I] = new MANIFOLD_SOLID_BREP((StepAssembly2)this, StepL, S);
            } else if (N =="BREP_WITH_VOIDS") {
                StepL[I] = new BREP_WITH_VOIDS((StepAssembly2)this,StepL, S);
            } else if (N == "SHELL_BASED_SURFACE_MODEL") {
                StepL[I] = new SHELL_BASED_SURFACE_MODEL((StepAssembly2)this, StepL, S);
            } else if (N == "CLOSED_SHELL") {
                StepL[I] = new CLOSED_SHELL((StepAssembly2)this, StepL, S);
            } else if (N == "ORIENTED_CLOSED_SHELL") {
                StepL[I] = new ORIENTED_CLOSED_SHELL((StepAssembly2)this, StepL, S);
            }else if (N == "OPEN_SHELL") {
                StepL[I] = new OPEN_SHELL((StepAssembly2)this, StepL, S);
            } else if (N == "GEOMETRIC_SET") {
                StepL[I] = new GEOMETRIC_SET((StepAssembly2)this, StepL, S);
            } else {
                return null;
            }
            STEP_MODELL.Add((STEP_MODEL)StepL[I]);
            return StepL[I];
        }
    }
    /// <summary>
    /// Base for models: holds the faces, an optional colour set by a styled item, and a ModelloBly
    /// field. The constructor ignores its text; subclasses fill ADVANCED_FACEs.
    /// </summary>
    public class STEP_MODEL {
        public ADVANCED_FACE[] ADVANCED_FACEs;
        public float[] rgb = null;
        public ModelloBly ModelloBly;
        public STEP_MODEL(String S_) {
        }
        /// <summary>
        /// Resolves each listed id to a face. Text is parsed, written back to its slot and listed
        /// in SA.ADVANCED_FACEL, so the later pass over StepL skips it. A slot already holding an
        /// object is cast and reused, so two shells that share a face get the same instance.
        /// </summary>
        public void LeggiAdvancedFaces(StepAssembly2 SA, object[] StepL, List<string> campi2) {
            int[] IDL;
            IDL = GM.IntegerArray(campi2);
            ADVANCED_FACEs = new ADVANCED_FACE[IDL.Length];
            for (int i = 0; i < ADVANCED_FACEs.Length; i++) {
                if (StepL[IDL[i]] is string) {
                    ADVANCED_FACEs[i] = new ADVANCED_FACE(SA, StepL, (string)StepL[IDL[i]]);
                    StepL[IDL[i]] = ADVANCED_FACEs[i];
                    SA.ADVANCED_FACEL.Add(ADVANCED_FACEs[i]);
                } else {
                    ADVANCED_FACEs[i] = (ADVANCED_FACE)StepL[IDL[i]];
                }
            }
        }
    }

    public class GEOMETRIC_SET : STEP_MODEL {
        public GEOMETRIC_SET(StepAssembly2 SA, object[] StepL, string S) : base(S) {
            // '#' is removed from the whole text before the fields are taken, and the element ids
            // come from the second field.
            List<string> L = GM.CampiFunzione(S.Replace("#", ""));
            int id;
            
            int[] IDL = GM.IntegerArray(GM.CampiFunzione(L[1]));
            List<ADVANCED_FACE> AFL = new List<ADVANCED_FACE>();
            ADVANCED_FACE AF;
            for (int i = 0; i < IDL.Length; i++) {
                id = IDL[i];
                // Only faces and curve-bounded surfaces are kept. A text element of any other kind
                // is left unparsed here, and an already built object counts only if it is an
                // ADVANCED_FACE.
                if (StepL[id] is string) {
                    String BK = (string)StepL[id];
                    AF = null;
                    // CURVE_BOUNDED_SURFACE is tested second, so a text containing both names is
                    // read as an ADVANCED_FACE.
                    if (BK.Contains("ADVANCED_FACE"))
                        AF = new ADVANCED_FACE(SA, StepL, BK);
                    else if (BK.Contains("CURVE_BOUNDED_SURFACE"))
                        AF = new CURVE_BOUNDED_SURFACE(SA, StepL, BK);
                    if (AF != null) {
                        AFL.Add(AF);
                        StepL[id] = AF;
                        SA.ADVANCED_FACEL.Add(AF);
                    }
                } else if(StepL[id] is ADVANCED_FACE) {
                    AFL.Add((ADVANCED_FACE)StepL[id]);
                }
            }
            ADVANCED_FACEs=AFL.ToArray();
        }
    }
    public class DIMENSIONAL_EXPONENTS {
        public DIMENSIONAL_EXPONENTS(string S) {
        }
    }
    public class BREP_WITH_VOIDS: STEP_MODEL {
        public CLOSED_SHELL CLOSED_SHELL;
        public STEP_MODEL[] STEP_MODELs;
        public String Nome;
        
        /// <summary>
        /// Combines the outer shell's faces and those of every void into one face array. It also
        /// removes the shell and the voids from SA.STEP_MODELL, so only this model is listed as top
        /// level.
        /// </summary>
        public BREP_WITH_VOIDS(StepAssembly2 SA, object[] StepL, string S) : base(S) {
            // #26=BREP_WITH_VOIDS('Nome',#27,(#21276));
            List<string> L = GM.CampiFunzione(S);
            List<string> IDL;
            // The first field is the name, with its quotes trimmed.
            Nome = L[0].Trim(new char[]{'\''});
            int id = GM.NumeroRiga(L[1]);
            List<ADVANCED_FACE> AFL = new List<ADVANCED_FACE>();
            if (StepL[id] is string) {
                // The outer shell is built directly and written back, so any other reference to
                // that slot sees this object. If it was already built as a model, it is in
                // STEP_MODELL and the Remove below takes it out; Remove does nothing when the
                // shell is absent.
                CLOSED_SHELL = new CLOSED_SHELL(SA, StepL, (string)StepL[id]);
                StepL[id] = CLOSED_SHELL;
            } else {
                CLOSED_SHELL = (CLOSED_SHELL)StepL[id];
            }
            AFL.AddRange(CLOSED_SHELL.ADVANCED_FACEs);
            SA.STEP_MODELL.Remove(CLOSED_SHELL);
            
            IDL = GM.CampiFunzione(L[2]);

            STEP_MODELs = new STEP_MODEL[IDL.Count];
            for (int i = 0; i < IDL.Count; i++) {
                id = GM.NumeroRiga(IDL[i]);
                if (StepL[id] is string) {
                    string S2 = (string)StepL[id];
                    string S3 = S2.Split('(')[0].Trim();
                    // Voids go through LeggiModello, which stores them in StepL and lists them in
                    // STEP_MODELL before they are removed again below.
                    STEP_MODELs[i] = (STEP_MODEL)SA.LeggiModello(S3, S2, id);
                    StepL[id] = STEP_MODELs[i];
                } else {
                    STEP_MODELs[i] = (STEP_MODEL)StepL[id];
                }
                AFL.AddRange(STEP_MODELs[i].ADVANCED_FACEs);
                SA.STEP_MODELL.Remove(STEP_MODELs[i]);
                SA.STEP_MODELL.Remove(STEP_MODELs[i]);
            }

            ADVANCED_FACEs = AFL.ToArray();
        }


    }
    public class ORIENTED_CLOSED_SHELL : STEP_MODEL {
        public CLOSED_SHELL CLOSED_SHELL;
        /// <summary>
        /// Takes the shell from the third field and shares its face array rather than copying it.
        /// The shell is removed from STEP_MODELL so only the oriented shell counts as a model.
        /// </summary>
        public ORIENTED_CLOSED_SHELL(StepAssembly2 SA, object[] StepL, string S) : base(S) {
            List<string> L = GM.CampiFunzione(S);
            int id = GM.NumeroRiga(L[2]);
            if (StepL[id] is string) {
                CLOSED_SHELL = new CLOSED_SHELL(SA, StepL, (string)StepL[id]);
                StepL[id] = CLOSED_SHELL;
            } else {
                CLOSED_SHELL = (CLOSED_SHELL)StepL[id];
            }
            SA.STEP_MODELL.Remove(CLOSED_SHELL);
            ADVANCED_FACEs = CLOSED_SHELL.ADVANCED_FACEs;
        }
    }

    public class PRODUCT_CATEGORY_RELATIONSHIP {
        public PRODUCT_CATEGORY_RELATIONSHIP(string S) {
            GM.CampiFunzione(S);
        }
    }

    public class REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION {
        public ITEM_DEFINED_TRANSFORMATION ITEM_DEFINED_TRANSFORMATION;
        /// <summary>
        /// The first field names the transformation. It is built on first use and written back;
        /// otherwise the object already in the slot is cast.
        /// </summary>
        public REPRESENTATION_RELATIONSHIP_WITH_TRANSFORMATION(object[] StepL, string S) {
            List<string> L = GM.CampiFunzione(S);
            int id = GM.NumeroRiga(L[0]);
            if (StepL[id] is string) {
                ITEM_DEFINED_TRANSFORMATION = new ITEM_DEFINED_TRANSFORMATION(StepL, (string)StepL[id]);
                StepL[id] = ITEM_DEFINED_TRANSFORMATION;
            } else {
                ITEM_DEFINED_TRANSFORMATION = (ITEM_DEFINED_TRANSFORMATION)StepL[id];
            }
        }
    }



    public class REPRESENTATION_RELATIONSHIP {
        public SHAPE_REPRESENTATION SHAPE_REPRESENTATION1, SHAPE_REPRESENTATION2;
        /// <summary>
        /// Reads the two representation references from the third and fourth fields, and an id of 0
        /// leaves that side null. A slot still holding text yields a new SHAPE_REPRESENTATION built
        /// from the slot number.
        /// </summary>
        public REPRESENTATION_RELATIONSHIP(StepAssembly2 SA, object[] StepL, string S) {
            List<string> L = GM.CampiFunzione(S);
            int id = GM.NumeroRiga(L[2]);
            if (id == 0) {
                SHAPE_REPRESENTATION1 = null;
            } else {
                if(StepL[id] is string) {
                    SHAPE_REPRESENTATION1 = new SHAPE_REPRESENTATION(SA,StepL,id);
                } else {
                    SHAPE_REPRESENTATION1 = (SHAPE_REPRESENTATION)StepL[id];
                }
            }
            id = GM.NumeroRiga(L[3]);
            if (id == 0) {
                SHAPE_REPRESENTATION2 = null;
            } else {
                if(StepL[id] is string) {
                    SHAPE_REPRESENTATION2 = new SHAPE_REPRESENTATION(SA,StepL,id);
                } else {
                    SHAPE_REPRESENTATION2 = (SHAPE_REPRESENTATION)StepL[id];
                }
            }
        }
    }
    public class LENGTH_MEASURE_WITH_UNIT {
        public LENGTH_MEASURE_WITH_UNIT(StepAssembly2 SA, object[] StepL, string S) {
            List<String> L = GM.CampiFunzione(S);
            if (L[0].StartsWith("LENGTH_MEASURE")) {
                GM.CampiFunzione(L[0]);
            }
        }
    }


    /// <summary>
    /// Reads a unit group written as one complex entity and reduces it to a code in unit: 1 by
    /// default, 2 for a conversion unit whose name starts with INCH, 5000 for METRE and 3 for
    /// DEGREE.
    /// </summary>
    public class Macro3 {
        public int unit=1;
        public Macro3(StepAssembly2 SA, object[] StepL, string S) {
            // Strips the trailing ';' and the outer parentheses, then closes the gaps between
            // groups. For example, "( LENGTH_UNIT() SI_UNIT(.MILLI.,.METRE.) );" becomes "
            // LENGTH_UNIT()SI_UNIT(.MILLI.,.METRE.)".
            S = S.Trim().Trim(';');
            S = S.Substring(1, S.Length - 2);
            while (S.Contains(") "))
                S = S.Replace(") ", ")");
            LeggiMacro3(SA,StepL, S);
        }
        /// <summary>
        /// Handles one group per call and recurses on the rest until no ')' remains. With the text
        /// above, the first call takes " LENGTH_UNIT()", whose title is LENGTH_UNIT after trimming,
        /// and the second takes "SI_UNIT(.MILLI.,.METRE.)". Later groups can overwrite the code set
        /// by earlier ones.
        /// </summary>
        private void LeggiMacro3(StepAssembly2 SA, object[] StepL, string S) {
            if (!S.Contains(")")) return;
            int I;
            string TITLE, K1;
            I = S.IndexOf(')') + 1;
            
            // A group ending in '))' keeps its second ')' too; deeper nesting is not followed.
            if((S.Length >I)&&(S[I] == ')')) I++;

            TITLE = S.Substring(0, S.IndexOf('('));
            K1 = S.Substring(0, I);
            TITLE = TITLE.Trim();

            List<string> L = GM.CampiFunzione(K1);
            if (TITLE == "CONVERSION_BASED_UNIT") {
                // INCH is matched case-insensitively by prefix, while METRE and DEGREE must match
                // the whole field exactly.
                if (L[0].Trim('\'').ToUpper().StartsWith("INCH"))
                    unit = 2;
                if (L[0].Trim('\'') == "METRE")
                    unit = 5000;
                else if (L[0] == "DEGREE")
                    unit = 3;
            } else if (TITLE == "LENGTH_UNIT") {
            } else if (TITLE == "NAMED_UNIT") {
            } else if (TITLE == "SI_UNIT") {
                if (L[0] == ".MILLI.")
                    unit = 1;
            }
            
            S = S.Substring(I);
            LeggiMacro3(SA,StepL, S);
        }
    }
}
