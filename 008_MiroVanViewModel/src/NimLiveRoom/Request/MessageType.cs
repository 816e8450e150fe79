namespace MiroVan.ViewModel.NimLiveRoom.Request
{
    /// <summary>
    /// Kinds of live room messages, numbered implicitly from 0 for PlainText to 11 for
    /// CancelAudioMute. Text, UserMuted and UserCancelMuted are aliases with the values 0, 10 and
    /// 11.
    /// </summary>
    public enum MessageType
    {
        PlainText,
        Gift,
        PcLockScreen,
        PcReleaseScreen,
        StudentSign,
        StudentSignCallBack,
        StudentSignEnd,
        InClassPractice,
        WhiteboardAuthority,
        WhiteboardLoseAuthority,
        AudioMute,
        CancelAudioMute,
        Text = PlainText,
        UserMuted = AudioMute,
        UserCancelMuted = CancelAudioMute
    }
}
