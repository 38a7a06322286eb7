// Stand-in for the RawInput library (3Dconnexion space mouse read through Windows Raw Input):
// only the members the Bly viewer (BlyFormL1) calls. There is no Raw Input outside Windows, so no
// device is ever found: Numdevs stays 0 and the viewer leaves the 3D mouse off, as it does on a
// machine without one.
using System;
using System.Windows.Forms;

namespace RawInput
{
    public class InputDevice
    {
        /// <summary>Number of 3D mice found.</summary>
        public int Numdevs;
        /// <summary>The 3D mouse reader, null when no device was found.</summary>
        public _3DxMouse _3d;

        public InputDevice(IntPtr hwnd)
        {
            Numdevs = 0;
            _3d = null;
        }
    }

    public class _3DxMouse
    {
        public class Vector3
        {
            public int X, Y, Z;
        }

        public class MotionEventArgs : EventArgs
        {
            public Vector3 TranslationVector;
            public Vector3 RotationVector;
        }

        public class ButtonMaskData
        {
            public uint Pressed;
        }

        public class ButtonEventArgs : EventArgs
        {
            public ButtonMaskData ButtonMask = new ButtonMaskData();
        }

        public delegate void MotionEventHandler(object sender, MotionEventArgs e);
        public delegate void ButtonEventHandler(object sender, ButtonEventArgs e);

        public event MotionEventHandler MotionEvent;
        public event ButtonEventHandler ButtonEvent;

        /// <summary>Renderer the device drives.</summary>
        public MileLin.RenderC R;

        /// <summary>
        /// True when the message was a 3D mouse report and was handled: never, since no device is
        /// registered for raw input.
        /// </summary>
        public bool ProcessMessage(Message message)
        {
            return false;
        }

    }
}
