/*
 * Builds a machine fingerprint from the WMI baseboard properties. GetVerboseMachineIdentification
 * joins their values, and GetMachineIdentification MD5-hashes that string to uppercase hex.
 * Get32MachineIdentification reshapes the hash behind four letters of a product prefix, swapping
 * some hex characters for letters.
 */
using System;
using System.Management;
using System.Text;
using System.Security.Cryptography;

namespace BeldaLix {
    public class ProductMachineIdentification {

        /// <summary>
        /// prodPrefix needs at least four characters or Substring throws. The result is those four
        /// uppercased plus the first 28 hash characters, so 32 in all.
        /// </summary>
        public static string Get32MachineIdentification(string prodPrefix) {
            string mid = GetMachineIdentification();
            StringBuilder ret = new StringBuilder();
            ret.Append(prodPrefix.Substring(0, 4).ToUpper());
            foreach (char c in mid.ToCharArray()) {
                if (ret.Length < 32) {
                    // The characters 0, 1 and E become H, P and W; for example, a hash starting
                    // 0E1A gives HWPA.
                    if (c == '0') {
                        ret.Append('H');
                    }
                    else if (c == '1') {
                        ret.Append('P');
                    }
                    else if (c == 'E') {
                        ret.Append('W');
                    }
                    else
                        ret.Append(c);
                }
                else
                    break;
            }
            return ret.ToString();
        }

        public static string GetMachineIdentification() {
            // Uses the non-debug form, so the hashed string holds only values and separators. If
            // the query yields nothing, the hash of the empty string is still returned.
            string result = GetMD5Hash(GetVerboseMachineIdentification(false));
            return result.ToUpper();
        }

        public static string GetVerboseMachineIdentification(bool debugVersion) {
            string vmid = string.Empty;
            try {
                // Any WMI failure is swallowed, leaving whatever was collected before it.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_baseboard");
                foreach (ManagementObject wmi in searcher.Get()) {
                    vmid += GetMoInfo(wmi, "Manufacturer", "|", debugVersion);
                    vmid += GetMoInfo(wmi, "Product", "|", debugVersion);
                    vmid += GetMoInfo(wmi, "SerialNumber", "|", debugVersion);
                    vmid += GetMoInfo(wmi, "PartNumber", "|", debugVersion);
                    vmid += GetMoInfo(wmi, "Version", "|", debugVersion);
                }
            }
            catch {
            }
            return vmid;
        }

        private static string GetMoInfo(ManagementObject mo, string name, string separator, bool debugVersion) {
            // A missing property adds nothing, not even its separator, so later values move up
            // rather than leaving an empty slot.
            if (mo[name] != null) {
                if (debugVersion) {
                    return string.Format("\n{0} = {1}", name, mo[name].ToString().Trim().Replace(" ", "").Replace(":", "") + separator);
                }
                else
                    return mo[name].ToString().Trim().Replace(" ", "").Replace(":", "") + separator;
            }
            return "";
        }

        private static string GetMD5Hash(string input) {
            MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
            byte[] bs = System.Text.Encoding.UTF8.GetBytes(input);
            bs = x.ComputeHash(bs);
            StringBuilder s = new StringBuilder();

            foreach (byte b in bs) {
                s.Append(b.ToString("x2").ToLower());
            }

            return s.ToString();
        }

    }
}
