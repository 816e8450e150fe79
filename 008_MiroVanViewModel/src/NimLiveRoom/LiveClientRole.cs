namespace MiroVan.ViewModel.NimLiveRoom
{
    public enum LiveClientRole
    {
        Anchor,
        CanCommunication,
        Audience
    }
}
