/*
 * Keeps a license made of licensed systems, each a name and a MAC address, plus an expiration
 * date, and checks whether the running machine is covered. Systems arrive either as plain
 * "NAME,MAC" lines or from a license key. A license key holds the same lines after an "EXP:" line,
 * encrypted by TDESCipher and base64-encoded, with optional header and footer lines. The
 * constructor sets TDESCipher.Key, a static value, so the most recently constructed instance
 * decides the key for every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.NetworkInformation;

using System.Text.RegularExpressions;


using System.Security.Cryptography;

namespace Pelmemex.C1.Programmability
{
    public class C1Licensing
    {
        /// <summary>
        /// Writes each byte as two uppercase hex digits joined by dashes, e.g. bytes 01 58 FD 3E 1D
        /// 0A give "01-58-FD-3E-1D-0A". A null address or an empty byte array gives an empty
        /// string.
        /// </summary>
        private static string GetMACAddress(PhysicalAddress address)
        {
            if (address == null)
                return string.Empty;

            string result = string.Empty;
            byte[] bytes = address.GetAddressBytes();
            for (int i = 0; i < bytes.Length; i ++)
            {
                result += bytes[i].ToString("X2");
                if (i != (bytes.Length - 1))
                {
                    result += "-";
                }
            }
            return result;
        }

        /// <summary>
        /// Picks the first interface in enumeration order whose status is Up; null when none is up,
        /// which GetMACAddress turns into an empty string.
        /// </summary>
        private static PhysicalAddress GetThisSystemFirstPhysicalAddress()
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if(nic.OperationalStatus == OperationalStatus.Up)
                    return nic.GetPhysicalAddress();
            }

            return null;
        }

        /// <summary>
        /// The name is uppercased, giving a line in the shape ReadSystemConfigurationFileString
        /// accepts when the name has no spaces and the address has six bytes.
        /// </summary>
        public static string GetThisSystemConfiguration()
        {
            return string.Format("{0},{1}",
                Environment.MachineName.ToUpper(),
                GetMACAddress(GetThisSystemFirstPhysicalAddress()));
        }

        public class C1SystemConfiguration
        {
            private String systemName;
            private String macAddress;
            public C1SystemConfiguration(string system, string mac)
            {
                systemName = system;
                macAddress = mac;
            }
            public override string ToString()
            {
                return string.Format("{0} [{1}]", systemName, macAddress);
            }

            public string SystemName
            {
                get { return systemName; }
            }

            public string MACAddress
            {
                get { return macAddress; }
            }
        }

        private List<C1SystemConfiguration> systems = new List<C1SystemConfiguration>();
        private string encryptedLicenseText = string.Empty;
        /// <summary>
        /// Stays DateTime.MinValue until a key with an EXP line is read, so IsLicenseExpired
        /// reports true before that.
        /// </summary>
        private DateTime licenseExpirationUTC = DateTime.MinValue;

        public C1Licensing(string key)
        {
            if(string.IsNullOrWhiteSpace(key))
                throw new Exception("No key provided for encryption");
            // Static field, so this changes the key for every other C1Licensing instance too.
            TDESCipher.Key = key;
        }

        public C1SystemConfiguration[] Systems
        {
            get
            {
                return systems.ToArray();
            }
        }

        public string EncryptedLicenseText
        {
            get { return encryptedLicenseText; }
        }

        public DateTime LicenseExpirationUTC
        {
            get { return licenseExpirationUTC; }
        }


        public bool IsLicenseExpired()
        {
            //Date values in key are always in universal time.

            //Expiration dates are date only.
            //Todays date must be on or before the expiration date.

            DateTime expiration = licenseExpirationUTC.ToLocalTime();

            // Expired only when the expiration date is strictly before today's local date, so an
            // expiration of 12/11 holds through all of 12/11. A parsed expiration has Unspecified
            // kind, which ToLocalTime treats as UTC.
            if (expiration.Date < DateTime.Now.Date)
                return true;

            return false;
        }


        public bool IsThisSystemLicensed()
        {
            if(IsLicenseExpired()) return false;

            // A match needs a stored MAC to equal, as exact text, the dash form of an Up
            // interface's address, so entries stored with colons never match; the first match
            // returns true.
            bool match = false;
            foreach (C1SystemConfiguration sys in systems)
            {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if(nic.OperationalStatus != OperationalStatus.Up)
                        continue;
                    string nicMAC = GetMACAddress(nic.GetPhysicalAddress());
                    if (nicMAC == sys.MACAddress)
                        match = true;

                    if(match == true)
                        return true;
                }
            }
            return match;
        }


        /// <summary>
        /// Leaves the license expired and empty; TDESCipher.Key is kept.
        /// </summary>
        public void Clear()
        {
            systems.Clear();
            encryptedLicenseText = string.Empty;
            licenseExpirationUTC = DateTime.MinValue;
        }

        private string GetSystemConfigurationText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (C1SystemConfiguration sys in systems)
            {
                sb.AppendFormat("{0},{1}{2}", sys.SystemName, sys.MACAddress, Environment.NewLine);
            }
            return sb.ToString();
        }

        public string GetLicenseKeyText(bool includeHeader, DateTime exp)
        {
            StringBuilder sb = new StringBuilder();
            System.Globalization.CultureInfo enUs = new System.Globalization.CultureInfo("en-US");
            // The "g" pattern in en-US drops seconds, e.g. "12/11/2012 4:25 AM". ToUniversalTime
            // leaves Utc values alone but shifts Local and Unspecified ones, which is why
            // ReadLicenseKeyString marks its value as Utc first.
            sb.AppendLine("EXP:" + exp.ToUniversalTime().ToString("g", enUs));
            sb.Append(GetSystemConfigurationText());

            string sblk = TDESCipher.Encrypt(sb.ToString());
            if(includeHeader)
                sblk = "----BEGIN_KEY----" + Environment.NewLine + sblk;
            if (includeHeader)
                sblk += Environment.NewLine + "----END_KEY----";

            return sblk;
        }

        /// <summary>
        /// This method is for instrument software to check whether the Key
        /// has been loaded for this system.  Also is used by Analysis software 
        /// to pre-load the key value from the license manager's System File if available.
        /// </summary>
        /// <returns>A string containing MAC addresses separated by commas
        /// The system MAC address is available via C1Licensing.GetThisSystemConfiguration()</returns>
        public string GetLicensedMACAddresses()
        {
            List<string> macs = new List<string>();
            foreach(C1SystemConfiguration sys in systems)
                macs.Add(sys.MACAddress);

            return string.Join(@",", macs);
        }

        /// <summary>
        /// Reads in text that contains system configuration information.
        /// The text is not supposed to be encrypted.
        /// Each line contains the system name and a MAC address.
        /// 
        /// Example:
        /// ORDOS,01-58-FD-3E-1D-0A
        /// TIGRIS,01-5D-FD-7E-3D-21
        /// </summary>
        /// <param name="systemdata">The system configuration text</param>
        public void ReadSystemConfigurationFileString(string systemdata)
        {
            // Unanchored, so a line only has to contain NAME,MAC; hex must be uppercase, with ':'
            // or '-' between bytes. Group 1 is the name, group 2 the address as written; the
            // greedy \S+ makes "A,B,01-..." yield the name "A,B".
            string systemRegex = @"(\S+),(([0-9A-F]{2}[:-]){5}([0-9A-F]{2}))";
            using (System.IO.StringReader sr = new System.IO.StringReader(systemdata))
            {
                string line = "";
                while ((line = sr.ReadLine()) != null)
                {
                    if (string.IsNullOrWhiteSpace(line))
                        continue;
                    Match m = Regex.Match(line, systemRegex);
                    // Lines added before the bad line stay in the list.
                    if (!m.Success)
                        throw new ArgumentException("Text line is not a valid system configuration line");
                    //Ignore duplicates
                    if (systems.FirstOrDefault(x => 
                        (x.SystemName == m.Groups[1].Value && x.MACAddress == m.Groups[2].Value)) == null)
                    {
                        // Skipped only when name and MAC both match; the same MAC under another
                        // name becomes a second entry.
                        systems.Add(new C1SystemConfiguration(m.Groups[1].Value, m.Groups[2].Value));
                    }
                }
            }
        }

        public void ReadSystemConfigurationFile(string filename)
        {
            ReadSystemConfigurationFileString(System.IO.File.ReadAllText(filename));
        }

        /// <summary>
        /// Reads in BASE-64-encoded TDES-encrypted text to add systems and
        /// the license expiration date into the Licensing API
        /// 
        /// Example:
        /// EXP:12/11/2012 4:25 AM
        /// ORDOS,01-58-FD-3E-1D-0A
        /// TIGRIS,01-5D-FD-7E-3D-21
        /// </summary>
        /// <param name="text">The license key text</param>
        /// <param name="clearFirst">Whether to remove the known systems first</param>
        public void ReadLicenseKeyString(string text, bool clearFirst)
        {
            // Only systems are cleared; the old expiration stays unless the key has an EXP line.
            if (clearFirst)
                systems.Clear();
            // Emptied first, so an exception or blank decrypt leaves no stale text; at the end it
            // is rebuilt from the merged state and may differ from the input.
            encryptedLicenseText = string.Empty;

            text = text.Replace("----BEGIN_KEY----", "");
            text = text.Replace("----END_KEY----", "");
            text = text.Trim();

            string sblk = TDESCipher.Decrypt(text);
            if (string.IsNullOrWhiteSpace(sblk))
                return;
            string systemRegex = @"(\S+),(([0-9A-F]{2}[:-]){5}([0-9A-F]{2}))";
            // \S+ stops at the first space, so "EXP:12/11/2012 4:25 AM" captures "12/11/2012" and
            // the expiration becomes midnight of that date.
            string expirationRegex = @"EXP:(\S+)";

            System.Globalization.CultureInfo enUs = new System.Globalization.CultureInfo("en-US");

            using (System.IO.StringReader sr = new System.IO.StringReader(sblk))
            {
                string line = "";
                while ((line = sr.ReadLine()) != null)
                {
                    if (string.IsNullOrWhiteSpace(line))
                        continue;

                    Match e = Regex.Match(line, expirationRegex);
                    if (e.Success)
                    {
                        licenseExpirationUTC = DateTime.Parse(e.Groups[1].Value, enUs);
                    }

                    // Lines matching neither pattern are ignored, whereas the configuration reader
                    // throws.
                    Match m = Regex.Match(line, systemRegex);
                    if (m.Success)
                    {
                        string system = m.Groups[1].Value;
                        string mac = m.Groups[2].Value;
                        //Pull out the same mac...
                        systems.RemoveAll((x) => { return x.MACAddress == mac; });
                        // Removing by MAC first means the last line for an address wins, name
                        // included.
                        systems.Add(new C1SystemConfiguration(system, mac));
                    }
                }
            }

            //Create the encrypted text so it is available for the user to store if needed
            encryptedLicenseText = GetLicenseKeyText(true, DateTime.SpecifyKind(licenseExpirationUTC, DateTimeKind.Utc));
        }

        public void ReadLicenseKeyFile(string filename, bool clear)
        {
            string fileData = System.IO.File.ReadAllText(filename);
            ReadLicenseKeyString(fileData, clear);
        }




    }
}
