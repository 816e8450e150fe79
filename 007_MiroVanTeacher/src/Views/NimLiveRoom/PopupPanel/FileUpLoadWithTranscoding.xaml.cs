/*
 * Switches a file-transfer panel between upload, transcoding, download, ready and error layouts by
 * changing which sub-panels are visible. SetDataContext applies the view model's current state
 * once and stores the view model. After that, state changes arrive only through the messenger
 * channel registered in the constructor. Each message carries an id and a new state. The handler
 * runs on the UI dispatcher and redraws only when the id matches this panel's view model, so many
 * panels can listen on the same channel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;

namespace MiroVan.Teacher.Views.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// FileUpLoadWithTranscoding.xaml 的交互逻辑
    /// </summary>
    public partial class FileUpLoadWithTranscoding : UserControl
    {
        /// <summary>
        /// Set by SetDataContext; its Id is what incoming state messages are matched against.
        /// </summary>
        private FileUploadWithTranscodingViewModel _viewModel;
        public FileUpLoadWithTranscoding()
        {
            InitializeComponent();
            MessengerRegister();
        }

        public void SetDataContext(FileUploadWithTranscodingViewModel vieweModel)
        {
            // The layout is taken from the passed model's State before the field is assigned, so
            // this step does not read _viewModel.
            PanelStateChangedAction(vieweModel.State);
            _viewModel = vieweModel;
            DataContext = vieweModel;
        }

        /// <summary>
        /// Maps each state to one layout method. A value outside the six listed states throws
        /// ArgumentOutOfRangeException, so a new enum member needs a case here.
        /// </summary>
        private void PanelStateChangedAction(LiveRoomFilePanelState state)
        {
            switch (state)
            {
                case LiveRoomFilePanelState.Uploading:
                    ShowUploadUi();
                    break;
                case LiveRoomFilePanelState.Transcoding:
                    TransCodingUi();
                    break;
                case LiveRoomFilePanelState.ReadyDownLoad:
                    ShowDownLoadUi();
                    break;
                case LiveRoomFilePanelState.DownLoading:
                    DownLoadingUi();
                    break;
                case LiveRoomFilePanelState.ReadyUse:
                    ShowUseUi();
                    break;
                case LiveRoomFilePanelState.Error:
                    ErrorRetryUi();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Upload layout shows the progress bar and cancel panels and collapses the other five.
        /// Each layout method sets all seven panels, so the result does not depend on the previous
        /// state.
        /// </summary>
        private void ShowUploadUi()
        {
            ProgreesBarPanel.Visibility = Visibility.Visible;
            CancelPanel.Visibility = Visibility.Visible;
            UploadTimePanel.Visibility = Visibility.Collapsed;
            DownLoadDeletePanel.Visibility = Visibility.Collapsed;
            UseDeletePanel.Visibility = Visibility.Collapsed;
            ErrorInfoPanel.Visibility = Visibility.Collapsed;
            ErrorRetryPanel.Visibility = Visibility.Collapsed;
            return;
        }

        /// <summary>
        /// Transcoding reuses the upload layout and swaps the progress bar to the
        /// DownLoadProgressBar style; FindResource throws if that key is not found in the resource
        /// lookup.
        /// </summary>
        private void TransCodingUi()
        {
            ShowUploadUi();
            ProgressBar.Style = FindResource("DownLoadProgressBar") as Style;
        }

        private void ShowDownLoadUi()
        {
            UploadTimePanel.Visibility = Visibility.Visible;
            DownLoadDeletePanel.Visibility = Visibility.Visible;
            ProgreesBarPanel.Visibility = Visibility.Collapsed;
            CancelPanel.Visibility = Visibility.Collapsed;
            UseDeletePanel.Visibility = Visibility.Collapsed;
            ErrorInfoPanel.Visibility = Visibility.Collapsed;
            ErrorRetryPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Downloading shows the same panels as the ready-to-download state.
        /// </summary>
        private void DownLoadingUi()
        {
            ShowDownLoadUi();
        }

        private void ShowUseUi()
        {
            UploadTimePanel.Visibility = Visibility.Visible;
            UseDeletePanel.Visibility = Visibility.Visible;
            ProgreesBarPanel.Visibility = Visibility.Collapsed;
            CancelPanel.Visibility = Visibility.Collapsed;
            DownLoadDeletePanel.Visibility = Visibility.Collapsed;
            ErrorInfoPanel.Visibility = Visibility.Collapsed;
            ErrorRetryPanel.Visibility = Visibility.Collapsed;
        }

        private void ErrorRetryUi()
        {
            ErrorInfoPanel.Visibility = Visibility.Visible;
            ErrorRetryPanel.Visibility = Visibility.Visible;
            UploadTimePanel.Visibility = Visibility.Collapsed;
            UseDeletePanel.Visibility = Visibility.Collapsed;
            ProgreesBarPanel.Visibility = Visibility.Collapsed;
            CancelPanel.Visibility = Visibility.Collapsed;
            DownLoadDeletePanel.Visibility = Visibility.Collapsed;
        }

        private void MessengerRegister()
        {
            MessengerHelper.MessengerRegister(this,
                ConfigurationHelper.LiveRoomFileUploadStateChanged,
                (MessengerTransmissionModel model) =>
                {
                    // Invoke runs synchronously on the UI thread, because panel visibility can
                    // only be changed there and the message may be sent from another thread.
                    Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Payloads of any other type are ignored, as are messages whose id
                            // belongs to another panel.
                            Tuple<string, LiveRoomFilePanelState>
                                d = model.TransmissionData as Tuple<string, LiveRoomFilePanelState>;
                            if (d == null)
                                return;
                            if (d.Item1.Equals(_viewModel.Id))
                            {
                                PanelStateChangedAction(d.Item2);
                            }
                        }
                    );
                });
        }
    }
}
