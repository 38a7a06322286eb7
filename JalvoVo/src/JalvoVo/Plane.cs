/*
 * Plane holds a center point and a normal as three-element arrays, plus a CVector3d copy of the
 * normal that the constructors build for angle tests. MatchPlane scores a candidate plane: it
 * returns double.MaxValue when the normals differ or any point lies off this plane, and otherwise
 * returns a centroid offset term. Cylinder and Cone reuse the center and normal fields and add
 * type with radius or angle.
 */
using System;
using System.Collections.Generic;

namespace JalvoVo
{
    [Serializable()]
    public class Plane
    {
        public double[] center;
        public double[] normal;
        CVector3d normalCV;
        public bool AlreadyUsed = false;

        public Plane()
        {
            normal = new double[3];
            center = new double[3];
            normalCV = new CVector3d(normal[0],normal[1],normal[2]);
        }

        public Plane(double[] center_,double[] normal_)
        {
            normal = new double[3];
            center = new double[3];
            // Values are copied, so later edits to the caller's arrays do not move this plane;
            // both inputs need at least three elements.
            for (int i = 0; i < 3; i++)
            {
                center[i] = center_[i];
                normal[i] = normal_[i];
            }
            normalCV = new CVector3d(normal[0], normal[1], normal[2]);
        }

        public double MatchPlane(double[] NormalToMatch, double[] BaricentroToMatch, List<CVertex3d> Points)
        {
            // π/600 radians is 0.3 degrees, about 0.00524.
            double tolerance = Math.PI / 600;
            CVector3d oNormalToMatch = new CVector3d(NormalToMatch[0], NormalToMatch[1], NormalToMatch[2]);
            double angle = Utility.Angle(normalCV, oNormalToMatch);
            // Parallel and antiparallel normals both pass: an angle of 3.14 gives |3.14 − π| ≈
            // 0.0016, under the tolerance.
            if ((Math.Abs(angle) > tolerance) && (Math.Abs(angle - Math.PI) > tolerance) && (Math.Abs(angle + Math.PI) > tolerance))
                return double.MaxValue;

            foreach (CVertex3d point in Points)
            {
                double[] tmp = new double[3] { point.m_Coord[0] - center[0], point.m_Coord[1] - center[1], point.m_Coord[2] - center[2] };
                // The first point farther than 0.01 along the normal from center rejects the whole
                // match.
                if (Math.Abs(Utility.Scalar(normal, tmp))>0.01)
                {
                    return double.MaxValue;
                 }
            }

            double[] tmp2 = new double[3] { BaricentroToMatch[0] - center[0], BaricentroToMatch[1] - center[1], BaricentroToMatch[2] - center[2] };
            // Lower scores mean a better match.
            return Math.Abs(Utility.Scalar(normal, tmp2));
        }

        public double MatchNormal(double[] NormalToMatch)
        {
            double scalar = Utility.Scalar(normal, NormalToMatch);
            // Gives 0 when the scalar is 1 or −1 and 1 when it is 0, so the score ignores
            // orientation.
            return 1 - Math.Abs(scalar);
        }
    }

    [Serializable()]
    public class Cylinder: Plane
    {
        public int type;
        public double radius;

        public Cylinder(double[] center_, double[] normal_,int type_,double radius_): base(center_,normal_)
        {
            type = type_;
            radius = radius_;
        }

        public double Match(double[] NormalToMatch)
        {
            double scalar = Utility.Scalar(normal, NormalToMatch);
            return 1 - Math.Abs(scalar);
        }
    }

    [Serializable()]
    public class Cone : Plane
    {
        public int type;
        public double angle;

        /// <summary>
        /// The apex is stored in the inherited center field.
        /// </summary>
        public Cone(double[] Apex_,double[] normal_,int type_,double angle_): base(Apex_,normal_)
        {
            angle = angle_;
            type = type_;
        }

    }

}
