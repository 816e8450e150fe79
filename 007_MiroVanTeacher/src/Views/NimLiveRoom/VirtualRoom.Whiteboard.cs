/*
 * The live room's whiteboard: the canvas's mouse drives PaintCommand with the tool, colour and size
 * chosen on the LiveToolKit palette. The teacher sends the recorded strokes every RecordSendRate ms,
 * and undo, clear and the answers to sync requests at once; a student asks for the board once the
 * whiteboard channel is joined, draws what arrives and operates the board only while it holds the
 * whiteboard authority.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices;
using MiroVan.Teacher.Views.NimLiveRoom.PopupPanel;
using MiroVan.Teacher.Views.NimLiveRoom.Whiteborard;
using MiroVan.ViewModel.NimLiveRoom;
using MiroVan.ViewModel.NimLiveRoom.Request;

namespace MiroVan.Teacher.Views.NimLiveRoom
{
    public partial class VirtualRoom
    {
        /// <summary>
        /// Created in InitWhiteboard and used by every handler below; the class-tools setup also
        /// unregisters it from the messenger when the window closes.
        /// </summary>
        private PaintCommand _paintCommand;
        /// <summary>
        /// Ticks on the UI thread; it is started only for the teacher once the whiteboard channel
        /// is joined, and stopped on close.
        /// </summary>
        private readonly DispatcherTimer _whiteboardSendTimer = new DispatcherTimer();
        /// <summary>
        /// Read once when the window is constructed, so CurrentUser must already be set by then.
        /// </summary>
        private readonly bool _isTeacher = UserInfoProviderBase.CurrentUser.UserType == UserAccountType.Teacher;

        /// <summary>
        /// 初始化白板：画板、工具栏与白板消息（在创建 NimTestViewModel 之前登记，白板回调到来时已能收到）
        /// </summary>
        private void InitWhiteboard()
        {
            // Starts with the tool the toolkit shows as default, so the canvas and the toolbar
            // agree.
            _paintCommand = new PaintCommand(WhiteboardCanvas) { CurrentToolType = ToolKit.DefaultScreenBurshType };
            ToolKit.OnBurshTypeChanged += LiveToolKitOnBurshTypeChanged;
            ToolKit.OnBrushChanged += (sender, args) => _paintCommand.Brush = args.ToolKit.Brush;
            ToolKit.OnSizeChanged += (sender, args) => _paintCommand.BrushThickess = args.ToolKit.Size;
            WhiteboardCanvas.SizeChanged += (sender, args) => _paintCommand.CanvasSize = args.NewSize;
            WhiteboardCanvas.MouseLeftButtonDown += WhiteboardCanvasOnMouseLeftButtonDown;
            WhiteboardCanvas.MouseMove += WhiteboardCanvasOnMouseMove;
            WhiteboardCanvas.MouseLeftButtonUp += WhiteboardCanvasOnMouseLeftButtonUp;
            // Data that PaintCommand raises on its own passes through the same empty check as the
            // timed sends.
            _paintCommand.AsyncDataReadyToSendEvent += (sender, data) => SendWhiteboardData(data);
            // The send period is RecordSendRate taken as milliseconds.
            _whiteboardSendTimer.Interval = TimeSpan.FromMilliseconds(Convert.ToInt32(ConfigurationHelper.RecordSendRate));
            _whiteboardSendTimer.Tick += (sender, args) => SendWhiteboardData(_paintCommand.GetSendData());
            if (!_isTeacher)
            {
                // Students lose the toolbar and start without authority, so the canvas ignores
                // their mouse until authority is granted.
                ToolKit.Visibility = Visibility.Collapsed;
                SetWhiteboardAuthority(false);
            }
            Messenger.Default.Register<MessengerTransmissionModel>(this, ConfigurationHelper.WhiteboardJoinRoomSuccess, model => Dispatcher.Invoke(WhiteboardJoinRoomSuccess));
            Messenger.Default.Register<MessengerTransmissionModel>(this, ConfigurationHelper.WhiteBoardRecivedData, model =>
            {
                // The payload is a pair of strings handed to PaintCommand; ReadDataFromQueueToDeal
                // then runs on the UI thread, where canvas elements can be touched.
                var data = (Tuple<string, string>)model.TransmissionData;
                _paintCommand.OnRecivedData(data.Item1, data.Item2);
                Dispatcher.Invoke(_paintCommand.ReadDataFromQueueToDeal);
            });
            Messenger.Default.Register<MessengerTransmissionModel>(this, ConfigurationHelper.ReciveWhiteboardAuthorityMessage, model =>
                Dispatcher.Invoke(() => SetWhiteboardAuthority(!Equals(model.TransmissionData, MessageType.WhiteboardLoseAuthority))));
            Closed += (sender, args) =>
            {
                _whiteboardSendTimer.Stop();
                // Removes every registration on Messenger.Default made with this window as
                // recipient, not only the three above.
                Messenger.Default.Unregister(this);
            };
        }

        /// <summary>
        /// 白板通道已连接：老师开始发送笔画，学生请求同步老师的白板
        /// </summary>
        private void WhiteboardJoinRoomSuccess()
        {
            if (_isTeacher)
            {
                _whiteboardSendTimer.Start();
            }
            else
            {
                // A student asks for the teacher's current board instead of sending strokes.
                SendWhiteboardData(_paintCommand.GenerateSyncRequest());
            }
        }

        private void SendWhiteboardData(string data)
        {
            // Null or empty data is dropped, so a tick or request that yields nothing puts nothing
            // on the wire.
            if (!string.IsNullOrEmpty(data))
            {
                _viewModel.SendWhitboardData(data);
            }
        }

        /// <summary>
        /// 工具栏：撤销、清空立即执行并发送，画图工具交给 PaintCommand
        /// </summary>
        private void LiveToolKitOnBurshTypeChanged(object sender, ColorSizeChangedArgs args)
        {
            switch (args.ScreenBurshType)
            {
                case ScreenBurshType.Undo:
                    // Strokes recorded since the last tick go out first, so receivers get them
                    // ahead of the undo message.
                    SendWhiteboardData(_paintCommand.GetSendData());
                    _paintCommand.Undo();
                    SendWhiteboardData(_paintCommand.GetUndoData());
                    break;
                case ScreenBurshType.Clear:
                    _paintCommand.Clear();
                    SendWhiteboardData(_paintCommand.GetClearData());
                    break;
                case ScreenBurshType.Pointer:
                case ScreenBurshType.Pen:
                case ScreenBurshType.Rect:
                case ScreenBurshType.Circle:
                case ScreenBurshType.TextArea:
                case ScreenBurshType.ArrowLine:
                    // Choosing a drawing tool also reapplies the toolkit's current brush and size.
                    // Other types, such as Setting or ImportFile, are left to the other
                    // OnBurshTypeChanged handlers.
                    _paintCommand.CurrentToolType = args.ScreenBurshType;
                    _paintCommand.Brush = args.ToolKit.Brush;
                    _paintCommand.BrushThickess = args.ToolKit.Size;
                    break;
            }
        }

        private void SetWhiteboardAuthority(bool canOperate)
        {
            if (canOperate)
            {
                _paintCommand.GetOperatorAuthority();
            }
            else
            {
                _paintCommand.LostOperateorAuthority();
            }
            // With hit testing off, the mouse handlers below never fire, so a student without
            // authority cannot draw.
            WhiteboardCanvas.IsHitTestVisible = canOperate;
        }

        private void WhiteboardCanvasOnMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            // Capturing keeps move and up events arriving even when the pointer leaves the canvas
            // mid-stroke.
            WhiteboardCanvas.CaptureMouse();
            _paintCommand.SetStartPoint(args.GetPosition(WhiteboardCanvas));
        }

        private void WhiteboardCanvasOnMouseMove(object sender, MouseEventArgs args)
        {
            // Moves count only between a press on the canvas and its release.
            if (WhiteboardCanvas.IsMouseCaptured)
            {
                _paintCommand.Drawing(args.GetPosition(WhiteboardCanvas));
            }
        }

        private void WhiteboardCanvasOnMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
        {
            if (WhiteboardCanvas.IsMouseCaptured)
            {
                WhiteboardCanvas.ReleaseMouseCapture();
                // A release with no earlier press on the canvas holds no capture and ends no
                // stroke.
                _paintCommand.SetEnPoint(args.GetPosition(WhiteboardCanvas));
            }
        }
    }
}
