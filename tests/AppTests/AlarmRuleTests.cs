using System;
using gstreamer15;
using Xunit;

namespace AppTests
{
    // Rules the tiles' alarms rest on.
    public class AlarmRuleTests
    {
        // 1280x720: a common size whose 10% margins are even numbers.
        const int W = 1280, H = 720;
        /// <summary>
        /// Blocky frames are a checkerboard of 16x16 squares at 100 and 115, so each block edge is
        /// a step of 15 (80 blocks per row at 1280); clean frames are flat 100.
        /// </summary>
        static byte[] Frame(bool blocky)
        {
            var f = new byte[W * H];
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                    f[y * W + x] = (byte)(blocky && ((x / 16 + y / 16) % 2 == 1) ? 115 : 100);
            return f;
        }

        [Fact]
        public void PixelationAlarmRaisesAfterDurationAndClearsOnCleanFrames()
        {
            var d = new PixelizationDetector { DurationFrames = 3 };
            Assert.False(d.Process(Frame(true), W, H).Pixelized);
            Assert.False(d.Process(Frame(true), W, H).Pixelized);
            // Only the third blocky frame in a row reaches DurationFrames 3.
            Assert.True(d.Process(Frame(true), W, H).Pixelized);

            bool cleared = false;
            // Up to 20 clean frames are allowed for the alarm to clear.
            for (int i = 0; i < 20 && !cleared; i++)
                cleared = !d.Process(Frame(false), W, H).Pixelized;
            Assert.True(cleared);
        }

        [Fact]
        public void PixelationResetClearsTheAlarm()
        {
            var d = new PixelizationDetector { DurationFrames = 2 };
            d.Process(Frame(true), W, H);
            Assert.True(d.Process(Frame(true), W, H).Pixelized);
            d.Reset();
            Assert.False(d.Process(Frame(true), W, H).Pixelized);
        }

        // config.xml's mail_password as the web's mailsetting writes it (web encdec.Encrypt of "smtp-Pass_42").
        [Fact]
        public void TilesReadTheMailPasswordTheWebSaved()
        {
            var encdec = typeof(PixelizationDetector).Assembly.GetType("gstreamer15.encdec");
            var decrypt = encdec.GetMethod("Decrypt");
            // Looked up by name and invoked with a null target, so Decrypt must stay static and a
            // rename fails only at run time.
            Assert.Equal("smtp-Pass_42", decrypt.Invoke(null, new object[] { "6FHyR4MgIpWsMDAu9y18ug==" }));
        }
    }
}
