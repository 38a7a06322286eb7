/*
 * Face surface kinds: PLANE through SURFACE_OF_LINEAR_EXTRUSION take 0–8, and
 * Cartesian_Point_Curve is fixed at 99.
 */
namespace StepLib
{
   public enum FaceType 
{PLANE,
CYLINDRICAL_SURFACE,
CONICAL_SURFACE,
TOROIDAL_SURFACE,
SPHERICAL_SURFACE,
SURFACE_OF_REVOLUTION,
B_SPLINE_SURFACE ,
B_SPLINE_SURFACE_WITH_KNOTS,
SURFACE_OF_LINEAR_EXTRUSION,
Cartesian_Point_Curve = 99
};
}
