/*
 * Resolves the colour of a styled item by following a chain of style entries held in a shared
 * object array, StepL, that the caller passes to every constructor except RGB and
 * PRESENTATION_LAYER_ASSIGNMENT. Most constructors read a reference from their own text and use it
 * as an index into StepL. If the slot still holds a string, they build the object from it and
 * store that object back in the slot; otherwise they reuse the object already there. Slots
 * therefore mix unparsed text and resolved objects, and several items that point at one slot share
 * one object. The surface path runs STYLED_ITEM, PRESENTATION_STYLE_ASSIGNMENT,
 * SURFACE_STYLE_USAGE, SURFACE_SIDE_STYLE, SURFACE_STYLE_FILL_AREA, FILL_AREA_STYLE,
 * FILL_AREA_STYLE_COLOUR and RGB, while the curve path goes from the assignment through
 * CURVE_STYLE to RGB.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MileLin;

namespace DrataTec
{
    /// <summary>
    /// A colour as three floats, either given explicitly or taken from a pre-defined colour name.
    /// </summary>
    public class RGB
    {
        /// <summary>
        /// Holds red, green and blue in that order. Named colours give only 0 or 1 per component,
        /// and explicit values are stored without any range check.
        /// </summary>
        public float[] rgb;
        public RGB(string S)
        {
            // A new object never has rgb set, so this early return cannot be taken.
            if(rgb!=null)
                return;
            
            List<string> Campi = GM.CampiFunzione(S);

            // The test is a substring search on the whole text, so any text containing COLOUR_RGB
            // is read as explicit components, and Campi[0] is not used on that path.
            if (S.Contains("COLOUR_RGB"))
            {
                // If conversion fails, white is used. Components are parsed with the invariant
                // culture, so a decimal point is expected.
                try
                {
                    // Reading Campi[1] to Campi[3] inside the try also catches a list with fewer
                    // than four items, so a short list gives white as well, for example when only
                    // two components are present.
                    rgb = new float[] { Convert.ToSingle(Campi[1], CultureInfo.InvariantCulture), Convert.ToSingle(Campi[2], CultureInfo.InvariantCulture), Convert.ToSingle(Campi[3], CultureInfo.InvariantCulture) };
                }
                catch (Exception)
                {
                    
                    rgb = new float[] { 1, 1, 1 };
                }
            
            }
            else
            {
                // Pre-defined names are compared without quotes and in lower case. Any unknown
                // name is reported and falls back to white.
                Campi[0] = Campi[0].Trim('\'').ToLower();
                // For example, 'RED' in quotes becomes red after the trim and lower-casing, and so
                // gives { 1, 0, 0 }.
                switch (Campi[0])
                {
                    case "red":
                        rgb = new float[] { 1, 0, 0 };
                        break;
                    case "cyan":
                        rgb = new float[] { 0, 1, 1 };
                        break;
                    case "white":
                        rgb = new float[] { 1, 1, 1 };
                        break;
                    case "black":
                        rgb = new float[] { 0, 0, 0 };
                        break;
                    case "yellow":
                        rgb = new float[] { 1, 1, 0 };
                        break;
                    case "green":
                        rgb = new float[] { 0, 1, 0 };
                        break;
                    case "blue":
                        rgb = new float[] { 0, 0, 1 };
                        break;
                    case "magenta":
                        rgb = new float[] { 1, 0, 1};
                        break;
                    default:
                        MileLin.Macro.g_f_f("****************************************************************\r\n" + Campi[0]);
                        rgb = new float[] { 1, 1, 1 };
                        break;
                }
            }
        }
    }

    public class FILL_AREA_STYLE_COLOUR
    {
        /// <summary>
        /// This is the same RGB object stored in StepL, so every FILL_AREA_STYLE_COLOUR that points
        /// to one colour slot shares a single rgb array.
        /// </summary>
        private RGB RGB;
        /// <summary>
        /// Returns null when no colour has been read.
        /// </summary>
        public float[] rgb{get
        {
            if(RGB!=null)
                return RGB.rgb;

            return null;
        }}
        public FILL_AREA_STYLE_COLOUR(object[] StepL, string S)
        {
            List<string> Campi = GM.CampiFunzione(S);

            // The slot number comes from the second item, Campi[1], and is used directly as an
            // index into StepL.
            int nr = GM.NumeroRiga(Campi[1]);

            if (StepL[nr] is string)
            {
                // The colour is cached in StepL so that shared references get the same RGB object.
                StepL[nr] = RGB = new RGB((string)StepL[nr]);
            }
            else
            {
                // A slot that is no longer a string must already hold an RGB; any other object
                // makes this cast throw InvalidCastException.
                RGB = (RGB)StepL[nr];
            }
        }
    }
    public class FILL_AREA_STYLE
    {
        public FILL_AREA_STYLE_COLOUR FILL_AREA_STYLE_COLOUR;
        public FILL_AREA_STYLE(object[] StepL, string S)
        {
            List<string> Campi;
            List<string> Campi2 = GM.CampiFunzione(S);
            // Only the first style in the nested list is used.
            Campi = GM.CampiFunzione(Campi2[1]);
            // Campi2[1] is split again, and only its first item, Campi[0], gives the slot of the
            // colour entry.
            int nr = GM.NumeroRiga(Campi[0]);

            if (StepL[nr] is string)
            {
                // The nested constructor may itself replace a different slot with an RGB. This
                // slot is overwritten only after construction succeeds, so if the constructor
                // throws, the text stays in place.
                FILL_AREA_STYLE_COLOUR = new FILL_AREA_STYLE_COLOUR(StepL, (string)StepL[nr]);
                StepL[nr] = FILL_AREA_STYLE_COLOUR;
            }
            else 
            {
                FILL_AREA_STYLE_COLOUR = (FILL_AREA_STYLE_COLOUR)StepL[nr];
            }
        }
    }
    public class SURFACE_STYLE_FILL_AREA
    {
        public FILL_AREA_STYLE FILL_AREA_STYLE;
        public SURFACE_STYLE_FILL_AREA(object[] StepL, string S)
        {
            List<string> Campi = GM.CampiFunzione(S);

            // The slot is taken from the first item, Campi[0].
            int nr = GM.NumeroRiga(Campi[0]);

            if (StepL[nr] is string)
            {
                FILL_AREA_STYLE = new FILL_AREA_STYLE(StepL, (string)StepL[nr]);
                StepL[nr] = FILL_AREA_STYLE;
            }
            else 
            {
                FILL_AREA_STYLE = (FILL_AREA_STYLE)StepL[nr];
            }
        }
    }
    public class SURFACE_STYLE_PARAMETER_LINE
    {
        public CURVE_STYLE CURVE_STYLE;
        public SURFACE_STYLE_PARAMETER_LINE(object[] StepL, string S)
        {
            List<string> Campi = GM.CampiFunzione(S);

            int nr = GM.NumeroRiga(Campi[0]);

            if (StepL[nr] is string)
            {
                // CURVE_STYLE objects are cached in the same StepL slots used by
                // PRESENTATION_STYLE_ASSIGNMENT, so a curve style built on either path is reused
                // by the other.
                CURVE_STYLE = new CURVE_STYLE(StepL, (string)StepL[nr]);
                StepL[nr] = CURVE_STYLE;
            }
            else
            {
                CURVE_STYLE = (CURVE_STYLE)StepL[nr];
            }
        }
    }
    class PRESENTATION_LAYER_ASSIGNMENT
    {

        /// <summary>
        /// The split result is not stored, so the instance carries no data.
        /// </summary>
        public PRESENTATION_LAYER_ASSIGNMENT(string S)
        {
            List<string> Campi = GM.CampiFunzione(S);
        }
    }
    public class SURFACE_SIDE_STYLE
    {
        public SURFACE_STYLE_FILL_AREA SURFACE_STYLE_FILL_AREA;
        /// <summary>
        /// Each instance sets at most one of these two fields, depending on the text or the type of
        /// the first referenced slot.
        /// </summary>
        public SURFACE_STYLE_PARAMETER_LINE SURFACE_STYLE_PARAMETER_LINE_;
        public SURFACE_SIDE_STYLE(object[] StepL, string S)
        {
            List<string> Campi = GM.CampiFunzione(S);
            // A side style with no style list leaves both fields null.
            if (Campi.Count > 1)
            {
                List<string> Campi2 = GM.CampiFunzione(Campi[1]);
                int nr = GM.NumeroRiga(Campi2[0]);
                if (StepL[nr] is string)
                {
                    // Any text containing this substring is built as a parameter line; all other
                    // text is built as a fill area.
                    if (((string)StepL[nr]).Contains("SURFACE_STYLE_PARAMETER_LINE"))
                    {
                        SURFACE_STYLE_PARAMETER_LINE_ = new SURFACE_STYLE_PARAMETER_LINE(StepL, (string)StepL[nr]);
                        StepL[nr] = SURFACE_STYLE_PARAMETER_LINE_;
                    }
                    else
                    {
                        SURFACE_STYLE_FILL_AREA = new SURFACE_STYLE_FILL_AREA(StepL, (string)StepL[nr]);
                        StepL[nr] = SURFACE_STYLE_FILL_AREA;
                    }
                }
                else
                {
                    // A cached entry is assigned according to its type.
                    if (StepL[nr] is SURFACE_STYLE_PARAMETER_LINE)
                        SURFACE_STYLE_PARAMETER_LINE_ = (SURFACE_STYLE_PARAMETER_LINE)StepL[nr];
                    else
                        SURFACE_STYLE_FILL_AREA = (SURFACE_STYLE_FILL_AREA)StepL[nr];
                }
            }
            
        }
    }
    public class SURFACE_STYLE_USAGE
    {
        public SURFACE_SIDE_STYLE SURFACE_SIDE_STYLE;
        public SURFACE_STYLE_USAGE(object[] StepL, string S)
        {
            List<string> Campi = GM.CampiFunzione(S);

            // The side style is referenced by the second item, Campi[1].
            int nr = GM.NumeroRiga(Campi[1]);
            if (StepL[nr] is string)
            {
                SURFACE_SIDE_STYLE = new SURFACE_SIDE_STYLE(StepL, (string)StepL[nr]);
                StepL[nr] = SURFACE_SIDE_STYLE;
            }
            else
            {
                SURFACE_SIDE_STYLE = (SURFACE_SIDE_STYLE)StepL[nr];
            }
        }
    }

    public class CURVE_STYLE
    {
        public RGB RGB_;
        public CURVE_STYLE(object[] StepL, string S)
        {
            List<string> Campi = GM.CampiFunzione(S);

            // The fourth field references the curve colour.
            int nr = GM.NumeroRiga(Campi[3]);

            if (StepL[nr] is string)
            {
                // Curve colours go into the same slots that fill colours use, so a colour slot
                // referenced by both a curve and a fill area yields one shared RGB object.
                RGB_ = new RGB((string)StepL[nr]);
                StepL[nr] = RGB_;
            }
            else
            {
                RGB_ = (RGB)StepL[nr];
            }

        }
    }

    public class PRESENTATION_STYLE_ASSIGNMENT
    {
        public SURFACE_STYLE_USAGE SURFACE_STYLE_USAGE;
        public CURVE_STYLE CURVE_STYLE;
        public PRESENTATION_STYLE_ASSIGNMENT(object[] StepL, string S)
        {
            List<string> Campi2 = null;
            List<string> Campi= GM.CampiFunzione(S);
            // The first item, Campi[0], holds a nested list, which is split again before its first
            // entry is read.
            Campi2 = GM.CampiFunzione(Campi[0]);
            
            // Only the first style in the list is read. Text without SURFACE_STYLE_USAGE is taken
            // as a curve style.
            int nr = GM.NumeroRiga(Campi2[0]);

            if (StepL[nr] is string)
            {
                // The choice depends only on this substring in the text. A cached slot is instead
                // sorted by its type, and anything that is not SURFACE_STYLE_USAGE is cast to
                // CURVE_STYLE.
                if (((string)StepL[nr]).Contains("SURFACE_STYLE_USAGE"))
                {
                    SURFACE_STYLE_USAGE = new SURFACE_STYLE_USAGE(StepL, (string)StepL[nr]);
                    StepL[nr] = SURFACE_STYLE_USAGE;
                }
                else
                {
                    CURVE_STYLE = new CURVE_STYLE(StepL, (string)StepL[nr]);
                    StepL[nr] = CURVE_STYLE;
                }
            }
            else
            {
                if (StepL[nr] is SURFACE_STYLE_USAGE)
                {
                    SURFACE_STYLE_USAGE = (SURFACE_STYLE_USAGE)StepL[nr];
                }
                else  
                {
                    CURVE_STYLE = (CURVE_STYLE)StepL[nr];
                }
            }
        }
    }
    /// <summary>
    /// Links a styled item to a referenced entry and resolves the colour to use.
    /// </summary>
    public class STYLED_ITEM
    {
        /// <summary>
        /// Only the number is stored here; the referenced slot in StepL is neither read nor
        /// replaced.
        /// </summary>
        public int REF_LINE;
        /// <summary>
        /// Assigned by reference, so it is the same array held by the RGB object, and any later
        /// change to that array shows here.
        /// </summary>
        public float[] rgb;
        public PRESENTATION_STYLE_ASSIGNMENT PRESENTATION_STYLE_ASSIGNMENT;

        public STYLED_ITEM(object[] StepL, string S)
        {
            List<string> Campi2,Campi = GM.CampiFunzione(S);

            // The third field is the entry number of the item that carries the style.
            REF_LINE = GM.NumeroRiga(Campi[2]);
            

            Campi2 = GM.CampiFunzione(Campi[1]);
            
            // The slot of the presentation style assignment comes from the first entry of the
            // nested second item.
            int nr = GM.NumeroRiga(Campi2[0]);

            if (StepL[nr] is string)
            {
                PRESENTATION_STYLE_ASSIGNMENT = new PRESENTATION_STYLE_ASSIGNMENT(StepL, (string)StepL[nr]);
                StepL[nr] = PRESENTATION_STYLE_ASSIGNMENT;
            }
            else
            {
                PRESENTATION_STYLE_ASSIGNMENT = (PRESENTATION_STYLE_ASSIGNMENT)StepL[nr];
            }

            // A surface fill colour takes priority over a curve colour. If neither is present, rgb
            // stays null.
            if (PRESENTATION_STYLE_ASSIGNMENT.SURFACE_STYLE_USAGE != null)
            {
                if (PRESENTATION_STYLE_ASSIGNMENT.SURFACE_STYLE_USAGE.SURFACE_SIDE_STYLE != null)
                {
                    if (PRESENTATION_STYLE_ASSIGNMENT.SURFACE_STYLE_USAGE.SURFACE_SIDE_STYLE.SURFACE_STYLE_FILL_AREA != null)
                    {
                        rgb = PRESENTATION_STYLE_ASSIGNMENT.SURFACE_STYLE_USAGE.SURFACE_SIDE_STYLE.SURFACE_STYLE_FILL_AREA.FILL_AREA_STYLE.FILL_AREA_STYLE_COLOUR.rgb;
                        // Returning here ends resolution even if FILL_AREA_STYLE_COLOUR.rgb gave
                        // null, because a fill area was found.
                        return;
                    }
                }
            }

            // This branch is reached when there is no surface usage, or when the side style has
            // only a parameter line or no style list. For example, an assignment whose first style
            // is a CURVE_STYLE with colour 'blue' gives rgb { 0, 0, 1 }.
            if (PRESENTATION_STYLE_ASSIGNMENT.CURVE_STYLE != null)
            {
                if (PRESENTATION_STYLE_ASSIGNMENT.CURVE_STYLE.RGB_ != null)
                {
                    rgb = PRESENTATION_STYLE_ASSIGNMENT.CURVE_STYLE.RGB_.rgb;
                }
            }
        }
    }
}
