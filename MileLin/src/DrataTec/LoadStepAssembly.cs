/*
 * Builds object graphs for STEP assembly entities from a shared array StepL, in which each entry
 * starts as the raw entity text and is replaced by the object parsed from it. Each constructor
 * splits its own entry into fields and turns reference fields into StepL indexes with
 * GM.NumeroRiga. For every referenced entry it either parses it now, when it is still a string, or
 * reuses the object already stored there, so an entity referenced many times is built once and
 * shared. Several kinds of object also register themselves in lists on SA. Entries not yet parsed
 * must still hold their text, since each constructor casts them to string.
 */
namespace DrataTec
{
    using MileLin;
    using OpenTK.Graphics;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// Shape representation whose items are sorted into three typed groups: placements, mapped
    /// items, and models built by SA.LeggiModello.
    /// </summary>
    public class SHAPE_REPRESENTATION
    {
        public int nr;
        public SHAPE_REPRESENTATION ParentSR;
        public SHAPE_REPRESENTATION ChildSR;
        public STEP_MODEL[] STEP_MODELs;
        public AXIS2_PLACEMENT_3D[] AXIS2_PLACEMENT_3Ds;
        public string field0;
        public Macro2 M2;
        public List<MAPPED_ITEM> MAPPED_ITEMs;
        public ParteBly PBly;

        /// <summary>
        /// Stores itself in StepL[nr] before resolving any reference, so an entry that refers back
        /// to this one while it is being built finds this object instead of parsing the text again.
        /// Field 0 is the name, field 1 the list of item references, and field 2 the reference
        /// resolved into M2.
        /// </summary>
        public SHAPE_REPRESENTATION(StepAssembly2 SA, object[] StepL, int nr_)
        {
            nr = nr_;
            // Every '#' is replaced by a space before splitting, so the reference fields passed on
            // to NumeroRiga and IntegerArray carry a space where the marker was.
            List<string> Dati = GM.CampiFunzione(((string) StepL[nr]).Replace('#', ' '));
            StepL[nr] = this;
            int[] numArray = GM.IntegerArray(GM.CampiFunzione(Dati[1]));
            field0 = Dati[0].Trim(new char[] { '\'' });
            int index = GM.NumeroRiga(Dati[2]);
            if (StepL[index] is string)
            {
                M2 = new Macro2(SA, StepL, (string) StepL[index]);
                StepL[index] = M2;
            }
            else
            {
                M2 = (Macro2) StepL[index];
            }
            List<STEP_MODEL> list = new List<STEP_MODEL>();
            List<AXIS2_PLACEMENT_3D> list2 = new List<AXIS2_PLACEMENT_3D>();
            MAPPED_ITEMs = new List<MAPPED_ITEM>();
            for (int i = 0; i < numArray.Length; i++)
            {
                index = numArray[i];
                if (StepL[index] is string)
                {
                    string strArray = ((string) StepL[index]).Trim();
                    // S is the entity keyword before the first '(', passed to LeggiModello for
                    // items that are neither placements nor mapped items.
                    string S = strArray.Split(new char[] { '(' })[0].Trim();
                    if (strArray.StartsWith("AXIS2"))
                    {
                        StepL[index] = new AXIS2_PLACEMENT_3D(StepL, index);
                    }
                    else if (strArray.StartsWith("MAPPED_ITEM"))
                    {
                        StepL[index] = new MAPPED_ITEM(SA, StepL, index);
                    }
                    else
                    {
                        SA.LeggiModello(S, strArray, index);
                    }
                }
                // The type test runs on the entry as it is now, so items parsed earlier through
                // another reference are collected too. An entry that is still a string or of
                // another type is left out of all three groups.
                if (StepL[index] is STEP_MODEL)
                {
                    list.Add((STEP_MODEL) StepL[index]);
                }
                else if (StepL[index] is AXIS2_PLACEMENT_3D)
                {
                    list2.Add((AXIS2_PLACEMENT_3D) StepL[index]);
                }
                else if (StepL[index] is MAPPED_ITEM)
                {
                    MAPPED_ITEMs.Add((MAPPED_ITEM) StepL[index]);
                }
            }
            STEP_MODELs = list.ToArray();
            AXIS2_PLACEMENT_3Ds = list2.ToArray();
            list = null;
            list2 = null;
            SA.SHAPE_REPRESENTATIONL.Add(this);
        }
    }

