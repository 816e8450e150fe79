/*
 * Runs a WPF canvas whiteboard. Local pointer input goes through SetStartPoint, Drawing and
 * SetEnPoint into the current tool object built by DrawSharpFactory, and every record the tool
 * returns is appended to the shared PaintRecorder. Resizing and undo clear the canvas and replay
 * those records in stroke-sized groups. Remote text is parsed by the recorder into
 * _waitToDealData, and ReadDataFromQueueToDeal later drains it: undo, clear and sync control
 * messages are acted on, and drawing data is drawn only while _isSyncCurrentUser is set. For a
 * teacher, sync requests start a DispatcherTimer cycle that emits recorder chunks to the
 * requesting users.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices;
using MiroVan.ViewModel.NimLiveRoom;

namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
    public class PaintCommand
    {
        /// <summary>
        /// Active drawing tool, rebuilt on every CurrentToolType assignment. It stays null until a
        /// tool type is set, so SetStartPoint, Drawing and SetEnPoint need a tool first.
        /// </summary>
        private IDrawSharps _drawSharps;
        private ScreenBurshType _currentToolType;

        public ScreenBurshType CurrentToolType
        {
            get { return _currentToolType; }
            set
            {
                _currentToolType = value;
                // The new tool is built with the brush, thickness, canvas and recorder current at
                // this moment, so values set earlier carry over into it.
                SetDrawClass(_currentToolType);
            }
        }

        public event EventHandler NotifyUiDataIsComing;


       /// <summary>
       /// Handed to DrawImage whenever image records are replayed or received.
       /// </summary>
       public List<FileSaveInfo> FileSaveInfos { get; set; } 
        private void SetDrawClass(ScreenBurshType burshType)
        {
            _drawSharps = DrawSharpFactory.GetDrawShaprObject(burshType, _canvas, Brush, BrushThickess, _paintRecorder);
        }

        private Brush _brush;

        public Brush Brush
        {
            get { return _brush; }
            set
            {
                _brush = value;
                // Forwarded only when a tool exists; otherwise the value is just stored and picked
                // up by the next SetDrawClass.
                _drawSharps?.SetBrush(_brush);
            }
        }

        private double _brushThickess;

        public double BrushThickess
        {
            get { return _brushThickess; }
            set
            {
                _brushThickess = value;
                _drawSharps?.SetThickness(_brushThickess);
            }
        }

        private readonly PaintRecorder _paintRecorder;
        private readonly Canvas _canvas;

        private bool _isZoom;
        private bool _isUndo;
        private Size _canvasSize;

        public Size CanvasSize
        {
            get { return _canvasSize; }
            set
            {
                _canvasSize = value;
                // The recorder's BaseSize is updated before the replay, so the replay draws
                // against the new size. _isZoom stays raised for the whole replay so that image
                // Flip records do not call Clear and wipe the recorder being replayed.
                if (_paintRecorder != null)
                {
                    _paintRecorder.BaseSize = _canvasSize;
                    _isZoom = true;
                    ReDraw(_paintRecorder.Values);
                    _isZoom = false;
                }
            }
        }

        public event EventHandler OnDataOverLoad;
        public event EventHandler OnAuthorizedEvent;

        private     System.Diagnostics.Stopwatch time=new System.Diagnostics.Stopwatch();
        public PaintCommand(Canvas canvas)
        {
            // Starts from the canvas's current RenderSize; the CanvasSize setter replaces it
            // later.
            _paintRecorder = new PaintRecorder { BaseSize = canvas.RenderSize };
            _paintRecorder.OnDataOverLoad += PaintRecorderOnDataOverLoad;
            _canvas = canvas;
            // No tool exists yet, so these two assignments only store the defaults for the first
            // SetDrawClass.
            BrushThickess = 5;
            Brush = Brushes.Red;
            try
            {
                // The pointer marker becomes a canvas child here, and ClearCanvasWithOutPointer
                // puts it back after every clear.
                _canvas.Children.Add(PointerImage);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
             HiddenPointerImage();
            // Messenger callbacks are marshalled with Dispatcher.Invoke, so UseDocument and its
            // canvas changes run synchronously on the canvas's UI thread.
            Messenger.Default.Register<MessengerTransmissionModel>(this, ConfigurationHelper.LiveRoomUseImage,
                model => _canvas.Dispatcher.Invoke(() => UseDocument(model.TransmissionData as FileSaveInfo)));
        }

        private FileSaveInfo _document;
        private int _documentPage;

        /// <summary>
        /// 使用文档（文档库、历史课件）：清空画板显示第一页，PageDown/PageUp 翻页；翻页记录随画板数据发给学生
        /// </summary>
        private void UseDocument(FileSaveInfo document)
        {
            if (document == null) return;
            // The key hook is attached only when the first document arrives. Later documents reuse
            // it, and it reads _document and _documentPage when a key is pressed. The canvas must
            // already sit in a window.
            if (_document == null)
            {
                Window.GetWindow(_canvas).PreviewKeyDown += (sender, args) =>
                {
                    if (args.Key == Key.PageDown || args.Key == Key.PageUp)
                        FlipPage(_documentPage + (args.Key == Key.PageDown ? 1 : -1));
                };
            }
            _document = document;
            // The board is cleared before the flip, so the flip record for page 1 is the first
            // entry in the recorder.
            Clear();
            FlipPage(1);
        }

        /// <summary>
        /// 翻到文档第 page 页（封面不计）
        /// </summary>
        public void FlipPage(int page)
        {
            // Picture index 0 is the cover, so the valid pages are 1 to Count-1. With 5 pictures,
            // pages 1–4 work; PageDown on page 4 asks for 5 and is ignored, and PageUp on page 1
            // asks for 0 and is ignored.
            if (_document == null || page < 1 || page >= _document.PictureInfos.Count) return;
            _documentPage = page;
            // The flip goes into the recorder like any drawing, so it is sent out with the rest of
            // the board data.
            AddRecorder(DrawImage.FlipEvent(_canvas, _document, page));
        }

        private void PaintRecorderOnDataOverLoad(object sender, EventArgs eventArgs)
        {
            RaiseOnDataOverLoad();
        }

        /// <summary>
        /// Marker for a remote pointer. It is kept across clears and is never stored in the
        /// recorder.
        /// </summary>
        private readonly Image PointerImage = new Image
        {
            Source = Application.Current.FindResource("LivePointerImage") as BitmapImage,
            Width = 14,
            Height = 14
        };

        /// <summary>
        /// 隐藏指针
        /// </summary>
        private void HiddenPointerImage()
        {
            if (PointerImage.Visibility == Visibility.Visible)
            {
                PointerImage.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 显示指针
        /// </summary>
        private void ShowPointerImage()
        {
            if (PointerImage.Visibility == Visibility.Collapsed)
            {
                PointerImage.Visibility = Visibility.Visible;
            }
        }



       /// <summary>
       /// Toggled by LostOperateorAuthority and GetOperatorAuthority. When false, redraws skip
       /// AfterEventRegister, and text areas receive false through DrawTextArea.ParseSharp.
       /// </summary>
       private bool _canOperate = true;

        /// <summary>
        /// Read once at construction. Only OnlineTeacher accounts start sync cycles in
        /// AddAsyncRequestToQueue.
        /// </summary>
        private readonly UserAccountType _useType = UserInfoProviderBase.CurrentUser.UserBaseInfo.type;


        /// <summary>
        /// 撤消当前行为
        /// </summary>
        public void Undo()
        {
            // The recorder drops its entry first, and then the canvas is rebuilt from what
            // remains. _isUndo stops an image Flip record from clearing the board during the
            // replay.
            _isUndo = true;
            _paintRecorder.Undo();
            try
            {
                ReDraw(_paintRecorder.Values);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
            _isUndo = false;
        }

        /// <summary>
        /// 清空画布
        /// </summary>
        public void Clear()
        {
            // Order: the factory drops its event hooks, the canvas is emptied except for the
            // pointer, and then the recorder is emptied.
            DrawSharpFactory.ClearBeforReDraw();
            ClearCanvasWithOutPointer();
            _paintRecorder.Clear();
        }

        /// <summary>
        /// 根据记录，重新绘制画板
        /// </summary>
        /// <param name="paintObjects">记录</param>
        private void ReDraw(List<PaintObject> paintObjects)
        {
            //画板时清空，避免指针倒影
            ClearCanvasWithOutPointer();
            DrawSharpFactory.ClearBeforReDraw();//清空之前 关联的事件
            try
            {
                // Records are drawn one group per call; GetEndPointIndex returns each group's last
                // index. For example, with [Line start, Line move, Line DrawEnd, Rect start, Rect
                // DrawEnd], groups 0–2 and 3–4 are drawn. Pointer records are stepped over one at
                // a time and are not redrawn.
                for (int i = 0; i < paintObjects.Count; )
                {
                    if (paintObjects[i].ToolType == ScreenBurshType.Pointer)//指针特殊处理
                    {
                        i++;
                        continue;
                    }
                    int endPointIndex = GetEndPointIndex(i, paintObjects);
                    try
                    {
                        ReDraw(paintObjects[i].ToolType, paintObjects.GetRange(i, endPointIndex - i + 1));
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        throw;
                    }

                    i = endPointIndex + 1;
                }
                // Interaction events are attached again only when this client may operate.
                if (_canOperate)
                {
                    DrawSharpFactory.AfterEventRegister(_canvas, _paintRecorder);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }

        }

        /// <summary>
        /// 画板绘制方法
        /// </summary>
        /// <param name="type">绘制对象</param>
        /// <param name="objectList">绘制数据集合</param>
        private void ReDraw(ScreenBurshType type, List<PaintObject> objectList)
        {
            switch (type)
            {
                case ScreenBurshType.Line:
                    DrawLine.ParseSharp(_canvas, objectList.Cast<SharpPaintObject>().ToList());
                    break;
                case ScreenBurshType.Rectangle:
                    DrawRectangle.ParseSharp(_canvas, objectList.Cast<SharpPaintObject>().ToList());
                    break;
                case ScreenBurshType.Ellipse:
                    DrawEllipse.ParseSharp(_canvas, objectList.Cast<SharpPaintObject>().ToList());
                    break;
                case ScreenBurshType.Zimu:
                    DrawTextArea.ParseSharp(_canvas, objectList.Cast<SharpPaintObject>().ToList(), _paintRecorder,_canOperate);
                    break;
                case ScreenBurshType.ArrowLine:
                    DrawiArrowLine.ParseSharp(_canvas, objectList.Cast<SharpPaintObject>().ToList());
                    break;
                case ScreenBurshType.Pointer:
                    DrawPointer.ParseSharp(_canvas, (SharpPaintObject)objectList[0], PointerImage);
                    break;
                case ScreenBurshType.Image:
                    // A live Flip record starts a fresh page by clearing the board. During a
                    // resize or undo replay this is skipped, because Clear would empty the
                    // recorder being replayed.
                    if (!_isZoom && !_isUndo && objectList[0].OperatorType == OperatorType.Flip)
                    {
                        Clear();
                    }
                    // The image records are drawn against FileSaveInfos.
                    DrawImage.ParseSharp(_canvas, FileSaveInfos, objectList.Cast<FilePaintObject>().ToList());
                    break;
                case ScreenBurshType.Clear:
                    Clear();
                    break;
                default:
                    // Any other type reaching here throws, for example Undo or the sync control
                    // types.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// 根据开始坐标点，获得绘制的开始点与结束点之间的对象信息
        /// </summary>
        /// <param name="startIndex">开始绘制点</param>
        /// <param name="paintObjects">当前绘制对象信息</param>
        /// <returns>返回 结束点坐标</returns>
        private int GetEndPointIndex(int startIndex, List<PaintObject> paintObjects)
        {

            // Single-record groups are text Create/Delete/ContentChanged, image Flip/Wheel, or any
            // record in a one-item list. Every other group runs to the first DrawEnd at or after
            // startIndex, and the search includes startIndex itself.
            var type = paintObjects[startIndex].ToolType;
            if ((type == ScreenBurshType.Zimu && (paintObjects[startIndex].OperatorType == OperatorType.Create ||
                                                   paintObjects[startIndex].OperatorType == OperatorType.Delete ||
                                                   paintObjects[startIndex].OperatorType == OperatorType.ContentChanged)) ||
                paintObjects.Count == 1)
            {
                return startIndex;
            }
            if (type == ScreenBurshType.Image)
            {
                if (paintObjects[startIndex].OperatorType == OperatorType.Flip || paintObjects[startIndex].OperatorType == OperatorType.Wheel)
                {
                    return startIndex;
                }
            }
            var subsequentArray = paintObjects.Skip(startIndex).ToList();
            var paintObject = subsequentArray.FirstOrDefault(s => s.OperatorType == OperatorType.DrawEnd);
            if (paintObject == null)
            {
                // No DrawEnd yet: the group runs to the end of the list, for example a stroke
                // still being drawn.
                return paintObjects.Count - 1;
            }
            // The DrawEnd is looked up by reference so that the index returned is in the full
            // list, not in the skipped copy.
            return paintObjects.FindIndex(s => s == paintObject);
        }

        /// <summary>
        /// 设置开始坐标点
        /// </summary>
        /// <param name="point"></param>
        public void SetStartPoint(Point point)
        {
            // The dedupe reference is reset, so the first Drawing point of a stroke counts as new
            // unless it lies within 0.1 of (0,0).
            _laseXPoint = 0;
            _laseYPoint = 0;

            var paintObject = _drawSharps.StartPoint(point);
            if (paintObject != null)
            {
                _paintRecorder.Add(paintObject);
            }
        }
        private float _laseXPoint;
        private float _laseYPoint;

       
        /// <summary>
        /// 判断是否为新点
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private bool IsNewPoint(Point point)
        {
            // A point within 0.1 of the last accepted point on both axes is dropped. With the last
            // point at (10,10), (10.05,10.08) is dropped, while (10.2,10) is accepted and becomes
            // the new reference.
            if (Math.Abs((float)point.X - _laseXPoint) < 0.1f && Math.Abs((float)point.Y - _laseYPoint) < 0.1f)
            {
                return false;
            }
            _laseXPoint = (float)point.X;
            _laseYPoint = (float)point.Y;
            return true;

        }
        /// <summary>
        /// 绘制中。
        /// </summary>
        /// <param name="currentPoint"></param>
        public void Drawing(Point currentPoint)
        {
            // Points are clamped into [0, size] on each axis. On an 800×600 canvas, (820,-5)
            // becomes (800,0).
            if (currentPoint.X >= _canvasSize.Width || currentPoint.Y >= _canvasSize.Height)
            {
                currentPoint.X = currentPoint.X >= _canvasSize.Width ? _canvasSize.Width : currentPoint.X;
                currentPoint.Y = currentPoint.Y >= _canvasSize.Height ? _canvasSize.Height : currentPoint.Y;

            }
            if (currentPoint.X <= 0 || currentPoint.Y <= 0)
            {
                currentPoint.X = currentPoint.X <= 0 ? 0 : currentPoint.X;
                currentPoint.Y = currentPoint.Y <= 0 ? 0 : currentPoint.Y;

            }
            // A clamped point can repeat the previous one, so the check runs after clamping.
            if (!IsNewPoint(currentPoint))
            {
                return;
            }
            
            var paintObject = _drawSharps.Drawing(currentPoint);
            if (paintObject != null)
            {
                _paintRecorder.Add(paintObject);
            }
        }

        /// <summary>
        /// 设置结束坐标点
        /// </summary>
        /// <param name="point"></param>
        public void SetEnPoint(Point point)
        {
            // Unlike Drawing, the end point is neither clamped nor deduplicated.
            var paintObject = _drawSharps.EndPoint(point);
            if (paintObject != null)
            {
                _paintRecorder.Add(paintObject);
            }
        }

        /// <summary>
        /// 临时保存绘制记录
        /// </summary>
        /// <param name="paintObject"></param>
        public void AddRecorder(PaintObject paintObject)
        {
            if (paintObject != null)
            {
                _paintRecorder.Add(paintObject);
            }

        }

        public string GetSendData()
        {
            // The recorder decides what text is sent; nothing here changes its contents.
            return _paintRecorder.GenerateSendStr();
        }

        /// <summary>
        /// 撤销数据封装
        /// </summary>
        /// <returns></returns>
        public string GetUndoData()
        {
            // Only ToolType is set and the other fields stay at their defaults. The undo is not
            // recorded locally, because Undo() acts on the recorder directly.
            SharpPaintObject undoSharpPaintObject = new SharpPaintObject
            {
                ToolType = ScreenBurshType.Undo
            };
            return undoSharpPaintObject.GetGenerateString();
        }

        /// <summary>
        /// 清除数据封装
        /// </summary>
        /// <returns></returns>
        public string GetClearData()
        {
            SharpPaintObject clearSharpPaintObject = new SharpPaintObject()
            {
                ToolType = ScreenBurshType.Clear
            };
            return clearSharpPaintObject.GetGenerateString();
        }

        /// <summary>
        /// 清除文件操作数据
        /// </summary>
        /// <returns></returns>
        public string GetClearFileData()
        {
            // A Flip with an empty file id and page 0. It is built only for sending and is not
            // added to the recorder.
            FilePaintObject filePaintObject = new FilePaintObject
            {
                FileId = "",
                CurrentPage = 0,
                OperatorType = OperatorType.Flip,
                TotalPage = 0
            };

            return filePaintObject.GetGenerateString();
        }


        public void LostOperateorAuthority()
        {
            _canOperate = false;
        }

        public void GetOperatorAuthority()
        {
            _canOperate = true;
        }

        /// <summary>
        /// 接收到的数据处理
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="data"></param>
        public void OnRecivedData(string userId, string data)
        {
            // The recorder parses the raw text and enqueues the results into _waitToDealData for
            // ReadDataFromQueueToDeal; 100 is passed through unchanged.
            _paintRecorder.DealRecivedData(userId, data, _waitToDealData, 100);
        }
        /// <summary>
        /// 读队列进行处理
        /// </summary>
        public void ReadDataFromQueueToDeal()
        {
             
            try
            {
                // Each queue entry maps one sender to its records. Only the first pair is read,
                // and the first record alone decides which branch runs.
                while (!_waitToDealData.IsEmpty)
                {
                    _waitToDealData.TryDequeue(out Dictionary<string, List<PaintObject>> paintObjects);
                    var userId = paintObjects.FirstOrDefault().Key;
                    var objects = paintObjects.FirstOrDefault().Value;
                    if (objects != null&&objects.Count>0)
                    {
                        switch (objects[0].ToolType)
                        {
                            case ScreenBurshType.Undo:
                                Undo();
                                break;
                            case ScreenBurshType.Clear:
                                Clear();
                                break;
                            case ScreenBurshType.SyncMyDataInvoke:
                                // Another user is asking for this board's data; only a teacher
                                // account acts on it.
                                AddAsyncRequestToQueue(userId);//添加到队列中   收到学生发送的同步请求。
                                break;
                            case ScreenBurshType.StartAsyncUserData:
                                // ToUserId is a comma list of user ids. Later drawing data is
                                // accepted only if this user's id is in it.
                                _isSyncCurrentUser = JudugemnetIsSeftSyncData(((SharpPaintObject)objects[0]).ToUserId);//是否为当前的同步对象  （老师）
                                break;
                            case ScreenBurshType.AsyncMyDataCompleted:
                                _isSyncCurrentUser = true;//同步完成     （学生）
                                break;
                            default:
                                // _isSyncCurrentUser starts false, so remote drawing is ignored
                                // until a StartAsyncUserData naming this user or an
                                // AsyncMyDataCompleted arrives.
                                if (_isSyncCurrentUser)
                                {
                                    DealRecivedData(objects);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// 处理接收数据
        /// </summary>
        /// <param name="paintObjects"></param>
        private void DealRecivedData(List<PaintObject> paintObjects)
        {
            // Pointer records show the marker, move it, and are not recorded. Every other group
            // hides the marker, is drawn, and is appended to the recorder, so later undo and
            // resize replays include it.
            for (int i = 0; i < paintObjects.Count;)
            {
                if (paintObjects[i].ToolType == ScreenBurshType.Pointer)//指针
                {
                    ShowPointerImage();
                    ReDraw(paintObjects[i].ToolType, new List<PaintObject> { paintObjects[i] });
                    i++;
                }
                else
                {
                    HiddenPointerImage();
                    int endPointIndex = GetEndPointIndex(i, paintObjects);
                    var data = paintObjects.GetRange(i, endPointIndex - i + 1);
                    ReDraw(data[0].ToolType, data);
                    _paintRecorder.Values.AddRange(paintObjects.GetRange(i, endPointIndex - i + 1));
                    i = endPointIndex + 1;

                }
            }
            if (_canOperate)
            {

                DrawSharpFactory.AfterEventRegister(_canvas, _paintRecorder);//注册事件
            }
           

        }


        #region 同步数据

        private bool _isSyncCurrentUser;
        /// <summary>
        /// Set while a timer-driven sync cycle is running; later requests are queued instead of
        /// starting a new cycle.
        /// </summary>
        private volatile bool _isEnterSyncCycle;
        /// <summary>
        /// Comma-separated ids currently being synced. An empty value makes the next tick end the
        /// cycle.
        /// </summary>
        private string _currentAsyncUserId = string.Empty;

        private readonly ConcurrentQueue<Dictionary<string,List<PaintObject>>> _waitToDealData=new ConcurrentQueue<Dictionary<string, List<PaintObject>>>();
        /// <summary>
        /// Users who asked for data while a cycle was already running.
        /// </summary>
        private  ConcurrentQueue<string> _requestSyncQueue = new ConcurrentQueue<string>();

        private DispatcherTimer _asyncTimer = new DispatcherTimer();
        
        public event EventHandler StartDataAsyncEvent;

        /// <summary>
        /// 异步数据准备完成
        /// </summary>
        public event EventHandler<string> AsyncDataReadyToSendEvent;

        public event EventHandler ExitDataAsyncEvent;

       

        /// <summary>
        /// 添加到同步队列
        /// </summary>
        /// <param name="userId"></param>
        private void AddAsyncRequestToQueue(string userId)
        {
            if (_useType == UserAccountType.OnlineTeacher)
            {
                // The first request starts a cycle. The interval comes from RecordSendRate in
                // milliseconds. The handler is detached and then attached again, so repeated
                // cycles never add it twice. The recorder enters its async mode before the start
                // event and the timer.
                if (!_isEnterSyncCycle)
                {
                    _currentAsyncUserId = userId;
                    _isEnterSyncCycle = true;
                    //定时器时间设置
                    int sendRate = Convert.ToInt32(ConfigurationHelper.RecordSendRate);
                    _asyncTimer.Interval = TimeSpan.FromMilliseconds(sendRate);
                    _asyncTimer.Tick -= AsyncTimerOnTick;
                    _asyncTimer.Tick += AsyncTimerOnTick;
                    _paintRecorder.EnterAsyncCycle();
                    OnStartDataAsyncEvent();
                    _asyncTimer.Start();
                    

                }
                else
                {
                   _requestSyncQueue.Enqueue(userId);
                }
            }
        }

        /// <summary>
        /// 异步定时器触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void AsyncTimerOnTick(object sender, EventArgs eventArgs)
        {
            // With no target left, the cycle is unwound: the flag is cleared, the recorder leaves
            // async mode, the exit event is raised and the timer stops.
            if (string.IsNullOrEmpty(_currentAsyncUserId))
            {
                _isEnterSyncCycle = false;
                _paintRecorder.ExitAsyncCycle();
                OnExitDataAsyncEvent();//发送退出异步数据消息
                _asyncTimer.Stop();
                return;
            }
            bool isExit;
            // The target string lists the requesters and then this user's id, for example
            // "s1,s2,t9".
            var asyncRangeUserId = $@"{_currentAsyncUserId},{UserInfoProviderBase.CurrentUser.UserBaseInfo.id}";
            var content = _paintRecorder.GenerateAsyncSendStr(asyncRangeUserId, out isExit);
            OnAsyncDataReadyToSendEvent(content);//触发消息事件
            // When the recorder reports that it is finished, everyone queued meanwhile becomes the
            // next batch. An empty queue yields "", so the next tick ends the cycle.
            if (isExit)
            {
                _currentAsyncUserId = GetAllDataFromSyncQueue();
            }

        }

        /// <summary>
        /// 获取队列中的所有数据
        /// </summary>
        /// <returns></returns>
        private string GetAllDataFromSyncQueue()
        {
            StringBuilder stringBuilder=new StringBuilder();
            while (!_requestSyncQueue.IsEmpty)
            {
                _requestSyncQueue.TryDequeue(out string userId);
                if (!string.IsNullOrEmpty(userId))
                {
                    stringBuilder.Append($@"{userId},");
                }
            }
            // Queued "s3" and "s4" give "s3,s4," and then "s3,s4" after the trim.
            return stringBuilder.ToString().Trim(',');//如果没有值的情况下返回为空字符串
        }

        /// <summary>
        /// 准备同步数据
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="userAccount"></param>
        private void ReadyToSyncData(string userId,string userAccount)
        {
            if (_useType == UserAccountType.OnlineTeacher)
            {
                if (!_isEnterSyncCycle)
                {
                    _isEnterSyncCycle = true;
                }
            }
        }
        /// <summary>
        /// 生成 请求本人数据请求
        /// </summary>
        /// <returns></returns>
        public string GenerateSyncRequest()
        {
            // Receivers handle this in ReadDataFromQueueToDeal under the SyncMyDataInvoke branch.
            SharpPaintObject  sharpPaintObject = new SharpPaintObject {ToolType = ScreenBurshType.SyncMyDataInvoke};
            return sharpPaintObject.GetGenerateString();
        }

        /// <summary>
        /// 判断是否为本人数据更新
        /// </summary>
        /// <param name="userId">可能包含多人</param>
        private bool JudugemnetIsSeftSyncData(string userId)
        {
            

            // An id matches only as a whole comma-separated entry, and empty entries are ignored.
            if (userId.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Contains(UserInfoProviderBase.CurrentUser.UserBaseInfo.id))
            {
                return true;
            }
            return false;
        }

        #endregion


        /// <summary>
        /// 画面清空除指针
        /// </summary>
        private void ClearCanvasWithOutPointer()
        {
            // Clearing all children removes the pointer too, so it is added back and the canvas
            // keeps exactly one instance.
            _canvas.Children.Clear();
            _canvas.Children.Add(PointerImage);
        }

       

        protected virtual void RaiseOnDataOverLoad()
        {
            OnDataOverLoad?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void RaiseNotifyUiDataIsComing()
        {
            NotifyUiDataIsComing?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnStartDataAsyncEvent()
        {
            StartDataAsyncEvent?.Invoke(this, EventArgs.Empty);
        }
        protected virtual void OnExitDataAsyncEvent()
        {
            ExitDataAsyncEvent?.Invoke(this, EventArgs.Empty);
        }
        protected virtual void OnAsyncDataReadyToSendEvent(string content)
        {
            AsyncDataReadyToSendEvent?.Invoke(this,content);
        }
        protected virtual void RaiseOnAuthorizedEvent()
        {
            OnAuthorizedEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
