/*
 * Defines enums that label surface and edge kinds, and a StepColor that holds a colour record
 * string alongside integer fields initialised to zero, with Layer at 1. The rgb property reads
 * ColorString on first access and caches the three components. A record containing
 * DRAUGHTING_PRE_DEFINED_COLOUR is mapped from a colour name; any other record is read as three
 * numbers.
 */
using System;
 
using System.Globalization ;
using Operation.MileLin  ;
  

namespace DrataTec
{
    /// <summary>
    /// Members are numbered from zero in declaration order, so PLANE is 0 and OFFSET_SURFACE is 10.
    /// </summary>
    public enum FaceType
    {
        PLANE = 0,
        CYLINDRICAL_SURFACE,
        CONICAL_SURFACE,
        TOROIDAL_SURFACE,
        DEGENERATE_TOROIDAL_SURFACE,
        SPHERICAL_SURFACE,
        SURFACE_OF_REVOLUTION,
        B_SPLINE_SURFACE,
        B_SPLINE_SURFACE_WITH_KNOTS,
        SURFACE_OF_LINEAR_EXTRUSION,
        OFFSET_SURFACE
    }

    /// <summary>
    /// Numbered from zero, so LINE is 0 and ELLIPSE is 4.
    /// </summary>
    public enum EdgeType
    {
        LINE = 0,
        CIRCLE,
        B_SPLINE_CURVE_WITH_KNOTS,
        B_SPLINE_CURVE,
        ELLIPSE
    }

    

    public class StepColor
    {
        /// <summary>
        /// Filled only on the first read of rgb and never reset, so changing ColorString afterwards
        /// does not change rgb.
        /// </summary>
        double[] rgb_;
        public int Layer;
        public int REF_LINE;
        public int STYLED_ITEM;
        public int PRESENTATION_LAYER_ASSIGNMENT;
        public int PRESENTATION_STYLE_ASSIGNMENT;

        public int SURFACE_STYLE_USAGE;
        public int SURFACE_SIDE_STYLE;
        public int SURFACE_STYLE_FILL_AREA;
        public int FILL_AREA_STYLE;
        public int FILL_AREA_STYLE_COLOUR;
        public int COLOUR_RGB;
        public string ColorString;


        public StepColor()
        {
            Layer = 1;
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
            ColorString = "COLOUR_RGB('Medium Steel',0.596063172350652,0.666666666666667,0.686259250782025);";
        }

        public double[] rgb
        {
            get
            {
                if (rgb_ == null)
                {
                    try
                    {
                        // The fields returned by GM.CampiFunzione are indexed below; index 0 is
                        // the first field after the record name.
                        string[] campi = GM.CampiFunzione(ColorString);
                        if (ColorString.Contains("DRAUGHTING_PRE_DEFINED_COLOUR"))
                        {
                            // Quotes are stripped and case lowered so 'RED' and red match alike;
                            // an unknown name is logged and becomes white.
                            campi[0] = campi[0].Trim(new char[] { '\'' }).ToLower();
                            if (campi[0] == "red")
                                rgb_ = new double[] { 1.0f, 0.0f, 0.0f };
                            else if (campi[0] == "cyan")
                                rgb_ = new double[] { 0.0f, 1.0f, 1.0f };
                            else if (campi[0] == "white")
                                rgb_ = new double[3] { 1.0f, 1.0f, 1.0f };
                            else if (campi[0] == "yellow")
                                rgb_ = new double[3] { 1.0f, 1.0f, 0.0f };
                            else if (campi[0] == "green")
                                rgb_ = new double[3] { 0.0f, 1.0f, 0.0f };
                            else if (campi[0] == "blue")
                                rgb_ = new double[3] { 0.0f, 0.0f, 1.0f };
                            else if (campi[0] == "magenta")
                                rgb_ = new double[3] { 1.0f, 0.0f, 1.0f };
                            else { MileLin.Macro.g_f_f("****************************************************************\r\n" + campi[0]); rgb_ = new double[3] { 1.0f, 1.0f, 1.0f }; }
                        }
                        else rgb_ = new double[3] { Convert.ToSingle(campi[1], CultureInfo.InvariantCulture) , Convert.ToSingle(campi[2], CultureInfo.InvariantCulture), Convert.ToSingle(campi[3], CultureInfo.InvariantCulture) };
                    }
                    catch (Exception)
                    {
                        // Too few fields, an unparsable number or a null ColorString all end here,
                        // and white is cached like any other result.
                        rgb_ = new double[3] { 1, 1, 1 };
                    }
                }
                return rgb_;
            }
        }
    }
}
