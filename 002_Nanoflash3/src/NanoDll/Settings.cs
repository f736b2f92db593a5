/*
 * Keeps named settings in one hashtable whose keys are the string constants below. Values go in as
 * uint, ushort or string and come out converted to the caller's type. Get leaves the caller's
 * variable unchanged when the key is missing, so the variable's prior value acts as the default.
 * Overwrite copies only keys this instance already holds.
 */
using System;
using System.Linq;
using NanoLogger;
using System.Collections;

namespace NanoDll
{
    public class Settings
    {
        //CAREFUL: Change settings name is important for integrates testing: "Lanbenia.FlashTool.exe -s Scriptname.nfcs"
        public static string VERSION = "version";
        public static string RX_TIMEOUT_BL = "rxTimeoutBl";
        public static string RX_TIMEOUT_BL_CONNECT = "rxTimeoutBlWhenConnecting";
        public static string RX_TIMEOUT_KC = "rxTimeoutKc";
        public static string TX_TIMEOUT_BL = "txTimeoutBl";
        public static string TX_TIMEOUT_KC = "txTimeoutKc";
        public static string BUSY_WAITING_TIME = "busyWaiting";
        public static string DUMMY_WAITING_TIME = "dummyWaiting";
        public static string SENDING_REPETITIONS_BL = "sendingRepetitionsBL";
        public static string SENDING_REPETITIONS_KC = "sendingRepetitionsKC";
        public static string SENDING_REPETITIONS_CONNECT = "sendingRepetitionsWhenConnecting";
        public static string OTP_STARTADDRESS = "OtpStartAddress";

        // global attributes
        Hashtable mHashtable = new Hashtable();

        public void Set(string key, uint value)
        {
            mHashtable[key] = value;
        }

        public void Set(string key, ushort value)
        {
            mHashtable[key] = value;
        }
        

        public void Set(string key, string value)
        {
            mHashtable[key] = value;
        }

        public void Get(string key,ref ushort parameter)
        {
            if (mHashtable.Contains(key))
            {
                // Convert.ToUInt16 throws OverflowException for a stored number above 65535 and
                // FormatException for a non-numeric string.
                parameter = Convert.ToUInt16(mHashtable[key]);
            }
        }

        public void Get(string key, ref string parameter)
        {
            if (mHashtable.Contains(key))
            {
                parameter = mHashtable[key].ToString();
            }
        }

        public void Get(string key, ref uint parameter)
        {
            if (mHashtable.Contains(key))
            {
                parameter = Convert.ToUInt32(mHashtable[key]);
            }
        }

        public Hashtable GetAllSettings()
        {
            // Returns the live table, so changes made by the caller alter these settings.
            return mHashtable;
        }

        public void Overwrite(Settings settings)
        {
            Hashtable hashtableToAdd = settings.GetAllSettings();
            
            foreach(DictionaryEntry h in hashtableToAdd)
            {
                // Keys found only in the other instance are ignored; for example, if this holds
                // rxTimeoutBl and the other holds rxTimeoutBl and busyWaiting, only rxTimeoutBl is
                // replaced.
                if (mHashtable.Contains(h.Key))
                    mHashtable[h.Key] = h.Value;
            }
        }
    }
}
