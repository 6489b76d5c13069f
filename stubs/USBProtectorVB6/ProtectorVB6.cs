// Stand-in for the VB6 COM protection library (a Windows COM DLL that can't be had here). It
// hands on to Protection.Net's Protector with the unlock code it was given, so it stays locked
// under any code that Protector refuses.
using Protection.Net;

namespace USBProtectorVB6
{
    public interface ProtectorVB6
    {
        void UnlockProtection(string unlockCode);

        string GenerateKey(ref string keyFilePath);
    }

    public class ProtectorVB6Class : ProtectorVB6
    {
        private Protector mProtector;

        public void UnlockProtection(string unlockCode)
        {
            mProtector = new Protector(unlockCode);
        }

        /// <summary>
        /// The Windows key for the drive of keyFilePath, or null while locked.
        /// </summary>
        public string GenerateKey(ref string keyFilePath)
        {
            return mProtector == null ? null : mProtector.GenerateKey(keyFilePath, true);
        }
    }
}
