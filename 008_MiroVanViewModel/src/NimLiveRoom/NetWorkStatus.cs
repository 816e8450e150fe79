/*
 * Four network status levels, numbered 0 to 3 in declaration order.
 */
namespace MiroVan.ViewModel.NimLiveRoom
{
    /// <summary>
    /// 网络状态枚举
    /// </summary>
    public enum NetWorkStatus
    {
        Good,
        Normal,
        Bad,
        VeryBad
    }
}
