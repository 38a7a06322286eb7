/*
 * Base type for parsed curves, carrying a MileLin MELNOTORCurve field.
 */
namespace DrataTec
{
    public class STEP_CURVE
    {
        public MileLin.MELNOTORCurve Curve;
    }
}
