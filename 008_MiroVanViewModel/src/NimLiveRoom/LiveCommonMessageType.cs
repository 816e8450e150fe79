namespace MiroVan.ViewModel.NimLiveRoom
{
    /// <summary>
    /// Common live room message kinds, with explicit values from 0 for AutoCloseLive to 4 for
    /// Normal.
    /// </summary>
    public enum LiveCommonMessageType
    {
        AutoCloseLive = 0,
        Rest = 1,
        CloseCountDownPanel=2,
        Delay = 3,
        Normal = 4
    }
}
