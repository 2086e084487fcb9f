/*
 * Keeps the importer's settings as values under one HKEY_LOCAL_MACHINE subkey: the read folder,
 * the office ID, the AES-encrypted password and the task hour and minute. Strings pass through
 * SaveValue and GetValue, which open and close the key on each call, while the times are stored as
 * integers directly. When the key or value is absent, readers fall back to the default CSV folder,
 * an empty or null string, or zero.
 */
using System;
using Microsoft.Win32;

namespace FirstcareImporter.Lib
{
    public class DataRepository
    {
        /// <summary>
        /// Deletes the whole settings key and ignores any failure, such as the key being absent.
        /// </summary>
        public static void Clear()
        {
            try
            {
                Registry.LocalMachine.DeleteSubKey(Const.RKEY_ROOT);
            }
            catch (Exception e) { }

        }

        /// <summary>
        /// CreateSubKey opens the key or creates it if it is absent, so the first save works on a
        /// fresh machine.
        /// </summary>
        private static void SaveValue(String name, String val)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(Const.RKEY_ROOT);
            key.SetValue(name, val);
            key.Close();
        }

        /// <summary>
        /// Returns "" when the key is missing but null when the key exists without the value; a
        /// value that is not a string makes the cast throw.
        /// </summary>
        private static String GetValue(String name)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(Const.RKEY_ROOT);
            if (key == null) return "";

            String val = (String)key.GetValue(name);
            key.Close();
            return val;
        }

        /// <summary>
        /// 共有フォルダのパスを保存する
        /// </summary>
        /// <param name="folderPath"></param>
        public static void SetReadFolder(String folderPath)
        {
            SaveValue(Const.RNAME_READ_FOLDER, folderPath);
        }

        /// <summary>
        /// 共有フォルダのパスを取得する
        /// </summary>
        /// <returns></returns>
        public static String GetReadFolder()
        {
            String folderPath = GetValue(Const.RNAME_READ_FOLDER);
            // Covers both the missing-key "" case and the missing-value null case.
            if (String.IsNullOrEmpty(folderPath)) folderPath = Const.PATH_DEFAULT_CSV_DIR;
            return folderPath;
        }

        /// <summary>
        /// 事業所IDを保存する
        /// </summary>
        /// <param name="care_office_id"></param>
        public static void SetCareOfficeId(String care_office_id)
        {
            SaveValue(Const.RNAME_CARE_OFFICE_ID, care_office_id);
        }

        /// <summary>
        /// 事業所IDをデバイスから取得する
        /// </summary>
        /// <returns></returns>
        public static String GetCareOfficeId()
        {
            return GetValue(Const.RNAME_CARE_OFFICE_ID);
        }

        /// <summary>
        /// ログインパスワードをデバイスに保存する
        /// </summary>
        /// <param name="password"></param>
        public static void SetLoginPassword(String password)
        {
            SaveValue(Const.RNAME_PASSWORD, Encrypter.Encrypt(password, Const.AES_IV, Const.AES_Key));
        }

        /// <summary>
        /// デバイスからログインパスワードを取得する
        /// </summary>
        /// <returns></returns>
        public static String GetLoginPassword()
        {
            // When the value is missing, the null reaching Decrypt makes its Base64 step throw,
            // and Decrypt turns that into "".
            return Encrypter.Decrypt(GetValue(Const.RNAME_PASSWORD), Const.AES_IV, Const.AES_Key);
        }

        /// <summary>
        /// インポートタスクの実行時刻をデバイスに保存する
        /// </summary>
        /// <param name="hour"></param>
        /// <param name="minute"></param>
        public static void SetTaskStartTime(int hour, int minute)
        {
            // The values are stored as DWORD integers rather than strings, so the getters cast to
            // int and do not go through GetValue.
            RegistryKey key = Registry.LocalMachine.CreateSubKey(Const.RKEY_ROOT);
            key.SetValue(Const.RNAME_TASK_HOUR, hour);
            key.SetValue(Const.RNAME_TASK_MINUTE, minute);
            key.Close();
        }

        /// <summary>
        /// Returns 0 when the key or value is missing, so the settings screen shows 0 for an unset
        /// time.
        /// </summary>
        public static int GetTaskStartHour()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(Const.RKEY_ROOT);
            if (key == null) return 0;

            object obj = key.GetValue(Const.RNAME_TASK_HOUR);
            key.Close();
            if (obj == null) return 0;
            return (int)obj;
        }

        public static int GetTaskStartMinute()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(Const.RKEY_ROOT);
            if (key == null) return 0;

            object obj = key.GetValue(Const.RNAME_TASK_MINUTE);
            key.Close();
            if (obj == null) return 0;
            return (int)obj;
        }
    }
}
