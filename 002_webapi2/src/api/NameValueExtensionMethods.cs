using System;
using System.Linq;

namespace webapi2.api
{
    public class NameValue
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    public static class NameValueExtensionMethods
    {
        /// <summary>
        /// Matches names case-insensitively and returns only the first hit. A missing name gives an
        /// empty string, never null.
        /// </summary>
        public static string Form(this NameValue[] formVars, string name)
        {
            // grab all variables, supplied by the user
            // from a HTML form post.
            NameValue f = formVars.Where(nv => nv.name.ToLower() == name.ToLower()).FirstOrDefault();
            if (f != null) return f.value;
            return string.Empty;
        }

        /// <summary>
        /// Returns every value for a repeated name in array order, or null rather than an empty
        /// array when none match.
        /// </summary>
        public static string[] FormMultiple(this NameValue[] formVars, string name)
        {
            // grab all variables, supplied by the user
            // from a HTML form post.
            string[] f = formVars.Where(nv => nv.name.ToLower() == name.ToLower())
                .Select(nv => nv.value).ToArray();
            if (f.Length == 0) return null;
            return f;
        }
    }
}
