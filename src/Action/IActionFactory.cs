using System;

namespace Mivolix.Action
{
    /// <summary>
    /// アクションのファクトリのインターフェイス。
    /// </summary>
    public interface IActionFactory
    {
        /// <summary>
        /// typeIdが定義されているかを調べる。
        /// </summary>
        /// <param name="typeId">対象の種類のタイプId</param>
        /// <returns>定義されている場合は true を返します。定義されていない場合は false を返します。</returns>
        bool IsSupportedType(Guid typeId);

        /// <summary>
        /// アクションを作成する。
        /// </summary>
        /// <param name="typeId">作成するアクションの種類のタイプId</param>
        /// <param name="fileName">アクションのテンプレートファイル</param>
        /// <returns>作成したアクション</returns>
        IAction Create(Guid typeId, string fileName);

        /// <summary>
        /// 対応している種類のタイプIdを取得する。
        /// </summary>
        /// <returns>タイプId</returns>
        Guid[] GetSupportedTypeId();
    }
}
