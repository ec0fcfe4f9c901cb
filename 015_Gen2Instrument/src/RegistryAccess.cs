using System;
using Microsoft.Win32;

namespace Gen2Instrument
{
    /// <summary>
    ///  Class provides standard reading and writing of registry keys.
    /// </summary>
    public class RegistryAccess
    {
        /// <summary>
        /// When null or empty, the Priletor keys have no application sub-key.
        /// </summary>
        public static string ApplicationKey;

        /// <summary>
        /// Registry.CurrentUser converts to its hive name, giving a full key path of the form that
        /// Registry.GetValue expects.
        /// </summary>
        public static string PelmemexKey = Registry.CurrentUser + "\\SOFTWARE\\Pelmemex";

        /// <summary>
        /// For example, with ApplicationKey "Lab" this yields the CurrentUser path ending in
        /// "\SOFTWARE\Pelmemex\Priletor\Lab".
        /// </summary>
        public static string PriletorKey
        {
            get 
            { 
                if (String.IsNullOrEmpty(ApplicationKey))
                {
                    return PelmemexKey + "\\Priletor";
                }
                else
                {
                    return PelmemexKey + "\\Priletor" + "\\" + ApplicationKey;
                }
            }
        }

        /// <summary>
        /// Same layout as PelmemexKey but under the machine-wide hive.
        /// </summary>
        public static string PelmemexLocalMachineKey = Registry.LocalMachine + "\\SOFTWARE\\Pelmemex";

        public static string PriletorLocalMachineKey
        {
            get
            {
                if (String.IsNullOrEmpty(ApplicationKey))
                {
                    return PelmemexLocalMachineKey + "\\Priletor";
                }
                else
                {
                    return PelmemexLocalMachineKey + "\\Priletor" + "\\" + ApplicationKey;
                }
            }
        }

        /// <summary>
        /// Holds only the message of the latest exception; it is never cleared on success, so it
        /// may describe an older failure.
        /// </summary>
        public static string m_strErrorString = null;

        #region member functions
        /// <summary>
        ///  Gets a boolean value for the specified registry key
        /// </summary>
        /// <param name="strValueName">
        ///  The registry key that is to have data retrieved
        /// </param>
        /// <param name="bReturned">
        /// The retrieved value
        /// </param>
        /// <returns>
        /// True on success, false for failure where m_strErrorString is also set to describe the failure
        /// </returns>
        public static bool GetValue(string strValueName, out bool bReturned)
        {
            // Reads from the per-user Priletor key, so changing ApplicationKey changes which values
            // are seen.
            object objKeyvalue = null;
            try
            {
                object defaultValue = null;
                objKeyvalue = Registry.GetValue(PriletorKey, strValueName, defaultValue);
            }
            catch (Exception ex)
            {
                m_strErrorString = ex.Message;
                bReturned = false;
                return false;
            }

            // A missing key or value returns false without setting m_strErrorString, so a stale
            // message may remain.
            if (objKeyvalue == null)
            {
                bReturned = false;
                return false;
            }

            try
            {
                // String data converts only from "True" or "False" in any case; a DWORD converts
                // as nonzero to true.
                bReturned = Convert.ToBoolean(objKeyvalue);
            }
            catch (Exception ex)
            {
                m_strErrorString = ex.Message;
                bReturned = false;
                return false;
            }
            return true;
        } //END:    public static bool GetValue(string strValueName, out bool bReturned)

        /// <summary>
        ///  Gets a string value for the specified registry key
        /// </summary>
        /// <param name="strValueName">
        ///  The registry key that is to have data retrieved
        /// </param>
        /// <param name="StrReturned">
        /// The retrieved value
        /// </param>
        /// <returns>
        /// True on success, false for failure where m_strErrorString is also set to describe the failure
        /// </returns>
        public static bool GetValue(string strValueName, out string StrReturned)
        {
            // Reads from the per-user Priletor key; a missing value gives null and false.
            object objKeyvalue = null;
            try
            {
                object defaultValue = null;
                objKeyvalue = Registry.GetValue(PriletorKey, strValueName, defaultValue);
            }
            catch (Exception ex)
            {
                m_strErrorString = ex.Message;
                StrReturned = null;
                return false;
            }

            if (objKeyvalue == null)
            {
                StrReturned = null;
                return false;
            }

            /// Convert is used instead of ToString() because Convert handles nulls
            StrReturned = Convert.ToString(objKeyvalue);
            return true;
        } //END:    public static bool GetValue(string strValueName, out string StrReturned)

