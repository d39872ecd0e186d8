/*
 * Reads and writes values under one fixed subkey of the Windows registry through a single shared
 * instance. The private getters and setters open that subkey under HKEY_LOCAL_MACHINE or
 * HKEY_CURRENT_USER. They catch the usual registry exceptions and leave the message in
 * errorMessage instead of throwing. The public pair works on string values in the current user's
 * hive, and a caller reads errorMessage right after a call, because the next call clears it.
 */
using Microsoft.Win32;
using System;
using System.Security;

namespace GPSLoggerVideoLink3.Common
{
    public class GPSRegistoryControl
    {
        private static GPSRegistoryControl instance;
        /// <summary>
        /// The same subkey path is used under both hives.
        /// </summary>
        private static string REG_KEY = @"SOFTWARE\GPS-VIDEO LINK3";

        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        public static GPSRegistoryControl Instance
        {
            // Created on first use and kept for the life of the process, so every caller shares it
            // and its errorMessage.
            get
            {
                if (instance == null)
                {
                    instance = new GPSRegistoryControl();
                }
                return instance;
            }
        }
        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public string errorMessage = "";
        /// <summary>
        /// コンストラクタ
        /// </summary>
        private GPSRegistoryControl()
        {
        }
        /// <summary>
        /// IDで登録されているレジストリデータを取得
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>データ</returns>
        private Object getRegistory(string id)
        {
            Object registoryData = null;
            // Cleared first, so that after the call it holds the message of a failure only.
            this.errorMessage = "";
            try
            {
                // Opened read-only. A missing key is not an error and gives null, as does a
                // missing value.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(REG_KEY);
                if (key != null)
                {
                    //  キー情報を取得
                    registoryData = key.GetValue(id);

                    //  設定を閉じる
                    key.Close();
                }

            }
            catch (SecurityException e)
            {
                // All five exception types are handled alike: the message is kept and null is
                // returned.
                this.errorMessage = e.Message;
            }
            catch (ObjectDisposedException e)
            {
                this.errorMessage = e.Message;
            }
            catch (System.UnauthorizedAccessException e)
            {
                this.errorMessage = e.Message;
            }
            catch (System.ArgumentException e)
            {
                this.errorMessage = e.Message;
            }
            catch (System.IO.IOException e)
            {
                this.errorMessage = e.Message;
            }
            return registoryData;
        }
        /// <summary>
        /// IDで指定されているレジストリにデータを書き込む
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="val">データ</param>
        private void setRegistory(string id, Object val)
        {
            this.errorMessage = "";
            try
            {
                // CreateSubKey opens the key for writing and creates it if it is absent. Without
                // write access to HKEY_LOCAL_MACHINE the exception's message ends up in
                // errorMessage.
                RegistryKey key = Registry.LocalMachine.CreateSubKey(REG_KEY);
                if (key != null)
                {
                    //  キー情報を取得
                    key.SetValue(id, val);

                    //  設定を閉じる
                    key.Close();
                }
            }
            catch (SecurityException e)
            {
                this.errorMessage = e.Message;
            }
            catch (ObjectDisposedException e)
            {
                this.errorMessage = e.Message;
            }
            catch (System.UnauthorizedAccessException e)
            {
                this.errorMessage = e.Message;
            }
            catch (System.ArgumentException e)
            {
                this.errorMessage = e.Message;
            }
            catch (System.IO.IOException e)
            {
                this.errorMessage = e.Message;
            }
        }
        /// <summary>
        /// IDで登録されているレジストリデータを取得
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>データ</returns>
        private Object getUserRegistory(string id)
        {
            Object registoryData = null;
            this.errorMessage = "";
            try
            {
                // Same as getRegistory, but under HKEY_CURRENT_USER.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(REG_KEY);
                if (key != null)
                {
                    //  キー情報を取得
                    registoryData = key.GetValue(id);

                    //  設定を閉じる
                    key.Close();
                }

            }
            catch (SecurityException e)
            {
                this.errorMessage = e.Message;
            }
            catch (ObjectDisposedException e)
            {
                this.errorMessage = e.Message;
            }
            catch (System.UnauthorizedAccessException e)
            {
                this.errorMessage = e.Message;
            }
            catch (System.ArgumentException e)
            {
                this.errorMessage = e.Message;
            }
            catch (System.IO.IOException e)
            {
                this.errorMessage = e.Message;
            }
            return registoryData;
        }
        /// <summary>
        /// IDで指定されているレジストリにデータを書き込む
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="val">データ</param>
        private void setUserRegistory(string id, Object val)
        {
            this.errorMessage = "";
            try
            {
                // The key is closed on leaving, also when SetValue throws.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(REG_KEY))
                if (key != null)
                {
                    //  キー情報を取得
                    key.SetValue(id, val);

                    //  設定を閉じる
                    key.Close();
                }
            }
            catch (SecurityException e)
            {
                this.errorMessage = e.Message;
            }
            catch (ObjectDisposedException e)
            {
                this.errorMessage = e.Message;
            }
            catch (System.UnauthorizedAccessException e)
            {
                this.errorMessage = e.Message;
            }
            catch (System.ArgumentException e)
            {
                this.errorMessage = e.Message;
            }
            catch (System.IO.IOException e)
            {
                this.errorMessage = e.Message;
            }
        }

        /// <summary>
        /// Returns null when the key or value is missing or reading failed. A value of a type other
        /// than string makes the cast throw InvalidCastException.
        /// </summary>
        public string getUserRegistoryData(string key)
        {
            string data = null;
            object obj = getUserRegistory(key);
            if (obj != null)
            {
                data = (string)obj;
            }
            return data;
        }

        /// <summary>
        /// The string is stored as a REG_SZ value; a failure shows only in errorMessage.
        /// </summary>
        public void setUserRegistoryData(string key, string val)
        {
            setUserRegistory(key, val);
        }
    }
}
