/*
 * Builds the camera tile layout for a live class from its NimLiveType. The constructor stores the
 * type and chat room, then InitUserAvaterControls collapses all three layout containers and calls
 * one builder. That builder fills UserAvaterViewModels with one UserAvaterViewModel per
 * CameraPosition, sets each tile's audio and video visibility from the current user's account
 * type, and makes only its own container visible. The account type is read from
 * UserInfoProviderBase.CurrentUser when the object is created. The layout is built once, so
 * changing LiveType later does not rebuild it.
 */
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight;
using MiroVan.CommonHelper;
using MiroVan.IServices;
using MiroVan.ViewModel.NimLiveRoom;

namespace MiroVan.ViewModel.UserControl
{
    /// <summary>
    /// 摄像头视图模型
    /// </summary>
    public class LiveCameraViewModel : ViewModelBase
    {
        #region LiveSuperVipCameraUserControl相关的ViewModel
        /// <summary>
        /// 普通的容器对象是否可见
        /// </summary>
        private Visibility _normalGridVisibility;

        /// <summary>
        /// 单个VIP的容器对象是否可见
        /// </summary>
        private Visibility _vipVisibility;
        /// <summary>
        /// VIP模式容器对象是否可见
        /// </summary>
        private Visibility _surperVipVisibility;

        /// <summary>
        /// 普通的容器对象是否可见
        /// </summary>
        public Visibility NormalGridVisibility
        {
            get
            {
                return _normalGridVisibility;
            }

            set
            {
                _normalGridVisibility = value;
                RaisePropertyChanged(() => NormalGridVisibility);
            }
        }

        /// <summary>
        /// VIP的容器对象是否可见
        /// </summary>
        public Visibility VipVisibility
        {
            get
            {
                return _vipVisibility;
            }

            set
            {
                _vipVisibility = value;
                RaisePropertyChanged(() => VipVisibility);
            }
        }

        /// <summary>
        /// 超级VIP的容器对象是否可见
        /// </summary>
        public Visibility SuperVipVisibility
        {
            get
            {
                return _surperVipVisibility;
            }

            set
            {
                _surperVipVisibility = value;
                RaisePropertyChanged(() => SuperVipVisibility);
            }
        }
        /// <summary>
        /// 包含的头像视图models
        /// </summary>
        public Dictionary<CameraPosition, UserAvaterViewModel> UserAvaterViewModels { get; set; }
        #endregion
        /// <summary>
        /// Read by the switch and copied into every tile, so it must be set before
        /// InitUserAvaterControls runs.
        /// </summary>
        public MiroVan.CommonHelper.NimLiveType LiveType { get; set; }

        /// <summary>
        /// 当前用户类型
        /// </summary>
        private readonly UserAccountType _currentUserType = UserInfoProviderBase.CurrentUser.UserType;

        /// <summary>
        /// The field initializer for _currentUserType runs before this body, so CurrentUser must
        /// already exist when this view model is created.
        /// </summary>
        public LiveCameraViewModel(MiroVan.CommonHelper.NimLiveType liveType, ChatRoomViewModel chatRoomViewModel)
        {
            LiveType = liveType;
            // Stored before the tiles are built because each UserAvaterViewModel is constructed
            // with it.
            _chatRoomViewModel = chatRoomViewModel;
        
            InitUserAvaterControls();
        }
       
        /// <summary>
        /// 房间信息
        /// </summary>
        private ChatRoomViewModel _chatRoomViewModel;
        /// <summary>
        /// 初始化用户头像控件
        /// </summary>
        private void InitUserAvaterControls()
        {
            // All three start collapsed so that at most one container is visible. A LiveType that
            // matches no case leaves all three collapsed and never assigns UserAvaterViewModels,
            // so it stays null.
            NormalGridVisibility = Visibility.Collapsed;
            VipVisibility = Visibility.Collapsed;
            SuperVipVisibility = Visibility.Collapsed;
            switch (LiveType)
            {
                case (NimLiveType.SuperVip):
                    SuperVipViewModel();
                    break;
                case (NimLiveType.Vip):
                    VipViewModel();
                    break;
                case (NimLiveType.Normal):
                    NomarlViewModel();
                    break;
            }
        }