        /// <summary>
        ///  Gets an integer value for the specified registry key
        /// </summary>
        /// <param name="strValueName">
        ///  The registry key that is to have data retrieved
        /// </param>
        /// <param name="iReturned">
        /// The retrieved value
        /// </param>
        /// <returns>
        /// True on success, false for failure where m_strErrorString is also set to describe the failure
        /// </returns>
        public static bool GetValue(string strValueName, out Int32 iReturned)
        {
            // Reads from the per-user Priletor key; failures report 0 along with false.
            object objKeyvalue = null;
            try
            {
                object defaultValue = null;
                objKeyvalue = Registry.GetValue(PriletorKey, strValueName, defaultValue);
            }
            catch (Exception ex)
            {
                m_strErrorString = ex.Message;
                iReturned = 0;
                return false;
            }

            if (objKeyvalue == null)
            {
                iReturned = 0;
                return false;
            }

            try
            {
                // A string such as "12" converts, but text that is not a number or a value beyond
                // Int32 range fails and returns false.
                iReturned = Convert.ToInt32(objKeyvalue);
            }
            catch (Exception ex)
            {
                m_strErrorString = ex.Message;
                iReturned = 0;
                return false;
            }
            return true;
        } //END:    public static bool GetValue(string strValueName, out Int32 iReturned)

        /// <summary>
        ///  Gets a boolean value for the specified registry key
        /// </summary>
        /// <param name="strValueName">
        ///  The registry key that is to have data retrieved
        /// </param>
        /// <param name="bReturned">
        /// The retrieved value
        /// </param>
        /// <returns>
        /// True on success, false for failure where m_strErrorString is also set to describe the failure
        /// </returns>
        public static bool GetLocalMachineValue(string strValueName, out bool bReturned)
        {
            // Same rules as the per-user boolean read, but against the local machine key.
            object objKeyvalue = null;
            try
            {
                object defaultValue = null;
                objKeyvalue = Registry.GetValue(PriletorLocalMachineKey, strValueName, defaultValue);
            }
            catch (Exception ex)
            {
                m_strErrorString = ex.Message;
                bReturned = false;
                return false;
            }

            if (objKeyvalue == null)
            {
                bReturned = false;
                return false;
            }

            try
            {
                bReturned = Convert.ToBoolean(objKeyvalue);
            }
            catch (Exception ex)
            {
                m_strErrorString = ex.Message;
                bReturned = false;
                return false;
            }
            return true;
        } //END:    public static bool GetLocalMachineValue(string strValueName, out bool bReturned)

        /// <summary>
        ///  Gets a string value for the specified registry key
        /// </summary>
        /// <param name="strValueName">
        ///  The registry key that is to have data retrieved
        /// </param>
        /// <param name="StrReturned">
        /// The retrieved value
        /// </param>
        /// <returns>
        /// True on success, false for failure where m_strErrorString is also set to describe the failure
        /// </returns>
        public static bool GetLocalMachineValue(string strValueName, out string StrReturned)
        {
            // Same rules as the per-user string read, but against the local machine key.
            object objKeyvalue = null;
            try
            {
                object defaultValue = null;
                objKeyvalue = Registry.GetValue(PriletorLocalMachineKey, strValueName, defaultValue);
            }
            catch (Exception ex)
            {
                m_strErrorString = ex.Message;
                StrReturned = null;
                return false;
            }

            if (objKeyvalue == null)
            {
                StrReturned = null;
                return false;
            }

            /// Convert is used instead of ToString() because Convert handles nulls
            StrReturned = Convert.ToString(objKeyvalue);
            return true;
        } //END:    public static bool GetLocalMachineValue(string strValueName, out string StrReturned)

        /// <summary>
        ///  Gets an integer value for the specified registry key
        /// </summary>
        /// <param name="strValueName">
        ///  The registry key that is to have data retrieved
        /// </param>
        /// <param name="iReturned">
        /// The retrieved value
        /// </param>
        /// <returns>
        /// True on success, false for failure where m_strErrorString is also set to describe the failure
        /// </returns>
        public static bool GetLocalMachineValue(string strValueName, out Int32 iReturned)
        {
            // Same rules as the per-user integer read, but against the local machine key.
            object objKeyvalue = null;
            try
            {
                object defaultValue = null;
                objKeyvalue = Registry.GetValue(PriletorLocalMachineKey, strValueName, defaultValue);
            }
            catch (Exception ex)
            {
                m_strErrorString = ex.Message;
                iReturned = 0;
                return false;
            }

            if (objKeyvalue == null)
            {
                iReturned = 0;
                return false;
            }

            try
            {
                iReturned = Convert.ToInt32(objKeyvalue);
            }
            catch (Exception ex)
            {
                m_strErrorString = ex.Message;
                iReturned = 0;
                return false;
            }
            return true;
        } //END:    public static bool GetLocalMachineValue(string strValueName, out Int32 iReturned)

        #endregion
    }
}
