/*
 * Holds one remote stream's native view handle and user id, plus video and audio mute flags that
 * notify bound views whenever they are set.
 */
using System;
using GalaSoft.MvvmLight;

namespace MiroVan.ViewModel.LiveRoom
{
    public class VedioViewModel : ViewModelBase
    {
        //当前直播的视频视图
        public IntPtr ViewPointer { get; set; }
        //Uid
        public uint Uid { get; set; }

        //是否禁止播放该远程视频流
        private bool _isMuteVedio;

        public bool IsMuteVedio
        {
            get { return _isMuteVedio; }
            set
            {
                // The change is raised on every assignment, even when the new value equals the old
                // one.
                _isMuteVedio = value;
                RaisePropertyChanged<bool>(() => IsMuteVedio);
            }
        }

        //是否禁止播放该音频流
        private bool _isMuteAudio;

        public bool IsMuteAudio
        {
            get { return _isMuteAudio; }
            set
            {
                _isMuteAudio = value;
                RaisePropertyChanged<bool>(() => IsMuteAudio);
            }
        }

    }
}
