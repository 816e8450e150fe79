namespace MiroVan.CommonHelper
{
    /// <summary>
    /// Http助手类（聊天面板以 using static 引入；目前没有被调用的成员）
    /// </summary>
    public static class HttpHelper
    {
    }
}
