// Stand-in for Unity's WebCamTexture (outside code): the phone has one camera, which gives blank
// frames; until it plays the texture reports Unity's 16x16 placeholder size.
namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    public sealed class WebCamTexture : Texture
    {
        private const int PlaceholderSize = 16;

        public static WebCamDevice[] devices
        {
            // One fixed device, unlike Unity, which lists the real cameras.
            get { return new[] { new WebCamDevice { name = "Camera 0" } }; }
        }

        public WebCamTexture() : this(devices[0].name, 640, 480)
        {
        }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight)
        {
            this.deviceName = deviceName;
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
            base.width = base.height = PlaceholderSize;
        }

        public string deviceName { get; set; }
        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            // Takes the requested size at once; Unity reports the camera's actual size.
            base.width = requestedWidth;
            base.height = requestedHeight;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            base.width = base.height = PlaceholderSize;
        }
    }
}