    /// <summary>
    /// Field 1 refers to a representation map and field 2 to a placement, and each is parsed into
    /// StepL when it is still text. The constructor does not write itself into StepL, so the caller
    /// stores the result, as SHAPE_REPRESENTATION does.
    /// </summary>
    public class MAPPED_ITEM
    {
        public REPRESENTATION_MAP REPRESENTATION_MAP_;
        public AXIS2_PLACEMENT_3D AXIS2_PLACEMENT_3D_;

        public MAPPED_ITEM(StepAssembly2 SA, object[] StepL, int nr_)
        {
            int index;
            int nr = nr_;
            List<string> Dati = GM.CampiFunzione((string) StepL[nr]);
            index = GM.NumeroRiga(Dati[1]);
            if (StepL[index] is string)
            {
                StepL[index] = new REPRESENTATION_MAP(SA, StepL, index);
            }
            this.REPRESENTATION_MAP_ = (REPRESENTATION_MAP) StepL[index];
            index = GM.NumeroRiga(Dati[2]);
            if (StepL[index] is string)
            {
                StepL[index] = new AXIS2_PLACEMENT_3D(StepL, index);
            }
            this.AXIS2_PLACEMENT_3D_ = (AXIS2_PLACEMENT_3D) StepL[index];
        }
    }

    /// <summary>
    /// Field 0 is the origin placement and field 1 the mapped shape representation. A shape
    /// representation parsed here stores itself in StepL from its own constructor, so only the
    /// placement is written back here.
    /// </summary>
    public class REPRESENTATION_MAP
    {
        public AXIS2_PLACEMENT_3D AXIS2_PLACEMENT_3D_;
        public SHAPE_REPRESENTATION SHAPE_REPRESENTATION_;

        public REPRESENTATION_MAP(StepAssembly2 SA, object[] StepL, int nr_)
        {
            int index;
            int nr = nr_;
            List<string> Dati = GM.CampiFunzione((string) StepL[nr]);
            index = GM.NumeroRiga(Dati[0]);
            if (StepL[index] is string)
            {
                StepL[index] = new AXIS2_PLACEMENT_3D(StepL, index);
            }
            this.AXIS2_PLACEMENT_3D_ = (AXIS2_PLACEMENT_3D) StepL[index];
            index = GM.NumeroRiga(Dati[1]);
            if (StepL[index] is string)
            {
                this.SHAPE_REPRESENTATION_ = new SHAPE_REPRESENTATION(SA, StepL, index);
            }
            else
            {
                this.SHAPE_REPRESENTATION_ = (SHAPE_REPRESENTATION) StepL[index];
            }
            Macro.g_f_f(StepL[index].GetType().ToString());
        }
    }

    /// <summary>
    /// Links a product definition shape (field 0) to a shape representation (field 1) and registers
    /// the pair in SA.SHAPE_DEFINITION_REPRESENTATIONL. It takes the entity text S separately and
    /// writes itself into StepL[nr] before resolving either reference.
    /// </summary>
    public class SHAPE_DEFINITION_REPRESENTATION
    {
        public PRODUCT_DEFINITION_SHAPE PRODUCT_DEFINITION_SHAPE;
        public SHAPE_REPRESENTATION SHAPE_REPRESENTATION;

