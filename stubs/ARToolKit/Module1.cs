// Stand-in for the ARToolKit calls ARGuideline makes through its C++/CLI Module1 (operator new, the video
// library arVideo* and the gsub graphics library arg*): the toolkit and its camera are a device that can't be had.
// Memory comes from the process heap as C++ new gave it; the video and graphics calls keep the toolkit's state
// (3D mode and camera window) and answer as ARToolKit does when no camera is there.
using System.Runtime.InteropServices;

namespace ARGuideline
{
    public static unsafe class Module1
    {
        /// <summary>True once argDrawMode3D has put the graphics in 3D mode, until argCleanup.</summary>
        public static bool Modo3D;

        /// <summary>The window (xwin, ywin) argDraw3dCamera set for the camera projection; null after argCleanup.</summary>
        public static int[] FinestraCamera;

        /// <summary>C++ operator new: size bytes of uninitialised memory that stay until the process ends.</summary>
        public static void* @new(uint size)
        {
            return (void*)Marshal.AllocHGlobal((int)size);
        }

        /// <summary>Stops the capture: -1, ARToolKit's answer when no capture runs; none can start without a camera.</summary>
        public static int arVideoCapStop()
        {
            return -1;
        }

        /// <summary>Closes the video device: -1, ARToolKit's answer when no device is open.</summary>
        public static int arVideoClose()
        {
            return -1;
        }

        /// <summary>Releases the graphics state: leaves 3D mode and forgets the camera window.</summary>
        public static void argCleanup()
        {
            Modo3D = false;
            FinestraCamera = null;
        }

        public static void argDrawMode3D()
        {
            Modo3D = true;
        }

        public static void argDraw3dCamera(int xwin, int ywin)
        {
            FinestraCamera = new[] { xwin, ywin };
        }
    }
}
