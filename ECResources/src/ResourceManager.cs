/*
 * Provides a static facade over the generated Strings resource class that keeps one chosen culture
 * and returns localized text for it, handing back the key itself when lookup or formatting fails.
 * The static constructor reuses Strings.ResourceManager and starts from the UI culture of the
 * thread that triggers it. The CurrentCulture setter keeps three places in step: its own field,
 * the calling thread's UI culture and Strings.Culture. As a result, GetString and the typed
 * Strings properties resolve the same culture. SetCultureFromSystem reads a language code from the
 * current user's registry and applies it through that setter.
 */
using System;
using System.Globalization;
using System.Resources;

namespace ECResources
{
    /// <summary>
    /// 多国語リソースを管理するクラス
    /// </summary>
    public static class ResourceManager
    {
        /// <summary>
        /// Shares the lookup object exposed by Strings rather than creating a separate one.
        /// </summary>
        private static System.Resources.ResourceManager _resourceManager;
        /// <summary>
        /// Passed explicitly to every lookup, so results do not depend on which thread calls
        /// GetString.
        /// </summary>
        private static CultureInfo _currentCulture;

        /// <summary>
        /// 静的コンストラクタ
        /// </summary>
        static ResourceManager()
        {
            _resourceManager = Strings.ResourceManager;
            _currentCulture = CultureInfo.CurrentUICulture;
            Strings.Culture = _currentCulture;
        }

        /// <summary>
        /// 現在のカルチャを取得・設定
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            get => _currentCulture;
            set
            {
                _currentCulture = value;
                // Only the calling thread's UI culture changes; other threads keep theirs.
                System.Threading.Thread.CurrentThread.CurrentUICulture = value;
                // Makes the typed Strings properties use this culture instead of each thread's UI
                // culture.
                Strings.Culture = value;
            }
        }

        /// <summary>
        /// 指定したキーの文字列を取得
        /// </summary>
        /// <param name="key">文字列キー</param>
        /// <returns>ローカライズされた文字列</returns>
        public static string GetString(string key)
        {
            try
            {
                // A key missing from the culture and its fallbacks yields null, so the key is
                // returned instead, e.g. "Menu_X" shows as "Menu_X".
                return _resourceManager.GetString(key, _currentCulture) ?? key;
            }
            catch (Exception)
            {
                return key; // 失敗した場合はキーをそのまま返す
            }
        }

        /// <summary>
        /// 指定したキーの文字列をフォーマット付きで取得
        /// </summary>
        /// <param name="key">文字列キー</param>
        /// <param name="args">フォーマット引数</param>
        /// <returns>ローカライズされた文字列</returns>
        public static string GetString(string key, params object[] args)
        {
            try
            {
                // A placeholder with no matching argument, e.g. "{1}" with one argument, throws a
                // FormatException. The catch then returns the bare key, not the unformatted text.
                return string.Format(GetString(key), args);
            }
            catch (Exception)
            {
                return key; // 失敗した場合はキーをそのまま返す
            }
        }

        /// <summary>
        /// サポートされているカルチャの一覧を取得
        /// </summary>
        /// <returns>サポートされているカルチャの配列</returns>
        public static CultureInfo[] GetSupportedCultures()
        {
            // サポートされている言語
            return new[]
            {
                new CultureInfo("ja-JP"), // 日本語
                new CultureInfo("en-US")  // 英語
            };
        }

        /// <summary>
        /// カルチャが対応しているか確認
        /// </summary>
        /// <param name="culture">確認するカルチャ</param>
        /// <returns>対応している場合はtrue</returns>
        public static bool IsSupportedCulture(CultureInfo culture)
        {
            var supportedCultures = GetSupportedCultures();
            foreach (var supportedCulture in supportedCultures)
            {
                // Matching also by two-letter language means "en-GB" is accepted through "en", and
                // neutral "ja" through "ja-JP".
                if (supportedCulture.Name.Equals(culture.Name, StringComparison.OrdinalIgnoreCase) ||
                    supportedCulture.TwoLetterISOLanguageName.Equals(culture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// システムのカルチャ設定を適用（レジストリから取得）
        /// </summary>
        public static void SetCultureFromSystem()
        {
            // レジストリから言語設定を取得
            string lang = GetLanguageFromRegistry();
            
            try
            {
                // The registry helper returns only "ja" or "en"; the catch falls back to neutral
                // English if construction still fails.
                CurrentCulture = new CultureInfo(lang);
            }
            catch (Exception)
            {
                // 言語の指定が無効だった場合のみ英語に設定
                CurrentCulture = new CultureInfo("en");
            }
            
            // リソースの更新
            Strings.Culture = CurrentCulture;
        }

        /// <summary>
        /// レジストリから言語設定を取得
        /// </summary>
        /// <returns>言語コード（"ja" or "en"）</returns>
        private static string GetLanguageFromRegistry()
        {
            try
            {
                // OpenSubKey returns null when the key does not exist, which the null check below
                // handles.
                using (Microsoft.Win32.RegistryKey registryKey = 
                    Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\BRILATRO"))
                {
                    if (registryKey != null)
                    {
                        object valObj = registryKey.GetValue("lang");
                        if (valObj != null)
                        {
                            string lang = valObj.ToString();
                            // The comparison is exact and case-sensitive, so values such as "JA"
                            // or "ja-JP" fall through to the English default.
                            if (lang == "ja" || lang == "en")
                            {
                                return lang;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // レジストリアクセスエラーの場合はデフォルト言語
            }
            
            // デフォルトは英語
            return "en";
        }
    }
}
