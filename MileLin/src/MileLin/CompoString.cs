/*
 * Plain data holders that pair text with a ComponenteBlyR reference, extend that pairing with a
 * list of spheres, and describe each sphere by two IDs, a point, radius and parts.
 */
using System;
using System.Collections.Generic;


 

namespace MileLin
{
    public class CompoString
    {
        public string Text;
        public ComponenteBlyR CR_;
        public CompoString(String Text_, ComponenteBlyR CR) { Text = Text_; CR_ = CR; }
    }

    public  class CompoStringPlus : CompoString
    {
        public List<SphereInfo> Spheres;

        public CompoStringPlus(CompoString C) : base(C.Text, C.CR_) { Spheres = new List<SphereInfo>(); }
     }


    public class SphereInfo
    {
        public int IDriga;
        public int IDSfera;

        public bool selected;

        public double[] Point;
        public float radius;

        public String Name;
        public String Description;

        public List<CompoString> Parts;

        public SphereInfo(int IDriga_, int IDSfera_, double[] P_,float radius_)
        {
            IDriga = IDriga_;
            IDSfera = IDSfera_;
            // Copies only the first three entries of P_, so later changes to the caller's array
            // don't move the sphere; P_ needs at least three elements.
            Point = new double[] { P_[0], P_[1], P_[2] };
            Parts = new List<CompoString>();
            radius = radius_;

        }
    }
}