        private void SuperVipViewModel()
        {
            // Super VIP uses two 200 by 240 tiles, FirstPerson and Presidel; the 2 is only the
            // dictionary's initial capacity.
            UserAvaterViewModels = new Dictionary<CameraPosition, UserAvaterViewModel>(2);
            var firstPersonAvater = new UserAvaterViewModel(_chatRoomViewModel)
            {
                LiveType = LiveType,
                MinWidth = 200,
                MinHeight = 240
            };
            // Dictionary.Add throws on a repeated key, so each position is added exactly once per
            // build.
            UserAvaterViewModels.Add(CameraPosition.FirstPerson, firstPersonAvater);
            var presidelAvater = new UserAvaterViewModel(_chatRoomViewModel)
            {
                LiveType = LiveType,
                MinWidth = 200,
                MinHeight = 240
            };
            UserAvaterViewModels.Add(CameraPosition.Presidel, presidelAvater);
            // Students get both tiles with audio and video collapsed; other users get audio
            // visible and video collapsed on each tile.
            if (_currentUserType == UserAccountType.Student)
            {
                firstPersonAvater.AudioVisibility = Visibility.Collapsed;
                firstPersonAvater.VedioVisibility = Visibility.Collapsed;
                presidelAvater.AudioVisibility = Visibility.Collapsed;
                presidelAvater.VedioVisibility = Visibility.Collapsed;
            }
            else
            {
                firstPersonAvater.AudioVisibility = Visibility.Visible;
                firstPersonAvater.VedioVisibility = Visibility.Collapsed;
                presidelAvater.AudioVisibility = Visibility.Visible;
                presidelAvater.VedioVisibility = Visibility.Collapsed;
            }
            // The container is made visible only after its tiles and their visibilities are set.
            SuperVipVisibility = Visibility.Visible;
        }
        private void VipViewModel()
        {
            // VIP uses four 200 by 150 tiles: FirstPerson, Presidel, Back and Bird.
            UserAvaterViewModels = new Dictionary<CameraPosition, UserAvaterViewModel>(4);
            var firstPersonAvater = new UserAvaterViewModel(_chatRoomViewModel)
            {
                LiveType = LiveType,
                MinWidth = 200,
                MinHeight = 150
            };
            var presidelAvater = new UserAvaterViewModel(_chatRoomViewModel)
            {
                LiveType = LiveType,
                MinWidth = 200,
                MinHeight = 150
            };
            var backAvater = new UserAvaterViewModel(_chatRoomViewModel)
            {
                LiveType = LiveType,
                MinWidth = 200,
                MinHeight = 150
            };
            var birdAvater = new UserAvaterViewModel(_chatRoomViewModel)
            {
                LiveType = LiveType,
                MinWidth = 200,
                MinHeight = 150
            };
            UserAvaterViewModels.Add(CameraPosition.FirstPerson, firstPersonAvater);
            UserAvaterViewModels.Add(CameraPosition.Presidel, presidelAvater);
            UserAvaterViewModels.Add(CameraPosition.Back, backAvater);
            UserAvaterViewModels.Add(CameraPosition.Bird, birdAvater);
            // For students, only the Back and Bird tiles show audio and video, while FirstPerson
            // and Presidel are fully collapsed; other users get audio visible and video collapsed
            // on all four tiles.
            if (_currentUserType == UserAccountType.Student)
            {
                firstPersonAvater.AudioVisibility = Visibility.Collapsed;
                firstPersonAvater.VedioVisibility = Visibility.Collapsed;
                presidelAvater.AudioVisibility = Visibility.Collapsed;
                presidelAvater.VedioVisibility = Visibility.Collapsed;
                backAvater.AudioVisibility = Visibility.Visible;
                backAvater.VedioVisibility = Visibility.Visible;
                birdAvater.AudioVisibility = Visibility.Visible;
                birdAvater.VedioVisibility = Visibility.Visible;
            }
            else
            {
                firstPersonAvater.AudioVisibility = Visibility.Visible;
                firstPersonAvater.VedioVisibility = Visibility.Collapsed;
                presidelAvater.AudioVisibility = Visibility.Visible;
                presidelAvater.VedioVisibility = Visibility.Collapsed;
                backAvater.AudioVisibility = Visibility.Visible;
                backAvater.VedioVisibility = Visibility.Collapsed;
                birdAvater.AudioVisibility = Visibility.Visible;
                birdAvater.VedioVisibility = Visibility.Collapsed;
            }
            // The VIP container becomes visible only after all four tiles and their visibilities
            // are set.
            VipVisibility = Visibility.Visible;
        }

        private void NomarlViewModel()
        {
            // Normal uses a single 200 by 240 FirstPerson tile; the capacity of 2 only reserves
            // room.
            UserAvaterViewModels = new Dictionary<CameraPosition, UserAvaterViewModel>(2);
            var firstPersonAvater = new UserAvaterViewModel(_chatRoomViewModel)
            {
                LiveType = LiveType,
                MinWidth = 200,
                MinHeight = 240
            };
            UserAvaterViewModels.Add(CameraPosition.FirstPerson, firstPersonAvater);
            // Same rule as the other layouts: students see neither control, and other users see
            // audio only.
            if (_currentUserType == UserAccountType.Student)
            {
                firstPersonAvater.AudioVisibility = Visibility.Collapsed;
                firstPersonAvater.VedioVisibility = Visibility.Collapsed;
            }
            else
            {
                firstPersonAvater.AudioVisibility = Visibility.Visible;
                firstPersonAvater.VedioVisibility = Visibility.Collapsed;
            }
            // Only the normal grid becomes visible for this class type.
            NormalGridVisibility = Visibility.Visible;
        }
    }
}
