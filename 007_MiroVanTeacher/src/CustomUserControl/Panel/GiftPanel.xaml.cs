/*
 * Shows the gifts from GiftViewModel as a row of mutually exclusive toggle buttons with animated
 * images. It records the chosen gift id in the view model and shows that gift's name and coin
 * value. The buttons are built on the first Loaded event. Selection details are looked up in
 * LiveGlobalInfoProvider.GiftModels by the id kept in each button name. A StudentGivingGiftSuccess
 * messenger message is turned into the OnGiftGived event.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using MiroVan.CommonHelper.ExceptionHandler;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.NimLiveRoom;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;
using UserControl = System.Windows.Controls.UserControl;
using MiroVan.CommonHelper;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// GiftPanel.xaml 的交互逻辑
    /// </summary>
    public partial class GiftPanel : UserControl
    {
        private readonly GiftViewModel _viewModel = new GiftViewModel();
        /// <summary>
        /// Set on the first Loaded so the buttons are built only once, since Loaded is raised again
        /// each time the control is added back to a visual tree.
        /// </summary>
        private bool _isInitialized;

        public GiftPanel()
        {
            InitializeComponent();

            this.DataContext = _viewModel;
            // Registered here: a Loaded handler added while Loaded is raised would first run on the next load.
            StudentMessengerRegister();
            this.Loaded += (sender, args) =>
            {
                if (_isInitialized)
                {
                    return;
                }
                _isInitialized = true;
                InitControls();
            };
        }

        /// <summary>
        /// Raised with the string form of the messenger payload when a student's gift send
        /// succeeds.
        /// </summary>
        public event EventHandler<string> OnGiftGived;

        private void InitControls()
        {
            foreach (var model in _viewModel.GiftModels)
            {
                ToggleButton toggleButton = new ToggleButton
                {
                    Style = this.FindResource("GiftToggleButton") as Style,
                    ToolTip = model.Description,
                    Name = $"key_{model.Id}" // add perfix to avoid invalid character exception
                };
                Image image = new Image()
                {
                    Width = 38,
                    Height = 38
                };
                // new Uri(string) throws UriFormatException for a relative or malformed ImageUrl.
                var bitmapImage = new BitmapImage(new Uri(model.ImageUrl));
                // Setting the source through WpfAnimatedGif lets animated images play rather than
                // showing a still frame.
                WpfAnimatedGif.ImageBehavior.SetAnimatedSource(image, bitmapImage);
                toggleButton.Content = image;
                toggleButton.Click += ToggleButtonOnClick;

                GiftImagePanel.Children.Add(toggleButton);
            }
        }

        private void ToggleButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            var toggleButton = sender as ToggleButton;
            if (toggleButton == null)
            {
                return;
            }

            // Clearing every button before checking this one makes the set act like radio buttons.
            // Re-checking also keeps a clicked button checked even when its own toggle had just
            // unchecked it.
            SetAllToggleButtonNotChecked();
            toggleButton.IsChecked = true;
            // The id is the part between the "key_" prefix and any later underscore, so an id
            // containing '_' would not match the global list.
            string giftId = toggleButton.Name.Split('_')[1];
            var selectedGift = LiveGlobalInfoProvider.GiftModels.FirstOrDefault(s => s.Id.Equals(giftId));
            // An id missing from the global list leaves the button checked but keeps the previous
            // selected id and labels.
            if (selectedGift == null)
            {
                return;
            }
            _viewModel.SelectedGiftId = giftId;
            GiftNameLabel.Content = selectedGift.Name;
            MonkeyCoinLabel.Content = selectedGift.MonkeyCoin;
        }

        private void SetAllToggleButtonNotChecked()
        {
            foreach (var child in GiftImagePanel.Children)
            {
                var toggleButton = child as ToggleButton;
                if (toggleButton != null)
                {
                    toggleButton.IsChecked = false;
                }
            }
        }

        private void StudentMessengerRegister()
        {
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.StudentGivingGiftSuccess, model =>
            {
                // The payload is passed on as TransmissionData.ToString(), whatever its type.
                RaiseOnGiftGived(model.TransmissionData.ToString());
            });
        }

        protected virtual void RaiseOnGiftGived(string e)
        {
            OnGiftGived?.Invoke(this, e);
        }
    }
}
