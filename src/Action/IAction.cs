namespace Mivolix.Action
{
    /// <summary>
    /// バックエンドが実行するアクションのインターフェイス。
    /// </summary>
    public interface IAction
    {
        /// <summary>
        /// アクションを実行する。
        /// </summary>
        void Execute();
    }
}
