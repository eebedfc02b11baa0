using gstreamer15;
using Xunit;

namespace AppTests
{
    // The UDP tile's freeze alarm (custompanel.PixelProbe feeds GRAY8 frames, longer buffers allowed).
    public class FreezeDetectorTests
    {
        private static byte[] Frame(int w, int h, int seed, int extra = 0)
        {
            var f = new byte[w * h + extra];
            for (int i = 0; i < w * h; i++) f[i] = (byte)((i * 7 + seed * 31) % 251);
            return f;
        }

        [Fact]
        public void StillFramesAlarmAfterDurationAndAChangeClearsIt()
        {
            var d = new FreezeDetector { DurationFrames = 3 };
            var still = Frame(64, 48, 1, extra: 64 * 48 / 2);   // I420-sized buffer: only the Y plane counts
            Assert.False(d.ProcessFrame(still, 64, 48));         // first frame: nothing to compare
            Assert.False(d.ProcessFrame(still, 64, 48));
            Assert.False(d.ProcessFrame(still, 64, 48));
            var noisy = (byte[])still.Clone();
            noisy[10] ^= 3; noisy[64 * 48 + 5] = 200;            // encoder noise and chroma bytes do not count as change
            Assert.True(d.ProcessFrame(noisy, 64, 48));
            Assert.True(d.ProcessFrame(noisy, 64, 48));
            Assert.False(d.ProcessFrame(Frame(64, 48, 2), 64, 48)); // a new picture clears at once
            Assert.False(d.ProcessFrame(Frame(64, 48, 2), 64, 48));
        }

        [Fact]
        public void NoAlarmWithoutSizeOrDuration()
        {
            var still = Frame(16, 16, 1);
            var unsized = new FreezeDetector { DurationFrames = 1 };
            var off = new FreezeDetector { DurationFrames = 0 };   // e.g. freeze time * NaN fps
            for (int i = 0; i < 5; i++)
            {
                Assert.False(unsized.ProcessFrame(still, 0, 0));
                Assert.False(off.ProcessFrame(still, 16, 16));
            }
        }
    }
}
