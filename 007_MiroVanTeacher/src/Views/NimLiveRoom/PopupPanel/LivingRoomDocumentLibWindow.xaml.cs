/*
 * Shows the live room's documents as upload controls in two panels: UploadPanel for files still
 * uploading and UploadCompletedPanel for finished ones. Messenger messages add, move and remove
 * these controls, and each visible transition reloads the view model's document list. The
 * dictionary keyed by each item's Id is shared by all handlers, so later messages can find a
 * control wherever it sits. Closing is turned into hiding, so the window and its registrations
 * outlive each showing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;

namespace MiroVan.Teacher.Views.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// LivingRoomDocumentLibWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LivingRoomDocumentLibWindow : Window
    {
        /// <summary>
        /// Created once in the constructor and also used as DataContext, so bindings and
        /// InitDocumentInfo use the same instance.
        /// </summary>
        public LivingRoomDocumentLibViewModel ViewModel { get; private set; }
        /// <summary>
        /// Maps an upload Id to its control in either panel, so the cancel and transcoding-complete
        /// handlers can find it by Id alone; TryAdd keeps the first control for a repeated Id, and
        /// later ones are shown but not tracked.
        /// </summary>
        private ConcurrentDictionary<string, UIElement> _elementAddToUploadPanel = new ConcurrentDictionary<string, UIElement>(); 

        public LivingRoomDocumentLibWindow()
        {
            InitializeComponent();

            ViewModel = new LivingRoomDocumentLibViewModel();
            
            DataContext = ViewModel;

            // Registered once here; since the window is only ever hidden, these handlers stay
            // active between showings.
            MessengerRegister();

            // IsVisibleChanged also fires on hiding; the Visibility check limits the reload to the
            // moment the window becomes visible.
            IsVisibleChanged += (sender, args) =>
            {
                if (Visibility == Visibility.Visible)
                {
                   InitData(ViewModel.InitDocumentInfo());
                }
            };

            // Cancelling the close and hiding instead keeps this instance usable for the next
            // Show.
            Closing += (sender, args) =>
            {
                Hide();
                args.Cancel = true;
            };
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void Drag_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        #region 消息注册/注销

        private void MessengerRegister()
        {
            // 创建上传状态块
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.LiveRoomDocumentInitComplete, (model) =>
            {
                // Runs the panel changes on the UI thread, whatever thread sends the message.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The as cast gives null for any other payload type, and then nothing is
                    // added.
                    var fileProTrans = model.TransmissionData as List<FileUploadWithTranscodingViewModel>;

                    if (fileProTrans != null)
                    {
                        foreach (var fileUploadWithTranscodingViewModel in fileProTrans)
                        {
                            var control = new FileUpLoadWithTranscoding();

                            control.SetDataContext(fileUploadWithTranscodingViewModel);

                            // Initial documents are appended to the completed panel in list order.
                            UploadCompletedPanel.Children.Add(control);

                            _elementAddToUploadPanel.TryAdd(fileUploadWithTranscodingViewModel.Id, control);
                        }
                    }
                }));
            });

            //整理转码数据，
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.LiveRoomFileReadyToUpload, (model) =>
            {
                // A file ready to upload gets a new control in UploadPanel, where it stays until a
                // cancel or transcoding-complete message for its Id.
                var item = model.TransmissionData as FileUploadWithTranscodingViewModel;

                if (item != null)
                {
                    var control = new FileUpLoadWithTranscoding();

                    control.SetDataContext(item);

                    UploadPanel.Children.Add(control);

                    _elementAddToUploadPanel.TryAdd(item.Id, control);
                }
            });

            // 移除上传控件
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.LiveRoomCancelFileUpload, (model) =>
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The payload must be the upload Id string; the direct cast throws for any
                    // other type.
                    var uploadId = (string)model.TransmissionData;

                    // Ids that were never tracked are ignored.
                    if (_elementAddToUploadPanel.ContainsKey(uploadId))
                    {
                        UIElement control;

                        _elementAddToUploadPanel.TryRemove(uploadId,out control);

                        // The control is removed from both panels because the Id alone does not
                        // show which panel holds it.
                        UploadPanel.Children.Remove(control);

                        UploadCompletedPanel.Children.Remove(control);
                    }
                }));
            });

            //转码成功后移除上传状态块并添加到已上传块
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.LiveRoomTranscodingComplete, (model) =>
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        var uploadId = (string)model.TransmissionData;

                        if (_elementAddToUploadPanel.ContainsKey(uploadId))
                        {
                            // The entry stays in the dictionary after the move, so a later cancel
                            // can still remove the control from the completed panel.
                            var control = _elementAddToUploadPanel[uploadId];

                            UploadPanel.Children.Remove(control);

                            // Guards against a repeated message inserting the same control a
                            // second time.
                            if (!UploadCompletedPanel.Children.Contains(control))
                            {
                                // Index 0 puts the newest finished file at the top, while initial
                                // documents are appended at the end.
                                UploadCompletedPanel.Children.Insert(0, control);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(ex.Message);
                    }
                }));
            });

            // pdf 文件准备
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.LiveRoomWordToPdfReady, (model) =>
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The ring stays visible until the LiveRoomWordToPdfReadyComplete message
                    // collapses it.
                    ProgressRing.Visibility = Visibility.Visible;
                }));
            });

            // 转码成功上传 pdf 后消除加载背景
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.LiveRoomWordToPdfReadyComplete, (model) =>
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    CommonHelper.FileOutput.WriteLog("PDF 转码完毕提示关闭加载！");

                    ProgressRing.Visibility = Visibility.Collapsed;
                }));
            });
        }

        /// <summary>
        /// 根据传入数据整理UI视图
        /// </summary>
        /// <param name="viewModels"></param>
        private void InitData(List<FileUploadWithTranscodingViewModel> viewModels)
        {
            // A null list leaves both panels and the dictionary unchanged.
            if (viewModels != null)
            {
                foreach (var fileUploadWithTranscodingViewModel in viewModels)
                {
                    var control = new FileUpLoadWithTranscoding();

                    control.SetDataContext(fileUploadWithTranscodingViewModel);

                    UploadCompletedPanel.Children.Add(control);

                    // An Id already present keeps its earlier control in the dictionary, though
                    // this control still appears in the panel.
                    _elementAddToUploadPanel.TryAdd(fileUploadWithTranscodingViewModel.Id, control);
                }
            }
        }

        #endregion
    }
}
