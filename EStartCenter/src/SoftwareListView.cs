/*
 * A user control that fills itself with a three-column list of control-file targets: name, version
 * and a status text. LoadFromControlFile rebuilds the list from the document that
 * ControlFileManager shares. For each target node it builds a TargetInfo from the node's
 * attributes and from TargetChecker's answers, and keeps it in the row's Tag.
 */
using System.Windows.Forms;
using System.Xml;
using SeldaLor;

namespace E_START_CENTER
{
    /// <summary>
    /// 制御ファイルのターゲットを一覧表示するビュー
    /// </summary>
    public class SoftwareListView : UserControl
    {
        private readonly ListView _listView;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SoftwareListView()
        {
            _listView = new ListView();
            _listView.Dock = DockStyle.Fill;
            _listView.View = View.Details;
            _listView.FullRowSelect = true;
            _listView.Columns.Add("ソフトウェア", 300);
            _listView.Columns.Add("バージョン", 100);
            _listView.Columns.Add("状態", 200);
            this.Controls.Add(_listView);
        }

        /// <summary>
        /// 制御ファイルのターゲットを読み込んで表示する（制御ファイルがなければ空）
        /// </summary>
        public void LoadFromControlFile()
        {
            // Clearing comes first so that a missing control file leaves an empty list rather than
            // the rows from an earlier load.
            _listView.Items.Clear();

            XmlDocument document = ControlFileManager.Instance.GetXmlDocument();
            if (document == null)
            {
                return;
            }

            var checker = new TargetChecker();
            foreach (XmlNode node in new TargetXmlParser(document).GetTargetNodes())
            {
                var target = new TargetInfo(node.Attributes?["id"]?.Value);
                target.Name = node.Attributes?["name"]?.Value;
                target.Version = node.Attributes?["version"]?.Value;
                // Each of these three calls fetches the document and searches for the target
                // again, and CanUpdate and CanRecommend each call IsInstalled once more.
                target.IsInstalled = checker.IsInstalled(target.Id);
                target.CanUpdate = checker.CanUpdate(target.Id);
                target.CanRecommend = checker.CanRecommend(target.Id);

                var item = new ListViewItem(new[] { target.Name, target.Version, GetStatusText(target) });
                item.Tag = target;
                _listView.Items.Add(item);
            }
        }

        /// <summary>
        /// 状態の表示文字列
        /// </summary>
        private static string GetStatusText(TargetInfo target)
        {
            // The update check must run first because CanUpdate already implies installed. For
            // example, an installed target with a matching UpdateInfo shows 更新あり, not インストール済み.
            if (target.CanUpdate)
            {
                return "更新あり";
            }
            if (target.IsInstalled)
            {
                return "インストール済み";
            }
            return target.CanRecommend ? "おすすめ" : "未インストール";
        }
    }
}
