namespace MiroVan.ViewModel.NimLiveRoom.Request
{
    /// <summary>
    /// Explicit values 1 and 3 for the two wrapper kinds. The default value 0 matches neither
    /// member.
    /// </summary>
    public enum WrapperMessageType
    {
        Gift=1,
        ChatRoomMessage=3
    }
}
