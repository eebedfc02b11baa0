using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace MultiViewerApp.Utilsd
{
    /// <summary>
    /// Lists the capture card (Decklink) inputs for the setting dialog. The first entry is the
    /// placeholder, so entry N is device number N - 1 (see setting.button1_Click). On Linux the
    /// card driver exposes one /dev/blackmagic/ioN node per device.
    /// </summary>
    public class getoutputdevice
    {
        private const string DeviceDir = "/dev/blackmagic";
        public getoutputdevice(Form owner)
        {
        }

        public List<string> getindevice()
        {
            List<string> list = new List<string>();
            list.Add("Select Decklink Device");
            if (Directory.Exists(DeviceDir))
            {
                foreach (string dev in Directory.GetFileSystemEntries(DeviceDir, "io*").OrderBy(d => d.Length).ThenBy(d => d))
                    list.Add("DeckLink " + Path.GetFileName(dev).Substring(2));
            }
            return list;
        }
    }
}
