/*
 * Decodes licence text (Base64 of TripleDES-ECB ciphertext under an MD5-derived key) and splits
 * the ASCII result on '+' into positional fields that each query reads by index: 0 a product code,
 * with "-TEMP" appended for time-limited licences; 2 and 3 start and expiry dates as dd/MM/yyyy; 4
 * a '~'-separated list of MAC addresses; 5 an integer. Every public query reads and decodes the
 * file again on its own and keeps nothing between calls. Most queries default to config\mv.lic
 * under the application base directory, and overloads take an explicit path. Validity checks
 * compare against a shared static product code that only the two-argument getLic assigns, so it
 * must run before the one-argument overload can match a non-empty code.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace lic
{
    /// <summary>
    /// Stateless apart from producode; each method builds its own crypto objects, so calls do not
    /// depend on each other except through that field.
    /// </summary>
    public static class licence
    {
        #region LIC

        /// <summary>
        /// Product code that Gartaro_Lic compares field 0 against, case-insensitively. It stays
        /// empty until getLic(path, code) runs, and every later one-argument getLic call reuses the
        /// last code assigned.
        /// </summary>
        private static string producode = "";
        /// <summary>
        /// Passphrase whose MD5 hash becomes the TripleDES key for every decode and for Encrypt;
        /// changing it makes all existing licence files undecodable, so every query fails to its
        /// default.
        /// </summary>
        private static string myKey = "LICENCE_KEY_PLACEHOLDER";

        /// <summary>
        /// Returns true for a time-limited licence inside its date window on a listed machine, or
        /// for a permanent licence on a listed machine; any decode, split or parse failure yields
        /// false.
        /// </summary>
        public static bool Gartaro_Lic(string myString)
        {
            string result = null;
            string info = null;
            string days = null;
            string dateExpire = null;
            string mydates = null;
            string rstr2 = null;
            TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
            DateTime datefrom = new DateTime(), dateto = new DateTime();
            string[] totalalldetails = null;

            try
            {
                // MD5 yields 16 bytes, which TripleDES accepts as a two-part key; ECB mode needs
                // no IV, so the ciphertext alone is enough to decode.
                desCrypto.Key = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(myKey));
                desCrypto.Mode = CipherMode.ECB;
                ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
                byte[] buffer = Convert.FromBase64String(myString);
                result = ASCIIEncoding.ASCII.GetString(desDecrypt.TransformFinalBlock(buffer, 0, buffer.Length));


                // Indexes 0 to 4 are read below, so text with fewer than five '+'-separated parts
                // throws IndexOutOfRangeException and ends in false.
                totalalldetails = result.Split('+');
                info = totalalldetails[0].ToString();
                days = totalalldetails[1].ToString();
                rstr2 = totalalldetails[2].ToString();
                dateExpire = totalalldetails[3].ToString();
                mydates = totalalldetails[4].ToString();

                // Both dates are parsed before either licence branch runs, so even a permanent
                // licence needs well-formed dd/MM/yyyy values in fields 2 and 3 or the check
                // returns false.
                datefrom = DateTime.ParseExact(dateExpire, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                dateto = DateTime.ParseExact(rstr2, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                // Parsed dates sit at midnight while Now carries the time of day, so the window
                // runs from the first instant of the start date up to the first instant of the
                // expiry date; on the expiry day itself Now is already later.
                DateTime date2 = DateTime.Now;

                // Time-limited case: code plus "-TEMP", a matching network adapter and the current
                // time within the window. If the window is missed, control falls to the permanent
                // test, which fails because the code carries the suffix.
                if(((info.ToUpper() == producode.ToUpper() + "-TEMP") && (GetMACAddress(mydates)) && (date2 <= datefrom) && (date2 >= dateto)))
                    {
                    return true;
                    }
                
                else
                {
                    // Permanent case: an exact code match and a listed MAC, with no date limit.
                    if ((GetMACAddress(mydates)) && (info.ToUpper() == producode.ToUpper()))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            catch (Exception e)
            {
                // Catches bad Base64, wrong key or padding, missing fields and malformed dates
                // alike, so the caller sees only false.
                return false;
            }

        }

        /// <summary>
        /// True when any local network interface's physical address equals one entry of the
        /// '~'-separated list. PhysicalAddress.ToString gives uppercase hex with no separators, and
        /// the comparison is exact and case-sensitive, so entries must be in that form.
        /// </summary>
        public static bool GetMACAddress(string MacAddress)
        {
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            bool status = false;
            // A null argument throws here; callers wrap this in try blocks that turn it into their
            // failure value.
            string[] invakuna = MacAddress.Split('~');
            foreach (NetworkInterface adapter in nics)
            {
                for (int i = 0; i < invakuna.Length; i++)
                {
                    // On the first match the inner loop breaks with status true; a non-match
                    // leaves status false only until a later entry or adapter matches.
                    if (invakuna[i] == adapter.GetPhysicalAddress().ToString())
                    {
                        status = true;
                        break;
                    }
                    else
                        status = false;
                }
                // Stops scanning adapters once one has matched, so the result is true as soon as
                // any adapter and entry pair agrees.
                if (status)
                    break;
            }

            return status;
        }


        /// <summary>
        /// Lists every adapter's physical address in the same hex form the overload compares
        /// against, one per line with a trailing newline; adapters without an address contribute
        /// blank lines.
        /// </summary>
        public static string GetMACAddress()
        {
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            string status = "";
            foreach (NetworkInterface adapter in nics)
            {
                status = status + adapter.GetPhysicalAddress().ToString() + "\n";
            }

            return status;
        }


        /// <summary>
        /// Reads the whole file and validates it against the current producode; a missing file
        /// gives false without decoding.
        /// </summary>
        public static bool getLic(string Str_Path)
        {

            if (System.IO.File.Exists(Str_Path))
            {
                string text1 = null;
                StreamReader streamReader1 = new StreamReader(Str_Path);
                text1 = streamReader1.ReadToEnd();
                streamReader1.Close();
                return Gartaro_Lic(text1);

            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Sets the shared producode before validating, and only when the file exists, so a missing
        /// file leaves the previous code in place.
        /// </summary>
        public static bool getLic(string Str_Path, string code)
        {

            if (System.IO.File.Exists(Str_Path))
            {
                // This assignment persists after the call, so later one-argument getLic calls
                // compare against this code too.
                producode = code;
                string text1 = null;
                StreamReader streamReader1 = new StreamReader(Str_Path);
                text1 = streamReader1.ReadToEnd();
                streamReader1.Close();
                return Gartaro_Lic(text1);

            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Inverse of Encrypt: Base64 to bytes, TripleDES-ECB decrypt with the MD5-derived key,
        /// then ASCII text; the public queries repeat these steps inline.
        /// </summary>
        private static string Decrypt(string myString)
        {
            TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
            desCrypto.Key = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(myKey));
            desCrypto.Mode = CipherMode.ECB;
            ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
            byte[] buffer = Convert.FromBase64String(myString);
            return ASCIIEncoding.ASCII.GetString(desDecrypt.TransformFinalBlock(buffer, 0, buffer.Length));
        }

        /// <summary>
        /// Produces licence text in the form every query decodes: ASCII bytes, TripleDES-ECB with
        /// the same key, then Base64.
        /// </summary>
        private static string Encrypt(string myString)
        {
            TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
            desCrypto.Key = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(myKey));
            desCrypto.Mode = CipherMode.ECB;
            ICryptoTransform desEncrypt = desCrypto.CreateEncryptor();
            // ASCII encoding turns any non-ASCII character into '?', so field values must be plain
            // ASCII to round-trip.
            byte[] buffer = ASCIIEncoding.ASCII.GetBytes(myString);
            return Convert.ToBase64String(desEncrypt.TransformFinalBlock(buffer, 0, buffer.Length));
        }

        /// <summary>
        /// Returns the integer in field 5 of the default licence file, without checking product
        /// code, MAC or dates; a missing file or any failure gives 1.
        /// </summary>
        public static int lic_Stream()
        {
            // BaseDirectory usually ends with a separator, which makes a doubled backslash that
            // Windows path handling accepts.
            String path = System.AppDomain.CurrentDomain.BaseDirectory + "\\config\\mv.lic";
            if (System.IO.File.Exists(path))
            {
                string text1 = null;
                StreamReader streamReader1 = new StreamReader(path);
                text1 = streamReader1.ReadToEnd();
                streamReader1.Close();
                String result = null;
                TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
                string[] totalalldetails = null;
                try
                {
                    desCrypto.Key = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(myKey));
                    desCrypto.Mode = CipherMode.ECB;
                    ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
                    byte[] buffer = Convert.FromBase64String(text1);
                    result = ASCIIEncoding.ASCII.GetString(desDecrypt.TransformFinalBlock(buffer, 0, buffer.Length));
                    totalalldetails = result.Split('+');
                    // Index 5 means the text needs at least six '+'-separated parts, one more than
                    // validity checking requires.
                    string hstream = totalalldetails[5].ToString();
                    return Convert.ToInt32(hstream);

                }
                catch (Exception e)
                {
                    // Failure and a stored value of 1 return the same result, so callers cannot
                    // tell them apart.
                    return 1;
                }
            }
            else
            {
                return 1;
            }
        }


        #region licstream from path
        /// <summary>
        /// Same as the parameterless overload but reads the given path.
        /// </summary>
        public static int lic_Stream(String path)
        {
            if (System.IO.File.Exists(path))
            {
                string text1 = null;
                StreamReader streamReader1 = new StreamReader(path);
                text1 = streamReader1.ReadToEnd();
                streamReader1.Close();
                string result = null;
                TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
                string[] totalalldetails = null;
                try
                {
                    desCrypto.Key = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(myKey));
                    desCrypto.Mode = CipherMode.ECB;
                    ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
                    byte[] buffer = Convert.FromBase64String(text1);
                    result = ASCIIEncoding.ASCII.GetString(desDecrypt.TransformFinalBlock(buffer, 0, buffer.Length));
                    totalalldetails = result.Split('+');


                    string hstream = totalalldetails[5].ToString();
                    return Convert.ToInt32(hstream);

                }
                catch (Exception e)
                {
                    return 1;
                }
            }
            else
            {
                return 1;
            }
        }
        #endregion

        /// <summary>
        /// Returns the licence's span in seconds, expiry (field 3) minus start (field 2); a 30-day
        /// span gives 2,592,000. The file read is outside the try, so a missing default file throws
        /// instead of returning -1.
        /// </summary>
        public static double totalTime()
        {
            String path = System.AppDomain.CurrentDomain.BaseDirectory + "\\config\\mv.lic";
            string text1 = null;
            // No File.Exists check precedes this read, unlike the validity queries.
            StreamReader streamReader1 = new StreamReader(path);
            text1 = streamReader1.ReadToEnd();
            streamReader1.Close();
            string result = null;
            TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
            string[] totalalldetails = null;
            try
            {
                desCrypto.Key = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(myKey));
                desCrypto.Mode = CipherMode.ECB;
                ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
                byte[] buffer = Convert.FromBase64String(text1);
                result = ASCIIEncoding.ASCII.GetString(desDecrypt.TransformFinalBlock(buffer, 0, buffer.Length));
                totalalldetails = result.Split('+');
                string fulldate = totalalldetails[3];
                string[] date = fulldate.Split('/');
                // Swaps the day and month parts so that the invariant culture, which reads
                // month/day/year, parses the stored day/month/year correctly.
                DateTime date1 = Convert.ToDateTime(date[1] + "/" + date[0] + "/" + date[2], CultureInfo.InvariantCulture);
                string sdata = totalalldetails[2];
                date = sdata.Split('/');
                DateTime date2 = Convert.ToDateTime(date[1] + "/" + date[0] + "/" + date[2], CultureInfo.InvariantCulture);
                // A negative result means the expiry precedes the start; decode or parse failures
                // return -1 instead.
                TimeSpan ts = date1 - date2;
                return ts.TotalSeconds;
            }
            catch (Exception e)
            {
                return -1;
            }

        }

        /// <summary>
        /// Same as the parameterless overload for the given path, and likewise throws when the file
        /// cannot be opened.
        /// </summary>
        public static double totalTime(string Str_Path)
        {
            string text1 = null;
            StreamReader streamReader1 = new StreamReader(Str_Path);
            text1 = streamReader1.ReadToEnd();
            streamReader1.Close();
            string result = null;
            TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
            string[] totalalldetails = null;
            try
            {
                desCrypto.Key = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(myKey));
                desCrypto.Mode = CipherMode.ECB;
                ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
                byte[] buffer = Convert.FromBase64String(text1);
                result = ASCIIEncoding.ASCII.GetString(desDecrypt.TransformFinalBlock(buffer, 0, buffer.Length));
                totalalldetails = result.Split('+');
                string fulldate = totalalldetails[3];
                string[] date = fulldate.Split('/');
                DateTime date1 = Convert.ToDateTime(date[1] + "/" + date[0] + "/" + date[2], CultureInfo.InvariantCulture);
                string sdata = totalalldetails[2];
                date = sdata.Split('/');
                DateTime date2 = Convert.ToDateTime(date[1] + "/" + date[0] + "/" + date[2], CultureInfo.InvariantCulture);
                TimeSpan ts = date1 - date2;
                return ts.TotalSeconds;
            }
            catch (Exception e)
            {
                return -1;
            }

        }

        /// <summary>
        /// Days from today's midnight to the expiry date: expiry five days ahead gives 5, today
        /// gives 0, past dates go negative. A code equal to pcode without "-TEMP" returns the fixed
        /// 100 instead. Neither case checks MAC, and a missing file throws.
        /// </summary>
        public static double totaldays(string pcode)
        {
            String path = System.AppDomain.CurrentDomain.BaseDirectory + "\\config\\mv.lic";
            string text1 = null;
            StreamReader streamReader1 = new StreamReader(path);
            text1 = streamReader1.ReadToEnd();
            streamReader1.Close();
            string result = null;
            TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
            string[] totalalldetails = null;
            try
            {
                desCrypto.Key = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(myKey));
                desCrypto.Mode = CipherMode.ECB;
                ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
                byte[] buffer = Convert.FromBase64String(text1);
                result = ASCIIEncoding.ASCII.GetString(desDecrypt.TransformFinalBlock(buffer, 0, buffer.Length));
                totalalldetails = result.Split('+');
                string days = totalalldetails[3].ToString();
                DateTime datefrom = DateTime.ParseExact(days, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                // Date drops the time of day, so both sides are at midnight and the result is a
                // whole number of days.
                DateTime dateto = DateTime.Now.Date;
                // Only the exact code marks a permanent licence; a "-TEMP" code falls through to
                // the day count.
                if (totalalldetails[0].ToString().ToUpper() == pcode.ToUpper())
                    return 100;
                else
                    return (datefrom.Subtract(dateto).TotalDays);
            }
            catch (Exception e)
            {
                // Covers decode, index and parse failures; the file read above is outside this
                // try.
                return -1;
            }

        }


        /// <summary>
        /// Same as totaldays(pcode) for an explicit path.
        /// </summary>
        public static double totaldays(string pcode, string Str_Path)
        {
            string text1 = null;
            StreamReader streamReader1 = new StreamReader(Str_Path);
            text1 = streamReader1.ReadToEnd();
            streamReader1.Close();
            string result = null;
            TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
            string[] totalalldetails = null;
            try
            {
                desCrypto.Key = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(myKey));
                desCrypto.Mode = CipherMode.ECB;
                ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
                byte[] buffer = Convert.FromBase64String(text1);
                result = ASCIIEncoding.ASCII.GetString(desDecrypt.TransformFinalBlock(buffer, 0, buffer.Length));
                totalalldetails = result.Split('+');
                string days = totalalldetails[3].ToString();
                DateTime datefrom = DateTime.ParseExact(days, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                DateTime dateto = DateTime.Now.Date;
                if (totalalldetails[0].ToString().ToUpper() == pcode.ToUpper())
                    return 100;
                else
                    return (datefrom.Subtract(dateto).TotalDays);
            }
            catch (Exception e)
            {
                return -1;
            }

        }

        /// <summary>
        /// Returns a display string: the raw expiry field for a time-limited licence on a listed
        /// machine, "Permanent License" for a permanent one, "Invalid License" otherwise, and
        /// "Unknown" for a missing file or any decode failure.
        /// </summary>
        public static string expiredate(string pcode)
        {
            string date = "";
            String path = System.AppDomain.CurrentDomain.BaseDirectory + "\\config\\mv.lic";
            if (System.IO.File.Exists(path))
            {
                string text1 = null;
                StreamReader streamReader1 = new StreamReader(path);
                text1 = streamReader1.ReadToEnd();
                streamReader1.Close();
                String result = null;
                TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
                string[] totalalldetails = null;
                try
                {
                    desCrypto.Key = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(myKey));
                    desCrypto.Mode = CipherMode.ECB;
                    ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
                    byte[] buffer = Convert.FromBase64String(text1);
                    result = ASCIIEncoding.ASCII.GetString(desDecrypt.TransformFinalBlock(buffer, 0, buffer.Length));
                    totalalldetails = result.Split('+');
                    // The time-limited test comes first and checks no dates, so an expired
                    // temporary licence still returns its expiry text here.
                    if ((totalalldetails[0].ToString().ToUpper() == pcode.ToUpper() + "-TEMP") && (GetMACAddress(totalalldetails[4].ToString())))
                    {
                        // Returned exactly as stored, still in dd/MM/yyyy form.
                        date = totalalldetails[3].ToString();
                    }
                    else
                    {
                        // A code match without a listed MAC, or a MAC match with a different code,
                        // both fall to "Invalid License".
                        if ((GetMACAddress(totalalldetails[4].ToString())) && (totalalldetails[0].ToString().ToUpper() == pcode.ToUpper()))
                        {
                            date = "Permanent License";
                        }
                        else
                            date = "Invalid License";
                    }
                    return date;

                }
                catch (Exception e)
                {
                    // Also reached when pcode is null, since ToUpper throws inside the try.
                    return "Unknown";
                }
            }
            else
            {
                return "Unknown";
            }
        }


        /// <summary>
        /// Same as expiredate(pcode) for an explicit path.
        /// </summary>
        public static string expiredate(string pcode, string Str_Path)
        {
            string date = "";

            if (System.IO.File.Exists(Str_Path))
            {
                string text1 = null;
                StreamReader streamReader1 = new StreamReader(Str_Path);
                text1 = streamReader1.ReadToEnd();
                streamReader1.Close();
                String result = null;
                TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
                string[] totalalldetails = null;
                try
                {
                    desCrypto.Key = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(myKey));
                    desCrypto.Mode = CipherMode.ECB;
                    ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
                    byte[] buffer = Convert.FromBase64String(text1);
                    result = ASCIIEncoding.ASCII.GetString(desDecrypt.TransformFinalBlock(buffer, 0, buffer.Length));
                    totalalldetails = result.Split('+');
                    if ((totalalldetails[0].ToString().ToUpper() == pcode.ToUpper() + "-TEMP") && (GetMACAddress(totalalldetails[4].ToString())))
                    {
                        date = totalalldetails[3].ToString();
                    }
                    else
                    {
                        if ((GetMACAddress(totalalldetails[4].ToString())) && (totalalldetails[0].ToString().ToUpper() == pcode.ToUpper()))
                        {
                            date = "Permanent License";
                        }
                        else
                            date = "Invalid License";
                    }
                  
                    return date;

                }
                catch (Exception e)
                {
                    return "Unknown";
                }
            }
            else
            {
                return "Unknown";
            }
        }

        /// <summary>
        /// Returns field 4, the raw '~'-separated MAC list, from the default file; a decode failure
        /// or too few fields gives an empty string, while a missing file throws because the read is
        /// outside the try.
        /// </summary>
        public static string getdecoderid()
        {
           String path = System.AppDomain.CurrentDomain.BaseDirectory + "\\config\\mv.lic";
            string text1 = null;
            // No File.Exists check precedes this read.
            StreamReader streamReader1 = new StreamReader(path);
            text1 = streamReader1.ReadToEnd();
            streamReader1.Close();
            String result = null;
            TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
            string[] totalalldetails = null;
            string status = "";
            try
            {
                desCrypto.Key = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(myKey));
                desCrypto.Mode = CipherMode.ECB;
                ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
                byte[] buffer = Convert.FromBase64String(text1);
                result = ASCIIEncoding.ASCII.GetString(desDecrypt.TransformFinalBlock(buffer, 0, buffer.Length));
                totalalldetails = result.Split('+');
                // Returned as stored, separators included, with no comparison against local
                // adapters.
                status = totalalldetails[4].ToString();
 
                return status;
            }
            catch (Exception e)
            {
                // status is still empty here because the assignment above is the last step that
                // can fail.
                return status;
            }
        }

     
        /// <summary>
        /// True only for a permanent licence, meaning an exact code match plus a listed MAC;
        /// time-limited, mismatched, missing or undecodable licences all give false.
        /// </summary>
        public static bool lictype(string pcode)
        {
            
            bool status = false;
            String path = System.AppDomain.CurrentDomain.BaseDirectory + "\\config\\mv.lic";
            if (System.IO.File.Exists(path))
            {
                string text1 = null;
                StreamReader streamReader1 = new StreamReader(path);
                text1 = streamReader1.ReadToEnd();
                streamReader1.Close();
                String result = null;
                TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
                string[] totalalldetails = null;
                try
                {
                    desCrypto.Key = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(myKey));
                    desCrypto.Mode = CipherMode.ECB;
                    ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
                    byte[] buffer = Convert.FromBase64String(text1);
                    result = ASCIIEncoding.ASCII.GetString(desDecrypt.TransformFinalBlock(buffer, 0, buffer.Length));
                    totalalldetails = result.Split('+');
                    // Checked first so a matching "-TEMP" licence on a listed machine is reported
                    // as not permanent.
                    if ((totalalldetails[0].ToString().ToUpper() == pcode.ToUpper() + "-TEMP") && (GetMACAddress(totalalldetails[4].ToString())))
                    {
                        status = false;
                    }
                    else
                    {
                        // Same permanent test as Gartaro_Lic, again without dates, so the expiry
                        // fields are not parsed here.
                        if ((GetMACAddress(totalalldetails[4].ToString())) && (totalalldetails[0].ToString().ToUpper() == pcode.ToUpper()))
                        {
                            status = true;
                        }
                        else
                            status = false;
                    }
                    return status;

                }
                catch (Exception e)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }


        /// <summary>
        /// Same as lictype(pcode) for an explicit path.
        /// </summary>
        public static bool lictype(string pcode, string Str_Path)
        {

            bool status = false;
            if (System.IO.File.Exists(Str_Path))
            {
                string text1 = null;
                StreamReader streamReader1 = new StreamReader(Str_Path);
                text1 = streamReader1.ReadToEnd();
                streamReader1.Close();
                String result = null;
                TripleDESCryptoServiceProvider desCrypto = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider hashMD5Provider = new MD5CryptoServiceProvider();
                string[] totalalldetails = null;
                try
                {
                    desCrypto.Key = hashMD5Provider.ComputeHash(ASCIIEncoding.ASCII.GetBytes(myKey));
                    desCrypto.Mode = CipherMode.ECB;
                    ICryptoTransform desDecrypt = desCrypto.CreateDecryptor();
                    byte[] buffer = Convert.FromBase64String(text1);
                    result = ASCIIEncoding.ASCII.GetString(desDecrypt.TransformFinalBlock(buffer, 0, buffer.Length));
                    totalalldetails = result.Split('+');
                    if ((totalalldetails[0].ToString().ToUpper() == pcode.ToUpper() + "-TEMP") && (GetMACAddress(totalalldetails[4].ToString())))
                    {
                        status = false;
                    }
                    else
                    {
                        if ((GetMACAddress(totalalldetails[4].ToString())) && (totalalldetails[0].ToString().ToUpper() == pcode.ToUpper()))
                        {
                            status = true;
                        }
                        else
                            status = false;
                    }
                    return status;

                }
                catch (Exception e)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Returns the still-encrypted file text exactly as read, or an empty string when the
        /// default file is absent.
        /// </summary>
        public static string getLickey()
        {
            String path = System.AppDomain.CurrentDomain.BaseDirectory + "\\config\\mv.lic";
            if (System.IO.File.Exists(path))
            {
                string text1 = null;
                StreamReader streamReader1 = new StreamReader(path);
                text1 = streamReader1.ReadToEnd();
                streamReader1.Close();
                return text1;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Same as the parameterless overload for an explicit path.
        /// </summary>
        public static string getLickey(string Str_Path)
        {
            if (System.IO.File.Exists(Str_Path))
            {
                string text1 = null;
                StreamReader streamReader1 = new StreamReader(Str_Path);
                text1 = streamReader1.ReadToEnd();
                streamReader1.Close();
                return text1;
            }
            else
            {
                return "";
            }
        }

        #endregion
    }
}
