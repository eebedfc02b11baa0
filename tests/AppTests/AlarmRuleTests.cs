using System;
using gstreamer15;
using Xunit;

namespace AppTests
{
    // Rules the tiles' alarms rest on (issue 7).
    public class AlarmRuleTests
    {
        // 112x112 puts the sampled columns and rows on the 16-pixel block grid.
        static byte[] Frame(bool blocky)
        {
            var f = new byte[112 * 112];
            for (int y = 0; y < 112; y++)
                for (int x = 0; x < 112; x++)
                    f[y * 112 + x] = (byte)(blocky && ((x / 16 + y / 16) % 2 == 1) ? 115 : 100);
            return f;
        }

        [Fact]
        public void PixelationAlarmRaisesAfterDurationAndClearsOnCleanFrames()
        {
            var d = new PixelizationDetector { DurationFrames = 3 };
            Assert.False(d.Process(Frame(true), 112, 112).Pixelized);
            Assert.False(d.Process(Frame(true), 112, 112).Pixelized);
            Assert.True(d.Process(Frame(true), 112, 112).Pixelized);

            bool cleared = false;
            for (int i = 0; i < 20 && !cleared; i++)
                cleared = !d.Process(Frame(false), 112, 112).Pixelized;
            Assert.True(cleared);
        }

        // config.xml's mail_password as the web's mailsetting writes it (web encdec.Encrypt of "smtp-Pass_42").
        [Fact]
        public void TilesReadTheMailPasswordTheWebSaved()
        {
            var encdec = typeof(PixelizationDetector).Assembly.GetType("gstreamer15.encdec");
            var decrypt = encdec.GetMethod("Decrypt");
            Assert.Equal("smtp-Pass_42", decrypt.Invoke(null, new object[] { "6FHyR4MgIpWsMDAu9y18ug==" }));
        }
    }
}
