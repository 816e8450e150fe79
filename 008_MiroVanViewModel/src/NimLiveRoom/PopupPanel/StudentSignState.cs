namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// Sign-in states for a student. NotBegin shares the value 0 with Siging.
    /// </summary>
    public enum StudentSignState
    {
        Siging,
        Signed,
        NotSign,
        NotBegin = Siging
    }
}
