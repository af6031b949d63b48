/*
 * Reads and writes numeric values under HKEY_CURRENT_USER. The getters return the caller's default
 * when the key or the value is missing. The setters create the key path as needed and store a
 * DWORD or a QWORD.
 */
using System;
using Microsoft.Win32;

namespace SeldaLor
{
    /// <summary>
    /// HKCU のレジストリ読み書き
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// 整数値を取得（キーや値がない場合は既定値）
        /// </summary>
        public static int GetIntValue(string keyName, string valueName, int defaultValue)
        {
            object value = GetValue(keyName, valueName);
            // Convert accepts other stored kinds: the string "30" gives 30. A non-numeric string,
            // or a QWORD above int.MaxValue, throws instead of returning the default.
            return value == null ? defaultValue : Convert.ToInt32(value);
        }

        /// <summary>
        /// 64ビット整数値を取得（キーや値がない場合は既定値）
        /// </summary>
        public static long GetLongValue(string keyName, string valueName, long defaultValue)
        {
            object value = GetValue(keyName, valueName);
            return value == null ? defaultValue : Convert.ToInt64(value);
        }

        /// <summary>
        /// DWORD 値を書き込む
        /// </summary>
        public static void SetValueHKCU(string keyName, string valueName, int value)
        {
            // The overload is chosen by the argument's static type, so SetValueHKCU(k, v, 5)
            // writes a DWORD while 5L writes a QWORD.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyName))
            {
                key.SetValue(valueName, value, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// QWORD 値を書き込む
        /// </summary>
        public static void SetValueHKCU(string keyName, string valueName, long value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyName))
            {
                key.SetValue(valueName, value, RegistryValueKind.QWord);
            }
        }

        private static object GetValue(string keyName, string valueName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName))
            {
                // A missing key gives null here, just as a missing value does, so both fall back
                // to the default.
                return key?.GetValue(valueName);
            }
        }
    }
}
