/*
 * Lists the playback, microphone and camera devices, lets the view switch between them, and shows
 * the local camera preview in an Image passed to the constructor. The constructor reads the device
 * lists and current volumes from LivingCore and preselects the first device of each kind. Changing
 * a selected device name looks up its path and asks LivingCore to enable that device, and
 * StartDeviceCallBack logs any failure. The preview updates only between a call to
 * SetLoaclVeidoCallBack and a call to ReleasLocalVedioCallBack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using MiroVan.CommonHelper;
using NIM;
using System.Windows.Controls;
using System.Windows.Media.Imaging;


namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    /// <summary>
    ///     Live Setting
    /// </summary>
    public class LivingSettingViewModel : ViewModelBase
    {
        #region Playing devices

        private List<NIMDeviceInfo> _playDevices;

        public List<NIMDeviceInfo> PlayDevices
        {
            get { return _playDevices; }
            set
            {
                _playDevices = value;
                RaisePropertyChanged(() => PlayDevices);
            }
        }

        private string _selectedPlayDevice;

        public string SelectPlayDevice
        {
            get { return _selectedPlayDevice; }
            set
            {
                // Equal or null/empty names are ignored, so rebinding the same name, or the view
                // clearing its selection, never re-enables the device.
                if (_selectedPlayDevice == value || string.IsNullOrEmpty(value))
                    return;

                _selectedPlayDevice = value;
                RaisePropertyChanged(() => SelectPlayDevice);
                // Enabling happens after the change notification, so the view shows the new name
                // whether or not the device starts.
                EnablePlayDevice(value);
            }
        }

        private int _playDeviceVolumn;

        /// <summary>
        /// Setting this only stores the value and notifies the view; nothing in this class passes
        /// it to LivingCore.
        /// </summary>
        public int PlayDeviceVolumn
        {
            get { return _playDeviceVolumn; }
            set
            {
                _playDeviceVolumn = value;
                RaisePropertyChanged(() => PlayDeviceVolumn);
            }
        }

        #endregion


        #region MicDevice Info

        private List<NIMDeviceInfo> _micDevcies;

        public List<NIMDeviceInfo> MicDevices
        {
            get { return _micDevcies; }

            set
            {
                _micDevcies = value;
                RaisePropertyChanged(() => MicDevices);
            }
        }

        private string _selectedMicDevice;

        public string SelectedMicDevice
        {
            get { return _selectedMicDevice; }
            set
            {
                if (_selectedMicDevice == value || string.IsNullOrEmpty(value))
                    return;

                _selectedMicDevice = value;
                RaisePropertyChanged(() => SelectedMicDevice);
                // Unlike the initial choice made in InitDeviceInfo, a user selection reaches
                // LivingCore here.
                EnableMicDevice(value);
            }
        }

        private int _micVolumn;

        public int MicVolumn
        {
            get { return _micVolumn; }
            set
            {
                _micVolumn = value;
                RaisePropertyChanged(() => MicVolumn);
            }
        }

        #endregion


        #region Camera Info

        private List<NIMDeviceInfo> _cameraDevices;

        public List<NIMDeviceInfo> CameraDevices
        {
            get { return _cameraDevices; }
            set
            {
                _cameraDevices = value;
                RaisePropertyChanged(() => CameraDevices);
            }
        }

        private string _selectedCameraDevice;

        public string SelectedCameraDevice
        {
            get { return _selectedCameraDevice; }
            set
            {
                if (_selectedCameraDevice == value || string.IsNullOrEmpty(value))
                    return;

                _selectedCameraDevice = value;
                RaisePropertyChanged(() => SelectedCameraDevice);
                EnableCameraDevice(value);
            }
        }

        private bool _isOpenCamera;

        /// <summary>
        /// Set to true at construction; this class only stores and reports it and starts or stops
        /// no camera.
        /// </summary>
        public bool IsOpenCamera
        {
            get { return _isOpenCamera; }
            set
            {
                _isOpenCamera = value;
                RaisePropertyChanged(() => IsOpenCamera);
            }
        }

        #endregion

        /// <summary>
        ///     获取本地视频的显示容器
        /// </summary>
        private readonly Image _iamge;

        /// <param name="image">显示container</param>
        public LivingSettingViewModel(Image image)
        {
            _iamge = image;
            InitDeviceInfo();
        }

        /// <summary>
        /// Called once from the constructor, which must receive the Image first because the preview
        /// handler later writes to it.
        /// </summary>
        private void InitDeviceInfo()
        {
            PlayDevices = LivingCore.GetDeviceInfo(NIMDeviceType.kNIMDeviceTypeAudioOutChat);
            if (PlayDevices != null && PlayDevices.Count > 0)
            {
                // The backing field is written directly, so the first device is only shown as
                // selected and EnablePlayDevice is not called and no change is raised.
                _selectedPlayDevice = PlayDevices[0].Name;
            }

            MicDevices = LivingCore.GetDeviceInfo(NIMDeviceType.kNIMDeviceTypeAudioIn);
            if (MicDevices != null && MicDevices.Count > 0)
            {
                _selectedMicDevice = MicDevices[0].Name;
            }

            CameraDevices = LivingCore.GetDeviceInfo(NIMDeviceType.kNIMDeviceTypeVideo);
            if (CameraDevices != null && CameraDevices.Count > 0)
            {
                _selectedCameraDevice = CameraDevices[0].Name;
            }


            //Playing
            PlayDeviceVolumn = LivingCore.GetAudioPlayVolumn();

            //Mic
            MicVolumn = LivingCore.GetAudioCaptureVolumn();

            // Written to the field, so no change notification is raised during construction.
            _isOpenCamera = true;
        }

        /// <summary>
        /// Each call adds one more subscription to the LivingCore event, so calling it twice
        /// without a release makes the handler run twice per frame.
        /// </summary>
        public void SetLoaclVeidoCallBack()
        {
            LivingCore.LocalVedioDataRecivedEvent += LivingCoreOnLocalVedioDataRecivedEvent;
        }

        /// <summary>
        /// Removes one subscription; call it once for each SetLoaclVeidoCallBack so LivingCore
        /// stops referencing this view model and its Image.
        /// </summary>
        public void ReleasLocalVedioCallBack()
        {
            LivingCore.LocalVedioDataRecivedEvent -= LivingCoreOnLocalVedioDataRecivedEvent;
        }

        /// <summary>
        /// Every frame LivingCore reports replaces the Image source, so the preview shows the
        /// latest bitmap.
        /// </summary>
        private void LivingCoreOnLocalVedioDataRecivedEvent(object sender, BitmapImage bitmapImage)
        {
            _iamge.Source = bitmapImage;
        }


        /// <summary>
        /// Name lookup uses the first match, so with two devices of the same name the first one's
        /// path is always used.
        /// </summary>
        private void EnablePlayDevice(string name)
        {
            var model = PlayDevices.FirstOrDefault(s=>s.Name.Equals(name));
            if(model == null)
                return;

            LivingCore.EnableDevice(NIMDeviceType.kNIMDeviceTypeAudioOutChat, model.Path, StartDeviceCallBack, 50);
        }

        private void EnableMicDevice(string name)
        {
            var model = MicDevices.FirstOrDefault(s => s.Name.Equals(name));
            if (model == null)
                return;

            LivingCore.EnableDevice(NIMDeviceType.kNIMDeviceTypeAudioIn, model.Path, StartDeviceCallBack, 50);
        }


        private void EnableCameraDevice(string name)
        {
            var model = CameraDevices.FirstOrDefault(s => s.Name.Equals(name));
            if (model == null)
                return;

            LivingCore.EnableDevice(NIMDeviceType.kNIMDeviceTypeVideo, model.Path, StartDeviceCallBack, 50);
        }

        /// <summary>
        /// Shared by all three Enable methods; a failure is only written to the log with its device
        /// type and the selection is not reverted, while success does nothing.
        /// </summary>
        private void StartDeviceCallBack(NIMDeviceType type, bool ret)
        {
            if (!ret)
            {
                FileOutput.WriteLog($"设备启动失败：{type}");
            }
        }
    }
}
