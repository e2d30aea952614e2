using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace UserData
{
    /// <summary>
    /// Class created to serialize strings values in an invisible user's folder
    /// </summary>
    /// <example>Example read/write:
    /// User.SetValue("key", "value");
    /// string value = User.GetValue("key");
    /// </example>
    public static class User
    {
        private static string _UserFileName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "vodans.dat");

        /// <summary>
        /// store string with given key
        /// </summary>
        /// <param name="valueName">Key to store</param>
        /// <param name="value">value to store</param>
        public static void SetValue(string valueName, string value)
        {
            // The whole file is read here and fully rewritten below on every call. Nothing is
            // cached between calls.
            Dictionary<string, string> userData = UserData;
            if (userData.ContainsKey(valueName))
                userData[valueName] = value;
            else
                userData.Add(valueName, value);
            // CreateNew throws if the file exists, so the old file must be deleted first.
            if (File.Exists(_UserFileName))
                File.Delete(_UserFileName);
            using (FileStream fs = new FileStream(_UserFileName, FileMode.CreateNew))
            using (BinaryWriter bw = new BinaryWriter(fs, Encoding.UTF8))
            {
                // Then serialize the data
                bw.Write(userData.Count);
                foreach (KeyValuePair<string, string> pair in userData)
                {
                    bw.Write(pair.Key);
                    // The write order must match the read order in UserData: count, then for each
                    // entry the key, a null flag and the value if present.
                    bw.Write(pair.Value != null);
                    if (pair.Value != null)
                        bw.Write(pair.Value);
                }
            }
        }

        public static void SetNumericValue(string valueName, long value)
        {
            SetValue(valueName, value.ToString());
        }

        /// <summary>
        /// Get string for key
        /// </summary>
        /// <param name="valueName">Key to get string from</param>
        /// <returns>string retrieved or empty string</returns>
        public static string GetValue(string valueName)
        {
            string value = string.Empty;
            Dictionary<string, string> userData = UserData;
            if (userData.ContainsKey(valueName))
                value = userData[valueName];
            return value;
        }

        public static long GetNumericValue(string valueName)
        {
            long value = 0;
            string stringValue = GetValue(valueName);
            if (!string.IsNullOrEmpty(stringValue))
                value = Convert.ToInt64(stringValue);
            return value;
        }

        /// <summary>
        /// Get string for key
        /// </summary>
        /// <param name="valueName">Key to get string from</param>
        /// <returns>string retrieved or empty string</returns>
        public static string GetValue(int valueName)
        {
            // An int key is looked up by its text, so GetValue(5) reads the same entry as
            // GetValue("5").
            return GetValue(valueName.ToString());
        }

        #region Private methodes

        private static Dictionary<string, string> UserData
        {
            get
            {
                // Default value is an empty dictionary
                Dictionary<string, string> userData = new Dictionary<string, string>();
                if (File.Exists(_UserFileName))
                {
                    try
                    {
                        // Create a file to read from
                        using (FileStream fs = new FileStream(_UserFileName, FileMode.Open))
                        using (BinaryReader br = new BinaryReader(fs, Encoding.UTF8))
                        {
                            // Read the data back from the file
                            int count = br.ReadInt32();
                            // A negative count can only come from a damaged file. Throwing sends
                            // it to the catch, which deletes the file.
                            if (count < 0)
                                throw new InvalidDataException();
                            for (int i = 0; i < count; i++)
                            {
                                string key = br.ReadString();
                                // The flag written before each value lets a null value round-trip,
                                // since BinaryWriter cannot write a null string. A false flag
                                // reads back as null.
                                string value = br.ReadBoolean() ? br.ReadString() : null;
                                // The indexer is used rather than Add, so a key repeated in the
                                // file keeps its last value instead of throwing.
                                userData[key] = value;
                            }
                        }
                    }
                    catch
                    {
                        // Any read failure deletes the file and yields empty settings. The next
                        // SetValue then rewrites the file holding only its own key.
                        if (File.Exists(_UserFileName))
                            File.Delete(_UserFileName);
                        userData = new Dictionary<string, string>();
                    }
                }
                return userData;
            }
        }

        #endregion
    }
}
