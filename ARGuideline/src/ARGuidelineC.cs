/*
 * Holds the state for a video capture and 3D drawing setup driven through native calls on Module1.
 * The constructor allocates unmanaged buffers, stores a callback delegate and a target panel, and
 * fixes the frame format at 640 by 480 pixels. Teardown stops capture, closes the video source and
 * cleans up drawing, in that order.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ARGuideline
{
    public unsafe class ARGuidelineC : IDisposable
    {
        public ARGuidelineC(MyDel AA, Panel OpenGLPanel_)
        {
            void* memblock;
            
            memblock = Module1.@new(16);
            
            // The 16-byte block is read as two doubles, at indices 0 and 1, and both are zeroed
            // here.
            this.patt_center = (double*) memblock;
            this.patt_center[1] = 0;
            this.patt_center[0] = 0;
            this.gl_para = (double*) Module1.@new(128);
            BackFunc = AA;
            this.OpenGLPanel = OpenGLPanel_;
            this.W = 640;
            this.H = 480;
            // Row stride in bytes: 640 pixels times 4 bytes per 32-bit pixel gives 2560.
            this.Stride = 640 * 4;
            this.PixelFormat = PixelFormat.Format32bppRgb;
        }

        private void ShutdownVideo()
        {
            Module1.arVideoCapStop();
            Module1.arVideoClose();
            Module1.argCleanup();
        }

        public void SettaProj()
        {
            Module1.argDrawMode3D();
            Module1.argDraw3dCamera(0, 0);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native teardown runs only on explicit disposal, in the same order as ShutdownVideo.
            if (disposing)
            {
                Module1.arVideoCapStop();
                Module1.arVideoClose();
                Module1.argCleanup();
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        public MyDel BackFunc;
        public MyDel M;
        public Panel OpenGLPanel;
        public double* patt_center;
        public double* gl_para;
        public int contF;
        public int W;
        public int H;
        public int Stride;
        public PixelFormat PixelFormat;
        public byte* dataPtr;
    }
}
