using System.IO;
using Xunit;

namespace AppTests
{
    // No licence file or key is made: every licence check must refuse.
    public class LicenceTests
    {
        [Fact]
        public void MissingLicenceFileRefuses()
        {
            // The directory does not exist, so the file cannot either.
            string path = Path.Combine(Path.GetTempPath(), "no-such-dir", "mv.lic");
            Assert.False(lic.licence.getLic(path));
            Assert.False(lic.licence.getLic(path, "MV"));
            // lictype takes the key first and the path second, unlike getLic.
            Assert.False(lic.licence.lictype("MV", path));
        }

        [Fact]
        public void FileThatIsNotALicenceRefuses()
        {
            // A real, readable file whose content is not a licence. It is deleted even if an
            // assertion fails.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "this is not a licence");
            try
            {
                Assert.False(lic.licence.getLic(path));
                Assert.False(lic.licence.getLic(path, "MV"));
            }
            finally { File.Delete(path); }
        }
    }
}
