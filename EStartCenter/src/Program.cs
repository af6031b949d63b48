/*
 * Turns on visual styles, parses the arguments into a CommandLineParser, and hands that parser to
 * Form1. It enters the message loop with Form1 only when ExitAfterCommand is false.
 */
using System;
using System.Windows.Forms;

namespace E_START_CENTER
{
    internal static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイント
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // This call has to come before Form1 is constructed, because WinForms throws once any
            // window has been created.
            Application.SetCompatibleTextRenderingDefault(false);

            var commandLineParser = new CommandLineParser();
            commandLineParser.Parse(args);
            var form = new Form1(commandLineParser);

            // -et の場合は Form1 がコマンド実行後に Application.Exit を呼んでいるので、ここで終了する
            if (!commandLineParser.ExitAfterCommand)
            {
                Application.Run(form);
            }
        }
    }
}
