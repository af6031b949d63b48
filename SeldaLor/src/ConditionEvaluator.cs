/*
 * Decides whether install conditions hold by checking XML condition nodes against the local
 * registry, files, folders, file versions and OS version. EvaluateConditions is the public entry:
 * it calls EvaluateCondition for each node and passes only when every node passes. A node with a
 * type attribute goes to CheckRegistry, CheckFile, CheckVersion or CheckOS. A node without one but
 * with a ProcName child goes through EvaluateLegacyCondition to helpers that read Param children
 * of a Params node. The class keeps no state, so every call reads the machine afresh, and both
 * registry paths use GetRegistryRoot to turn hive names into root keys.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Win32;

namespace SeldaLor
{
    /// <summary>
    /// 构件安装条件评估器
    /// 支持注册表、文件、版本检查
    /// </summary>
    public class ConditionEvaluator
    {
        /// <summary>
        /// 评估所有条件
        /// </summary>
        /// <param name="conditionList">条件列表节点</param>
        /// <returns>所有条件都满足返回 true</returns>
        public static bool EvaluateConditions(XmlNodeList conditionList)
        {
            // An empty or missing list fails instead of passing vacuously, so callers get false
            // when there is nothing to check.
            if (conditionList == null || conditionList.Count == 0)
            {
                return false;
            }

            // Conditions are combined with AND, and evaluation stops at the first failing node, so
            // later checks never run once one fails.
            foreach (XmlNode condition in conditionList)
            {
                if (!EvaluateCondition(condition))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 评估单个条件
        /// </summary>
        private static bool EvaluateCondition(XmlNode condition)
        {
            // A null node counts as satisfied.
            if (condition == null)
            {
                return true;
            }

            try
            {
                // The type attribute is lower-cased only in the switch below, so "Registry" and
                // "registry" are routed the same way.
                var typeAttr = condition.Attributes?["type"]?.Value;
                
                // 某些匹配源只使用 ProcName
                XmlNode procNameNode = null;
                // Only the first child whose local name is ProcName is used, and matching by local
                // name ignores any namespace prefix.
                foreach (XmlNode child in condition.ChildNodes)
                {
                    if (child.LocalName == "ProcName") { procNameNode = child; break; }
                }
                var procName = procNameNode?.InnerText;
                
                // A non-empty type attribute takes precedence over ProcName, so a node carrying
                // both is judged by the typed checks and its ProcName is ignored.
                if (string.IsNullOrEmpty(typeAttr))
                {
                    if (!string.IsNullOrEmpty(procName))
                    {
                        return EvaluateLegacyCondition(condition, procName);
                    }
                    return true; // 没有类型也没有 ProcName 的条件跳过
                }
                
                // 根据类型评估
                switch (typeAttr?.ToLower())
                {
                    case "registry":
                        return CheckRegistry(condition);
                    
                    case "file":
                        return CheckFile(condition);
                    
                    case "version":
                        return CheckVersion(condition);
                    
                    case "os":
                        return CheckOS(condition);
                    
                    default:
                        return true; // 未知类型，默认通过
                }
            }
            catch (Exception)
            {
                // 条件评估失败，默认返回 false（不安装）
                return false;
            }
        }

        /// <summary>
        /// Sends a ProcName condition to its helper together with the first Params child. ProcName
        /// is matched case-sensitively, so "fileexists" falls to the default and fails. Any
        /// condition without a Params child also fails, even ChromeExists and EdgeExists. The
        /// NotExists forms reuse the same helper, either through a flag or by negating its result.
        /// </summary>
        private static bool EvaluateLegacyCondition(XmlNode condition, string procName)
        {
            XmlNode paramsNode = null;
            foreach (XmlNode child in condition.ChildNodes)
            {
                if (child.LocalName == "Params") { paramsNode = child; break; }
            }

            if (paramsNode == null) return false;

            switch (procName)
            {
                case "WinVersionMin": return CheckWinVersionMin(paramsNode);
                case "WinVersionMax": return CheckWinVersionMax(paramsNode);
                case "FileExists": return CheckFileExists(paramsNode, false);
                case "FileNotExists": return CheckFileExists(paramsNode, true);
                case "FileVersionMin": return CheckFileVersionMin(paramsNode);
                case "FileVersionMax": return CheckFileVersionMax(paramsNode);
                case "RegExists": return CheckRegExists(paramsNode, false);
                case "RegNotExists": return CheckRegExists(paramsNode, true);
                case "ChromeExists": return CheckChromeExists(paramsNode);
                case "ChromeExtensionExists": return CheckChromeExtensionExists(paramsNode);
                // Because the result is negated, an empty Param, which makes the extension check
                // return false, makes this case and EdgeExtensionNotExists pass.
                case "ChromeExtensionNotExists": return !CheckChromeExtensionExists(paramsNode);
                case "EdgeExists": return CheckEdgeExists(paramsNode);
                case "EdgeExtensionExists": return CheckEdgeExtensionExists(paramsNode);
                case "EdgeExtensionNotExists": return !CheckEdgeExtensionExists(paramsNode);
                default: return false;
            }
        }

        /// <summary>
        /// Reads the first Param as "major.minor" and passes when the reported OS version is at
        /// least that. Parts after the second are ignored, and a single part means minor 0: "10"
        /// becomes 10.0 and "6.1.7600" becomes 6.1. A non-numeric part makes int.Parse throw, which
        /// yields false.
        /// </summary>
        private static bool CheckWinVersionMin(XmlNode paramsNode)
        {
            XmlNode paramNode = null;
            foreach (XmlNode child in paramsNode.ChildNodes)
            {
                if (child.LocalName == "Param") { paramNode = child; break; }
            }
            var param = paramNode?.InnerText;
            if (string.IsNullOrEmpty(param)) return false;

            try
            {
                var parts = param.Split('.');
                var major = parts.Length > 0 ? int.Parse(parts[0]) : 0;
                var minor = parts.Length > 1 ? int.Parse(parts[1]) : 0;
                var minVersion = new Version(major, minor);
                
                // The OS version carries build and revision, while the limit leaves them unset.
                // System.Version ranks unset parts lower, so 10.0.19041.0 >= 10.0 is true.
                return Environment.OSVersion.Version >= minVersion;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Upper-limit counterpart of CheckWinVersionMin. The Param is parsed the same way, and a
        /// missing, empty or non-numeric Param fails.
        /// </summary>
        private static bool CheckWinVersionMax(XmlNode paramsNode)
        {
            XmlNode paramNode = null;
            foreach (XmlNode child in paramsNode.ChildNodes)
            {
                if (child.LocalName == "Param") { paramNode = child; break; }
            }
            var param = paramNode?.InnerText;
            if (string.IsNullOrEmpty(param)) return false;

            try
            {
                var parts = param.Split('.');
                var major = parts.Length > 0 ? int.Parse(parts[0]) : 0;
                var minor = parts.Length > 1 ? int.Parse(parts[1]) : 0;
                var maxVersion = new Version(major, minor);
                
                // The limit has only two parts, so only the major and minor parts of the reported
                // OS version are compared. For example, 10.0.19041 is within a limit of 10.0.
                var osVersion = Environment.OSVersion.Version;
                return new Version(osVersion.Major, osVersion.Minor) <= maxVersion;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Takes the first two Param children as a file path and a minimum version, resolves path
        /// placeholders, then compares the file's version with the minimum. Fewer than two Params,
        /// an empty value, a file that cannot be found, or a version string that System.Version
        /// cannot parse all give false.
        /// </summary>
        private static bool CheckFileVersionMin(XmlNode paramsNode)
        {
            // The XPath matches Param children by local name, so namespaced Params are found too.
            // Document order alone decides which Param is the path and which is the version.
            var parms = paramsNode.SelectNodes("*[local-name()='Param']");
            if (parms == null || parms.Count < 2) return false;

            var filePath = parms[0].InnerText;
            var minVersionStr = parms[1].InnerText;
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(minVersionStr)) return false;

            // 添加对 <pf> 相关的支持
            if (filePath.Contains("<pf>") || filePath.Contains("&lt;pf&gt;"))
            {
                // <pf> is tried in two folders. The first is the x86 program files path with "
                // (x86)" cut out, so "C:\Program Files (x86)" gives "C:\Program Files"; the second
                // is the ProgramFiles special folder. The literal text &lt;pf&gt; is replaced as
                // well.
                var pf86 = filePath.Replace("<pf>", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86).Replace(" (x86)", "")).Replace("&lt;pf&gt;", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86).Replace(" (x86)", ""));
                pf86 = Environment.ExpandEnvironmentVariables(pf86);
                var pf64 = filePath.Replace("<pf>", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)).Replace("&lt;pf&gt;", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
                pf64 = Environment.ExpandEnvironmentVariables(pf64);
                // The first candidate that exists as a file wins. In this branch <appdata>,
                // <localappdata> and <programfiles> are left unreplaced.
                var realPath = File.Exists(pf86) ? pf86 : (File.Exists(pf64) ? pf64 : null);
                if (realPath == null) return false;
                filePath = realPath;
            }
            else
            {
                // Outside the <pf> branch, each of the other three placeholders is replaced in
                // both its raw and its entity-escaped form, and %VAR% references are expanded
                // afterwards.
                filePath = filePath.Replace("<appdata>", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData))
                                   .Replace("<localappdata>", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData))
                                   .Replace("<programfiles>", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))
                                   .Replace("&lt;appdata&gt;", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData))
                                   .Replace("&lt;localappdata&gt;", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData))
                                   .Replace("&lt;programfiles&gt;", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
                filePath = Environment.ExpandEnvironmentVariables(filePath);
                // Only File.Exists is used, so a directory path fails the check just as a missing
                // file does.
                if (!File.Exists(filePath)) return false;
            }

            try
            {
                var versionInfo = FileVersionInfo.GetVersionInfo(filePath);
                Version fileVersion;
                string fileName = Path.GetFileName(filePath).ToLowerInvariant();
                
                // && binds tighter than ||, so the test reads (unins*.exe or uninstaller.exe) and
                // a non-empty ProductVersion. For those files the product version before the first
                // '-' is used: "2.4.1-beta" gives 2.4.1. A result that System.Version rejects
                // throws, and the check fails.
                if ((fileName.StartsWith("unins") && fileName.EndsWith(".exe") || fileName == "uninstaller.exe") && !string.IsNullOrEmpty(versionInfo.ProductVersion))
                {
                    var prodVerStr = versionInfo.ProductVersion.Split('-')[0].Trim();
                    fileVersion = new Version(prodVerStr);
                }
                else
                {
                    // Other files use the four numeric file-version fields, so their version
                    // always has four parts, such as 1.2.0.0.
                    fileVersion = new Version(versionInfo.FileMajorPart, 
                                              versionInfo.FileMinorPart, 
                                              versionInfo.FileBuildPart, 
                                              versionInfo.FilePrivatePart);
                }
                var minVersion = new Version(minVersionStr);
                return fileVersion >= minVersion;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads parameters, resolves the path and derives the file version exactly as
        /// CheckFileVersionMin does, but treats the second Param as an upper limit.
        /// </summary>
        private static bool CheckFileVersionMax(XmlNode paramsNode)
        {
            var parms = paramsNode.SelectNodes("*[local-name()='Param']");
            if (parms == null || parms.Count < 2) return false;

            var filePath = parms[0].InnerText;
            var maxVersionStr = parms[1].InnerText;
            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(maxVersionStr)) return false;

            // 添加对 <pf> 相关的支持
            if (filePath.Contains("<pf>") || filePath.Contains("&lt;pf&gt;"))
            {
                var pf86 = filePath.Replace("<pf>", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86).Replace(" (x86)", "")).Replace("&lt;pf&gt;", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86).Replace(" (x86)", ""));
                pf86 = Environment.ExpandEnvironmentVariables(pf86);
                var pf64 = filePath.Replace("<pf>", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)).Replace("&lt;pf&gt;", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
                pf64 = Environment.ExpandEnvironmentVariables(pf64);
                var realPath = File.Exists(pf86) ? pf86 : (File.Exists(pf64) ? pf64 : null);
                if (realPath == null) return false;
                filePath = realPath;
            }
            else
            {
                filePath = filePath.Replace("<appdata>", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData))
                                   .Replace("<localappdata>", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData))
                                   .Replace("<programfiles>", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))
                                   .Replace("&lt;appdata&gt;", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData))
                                   .Replace("&lt;localappdata&gt;", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData))
                                   .Replace("&lt;programfiles&gt;", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
                filePath = Environment.ExpandEnvironmentVariables(filePath);
                if (!File.Exists(filePath)) return false;
            }

            try
            {
                var versionInfo = FileVersionInfo.GetVersionInfo(filePath);
                Version fileVersion;
                string fileName = Path.GetFileName(filePath).ToLowerInvariant();
                
                if ((fileName.StartsWith("unins") && fileName.EndsWith(".exe") || fileName == "uninstaller.exe") && !string.IsNullOrEmpty(versionInfo.ProductVersion))
                {
                    var prodVerStr = versionInfo.ProductVersion.Split('-')[0].Trim();
                    fileVersion = new Version(prodVerStr);
                }
                else
                {
                    fileVersion = new Version(versionInfo.FileMajorPart, 
                                              versionInfo.FileMinorPart, 
                                              versionInfo.FileBuildPart, 
                                              versionInfo.FilePrivatePart);
                }
                var maxVersion = new Version(maxVersionStr);
                return fileVersion <= maxVersion;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Looks for an install in stages and returns true at the first hit. The stages are, in
        /// order: the App Paths default value pointing to an existing chrome.exe; a non-empty
        /// version value under the per-user BLBeacon key; an uninstall entry whose InstallLocation
        /// holds Application\chrome.exe; and finally three fixed file paths.
        /// </summary>
        private static bool CheckChromeExists(XmlNode paramsNode)
        {
            string chromePath = null;
            try
            {
                // 1. App Paths
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\chrome.exe"))
                {
                    if (key != null)
                    {
                        // GetValue("") reads the key's default value. A non-string value becomes
                        // null through the as cast, and the next stage is tried.
                        chromePath = key.GetValue("") as string;
                        if (!string.IsNullOrEmpty(chromePath) && File.Exists(chromePath))
                            return true;
                    }
                }

                // 2. BLBeacon
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Google\Chrome\BLBeacon"))
                {
                    if (key != null && !string.IsNullOrEmpty(key.GetValue("version") as string))
                        return true;
                }

                // 3. Uninstall Keys
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Google Chrome"))
                {
                    if (key != null)
                    {
                        string installLocation = key.GetValue("InstallLocation") as string;
                        if (!string.IsNullOrEmpty(installLocation) && File.Exists(Path.Combine(installLocation, "Application", "chrome.exe")))
                            return true;
                    }
                }
            }
            catch (Exception) { }

            // 4. Common paths
            string[] commonPaths = new string[] 
            { 
                @"C:\Program Files\Google\Chrome\Application\chrome.exe", 
                @"C:\Program Files (x86)\Google\Chrome\Application\chrome.exe", 
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Google\Chrome\Application\chrome.exe")
            };

            // The loop is reached when no registry stage matched or one of them threw, since a
            // registry exception skips the remaining registry stages. The first two candidates are
            // fixed drive paths, and the third is under the per-user local application data
            // folder.
            foreach (var path in commonPaths)
            {
                if (path != null && File.Exists(path))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Passes when a folder named by the first Param exists in the Default profile's Extensions
        /// directory under local application data. Other profiles are not looked at, and an empty
        /// Param fails.
        /// </summary>
        private static bool CheckChromeExtensionExists(XmlNode paramsNode)
        {
            XmlNode paramNode = null;
            foreach (XmlNode child in paramsNode.ChildNodes)
            {
                if (child.LocalName == "Param") { paramNode = child; break; }
            }
            var extId = paramNode?.InnerText;
            if (string.IsNullOrEmpty(extId)) return false;

            string extPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                @"Google\Chrome\User Data\Default\Extensions", extId);

            return Directory.Exists(extPath);
        }

        /// <summary>
        /// Passes when msedge.exe exists under the ProgramFiles folder, the per-user local
        /// application data folder or the x86 program files folder, checked in that order. The loop
        /// skips a null entry.
        /// </summary>
        private static bool CheckEdgeExists(XmlNode paramsNode)
        {
            string[] commonPaths = new string[]
            {
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Microsoft\Edge\Application\msedge.exe"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Microsoft\Edge\Application\msedge.exe"),
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) != null ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Microsoft\Edge\Application\msedge.exe") : null
            };

            foreach (var path in commonPaths)
            {
                if (path != null && File.Exists(path))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same rule as CheckChromeExtensionExists to the Extensions directory built
        /// below.
        /// </summary>
        private static bool CheckEdgeExtensionExists(XmlNode paramsNode)
        {
            XmlNode paramNode = null;
            foreach (XmlNode child in paramsNode.ChildNodes)
            {
                if (child.LocalName == "Param") { paramNode = child; break; }
            }
            var extId = paramNode?.InnerText;
            if (string.IsNullOrEmpty(extId)) return false;

            string extPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                @"Microsoft\Edge\User Data\Default\Extensions", extId);

            return Directory.Exists(extPath);
        }

        /// <summary>
        /// Checks the first Param as a file or directory path after the same placeholder handling
        /// as the file-version checks, and checkNotExists inverts the result. An empty Param fails
        /// both forms, so FileNotExists with no path gives false, not true.
        /// </summary>
        private static bool CheckFileExists(XmlNode paramsNode, bool checkNotExists)
        {
            XmlNode paramNode = null;
            foreach (XmlNode child in paramsNode.ChildNodes)
            {
                if (child.LocalName == "Param") { paramNode = child; break; }
            }
            var filePath = paramNode?.InnerText;
            if (string.IsNullOrEmpty(filePath)) return false;

            if (filePath.Contains("<pf>") || filePath.Contains("&lt;pf&gt;"))
            {
                var pf86 = filePath.Replace("<pf>", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86).Replace(" (x86)", "")).Replace("&lt;pf&gt;", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86).Replace(" (x86)", ""));
                pf86 = Environment.ExpandEnvironmentVariables(pf86);
                var pf64 = filePath.Replace("<pf>", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)).Replace("&lt;pf&gt;", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
                pf64 = Environment.ExpandEnvironmentVariables(pf64);
                // In the <pf> branch the path counts as present if either candidate exists as a
                // file or as a directory.
                bool exists = File.Exists(pf86) || Directory.Exists(pf86) || File.Exists(pf64) || Directory.Exists(pf64);
                return checkNotExists ? !exists : exists;
            }
            else
            {
                filePath = filePath.Replace("<appdata>", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData))
                                   .Replace("<localappdata>", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData))
                                   .Replace("<programfiles>", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles))
                                   .Replace("&lt;appdata&gt;", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData))
                                   .Replace("&lt;localappdata&gt;", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData))
                                   .Replace("&lt;programfiles&gt;", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
                filePath = Environment.ExpandEnvironmentVariables(filePath);
                bool exists = File.Exists(filePath) || Directory.Exists(filePath);
                return checkNotExists ? !exists : exists;
            }
        }

        /// <summary>
        /// Reads the Param children whose name attribute is Key or Value; a later duplicate
        /// overwrites an earlier one, and Params without a name attribute are ignored. The key must
        /// have the form "HIVE\subkey". Without a Value name, only the key's presence counts.
        /// </summary>
        private static bool CheckRegExists(XmlNode paramsNode, bool checkNotExists)
        {
            string keyPath = null;
            string valueName = null;
            foreach (XmlNode paramNode in paramsNode.ChildNodes)
            {
                if (paramNode.LocalName == "Param")
                {
                    var nameAttr = paramNode.Attributes?["name"];
                    if (nameAttr != null)
                    {
                        if (nameAttr.Value == "Key") keyPath = paramNode.InnerText;
                        else if (nameAttr.Value == "Value") valueName = paramNode.InnerText;
                    }
                }
            }

            // A missing key path fails both RegExists and RegNotExists.
            if (string.IsNullOrEmpty(keyPath)) return false;

            // %HKCU% and %HKLM% become full hive names followed by a backslash. "%HKCU%\Software"
            // therefore becomes "HKEY_CURRENT_USER\\Software", and the separators left at the
            // start of the subkey are trimmed before it is passed to OpenSubKey.
            keyPath = keyPath.Replace("%HKCU%", "HKEY_CURRENT_USER\\").Replace("%HKLM%", "HKEY_LOCAL_MACHINE\\");

            // 解析 key 路径
            var parts = keyPath.Split(new[] { '\\' }, 2);
            // The split is on the first backslash only, so "HKLM\Software\Foo" gives root "HKLM"
            // and subkey "Software\Foo". A path with no backslash, such as "HKLM", fails in either
            // form.
            if (parts.Length < 2) return false;
            
            var rootKey = parts[0];
            var subKey = parts[1].TrimStart('\\');

            try
            {
                using (var root = GetRegistryRoot(rootKey))
                {
                    // An unrecognised hive is treated like a missing key, so RegNotExists passes
                    // and RegExists fails.
                    if (root == null)
                        return checkNotExists;
                    
                    using (var key = root.OpenSubKey(subKey))
                    {
                        if (key == null)
                            return checkNotExists;

                        bool exists = true;

                        // 检查值
                        if (!string.IsNullOrEmpty(valueName))
                        {
                            var value = key.GetValue(valueName);
                            // Only null means absent, so a value holding an empty string still
                            // counts as present.
                            exists = value != null;
                        }

                        return checkNotExists ? !exists : exists;
                    }
                }
            }
            catch (Exception)
            {
                // Errors such as denied access also count as absence, so RegNotExists passes when
                // the key cannot be read.
                return checkNotExists;
            }
        }

        /// <summary>
        /// 检查注册表条件
        /// </summary>
        private static bool CheckRegistry(XmlNode condition)
        {
            // Reads RootKey, SubKey, ValueName and Value from a RegistryKey child, and the
            // operation attribute from that same child, defaulting to "exists". These XPath names
            // have no prefix, so they match only elements in no namespace, unlike the local-name
            // matching of the legacy checks.
            var registryNode = condition.SelectSingleNode("RegistryKey");
            if (registryNode == null)
            {
                return false;
            }

            var rootKey = registryNode.SelectSingleNode("RootKey")?.InnerText;
            var subKey = registryNode.SelectSingleNode("SubKey")?.InnerText;
            var valueName = registryNode.SelectSingleNode("ValueName")?.InnerText;
            var expectedValue = registryNode.SelectSingleNode("Value")?.InnerText;
            var operation = registryNode.Attributes?["operation"]?.Value ?? "exists";

            if (string.IsNullOrEmpty(rootKey) || string.IsNullOrEmpty(subKey))
            {
                return false;
            }

            // Only %VAR% references in the subkey are expanded. The root must be a name
            // GetRegistryRoot knows, or the check fails.
            subKey = Environment.ExpandEnvironmentVariables(subKey);

            try
            {
                using (var root = GetRegistryRoot(rootKey))
                {
                    if (root == null)
                        return false;

                    using (var key = root.OpenSubKey(subKey))
                    {
                        // A missing key passes only for "notexists"; comparison operations such as
                        // "equals" fail at this point.
                        if (key == null)
                        {
                            // 键不存在
                            return operation == "notexists";
                        }

                        // With no ValueName only the key is judged, so every operation other than
                        // "exists" fails, including "notexists" on a key that is present.
                        if (string.IsNullOrEmpty(valueName))
                        {
                            // 只检查键是否存在
                            return operation == "exists";
                        }

                        // 检查值
                        var value = key.GetValue(valueName);
                        if (value == null)
                        {
                            // 值不存在
                            return operation == "notexists";
                        }

                        // Once both a value and an expected Value are present, "exists" and
                        // "notexists" are no longer special. They reach the default case below and
                        // are compared for equality.
                        if (string.IsNullOrEmpty(expectedValue))
                        {
                            // 只检查值是否存在
                            return operation == "exists";
                        }

                        // 检查值是否匹配
                        var actualValue = value.ToString();
                        // Operation names are matched case-sensitively, while the value is
                        // compared as text, ignoring case. A DWORD of 1 reads as "1", so Value "1"
                        // with "equals" passes.
                        switch (operation)
                        {
                            case "equals":
                                return actualValue.Equals(expectedValue, StringComparison.OrdinalIgnoreCase);
                            
                            case "contains":
                                return actualValue.IndexOf(expectedValue, StringComparison.OrdinalIgnoreCase) >= 0;
                            
                            case "startswith":
                                return actualValue.StartsWith(expectedValue, StringComparison.OrdinalIgnoreCase);
                            
                            case "endswith":
                                return actualValue.EndsWith(expectedValue, StringComparison.OrdinalIgnoreCase);
                            
                            default:
                                return actualValue.Equals(expectedValue, StringComparison.OrdinalIgnoreCase);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 检查文件/目录是否存在
        /// </summary>
        private static bool CheckFile(XmlNode condition)
        {
            // Checks a Path child as a file or a directory after expanding %VAR% references; the
            // <appdata>-style placeholders of the legacy checks are not replaced here. The
            // operation attribute sits on the condition node itself. Any value other than "exists"
            // inverts the result, so "notexists" and unknown words behave alike.
            var pathNode = condition.SelectSingleNode("Path");
            var path = pathNode?.InnerText;
            var operation = condition.Attributes?["operation"]?.Value ?? "exists";

            // An empty path fails even for a not-exists test.
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            path = Environment.ExpandEnvironmentVariables(path);

            var exists = File.Exists(path) || Directory.Exists(path);

            return operation == "exists" ? exists : !exists;
        }

        /// <summary>
        /// 检查文件版本
        /// </summary>
        private static bool CheckVersion(XmlNode condition)
        {
            // Compares a file's FileVersion string with a Version child using the operation
            // attribute, which defaults to "equals"; unknown operations also test equality. A
            // missing file, empty inputs or an unparseable expected version all fail.
            var filePathNode = condition.SelectSingleNode("FilePath");
            var filePath = filePathNode?.InnerText;
            var versionNode = condition.SelectSingleNode("Version");
            var expectedVersion = versionNode?.InnerText;
            var operation = condition.Attributes?["operation"]?.Value ?? "equals";

            if (string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(expectedVersion))
            {
                return false;
            }

            filePath = Environment.ExpandEnvironmentVariables(filePath);

            if (!File.Exists(filePath))
            {
                return false;
            }

            try
            {
                var info = FileVersionInfo.GetVersionInfo(filePath);
                // This uses the FileVersion string up to the first space, so text after the numbers,
                // as in "10.0.19041.1 (WinBuild.160101.0800)", is dropped. A string that is missing
                // or does not start with dotted numbers throws, and the catch returns false.
                var actualVersion = new Version(info.FileVersion.Split(' ')[0]);
                var expectedVer = new Version(expectedVersion);

                switch (operation)
                {
                    case "equals":
                        return actualVersion == expectedVer;
                    
                    case "greater":
                        return actualVersion > expectedVer;
                    
                    case "greaterorequal":
                        return actualVersion >= expectedVer;
                    
                    case "less":
                        return actualVersion < expectedVer;
                    
                    case "lessorequal":
                        return actualVersion <= expectedVer;
                    
                    default:
                        return actualVersion == expectedVer;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 检查操作系统版本
        /// </summary>
        private static bool CheckOS(XmlNode condition)
        {
            // Fails only when Name is "Windows", in any case, and the platform is not Win32NT;
            // other names are not checked. A MinVersion is then compared with the full OS version,
            // and an unparseable MinVersion makes the check pass rather than fail.
            var nameNode = condition.SelectSingleNode("Name");
            var osName = nameNode?.InnerText;
            var minVersionNode = condition.SelectSingleNode("MinVersion");
            var minVersion = minVersionNode?.InnerText;

            // 简单支持 Windows 检查（满足时继续检查版本）
            if (!string.IsNullOrEmpty(osName) && osName.Equals("Windows", StringComparison.OrdinalIgnoreCase)
                && Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return false;
            }

            // 检查版本
            if (!string.IsNullOrEmpty(minVersion))
            {
                try
                {
                    var requiredVersion = new Version(minVersion);
                    var currentVersion = Environment.OSVersion.Version;
                    // A MinVersion of "10.0" passes on 10.0.19041.0, because the requirement's
                    // unset build ranks lower. "6.2.9200" needs build 9200 or higher when major
                    // and minor are 6.2.
                    return currentVersion >= requiredVersion;
                }
                catch
                {
                    return true;
                }
            }

            // Without a MinVersion, only the platform test above applies.
            return true;
        }

        /// <summary>
        /// 获取注册表根
        /// </summary>
        private static RegistryKey GetRegistryRoot(string rootKey)
        {
            // Maps short or full hive names, in any case, to the predefined root keys. A null or
            // unknown name returns null, which callers treat as a failed check or an absent key.
            switch (rootKey?.ToUpper())
            {
                case "HKEY_LOCAL_MACHINE":
                case "HKLM":
                    return Registry.LocalMachine;
                
                case "HKCU":
                case "HKEY_CURRENT_USER":
                    return Registry.CurrentUser;
                
                case "HKCR":
                case "HKEY_CLASSES_ROOT":
                    return Registry.ClassesRoot;
                
                case "HKEY_USERS":
                case "HKU":
                    return Registry.Users;
                
                case "HKCC":
                case "HKEY_CURRENT_CONFIG":
                    return Registry.CurrentConfig;
                
                default:
                    return null;
            }
        }
    }
}
