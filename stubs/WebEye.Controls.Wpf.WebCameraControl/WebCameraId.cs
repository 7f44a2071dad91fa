// Stand-in for WebEye.Controls.Wpf.WebCameraId (WebEye WebCameraControl): names a video capture
// device. The stand-in has one device, the generated-frame camera of WebCameraControl.
namespace WebEye.Controls.Wpf
{
    public class WebCameraId
    {
        internal WebCameraId(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
