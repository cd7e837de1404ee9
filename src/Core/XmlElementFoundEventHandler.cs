namespace Mivolix.Core
{
    /// <summary>
    /// XML要素が見つかった時に呼ばれるハンドラ。
    /// </summary>
    public delegate void XmlElementFoundEventHandler();
}
