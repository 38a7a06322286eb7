// Stand-in for the Leap Motion listener of the Bly viewer (MileLin.LeapC): only the two values the
// viewer reads. Without a Leap Motion device nothing updates them, so the live section level stays
// at 0 % and no component is picked by hand gesture.
namespace MileLin.LeapC
{
    public static class SampleListener
    {
        /// <summary>Hand height as a percentage (0-100), used as live section level.</summary>
        public static double perc;
        /// <summary>Last component picked by a hand dwell.</summary>
        public static MileLin.ComponenteBlyR LeapLastSel;
    }
}
