using System.Drawing;

namespace JalvoVo.Properties
{
    /// <summary>
    /// The pictures the forms take from the program's resources. Their art is not in the
    /// repository, so each is a blank placeholder of the size it is shown at.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Top
        {
            get { return new Bitmap(150, 150); }
        }
    }
}
