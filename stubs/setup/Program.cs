// スタンドイン: 製品のセットアッププログラムの代わり（実物は入手できない）。
// 引数のとおりに動く: /create パス … ファイルを作る（環境変数を展開し、フォルダも作る）
//                     /exit コード … その終了コードで終わる（既定は 0）
using System;
using System.IO;

namespace Setup
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int exitCode = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = Environment.ExpandEnvironmentVariables(args[i + 1]);
                switch (args[i].ToLowerInvariant())
                {
                    case "/create":
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(value)));
                        File.WriteAllText(value, string.Join(" ", args));
                        break;
                    case "/exit":
                        exitCode = int.Parse(value);
                        break;
                }
            }
            return exitCode;
        }
    }
}
