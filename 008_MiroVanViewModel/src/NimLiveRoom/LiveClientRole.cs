namespace MiroVan.ViewModel.NimLiveRoom
{
    /// <summary>
    /// Roles in a live room. Host, HostByOne and Player alias the first three values, 0 to 2.
    /// </summary>
    public enum LiveClientRole
    {
        Anchor,
        CanCommunication,
        Audience,
        Host = Anchor,
        HostByOne = CanCommunication,
        Player = Audience
    }
}
