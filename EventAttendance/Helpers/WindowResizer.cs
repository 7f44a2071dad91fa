using System;
using System.Windows;
using System.Windows.Interop;

namespace EventAttendance
{
    /// <summary>
    /// Lets a borderless window be resized from its edges: near an edge the window answers
    /// Windows' hit test with that edge, and Windows does the resizing.
    /// </summary>
    public class WindowResizer
    {
        private const int WM_NCHITTEST = 0x0084;
        private const int HTLEFT = 10, HTRIGHT = 11, HTTOP = 12, HTTOPLEFT = 13, HTTOPRIGHT = 14, HTBOTTOM = 15, HTBOTTOMLEFT = 16, HTBOTTOMRIGHT = 17;
        private const double BorderWidth = 6;
        private readonly Window _window;

        public WindowResizer(Window window)
        {
            _window = window;
            _window.SourceInitialized += (s, e) => HwndSource.FromHwnd(new WindowInteropHelper(_window).Handle).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg != WM_NCHITTEST || _window.WindowState != WindowState.Normal)
                return IntPtr.Zero;
            // lParam holds the pointer's screen position, x in the low word and y in the high word.
            long pos = lParam.ToInt64();
            Point p = _window.PointFromScreen(new Point((short)(pos & 0xFFFF), (short)((pos >> 16) & 0xFFFF)));
            bool left = p.X < BorderWidth, right = p.X >= _window.ActualWidth - BorderWidth;
            bool top = p.Y < BorderWidth, bottom = p.Y >= _window.ActualHeight - BorderWidth;
            int hit = top ? (left ? HTTOPLEFT : right ? HTTOPRIGHT : HTTOP)
                : bottom ? (left ? HTBOTTOMLEFT : right ? HTBOTTOMRIGHT : HTBOTTOM)
                : left ? HTLEFT : right ? HTRIGHT : 0;
            if (hit == 0)
                return IntPtr.Zero;
            handled = true;
            return new IntPtr(hit);
        }
    }
}
