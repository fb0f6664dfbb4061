// Stand-in for the maker's licensing library, which no package registry serves. It keeps the
// unlock keys for real, one registry value per key (name: the key, data: its "version,PLATFORM"
// value) under HKEY_CURRENT_USER\Software\LicenseKeyStore. It cannot decode keys: the key check is
// a licence check and stays in force, so no key is ever accepted by it.
using Microsoft.Win32;

namespace Syncfusion.Licensing
{
    public class LicenseManager
    {
        private const string StoreKey = @"Software\LicenseKeyStore";

        public string[] GetAllKeys()
        {
            using (RegistryKey store = Registry.CurrentUser.OpenSubKey(StoreKey))
                return store == null ? new string[0] : store.GetValueNames();
        }

        public void AddKey(string key, string value)
        {
            using (RegistryKey store = Registry.CurrentUser.CreateSubKey(StoreKey))
                store.SetValue(key, value);
        }

        public void RemoveKey(string key)
        {
            using (RegistryKey store = Registry.CurrentUser.CreateSubKey(StoreKey))
                store.DeleteValue(key);
        }

        /// <summary>
        /// Keys cannot be decoded here: no key yields details, so FormMain refuses every new key.
        /// </summary>
        public string GetKeyDiagnosticInformation(string key)
        {
            return null;
        }

        public string GetPlatforms(string key)
        {
            return string.Empty;
        }
    }
}
