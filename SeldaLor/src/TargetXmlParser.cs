/*
 * Runs XPath queries against the control XML for Target elements and their info children, with all
 * structural names in one namespace. Condition checks are passed to ConditionEvaluator. Each
 * instance binds its prefix once, and the typed queries go through that manager.
 */
using System.Xml;

namespace SeldaLor
{
    /// <summary>
    /// 制御ファイルのターゲット情報を読むクラス
    /// </summary>
    /// <remarks>
    /// 構造は制御ファイルの名前空間の要素（Target、Installed、RecommendInfo、UpdateInfo、InstallInfo）で、
    /// 条件は名前空間なしの Condition 要素（ConditionEvaluator が評価する）。
    /// </remarks>
    public class TargetXmlParser
    {
        private readonly XmlDocument _document;
        private readonly XmlNamespaceManager _nsmgr;

        public TargetXmlParser(XmlDocument document)
        {
            _document = document;
            _nsmgr = new XmlNamespaceManager(document.NameTable);
            // The prefix only matters inside these queries. The file may use any prefix, or a
            // default namespace, as long as the URI matches.
            _nsmgr.AddNamespace("juc", "http://www.vendor.example/updatecenter/");
        }

        /// <summary>
        /// すべてのターゲットノードを取得
        /// </summary>
        public XmlNodeList GetTargetNodes()
        {
            // "//" searches the whole document at any depth. GetTargetNode runs this search again
            // on each call.
            return _document.SelectNodes("//juc:Target", _nsmgr);
        }

        /// <summary>
        /// IDでターゲットノードを取得（見つからない場合は null）
        /// </summary>
        public XmlNode GetTargetNode(string targetId)
        {
            foreach (XmlNode target in GetTargetNodes())
            {
                // The first Target with a matching id wins, so later duplicates are never
                // returned. A null targetId matches the first Target that has no id attribute.
                if (target.Attributes?["id"]?.Value == targetId)
                {
                    return target;
                }
            }
            return null;
        }

        /// <summary>
        /// インストール情報の一覧を取得
        /// </summary>
        public XmlNodeList GetInstallInfoList(XmlNode targetNode)
        {
            return targetNode.SelectNodes("juc:InstallInfo", _nsmgr);
        }

        /// <summary>
        /// インストール済みと判定する条件を取得
        /// </summary>
        public XmlNodeList GetInstalledConditions(XmlNode targetNode)
        {
            // An unprefixed XPath name matches only elements with no namespace, so a Condition
            // placed in the juc namespace is not found.
            return targetNode.SelectNodes("juc:Installed/Condition", _nsmgr);
        }

        /// <summary>
        /// 条件が満たされる最初の情報ノード（InstallInfo、UpdateInfo、RecommendInfo）を取得
        /// </summary>
        /// <returns>情報ノード。条件が満たされるものがなければ null</returns>
        public XmlNode GetFirstMatchingInfo(XmlNode targetNode, string infoName)
        {
            foreach (XmlNode info in targetNode.SelectNodes("juc:" + infoName, _nsmgr))
            {
                // Info elements are tried in document order. For example, if only the second
                // UpdateInfo's conditions hold, the second one is returned.
                if (ConditionEvaluator.EvaluateConditions(info.SelectNodes("Condition")))
                {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// 情報ノードの子要素（Url、Arguments、SystemArguments）の値を取得
        /// </summary>
        public string GetInfoValue(XmlNode infoNode, string name)
        {
            // A missing child gives null, and the text is returned untrimmed.
            return infoNode.SelectSingleNode("juc:" + name, _nsmgr)?.InnerText;
        }
    }
}
