/*
 * Creates mail actions for one fixed type id by deserializing a template file into
 * Mail.MailActionImpl with XmlSerializer. Callers can ask GetSupportedTypeId or IsSupportedType
 * first, but Create repeats the check itself and returns null for any other id before any file is
 * opened.
 */
using System;
using System.IO;

namespace Mivolix.Action
{
    /// <summary>
    /// メール転送アクションのファクトリクラス。
    /// </summary>
    public class ActionFactory : IActionFactory
    {
        /// <summary>
        /// 対応している種類のタイプId。
        /// </summary>
        private readonly Guid type = new Guid("{01FB329E-E6ED-4F80-A8C0-6AE7281B86CB}");

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ActionFactory()
        {
        }

        #region IActionFactory Members

        /// <summary>
        /// typeIdが定義されているかを調べる。
        /// </summary>
        /// <param name="typeId">対象の種類のタイプId</param>
        /// <returns>定義されている場合は true を返します。定義されていない場合は false を返します。</returns>
        public virtual bool IsSupportedType(Guid typeId)
        {

            // Guid equality compares all 128 bits, so only the one id held in type matches.
            return this.type.Equals(typeId);
        }

        /// <summary>
        /// アクションを作成する。
        /// </summary>
        /// <param name="typeId">作成するアクションの種類のタイプId</param>
        /// <param name="fileName">アクションのテンプレートファイル</param>
        /// <returns>作成したアクション</returns>
        public virtual IAction Create(Guid typeId, string fileName)
        {
            // Goes through the virtual IsSupportedType, so a subclass that overrides it also
            // changes which ids reach deserialization.
            if (!this.IsSupportedType(typeId))
            {
                return null;
            }

            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Mail.MailActionImpl));
            using (StreamReader streamReader = new StreamReader(fileName))
            {
                return (Mail.MailActionImpl)serializer.Deserialize(streamReader);
            }
        }

        /// <summary>
        /// 対応している種類のタイプIdを取得する。
        /// </summary>
        /// <returns>タイプId</returns>
        public Guid[] GetSupportedTypeId()
        {
            // A new one-element array is built on each call, so a caller that changes it cannot
            // alter this factory's type.
            Guid[] supportedTypeIds = {
                type,
            };

            return supportedTypeIds;
        }

        #endregion
    }
}
