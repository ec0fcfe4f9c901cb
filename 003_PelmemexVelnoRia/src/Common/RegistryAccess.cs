/*
 * Two static helpers share one fixed subkey of the local-machine hive. The getter opens that
 * subkey read-only, and the setter creates it if it is absent. Each helper disposes the key before
 * it returns.
 */
using System;
using Microsoft.Win32;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// Values under HKEY_LOCAL_MACHINE\SOFTWARE\Pelmemex\VelnoRia. Written from its callers
    /// (XML_FILE_PATH). A value that cannot be read or written gives false.
    /// </summary>
    public class RegistryAccess
    {
        public const string SystemConfigFileName = "SystemConfigFileName";
        private const string VelnoRiaKey = "SOFTWARE\\Pelmemex\\VelnoRia";

        public static bool GetLocalMachineValue(string strName, out string strValue)
        {
            strValue = null;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(VelnoRiaKey))
                {
                    if (key == null)
                        return false;
                    // The "as string" cast turns a value of another registry kind, such as a DWORD
                    // or binary value, into null. That makes it report false, just like a missing
                    // name.
                    strValue = key.GetValue(strName) as string;
                    return strValue != null;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool SetLocalMachineValue(string strName, string strValue)
        {
            try
            {
                // CreateSubKey returns the key opened for writing. A process without write rights
                // on HKLM throws here, and the catch below turns that into false.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(VelnoRiaKey))
                {
                    key.SetValue(strName, strValue);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
