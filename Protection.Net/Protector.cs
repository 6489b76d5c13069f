using System;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace Protection.Net
{
    public class Protector
    {
        private bool mUnlocked;

        public Protector(string key)
        {
            if (key.Length == 14)
            {
                key = key.Replace('4', '3').Replace('0', '4');

                if (key.Substring(key.Length - 8) == "61345345")
                {
                    mUnlocked = !mUnlocked;
                }
            }
        }

        public string GenerateKey(string path, bool windows = true)
        {
            if (!mUnlocked)
            {
                return null;
            }

            if (windows)
            {
                return GenerateWindowsKey(path);
            }
            return GenerateMacKey(path);
        }

        private string GenerateWindowsKey(string path)
        {
            string id = GetSerialNumber(path);

            StringBuilder hash = new StringBuilder();

            using (MD5 md5 = MD5.Create())
            {
                byte[] asciiBytes = Encoding.ASCII.GetBytes(id + "<windows-key-salt>");

                foreach (byte b in md5.ComputeHash(asciiBytes))
                {
                    hash.Append(b.ToString("X2"));
                }
            }

            return new Guid(hash.ToString()).ToString("D").ToUpper();
        }

        private string GenerateMacKey(string path)
        {
            string id = GetSerialNumber(path);

            StringBuilder hash = new StringBuilder();

            using (MD5 md5 = MD5.Create())
            {
                byte[] asciiBytes = Encoding.ASCII.GetBytes(id + "<mac-key-salt>");

                foreach (byte b in md5.ComputeHash(asciiBytes))
                {
                    hash.Append(b.ToString("X2"));
                }
            }

            return hash.ToString();
        }

        public string ObfuscateKey(string key)
        {
            // Randomly insert hex values

            Random rnd = new Random();

            for (int i = 0; i < 12; ++i)
            {
                int pos = rnd.Next(0, key.Length - 1);
                char rndChar = Convert.ToChar(rnd.Next('A', 'F'));
                key = key.Substring(0, pos) + rndChar + key.Substring(pos);
            }

            // Add dashes

            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < key.Length; ++i)
            {
                if (i == 8 || i == 12 || i == 16 || i == 20)
                {
                    builder.Append('-');
                }

                builder.Append(key[i]);
            }

            return builder.ToString();
        }

        public bool ValidateKey(string key, string path, bool windows = true)
        {
            if (!mUnlocked)
            {
                return false;
            }

            if (windows)
            {
                return ValidateWindowsKey(key, path);
            }
            return ValidateMacKey(key, path);
        }

        private bool ValidateWindowsKey(string key, string path)
        {
            return key == GenerateWindowsKey(path);
        }

        private bool ValidateMacKey(string key, string path)
        {
            return key == GenerateMacKey(path);
        }

        private string GetSerialNumber(string path)
        {
            try
            {
                string sn = null;

                using (var logicalDisk2Partition = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDiskToPartition").Get())
                using (var diskDrive = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive").Get())
                {
                    foreach (ManagementBaseObject obj in logicalDisk2Partition)
                    {
                        string diskId;

                        if ((obj["Dependent"] as string).Contains(path.Substring(0, 2)))
                        {
                            diskId = (obj["Antecedent"] as string).Split('#').ElementAt(1).Split(',').First();

                            foreach (ManagementBaseObject disk in diskDrive)
                            {
                                if ((disk["Name"] as string).Contains("PHYSICALDRIVE" + diskId))
                                {
                                    sn = (disk["PNPDeviceID"] as string).Split('\\').Last().Split('&').First();
                                }
                            }
                        }
                    }

                    return sn;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
