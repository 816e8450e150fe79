/*
 * Binds a live-room camera view model to this panel and gives each camera child control the avatar
 * view model for its seat. LiveType picks the layout: Normal fills one camera, SuperVip two and
 * Vip four, each taking the entry at its CameraPosition. Call SetDataContext after construction,
 * because the named child controls exist only once InitializeComponent has run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel {
    public partial class LiveCameraPanel : UserControl {
        private LiveCameraViewModel _liveCameraViewModel;

        public LiveCameraPanel() {
            InitializeComponent();
        }

        public void SetDataContext(LiveCameraViewModel liveCameraViewModel) {
            _liveCameraViewModel = liveCameraViewModel;
            DataContext = liveCameraViewModel;
            // Only the children for the current live type get a data context, and the other named
            // cameras are left unset. UserAvaterViewModels must hold every position that the
            // chosen type reads.
            switch (_liveCameraViewModel.LiveType) {
                case NimLiveType.Normal:
                    OneCamera.SetDataContext(_liveCameraViewModel.UserAvaterViewModels[CameraPosition.One]);
                    break;
                case NimLiveType.SuperVip:
                    LeftCamera.SetDataContext(_liveCameraViewModel.UserAvaterViewModels[CameraPosition.One]);
                    RightCamera.SetDataContext(_liveCameraViewModel.UserAvaterViewModels[CameraPosition.Two]);
                    break;
                case NimLiveType.Vip:
                    TopLeftCamera.SetDataContext(_liveCameraViewModel.UserAvaterViewModels[CameraPosition.One]);
                    TopRightCamera.SetDataContext(_liveCameraViewModel.UserAvaterViewModels[CameraPosition.Two]);
                    ButtomLeftCamera.SetDataContext(_liveCameraViewModel.UserAvaterViewModels[CameraPosition.Three]);
                    ButtomRightCamera.SetDataContext(_liveCameraViewModel.UserAvaterViewModels[CameraPosition.Four]);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
