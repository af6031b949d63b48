using System.Windows.Forms;

namespace RensaTra
{
    /// <summary>
    /// 終了（Application.Exit）まで続くアプリケーションコンテキスト
    /// </summary>
    internal class MainApp : ApplicationContext
    {
    }
}
