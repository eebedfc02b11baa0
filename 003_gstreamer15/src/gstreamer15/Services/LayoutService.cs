/*
 * Stores named viewer layouts as indented JSON files in a "layouts" folder under the application
 * base directory; the static constructor creates that folder on first use of the class. Each name
 * maps to name.json. Save overwrites, Load returns null when the file is missing, Delete ignores
 * any error, and GetLayouts lists the names of the folder's .json files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using gstreamer15.Models;

using Newtonsoft.Json;

namespace gstreamer15.Services
{
    public static class LayoutService
    {
        static string file = "layout.json";

        private static string folder;
        static LayoutService()
        {
            folder = System.IO.Path.Combine(
    AppDomain.CurrentDomain.BaseDirectory,
    "layouts");
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
        }
        public static void Save(
            ViewerLayout layout,
            string name)
        {
            // The name is used as given, with ".json" appended, so it must form a valid file name.
            string file =
                Path.Combine(folder, name + ".json");

            File.WriteAllText(
                file,
                JsonConvert.SerializeObject(
                    layout,
                    Formatting.Indented));
        }

        public static void Delete(string name)
        {
            string file =
                Path.Combine(folder, name + ".json");

            try
            {
                // Any exception from the delete, including a locked file, is caught and ignored,
                // so callers get no failure signal.
                File.Delete(file);
            }
            catch (Exception) { }
        }

        public static ViewerLayout Load(string name)
        {
            string file =
                Path.Combine(folder, name + ".json");

            if (!File.Exists(file))
                return null;

            // Only a missing file gives null here; malformed JSON makes DeserializeObject throw.
            return JsonConvert
                .DeserializeObject<ViewerLayout>(
                    File.ReadAllText(file));
        }

        public static List<string> GetLayouts()
        {
            // Names come back without the extension, so each one can be passed straight to Load or
            // Delete.
            return Directory.GetFiles(folder, "*.json")
                .Select(x =>
                    Path.GetFileNameWithoutExtension(x))
                .ToList();
        }
    }
}