        public SHAPE_DEFINITION_REPRESENTATION(StepAssembly2 SA, object[] StepL, string S, int nr)
        {
            List<string> Dati = GM.CampiFunzione(S);
            StepL[nr] = this;
            int index = GM.NumeroRiga(Dati[0]);
            if (StepL[index] is string)
            {
                this.PRODUCT_DEFINITION_SHAPE = new PRODUCT_DEFINITION_SHAPE(SA, StepL, index);
                StepL[index] = this.PRODUCT_DEFINITION_SHAPE;
            }
            else
            {
                this.PRODUCT_DEFINITION_SHAPE = (PRODUCT_DEFINITION_SHAPE) StepL[index];
            }
            index = GM.NumeroRiga(Dati[1]);
            if (StepL[index] is string)
            {
                this.SHAPE_REPRESENTATION = new SHAPE_REPRESENTATION(SA, StepL, index);
            }
            else
            {
                this.SHAPE_REPRESENTATION = (SHAPE_REPRESENTATION) StepL[index];
            }
            SA.SHAPE_DEFINITION_REPRESENTATIONL.Add(this);
        }
    }

    /// <summary>
    /// Field 2 of the entity refers either to a product definition or to a next assembly usage
    /// occurrence, and only the matching field is set.
    /// </summary>
    public class PRODUCT_DEFINITION_SHAPE
    {
        public int nr;
        private PRODUCT_DEFINITION PRODUCT_DEFINITION_;
        public NEXT_ASSEMBLY_USAGE_OCCURRENCE NEXT_ASSEMBLY_USAGE_OCCURRENCE;

        /// <summary>
        /// When only the usage occurrence was set, the first read copies that occurrence's product
        /// definition into the private field, and later reads return it. The result is null while
        /// both are null.
        /// </summary>
        public PRODUCT_DEFINITION PRODUCT_DEFINITION
        {
            get
            {
                if (this.PRODUCT_DEFINITION_ != null)
                {
                    return this.PRODUCT_DEFINITION_;
                }
                if (this.NEXT_ASSEMBLY_USAGE_OCCURRENCE != null)
                {
                    this.PRODUCT_DEFINITION_ = this.NEXT_ASSEMBLY_USAGE_OCCURRENCE.PRODUCT_DEFINITION;
                }
                return this.PRODUCT_DEFINITION_;
            }
            set
            {
                this.PRODUCT_DEFINITION_ = value;
            }
        }

        /// <summary>
        /// Adds itself to SA.PRODUCT_DEFINITION_SHAPEL before parsing but does not store itself in
        /// StepL; the caller does that. Text that starts with neither expected keyword shows a
        /// message box and leaves both references null.
        /// </summary>
        public PRODUCT_DEFINITION_SHAPE(StepAssembly2 SA, object[] StepL, int nr_)
        {
            this.nr = nr_;
            SA.PRODUCT_DEFINITION_SHAPEL.Add(this);
            List<string> Dati = GM.CampiFunzione((string) StepL[this.nr]);
            int num = GM.NumeroRiga(Dati[2]);
            if (StepL[num] is string)
            {
                string str = (string) StepL[num];
                if (str.StartsWith("PRODUCT_DEFINITION"))
                {
                    this.PRODUCT_DEFINITION = new PRODUCT_DEFINITION(StepL, str);
                    StepL[num] = this.PRODUCT_DEFINITION;
                }
                else if (str.StartsWith("NEXT_ASSEMBLY_USAGE_OCCURRENCE"))
                {
                    this.NEXT_ASSEMBLY_USAGE_OCCURRENCE = new NEXT_ASSEMBLY_USAGE_OCCURRENCE(SA, StepL, str, num);
                    StepL[num] = this.NEXT_ASSEMBLY_USAGE_OCCURRENCE;
                }
                else
                {
                    MessageBox.Show("Add " + str);
                }
            }
            else if (StepL[num] is PRODUCT_DEFINITION)
            {
                this.PRODUCT_DEFINITION = (PRODUCT_DEFINITION) StepL[num];
            }
            else if (StepL[num] is NEXT_ASSEMBLY_USAGE_OCCURRENCE)
            {
                this.NEXT_ASSEMBLY_USAGE_OCCURRENCE = (NEXT_ASSEMBLY_USAGE_OCCURRENCE) StepL[num];
            }
        }
    }

