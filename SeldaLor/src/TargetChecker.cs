/*
 * Answers status questions about one target by fetching the current control document and searching
 * for the target again on every call. A missing document or an unknown id gives false for every
 * question. CanUpdate requires IsInstalled and CanRecommend requires its opposite, so the two are
 * never both true.
 */
using System.Xml;

namespace SeldaLor
{
    /// <summary>
    /// 制御ファイルからターゲットの状態を判定するクラス
    /// </summary>
    public class TargetChecker
    {
        /// <summary>
        /// インストール済みか（ターゲットの Installed 条件が満たされる）
        /// </summary>
        public bool IsInstalled(string targetId)
        {
            TargetXmlParser parser = CreateParser();
            XmlNode target = parser?.GetTargetNode(targetId);
            // A non-null target implies the parser was created, so parser is not null here.
            return target != null && ConditionEvaluator.EvaluateConditions(parser.GetInstalledConditions(target));
        }

        /// <summary>
        /// 更新可能か（インストール済みで、条件が満たされる UpdateInfo がある）
        /// </summary>
        public bool CanUpdate(string targetId)
        {
            return IsInstalled(targetId) && HasMatchingInfo(targetId, "UpdateInfo");
        }

        /// <summary>
        /// おすすめ対象か（未インストールで、条件が満たされる RecommendInfo がある）
        /// </summary>
        public bool CanRecommend(string targetId)
        {
            return !IsInstalled(targetId) && HasMatchingInfo(targetId, "RecommendInfo");
        }

        private static bool HasMatchingInfo(string targetId, string infoName)
        {
            TargetXmlParser parser = CreateParser();
            XmlNode target = parser?.GetTargetNode(targetId);
            // Any matching info element is enough; GetFirstMatchingInfo stops at the first one
            // whose conditions hold.
            return target != null && parser.GetFirstMatchingInfo(target, infoName) != null;
        }

        private static TargetXmlParser CreateParser()
        {
            XmlDocument document = ControlFileManager.Instance.GetXmlDocument();
            return document == null ? null : new TargetXmlParser(document);
        }
    }
}
