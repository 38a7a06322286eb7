/*
 * Edge curve kinds numbered 0–4, with Cartesian_Point_Curve fixed at 99.
 */
namespace StepLib
{
   public enum EdgeType {LINE,CIRCLE,B_SPLINE_CURVE_WITH_KNOTS,B_SPLINE_CURVE,ELLIPSE,Cartesian_Point_Curve = 99};
}
