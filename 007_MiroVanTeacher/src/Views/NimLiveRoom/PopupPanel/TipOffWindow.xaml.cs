/*
 * A live-room report popup: the user picks a preset report type with toggle buttons, or slides to
 * a second panel for the Other type, and a success panel appears when a success message arrives.
 * The view model is the DataContext and holds the chosen TipOffType, which the code-behind sets as
 * buttons are clicked or panels slide. The two grids sit 648 units apart and slide together, so
 * one leaves as the other enters. ShowWindow resets both grids before each showing, because Hide
 * keeps the window and its last state.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;

namespace MiroVan.Teacher.Views.NimLiveRoom.PopupPanel
{
    public partial class TipOffWindow
    {
        /// <summary>
        /// Created once per window, so the view model's state carries over between showings.
        /// </summary>
        TipOffViewModel _viewModel = new TipOffViewModel();

        /// <summary>
        /// Holds the type chosen before switching to Other, so sliding back can restore it.
        /// </summary>
        private TipOffType _orginalType;
        public TipOffWindow()
        {
            InitializeComponent();
            DataContext = _viewModel;

            MessengerRegister();
        }

        private void Drag_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Hides rather than closes, so ShowWindow can show this same instance again.
            Hide();
        }

        public void ShowWindow()
        {
            ChooseingGrid.Visibility = Visibility.Visible;
            ContentGrid.Visibility = Visibility.Collapsed;
            SuccessNotifyPanel.Visibility = Visibility.Collapsed;
            // Passing null removes any held margin animation, which would otherwise override the
            // local Margin values set below.
            ChooseingGrid.BeginAnimation(MarginProperty, null);
            ContentGrid.BeginAnimation(MarginProperty, null);
            ChooseingGrid.Margin = new Thickness(0, 0, 0, 0);
            // Puts the content grid one panel-width to the right, out of view.
            ContentGrid.Margin = new Thickness(648, 0, 0, 0);
            Show();
        }

        private void FlyFromRightAnimation_OnClick(object sender, RoutedEventArgs e)
        {
            _orginalType = _viewModel.TipOffType;
            _viewModel.TipOffType = TipOffType.Other;
            ChooseingGrid.Visibility = Visibility.Visible;
            // Both grids stay visible while they slide.
            ContentGrid.Visibility = Visibility.Visible;
            var controlGridAnimation = new ThicknessAnimation(new Thickness(-648, 0, 0, 0),
                TimeSpan.FromMilliseconds(500));
            ChooseingGrid.BeginAnimation(MarginProperty, controlGridAnimation);

            var panelAnimation = new ThicknessAnimation(new Thickness(0, 0, 0, 0), TimeSpan.FromMilliseconds(500));
            // Once the slide ends, the choosing grid has left the view and is collapsed.
            panelAnimation.Completed += (o, args) =>
            {
                ChooseingGrid.Visibility = Visibility.Collapsed;
            };
            ContentGrid.BeginAnimation(MarginProperty, panelAnimation);
        }

        private void FlyFromLeftAnimation_OnClick(object sender, RoutedEventArgs e)
        {
            // If the user never slid to Other, this is the enum's default value.
            _viewModel.TipOffType = _orginalType;
            ChooseingGrid.Visibility = Visibility.Visible;
            ContentGrid.Visibility = Visibility.Visible;
            var controlGridAnimation = new ThicknessAnimation(new Thickness(0, 0, 0, 0),
                TimeSpan.FromMilliseconds(500));
            ChooseingGrid.BeginAnimation(MarginProperty, controlGridAnimation);

            var panelAnimation = new ThicknessAnimation(new Thickness(648, 0, 0, 0), TimeSpan.FromMilliseconds(500));
            panelAnimation.Completed += (o, args) =>
            {
                ContentGrid.Visibility = Visibility.Collapsed;
            };
            ContentGrid.BeginAnimation(MarginProperty, panelAnimation);
        }

        private void ToggleButton_OnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as ToggleButton;
            if (button == null)
            {
                return;
            }

            // Clearing all three first keeps only one checked, like radio buttons, and clicking a
            // checked button keeps it checked.
            SetAllToggleButtonNotChecked();

            // Matches on the XAML element name, so renaming a button there needs the same change
            // here; an unknown name leaves all unchecked and the type unchanged.
            switch (button.Name)
            {
                case "SwearingToggleButton":
                    SwearingToggleButton.IsChecked = true;
                    _viewModel.TipOffType = TipOffType.Swearing;
                    break;
                case "FrequentTakeCallToggleButton":
                    FrequentTakeCallToggleButton.IsChecked = true;
                    _viewModel.TipOffType = TipOffType.FrequentTakeCall;
                    break;
                case "IrresponsibleAttitudeFrivolousToogleButton":
                    IrresponsibleAttitudeFrivolousToogleButton.IsChecked = true;
                    _viewModel.TipOffType = TipOffType.IrresponsibleAttitudeFrivolous;
                    break;
            }
        }

        private void SetAllToggleButtonNotChecked()
        {
            SwearingToggleButton.IsChecked = false;
            FrequentTakeCallToggleButton.IsChecked = false;
            IrresponsibleAttitudeFrivolousToogleButton.IsChecked = false;
        }

        private void MessengerRegister()
        {
            // On the success message, both grids collapse and the success panel shows until
            // ShowWindow resets them.
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.LiveTipOffSuccess, (MessengerTransmissionModel model) =>
            {
                ChooseingGrid.Visibility = Visibility.Collapsed;
                ContentGrid.Visibility = Visibility.Collapsed;
                SuccessNotifyPanel.Visibility = Visibility.Visible;
            });
        }
    }
}
