/*
 * Holds one styled-item record: integer entity fields, the AdvancedFace it styles and a default
 * COLOUR_RGB record as text. Clone lets the same record be attached to another face.
 */
namespace StepLib
{
   public class OVER_RIDING_STYLED_ITEM
    {
        public int  OVER_RIDING_STYLED_ITEM_;
        public int PRESENTATION_STYLE_ASSIGNMENT;
        public int SURFACE_STYLE_USAGE;
        public int SURFACE_SIDE_STYLE;
        public int SURFACE_STYLE_FILL_AREA;
        public int FILL_AREA_STYLE;
        public int FILL_AREA_STYLE_COLOUR;
        public int COLOUR_RGB;
        public AdvancedFace AF;
        public string ColorString = "COLOUR_RGB('Medium Steel',0.596063172350652,0.666666666666667,0.686259250782025);";


        /// <summary>
        /// Copies every field except AF, which takes AF_; all copied values are ints or an
        /// immutable string, so later edits to the copy leave this instance unchanged.
        /// </summary>
        internal OVER_RIDING_STYLED_ITEM Clone(AdvancedFace AF_)
        {
            OVER_RIDING_STYLED_ITEM  item = new OVER_RIDING_STYLED_ITEM();
            item.AF = AF_;
            item.OVER_RIDING_STYLED_ITEM_ = OVER_RIDING_STYLED_ITEM_;
            item.PRESENTATION_STYLE_ASSIGNMENT = PRESENTATION_STYLE_ASSIGNMENT;
            item.SURFACE_STYLE_USAGE = SURFACE_STYLE_USAGE;
            item.SURFACE_SIDE_STYLE = SURFACE_SIDE_STYLE;
            item.SURFACE_STYLE_FILL_AREA = SURFACE_STYLE_FILL_AREA;
            item.FILL_AREA_STYLE = FILL_AREA_STYLE;
            item.FILL_AREA_STYLE_COLOUR = FILL_AREA_STYLE_COLOUR;
            item.COLOUR_RGB = COLOUR_RGB;
            item.ColorString = ColorString;
            return item;
        }
    }
}
