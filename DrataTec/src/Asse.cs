/*
 * Declares an enum of placement and point record kinds and an empty Asse class.
 */
namespace DrataTec
{
    public enum AsseType
    {
        AXIS1_PLACEMENT,
        AXIS2_PLACEMENT_2D,
        AXIS2_PLACEMENT_3D,
        CARTESIAN_POINT,
        DIRECTION
    }
    public class Asse
    {
        
        public Asse()
        {
        }
    }
}
