// Stand-in for WebEye.Controls.Wpf.WebCameraControl (WebEye WebCameraControl, a camera device):
// lists one stand-in device; StartCapture makes it produce a plain generated frame ten times a
// second (a colour that shifts with time, the device name and the clock), shown in the control;
// StopCapture stops the frames; GetCurrentImage returns a copy of the latest frame.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace WebEye.Controls.Wpf
{
    public class WebCameraControl : UserControl
    {
        private static readonly WebCameraId StandInCamera = new WebCameraId("Stand-in camera (generated frames)");
        private readonly System.Windows.Controls.Image _view = new System.Windows.Controls.Image { Stretch = System.Windows.Media.Stretch.Uniform };
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        private Bitmap _frame;
        private WebCameraId _camera;

        public WebCameraControl()
        {
            Content = _view;
            _timer.Tick += (s, e) => NextFrame();
            Unloaded += (s, e) => _timer.Stop();
        }

        public IEnumerable<WebCameraId> GetVideoCaptureDevices()
        {
            // The list is fixed in this stub, while the real control lists the video capture
            // devices installed on the machine, so its list can be empty or hold several.
            return new List<WebCameraId> { StandInCamera };
        }

        public void StartCapture(WebCameraId camera)
        {
            if (camera != StandInCamera)
                throw new ArgumentException("Unknown capture device.", "camera");
            _camera = camera;
            NextFrame();
            _timer.Start();
        }

        public void StopCapture()
        {
            _timer.Stop();
        }

        public Bitmap GetCurrentImage()
        {
            if (_frame == null)
                throw new InvalidOperationException("The capture is not started.");
            return new Bitmap(_frame);
        }

        private void NextFrame()
        {
            Bitmap frame = new Bitmap(640, 480, PixelFormat.Format32bppRgb);
            DateTime now = DateTime.Now;
            int shade = (int)(now.TimeOfDay.TotalMilliseconds / 40 % 256);
            using (Graphics g = Graphics.FromImage(frame))
            using (Font font = new Font(System.Drawing.FontFamily.GenericSansSerif, 20))
            {
                g.Clear(Color.FromArgb(shade, 96, 255 - shade));
                g.DrawString(_camera.Name, font, Brushes.White, 20, 20);
                g.DrawString(now.ToString("HH:mm:ss.f"), font, Brushes.White, 20, 420);
            }
            BitmapData data = frame.LockBits(new Rectangle(0, 0, frame.Width, frame.Height), ImageLockMode.ReadOnly, frame.PixelFormat);
            _view.Source = BitmapSource.Create(frame.Width, frame.Height, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null, data.Scan0, data.Stride * frame.Height, data.Stride);
            frame.UnlockBits(data);
            if (_frame != null)
                _frame.Dispose();
            _frame = frame;
        }
    }
}
