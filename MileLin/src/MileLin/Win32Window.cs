/*
 * Wraps a raw window handle as an IWin32Window for Windows Forms APIs.
 */
using System;
using System.Windows.Forms;
namespace MileLin
{
    public class Win32Window : IWin32Window
    {
        private IntPtr _hWnd;
        public Win32Window(IntPtr hWnd)
        {
            _hWnd = hWnd;
        }
        IntPtr IWin32Window.Handle
        {
            get { return _hWnd; }
        }
    }
}
