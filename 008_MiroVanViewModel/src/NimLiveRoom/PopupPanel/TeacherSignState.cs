namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// Teacher sign-in states, each having a second alias name with the same value from 0 to 2.
    /// </summary>
    public enum TeacherSignState
    {
        ReadyToStart,
        Siging,
        End,
        UnSigned = ReadyToStart,
        Signing = Siging,
        Signed = End
    }
}
