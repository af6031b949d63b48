/*
 * Holds the control XML for the whole process. InitializeAsync refreshes a saved copy in local
 * application data from the network and then drops the cached document. GetXmlDocument loads the
 * saved copy under a lock and caches it until the next InitializeAsync. A failed download or
 * invalid XML leaves the earlier copy on disk; a missing or unreadable copy makes GetXmlDocument
 * return null.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using ECResources;

namespace SeldaLor
{
    /// <summary>
    /// 制御ファイルの取得と保持
    /// </summary>
    public sealed class ControlFileManager
    {
        /// <summary>
        /// 唯一のインスタンス
        /// </summary>
        public static ControlFileManager Instance { get; } = new ControlFileManager();

        /// <summary>
        /// Guards _document, since InitializeAsync can resume on a thread-pool thread while other
        /// threads call GetXmlDocument.
        /// </summary>
        private readonly object _lock = new object();
        private XmlDocument _document;

        private ControlFileManager()
        {
        }

        /// <summary>
        /// 制御ファイルのURL（リソースから取得。なければ既定値）
        /// </summary>
        private static string ControlFileUrl => Strings.ControlFileUrl ?? "http://download.example/juc/control.xml";

        /// <summary>
        /// 制御ファイルの保存先（ローカルアプリケーションデータ）
        /// </summary>
        private static string LocalFilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Example Vendor", "EStartCenter", "control.xml");

        /// <summary>
        /// 制御ファイルをダウンロードして保存し、次回の取得で読み直す。
        /// ダウンロードに失敗した場合は保存済みのファイルをそのまま使う。
        /// </summary>
        public async Task InitializeAsync()
        {
            // Downloading into a separate temporary file means a failed or partial download never
            // overwrites the saved copy.
            string tempPath = Path.GetTempFileName();
            try
            {
                // 呼び出し元の同期コンテキスト（UIスレッド）に依存しないよう、スレッドプールでダウンロードする
                using (var client = new WebClient())
                {
                    await Task.Run(() => client.DownloadFile(ControlFileUrl, tempPath)).ConfigureAwait(false);
                }

                // XMLとして読めるものだけを保存する
                new XmlDocument().Load(tempPath);
                Directory.CreateDirectory(Path.GetDirectoryName(LocalFilePath));
                File.Copy(tempPath, LocalFilePath, true);
            }
            catch (Exception)
            {
                // 取得失敗時は保存済みのファイルを保持
            }
            finally
            {
                // Runs whether or not the download worked, so the temporary file is removed in
                // both cases.
                File.Delete(tempPath);
            }

            lock (_lock)
            {
                // The cache is cleared even after a failure, so the next read simply reloads the
                // unchanged file.
                _document = null;
            }
        }

        /// <summary>
        /// 制御ファイルのXMLドキュメントを取得
        /// </summary>
        /// <returns>XMLドキュメント。制御ファイルがない場合は null</returns>
        public XmlDocument GetXmlDocument()
        {
            lock (_lock)
            {
                // If loading fails, _document stays null and every later call tries the file
                // again. Callers that get a document all share the same instance.
                if (_document == null && File.Exists(LocalFilePath))
                {
                    try
                    {
                        var document = new XmlDocument();
                        document.Load(LocalFilePath);
                        _document = document;
                    }
                    catch (Exception)
                    {
                        // 読めないファイルは制御ファイルなしとみなす
                    }
                }
                return _document;
            }
        }
    }
}
