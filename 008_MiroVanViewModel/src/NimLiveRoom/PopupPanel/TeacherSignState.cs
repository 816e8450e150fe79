namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    public enum TeacherSignState
    {
        ReadyToStart,
        Siging,
        End
    }
}
