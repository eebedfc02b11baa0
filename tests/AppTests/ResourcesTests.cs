using System.Drawing;
using System.Reflection;
using Xunit;

namespace AppTests
{
    public class ResourcesTests
    {
        // Tiles and Online_Class read their images through gstreamer15.Properties.Resources.
        [Fact]
        public void ResourceImagesLoadUnderMono()
        {
            var type = typeof(gstreamer15.FreezeDetector).Assembly.GetType("gstreamer15.Properties.Resources");
            foreach (string name in new[] { "play", "mute", "camera_logo_800", "images" })
                Assert.IsType<Bitmap>(type.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
        }
    }
}
