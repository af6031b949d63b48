/*
 * Registry access under HKLM or HKCU: an existence check, a typed read that falls back to
 * default(T), and a recursive delete.
 */
using System;
using Microsoft.Win32;

namespace RensaTra.Registry
{
    /// <summary>
    /// レジストリ操作（ルートは "HKCU" または "HKLM"）
    /// </summary>
    internal static class RegHelper
    {
        /// <summary>
        /// キーがあるかどうか
        /// </summary>
        public static bool HasKey(string root, string key)
        {
            using (RegistryKey subKey = GetRoot(root).OpenSubKey(key))
            {
                return subKey != null;
            }
        }

        /// <summary>
        /// 値を取得（キーや値がなければ既定値）
        /// </summary>
        public static T Get<T>(string root, string key, string valueName)
        {
            using (RegistryKey subKey = GetRoot(root).OpenSubKey(key))
            {
                object value = subKey?.GetValue(valueName);
                // ChangeType converts the stored value: a DWORD 1 read as Get<bool> gives true,
                // and a string "5" read as Get<int> gives 5. A value that cannot convert throws.
                return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T));
            }
        }

        /// <summary>
        /// キーをサブキーごと削除
        /// </summary>
        public static void DeleteKey(string root, string key)
        {
            // Passing false means a key that is not there is ignored instead of raising an
            // exception.
            GetRoot(root).DeleteSubKeyTree(key, false);
        }

        private static RegistryKey GetRoot(string root)
        {
            // Only the exact string "HKLM" selects LocalMachine; "hklm" or any other text falls
            // back to CurrentUser.
            return root == "HKLM" ? Microsoft.Win32.Registry.LocalMachine : Microsoft.Win32.Registry.CurrentUser;
        }
    }
}
