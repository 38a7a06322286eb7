/*
 * An edge between two vertex indices whose Equals ignores direction, so that (a,b) and (b,a)
 * match, which lets the triangulator cancel shared edges.
 */
using System;

namespace Triangulator
{
    public class DelaEdge : IEquatable<DelaEdge>
    {
        public int p1;
        public int p2;
    
        public DelaEdge(int point1, int point2)
        {
            p1 = point1;
            p2 = point2;
        }

        public DelaEdge()
            : this(0,0)
        {

        }

        public bool Equals(DelaEdge other)
        {
            return ((p1 == other.p2) && (p2 == other.p1)) || ((p1 == other.p1) && (p2 == other.p2));
        }
    }
}