    /// <summary>
    /// Fields 0 and 1 are kept as two name strings, field 2 refers to the formation and field 3 to
    /// the context. '#' markers are replaced with spaces before splitting, as in
    /// SHAPE_REPRESENTATION.
    /// </summary>
    public class PRODUCT_DEFINITION
    {
        public DOCUMENT_FILE DOCUMENT_FILE_;
        public PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE;
        public PRODUCT_DEFINITION_CONTEXT PRODUCT_DEFINITION_CONTEXT;
        private string Nome1;
        private string Nome2;

        public PRODUCT_DEFINITION(object[] StepL, string S)
        {
            List<string> Dati = GM.CampiFunzione(S.Replace('#', ' '));
            this.Nome1 = Dati[0];
            this.Nome2 = Dati[1];
            int num = GM.NumeroRiga(Dati[2]);
            if (StepL[num] is string)
            {
                this.PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE = new PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE(StepL, (string) StepL[num]);
                StepL[num] = this.PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE;
            }
            else
            {
                this.PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE = (PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE) StepL[num];
            }
            num = GM.NumeroRiga(Dati[3]);
            if (StepL[num] is string)
            {
                this.PRODUCT_DEFINITION_CONTEXT = new PRODUCT_DEFINITION_CONTEXT(StepL, (string) StepL[num]);
                StepL[num] = this.PRODUCT_DEFINITION_CONTEXT;
            }
            else
            {
                this.PRODUCT_DEFINITION_CONTEXT = (PRODUCT_DEFINITION_CONTEXT) StepL[num];
            }
        }
    }

    public class PRODUCT_DEFINITION_CONTEXT
    {
        public PRODUCT_DEFINITION_CONTEXT(object[] StepL, string S)
        {
            List<string> Dati = GM.CampiFunzione(S);
        }
    }

    /// <summary>
    /// Only field 2, the product reference, is resolved; the PRODUCT_DEFINITION_CONTEXT field is
    /// not assigned here.
    /// </summary>
    public class PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE
    {
        public PRODUCT PRODUCT;
        public PRODUCT_DEFINITION_CONTEXT PRODUCT_DEFINITION_CONTEXT;

        public PRODUCT_DEFINITION_FORMATION_WITH_SPECIFIED_SOURCE(object[] StepL, string S)
        {
            List<string> Dati = GM.CampiFunzione(S);
            int num = GM.NumeroRiga(Dati[2]);
            if (StepL[num] is string)
            {
                this.PRODUCT = new PRODUCT(StepL, (string) StepL[num]);
                StepL[num] = this.PRODUCT;
            }
            else
            {
                this.PRODUCT = (PRODUCT) StepL[num];
            }
        }
    }

    /// <summary>
    /// Registers itself in SA.GEOMETRIC_CURVE_SETL first, then resolves the curve references in
    /// field 1 after stripping '#'. STEP_CURVEA keeps the order of the references. Each curve still
    /// in text form is built by SA.LeggiCurva and stored back, so other sets share the same object.
    /// </summary>
    public class GEOMETRIC_CURVE_SET
    {
        public int nr;
        public STEP_CURVE[] STEP_CURVEA;

        public GEOMETRIC_CURVE_SET(StepAssembly2 SA, object[] StepL, string S)
        {
            SA.GEOMETRIC_CURVE_SETL.Add(this);
            List<string> Dati = GM.CampiFunzione(S);
            int index = 0;
            int[] numArray = GM.IntegerArray(GM.CampiFunzione(Dati[1].Replace("#", "")));
            index = 0;
            this.STEP_CURVEA = new STEP_CURVE[numArray.Length];
            while (index < numArray.Length)
            {
                int num2 = numArray[index];
                if (StepL[num2] is string)
                {
                    this.STEP_CURVEA[index] = SA.LeggiCurva((string) StepL[num2]);
                    StepL[num2] = this.STEP_CURVEA[index];
                }
                else
                {
                    this.STEP_CURVEA[index] = (STEP_CURVE) StepL[num2];
                }
                index++;
            }
        }
    }
}
