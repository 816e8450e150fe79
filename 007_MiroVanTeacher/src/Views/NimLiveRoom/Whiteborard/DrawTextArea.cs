/*
 * Lets a user place, type into, drag and delete text boxes on a whiteboard canvas, recording each
 * step as a SharpPaintObject in a PaintRecorder, and rebuilds boxes from such records. StartPoint
 * adds a box with instance handlers; its first text change records Create and enters it in the
 * static textBoxs list, later edits record ContentChanged, drags record DrawStart, DrawMove and
 * DrawEnd, and losing focus while blank records Delete. ParseSharp replays a record group, finding
 * boxes in that shared list by the id in their Name. Replayed boxes record nothing until
 * AfterParseEventRegister attaches static handlers, whose drag state lives in static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Newtonsoft.Json.Linq;
using MiroVan.CommonHelper;

namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
    public  class DrawTextArea: IDrawSharps
    {
        /// <summary>
        /// Canvas the boxes live on; its actual size bounds placement and dragging, and its
        /// RenderSize goes into every record.
        /// </summary>
        private readonly Canvas _canvas;
        /// <summary>
        /// 画笔颜色
        /// </summary>
        private Brush _brush;
        /// <summary>
        /// 画笔粗细
        /// </summary>
        private double _thickess;
        /// <summary>
        /// 记录原件动作
        /// </summary>
        private readonly PaintRecorder _paintRecorder;
        /// <summary>
        /// 是否按下
        /// </summary>
        private bool _isMouseDown;
        /// <summary>
        /// 记录按住操作
        /// </summary>
        private Point _mouseStartPoint;

        /// <summary>
        /// Shared by every instance and by the static replay code. It holds each box that has a
        /// recorded Create, and it is the only place the replay methods look boxes up by id. Boxes
        /// enter it on their first text change or on replay, and leave it on blank focus loss or a
        /// replayed Delete.
        /// </summary>
        private static readonly List<TextBox> textBoxs=new List<TextBox>();
        /// <summary>
        /// Lets OnTypeChanged skip the loop when the requested enabled state is already in force;
        /// ParseTextBoxCreate sets IsEnabled per box without touching this flag.
        /// </summary>
        private static bool _isAllEnabled = false;//标记是否设置过可用

        /// <summary>
        /// Stores the target canvas, the brush, the size (used as font size) and the recorder that
        /// every instance handler appends to.
        /// </summary>
        public DrawTextArea(Canvas canvas,Brush brush,double thickess,PaintRecorder paintRecorder)
        {
            _canvas = canvas;
            _brush = brush;
            _thickess = thickess;
            _paintRecorder = paintRecorder;
        }
        
        /// <summary>
        /// Creates a box at the click point and returns null, so the caller gets no paint object;
        /// nothing is recorded here, because Create is written by TextBoxOnTextChanged on the first
        /// text change.
        /// </summary>
        public PaintObject StartPoint(Point point)
        {
            // The GUID "N" format is 32 hex digits with no underscores, so GenerateName gives
            // key_<guid> and ParseName recovers the guid intact.
            var guid = Guid.NewGuid().ToString("N");
            //创建文本框
            var textbox = new TextBox
            {
                Style= Application.Current.FindResource("DashedTextBoxStyle") as Style,
                FontSize = _thickess,
                Foreground = _brush,
                MinWidth = 30,
                MinHeight = 80,
                MaxWidth = _canvas.ActualWidth-point.X,
                MaxHeight = _canvas.ActualHeight-point.Y,
                Name = GenerateName(guid)
            };

            // The Max sizes set above keep the box inside the canvas from its top-left corner: a
            // click at X 600 on an 800-wide canvas caps the width at 200.
            Canvas.SetTop(textbox, point.Y);
            Canvas.SetLeft(textbox, point.X);
            _canvas.Children.Add(textbox);
            
            textbox.ForceCursor = true;
            textbox.AllowDrop = true;
            // Focus puts the caret in the new box so typing starts at once; if it loses focus
            // while still blank, TextBoxOnFocusableChanged removes it.
            textbox.Focus();

            var jsonStr = new JObject
            {
                ["id"] = guid,
                ["Content"] = ""
            };

            // These handlers belong to this instance, so they record with this instance's
            // recorder, brush and size.
            textbox.TextChanged += TextBoxOnTextChanged;
            textbox.LostFocus += TextBoxOnFocusableChanged;
            textbox.PreviewMouseMove+= TextBoxOnMouseMove;
            textbox.PreviewMouseLeftButtonUp += TextBoxOnMouseUp;
            textbox.PreviewMouseLeftButtonDown += TextBoxOnMouseLeftButtonDown;

            return null;
        }
        /// <summary>
        /// 响应单击选中工具
        /// </summary>
        /// <param name="choosed"></param>
        public static void OnTypeChanged(bool choosed)
        {
            // Enables every listed box when the tool is chosen and disables them when it is not,
            // so boxes can be edited or dragged only while the tool is active. Boxes not yet in
            // the list, because nothing has been typed in them, are not affected.
            if (choosed && !_isAllEnabled)
            {
                foreach (var box in textBoxs)
                {
                    box.IsEnabled = true;
                }

                _isAllEnabled = true;
            }
            else if(!choosed && _isAllEnabled)
            {
                foreach (var box in textBoxs)
                {
                    box.IsEnabled = false;
                }

                _isAllEnabled = false;
            }
        }

        /// <summary>
        /// On focus loss, a box whose text is empty or whitespace is taken off the canvas.
        /// </summary>
        private void TextBoxOnFocusableChanged(object sender, RoutedEventArgs dependencyPropertyChangedEventArgs)
        {
            var textbox = sender as TextBox;

            if (textbox != null)
            {
                if (string.IsNullOrEmpty(textbox.Text.Trim()))
                {
                    _canvas.Children.Remove(textbox);
                    // Delete is recorded only if the box was in the list, that is, only if a
                    // Create was recorded for it; a box that loses focus before any typing
                    // disappears without a record.
                    if (textBoxs.Remove(textbox))
                    {
                        var jsonStr = new JObject
                        {
                            ["id"] = ParseName(textbox.Name),
                            ["Content"] = ""
                        };
                        // Delete carries the id and a zero point, since removal needs no position;
                        // color and size come from the box itself, not the current brush.
                        _paintRecorder.Add(SharpPaintObject.CreatePaintObject(new Point(0, 0), OperatorType.Delete,
                            ScreenBurshType.TextArea, textbox.Foreground, textbox.FontSize, _canvas.RenderSize, jsonStr.ToString()));
                    }
                }
            }

        }

        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="mouseButtonEventArgs"></param>
        private void TextBoxOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var textbox = sender as TextBox;
            if (textbox != null)
            {
                if (mouseButtonEventArgs.LeftButton == MouseButtonState.Pressed)
                {
                    // Starts a possible drag. The press position in canvas coordinates is the
                    // reference for the next move, and capturing the mouse keeps move and up
                    // events coming to this box when the pointer leaves it.
                    _isMouseDown = true;
                    _mouseStartPoint = mouseButtonEventArgs.GetPosition(_canvas);
                    textbox.CaptureMouse();
                }
            }
        }

        private void TextBoxOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            var textbox = sender as TextBox;

            if (textbox != null && _isMouseDown)
            {
                var point = mouseEventArgs.GetPosition(_canvas);

                // Moves under a thousandth of a unit on both axes are ignored, so a click with no
                // real motion records nothing.
                if (Math.Abs(_mouseStartPoint.X - point.X) < 0.001
                    && Math.Abs(_mouseStartPoint.Y - point.Y) < 0.001)
                {
                    return;
                }


                // With no recorder, or an empty one, the drag is abandoned until the next press.
                if (_paintRecorder == null || _paintRecorder.Count<=0)
                {
                    _isMouseDown = false;
                    return;
                }

                // A drag sequence opens with DrawStart only when the latest record is not already
                // DrawStart or DrawMove; later moves of the same drag append DrawMove alone.
                // DrawStart records the box's top-left, not the mouse position.
                if (_paintRecorder[_paintRecorder.Count - 1].OperatorType != OperatorType.DrawStart &&
                    _paintRecorder[_paintRecorder.Count - 1].OperatorType != OperatorType.DrawMove)
                {
                    var jsonStr = new JObject
                    {
                        ["id"] = ParseName(textbox.Name),
                        ["Content"] = textbox.Text
                    };
                    //添加一个开始
                    SharpPaintObject paint = SharpPaintObject.CreatePaintObject(
                        new Point(Canvas.GetLeft(textbox), Canvas.GetTop(textbox)), OperatorType.DrawStart,
                        ScreenBurshType.TextArea, _brush, _thickess,_canvas.RenderSize, jsonStr.ToString());
                    _paintRecorder.Add(paint);
                }

                // The move cursor is shown while dragging; TextBoxOnMouseUp sets it back to IBeam
                // after a recorded move.
                if (textbox.Cursor != Cursors.ScrollAll)
                {
                    textbox.Cursor = Cursors.ScrollAll;
                }

                var oldleft = Canvas.GetLeft(textbox);
                var oldTop = Canvas.GetTop(textbox);
                

                // The new top-left keeps the grab offset: with the press at X 100 and the box at
                // left 80, a move to X 110 gives 110 - (100 - 80) = 90, a shift of 10.
                double tmpLeft = point.X -(_mouseStartPoint.X - oldleft);
                double tmpTop = point.Y - (_mouseStartPoint.Y - oldTop);
                //防止出界
                if (tmpLeft < 0)
                {
                    // Clamping keeps the whole box inside the canvas; for example, a box 120 wide
                    // at tmpLeft 700 on an 800-wide canvas is pulled back to 680.
                    tmpLeft = 0;
                }
                else if ((tmpLeft + textbox.ActualWidth) > _canvas.ActualWidth)
                {
                    tmpLeft = _canvas.ActualWidth - textbox.ActualWidth;
                }
                // The vertical position is clamped the same way, against the top edge and against
                // the canvas height.
                if (tmpTop < 0)
                {
                    tmpTop = 0;
                }
                else if ((tmpTop + textbox.ActualHeight) > _canvas.ActualHeight)
                {
                    tmpTop = _canvas.ActualHeight - textbox.ActualHeight;
                }

                Canvas.SetLeft(textbox, tmpLeft);
                Canvas.SetTop(textbox, tmpTop);
                // The reference advances to the current point, so each event applies only the
                // distance moved since the previous one.
                _mouseStartPoint = point;

                var jsonStr1 = new JObject
                {
                    ["id"] = ParseName(textbox.Name),
                    ["Content"] = textbox.Text
                };

                //记录点
                SharpPaintObject paint1 = SharpPaintObject.CreatePaintObject(new Point(tmpLeft,tmpTop), OperatorType.DrawMove,
                    ScreenBurshType.TextArea, _brush, _thickess, _canvas.RenderSize, jsonStr1.ToString());
                // Each move records the clamped top-left in canvas units, together with the
                // current text.
                _paintRecorder.Add(paint1);
            }

        }

        private void TextBoxOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var textbox = sender as TextBox;
            if (textbox != null && _isMouseDown)
            {
                _isMouseDown = false;
                textbox.ReleaseMouseCapture();

                // DrawEnd is written only when the latest record is a DrawMove, so a press and
                // release without movement adds nothing and leaves the cursor unchanged.
                if (_paintRecorder.Count <= 0 || _paintRecorder[_paintRecorder.Count-1].OperatorType!=OperatorType.DrawMove)
                {
                    return;
                }

                textbox.Cursor = Cursors.IBeam;
                var point = mouseButtonEventArgs.GetPosition(_canvas);

                var jsonStr = new JObject
                {
                    ["id"] = ParseName(textbox.Name),
                    ["Content"] = textbox.Text
                };

                // DrawEnd records the box's final top-left.
                SharpPaintObject paint = SharpPaintObject.CreatePaintObject(
                    new Point(Canvas.GetLeft(textbox), Canvas.GetTop(textbox)), OperatorType.DrawEnd,
                    ScreenBurshType.TextArea, _brush, _thickess, _canvas.RenderSize, jsonStr.ToString());
                _paintRecorder.Add(paint);
            }
        }

        private void TextBoxOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            var textbox = sender as TextBox;

            if (textbox != null)
            {
                // TranslatePoint gives the box's top-left in canvas coordinates, which is used as
                // the position of the Create and ContentChanged records.
                var point = textbox.TranslatePoint(new Point(0, 0), _canvas);

                var jsonStr = new JObject
                {
                    ["id"] = ParseName(textbox.Name),
                    ["Content"] = textbox.Text
                };

                // An empty recorder, or a box not yet in the list, means this is the box's first
                // text: Create is recorded and the box is listed before ContentChanged.
                if (_paintRecorder.Count > 0)
                {
                    bool isCreated = false;

                    if (!textBoxs.Contains(textbox))
                    {
                        SharpPaintObject paint = SharpPaintObject.CreatePaintObject(point, OperatorType.Create,
                            ScreenBurshType.TextArea, _brush, _thickess, _canvas.RenderSize, jsonStr.ToString());
                        _paintRecorder.Add(paint);
                        textBoxs.Add(textbox);
                        isCreated = true;
                    }
                    
                    // For an already listed box, nothing is added when the latest record is a
                    // ContentChanged and either its content equals this text or this text is
                    // empty. The comparison does not check the id. For example, typing a then ab
                    // gives two records, but clearing the box right after adds none.
                    if (!isCreated && 
                        _paintRecorder[_paintRecorder.Count - 1].OperatorType == OperatorType.ContentChanged &&
        (JObject.Parse(((SharpPaintObject)_paintRecorder[_paintRecorder.Count - 1]).JsonExtension)["Content"].ToString().Equals(textbox.Text) ||
        string.IsNullOrEmpty(textbox.Text)))
                    {
                        return;
                    }
                    
                }
                else
                {
                    SharpPaintObject paint = SharpPaintObject.CreatePaintObject(point, OperatorType.Create,ScreenBurshType.TextArea, _brush, _thickess, _canvas.RenderSize, jsonStr.ToString());

                    _paintRecorder.Add(paint);

                    textBoxs.Add(textbox);
                }

                // Every accepted change records the full current text, not a difference, so replay
                // needs only the latest ContentChanged.
                SharpPaintObject paint1 = SharpPaintObject.CreatePaintObject(point, OperatorType.ContentChanged,ScreenBurshType.TextArea, _brush, _thickess, _canvas.RenderSize, jsonStr.ToString());
                _paintRecorder.Add(paint1);
            }
        }

        /// <summary>
        /// The text tool has no freehand strokes, so the drag-step and end-step calls return null;
        /// box movement is recorded by the box's own mouse handlers.
        /// </summary>
        public PaintObject Drawing(Point point)
        {
            return null;
        }

        public PaintObject EndPoint(Point point)
        {
            
            return null;
        }

        /// <summary>
        /// Replays one group of records for a single box, dispatching on the first record's
        /// operation; canOperate sets whether a recreated box is enabled. Create, Delete and
        /// ContentChanged groups must hold exactly one record, or they are ignored.
        /// </summary>
        public static void ParseSharp(Canvas canvas,List<SharpPaintObject> textboxRecords,PaintRecorder paintRecorder,bool canOperate=true)
        {
            if (textboxRecords == null || textboxRecords.Count <= 0)
            {
                return;
            }

            switch (textboxRecords[0].OperatorType)
            {
                case OperatorType.DrawStart:
                    ParseTextBoxMove(canvas, textboxRecords);//文本和背景都用move
                    break;
                case OperatorType.DrawMove:
                    ParseTextBoxMove(canvas,textboxRecords);
                    break;
                // The DrawMove records already carry the same final top-left that DrawEnd holds.
                case OperatorType.DrawEnd:
                    //文本框不需要
                    break;
                case OperatorType.Create:
                    ParseTextBoxCreate(canvas,textboxRecords,paintRecorder,canOperate);
                    break;
                case OperatorType.Delete:
                    ParseTextDelete(canvas,textboxRecords);
                    break;
                case OperatorType.ContentChanged:
                    ParseTextChanged(canvas,textboxRecords);
                    break;
               
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Moves a listed box by applying the points of records 1 through Count-2: record 0 only
        /// supplies the id, and the last record is skipped. For a group Start, Move, Move, End, the
        /// two moves are applied, and each one overwrites the position, so the last one applied is
        /// where the box ends up.
        /// </summary>
        private static void ParseTextBoxMove(Canvas canvas,List<SharpPaintObject> textboxRecords)
        {
            var size = textboxRecords.Count - 1;

            var jobj= JObject.Parse(textboxRecords[0].JsonExtension);

            //找到文本框
            if (textBoxs.Count <= 0)
            {
                return;
            }

            // Boxes are matched by the id part of their Name; an unknown id leaves the canvas
            // unchanged.
            var textbox = textBoxs.FirstOrDefault(s => ParseName(s.Name).Equals(jobj["id"].ToString()));

            if (textbox == null)
            {
                return;
            }

            for (var i = 1; i < size; i++)
            {
                // The record's points are treated as fractions of the canvas size: 0.25 on an
                // 800-wide canvas gives a left of 200.
                var point = new Point(textboxRecords[i].XPoint*canvas.RenderSize.Width, textboxRecords[i].YPoint*canvas.RenderSize.Height);

                Canvas.SetLeft(textbox,point.X);
                Canvas.SetTop(textbox,point.Y);
            }
        }

        /// <summary>
        /// Rebuilds a box from a single Create record at its scaled position. The color comes from
        /// the record's brush string and the size is used as font size. The box is listed without
        /// handlers, and its text is not set here; a later ContentChanged record supplies it.
        /// </summary>
        private static void ParseTextBoxCreate(Canvas canvas, List<SharpPaintObject> textboxRecords,PaintRecorder paintRecorder,bool canOperate)
        {
            var size = textboxRecords.Count;
            if (size!=1)
            {
                return;
            }

            // For example, XPoint 0.5 on a 1000-wide canvas places the left edge at 500, and the
            // MaxWidth below becomes 500.
            var p = new Point(textboxRecords[0].XPoint * canvas.RenderSize.Width, textboxRecords[0].YPoint * canvas.RenderSize.Height);
            var jObj = JObject.Parse(textboxRecords[0].JsonExtension);
            var textbox = new TextBox
            {
                Style = Application.Current.FindResource("DashedTextBoxStyle") as Style,
                FontSize = textboxRecords[0].BrushThickness,
                Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(textboxRecords[0].BrushCorlor),
                MinWidth = 30,
                MinHeight = 80,
                MaxWidth = canvas.RenderSize.Width-p.X,
                MaxHeight = canvas.RenderSize.Height-p.Y,
                Name = GenerateName(jObj["id"].ToString()),
                AllowDrop = true,
                ForceCursor = true
            };

            Canvas.SetTop(textbox, p.Y);
            Canvas.SetLeft(textbox, p.X);
            canvas.Children.Add(textbox);

            // canOperate decides whether the replayed box accepts input.
            textbox.IsEnabled = canOperate;

            textBoxs.Add(textbox);
            
        }

        /// <summary>
        /// Static counterpart of TextBoxOnMouseLeftButtonDown. Its state lives in static fields, so
        /// a single drag state is shared by every replayed box.
        /// </summary>
        private static void StaticTextBoxOnPreviewMouseDown(object sender, MouseButtonEventArgs mouseButtonEventArgs,Canvas canvas,PaintRecorder paintRecorder)
        {
            var textbox = sender as TextBox;
            if (textbox != null)
            {
                _isStaticMouseDown = true;
                _mouseStaicStartPoint = mouseButtonEventArgs.GetPosition(canvas);
                textbox.CaptureMouse();
            }
        }

        /// <summary>
        /// Ends a drag of a replayed box, recording DrawEnd only right after a DrawMove, with color
        /// and size taken from the box.
        /// </summary>
        private static void StaticTextBoxOnPreviewMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs,Canvas canvas,PaintRecorder paintRecorder)
        {
            var textbox = sender as TextBox;
            if (textbox != null && _isStaticMouseDown)
            {
                _isStaticMouseDown = false;
                textbox.ReleaseMouseCapture();

                if (paintRecorder[paintRecorder.Count - 1].OperatorType != OperatorType.DrawMove)
                {
                    return;
                }

                textbox.Cursor = Cursors.IBeam;
                var point = mouseButtonEventArgs.GetPosition(canvas);
                var jsonStr = new JObject
                {
                    ["id"] = ParseName(textbox.Name),
                    ["Content"] = textbox.Text
                };

                SharpPaintObject paint = SharpPaintObject.CreatePaintObject(new Point(Canvas.GetLeft(textbox), Canvas.GetTop(textbox)), OperatorType.DrawEnd, ScreenBurshType.TextArea, textbox.Foreground, textbox.FontSize, canvas.RenderSize, jsonStr.ToString());
                paintRecorder.Add(paint);
            }
        }

        /// <summary>
        /// Uses the same drag and clamping rules as TextBoxOnMouseMove, but brush and size come
        /// from the box, and the opening DrawStart records the mouse press position rather than the
        /// box's top-left.
        /// </summary>
        private static void StaticTextBoxOnPreviewMouseMove(object sender, MouseEventArgs mouseEventArgs,Canvas canvas,PaintRecorder paintRecorder)
        {
            var textbox = sender as TextBox;

            if (textbox != null && _isStaticMouseDown)
            {
                var point = mouseEventArgs.GetPosition(canvas);

                if (Math.Abs(_mouseStaicStartPoint.X - point.X) < 0.001
                    && Math.Abs(_mouseStaicStartPoint.Y - point.Y) < 0.001)
                {
                    return;
                }

                if (paintRecorder[paintRecorder.Count - 1].OperatorType != OperatorType.DrawStart &&
                   paintRecorder[paintRecorder.Count - 1].OperatorType != OperatorType.DrawMove)
                {
                    var jsonStr = new JObject
                    {
                        ["id"] = ParseName(textbox.Name),
                        ["Content"] = textbox.Text
                    };

                    //添加一个开始
                    SharpPaintObject paint = SharpPaintObject.CreatePaintObject(
                        _mouseStaicStartPoint, OperatorType.DrawStart,
                        ScreenBurshType.TextArea, textbox.Foreground, textbox.FontSize, canvas.RenderSize, jsonStr.ToString());
                    paintRecorder.Add(paint);
                }

                if (textbox.Cursor != Cursors.ScrollAll)
                {
                    textbox.Cursor = Cursors.ScrollAll;
                }

                var oldleft = Canvas.GetLeft(textbox);
                var oldTop = Canvas.GetTop(textbox);


                double tmpLeft = point.X - (_mouseStaicStartPoint.X - oldleft);
                double tmpTop = point.Y - (_mouseStaicStartPoint.Y - oldTop);
                //防止出界
                if (tmpLeft < 0)
                {
                    tmpLeft = 0;
                }
                else if ((tmpLeft + textbox.ActualWidth) > canvas.ActualWidth)
                {
                    tmpLeft = canvas.ActualWidth - textbox.ActualWidth;
                }
                if (tmpTop < 0)
                {
                    tmpTop = 0;
                }
                else if ((tmpTop + textbox.ActualHeight) > canvas.ActualHeight)
                {
                    tmpTop = canvas.ActualHeight - textbox.ActualHeight;
                }

                Canvas.SetLeft(textbox, tmpLeft);
                Canvas.SetTop(textbox, tmpTop);
                _mouseStaicStartPoint = point;

                var jsonStr1 = new JObject
                {
                    ["id"] = ParseName(textbox.Name),
                    ["Content"] = textbox.Text
                };

                //记录点
                SharpPaintObject paint1 = SharpPaintObject.CreatePaintObject(new Point(tmpLeft, tmpTop), OperatorType.DrawMove,
                    ScreenBurshType.TextArea, textbox.Foreground, textbox.FontSize, canvas.RenderSize, jsonStr1.ToString());
                paintRecorder.Add(paint1);
            }
        }

        /// <summary>
        /// Removes a blank replayed box from the canvas and the list, and records Delete even when
        /// the box was not in the list.
        /// </summary>
        private static void StaticTextBoxOnFocusableChanged(object sender, RoutedEventArgs dependencyPropertyChangedEventArgs, Canvas canvas, PaintRecorder paintRecorder)
        {
            var textbox = sender as TextBox;

            if (textbox != null)
            {
                if (string.IsNullOrEmpty(textbox.Text.Trim()))
                {
                    var jsonStr = new JObject
                    {
                        ["id"] = ParseName(textbox.Name),
                        ["Content"] = ""
                    };

                    SharpPaintObject paint = SharpPaintObject.CreatePaintObject(new Point(0, 0), OperatorType.Delete,
                        ScreenBurshType.TextArea, textbox.Foreground, textbox.FontSize, canvas.RenderSize, jsonStr.ToString());

                    canvas.Children.Remove(textbox);
                    textBoxs.Remove(textbox);

                    // If the latest record is a DrawStart, Delete is inserted just before it, so
                    // DrawStart stays last and the move handler does not open a second sequence.
                    if (paintRecorder[paintRecorder.Count - 1].OperatorType == OperatorType.DrawStart)
                    {
                        paintRecorder.Values.Insert(paintRecorder.Count-1, paint);
                    }
                    else
                    {
                        paintRecorder.Add(paint);
                    }
                }

            }
        }

        /// <summary>
        /// Follows the same recording rules as TextBoxOnTextChanged, using the box's own color and
        /// size.
        /// </summary>
        private static void StaticTextBoxOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs, Canvas canvas, PaintRecorder paintRecorder)
        {
            var textbox = sender as TextBox;

            if (textbox != null)
            {
                var point = textbox.TranslatePoint(new Point(0, 0), canvas);
                var jsonStr = new JObject
                {
                    ["id"] = ParseName(textbox.Name),
                    ["Content"] = textbox.Text
                };

                if (paintRecorder.Count > 0)
                {
                    bool isCreated = false;

                    if (!textBoxs.Contains(textbox))
                    {
                        SharpPaintObject paint = SharpPaintObject.CreatePaintObject(point, OperatorType.Create,
                            ScreenBurshType.TextArea, textbox.Foreground, textbox.FontSize, canvas.RenderSize, jsonStr.ToString());
                        paintRecorder.Add(paint);
                        textBoxs.Add(textbox);
                        isCreated = true;
                    }

                    if (!isCreated &&
                        paintRecorder[paintRecorder.Count - 1].OperatorType == OperatorType.ContentChanged &&
        (JObject.Parse(((SharpPaintObject)paintRecorder[paintRecorder.Count - 1]).JsonExtension)["Content"].ToString().Equals(textbox.Text) ||
        string.IsNullOrEmpty(textbox.Text)))
                    {
                        return;
                    }

                }
                else
                {
                    SharpPaintObject paint = SharpPaintObject.CreatePaintObject(point, OperatorType.Create, ScreenBurshType.TextArea, textbox.Foreground, textbox.FontSize, canvas.RenderSize, jsonStr.ToString());

                    paintRecorder.Add(paint);

                    textBoxs.Add(textbox);
                }

                SharpPaintObject paint1 = SharpPaintObject.CreatePaintObject(point, OperatorType.ContentChanged, ScreenBurshType.TextArea, textbox.Foreground, textbox.FontSize, canvas.RenderSize, jsonStr.ToString());
                paintRecorder.Add(paint1);
            }


        }

        /// <summary>
        /// Replays a single Delete record by removing the box with the matching id from both the
        /// canvas and the list; an unknown id is ignored.
        /// </summary>
        private static void ParseTextDelete(Canvas canvas, List<SharpPaintObject> textboxRecords)
        {
            if (textboxRecords.Count != 1)
            {
                return;
            }

            var jObj = JObject.Parse(textboxRecords[0].JsonExtension);

            var tmpTextbox = textBoxs.FirstOrDefault(s => ParseName(s.Name).Equals(jObj["id"].ToString()));

            if (tmpTextbox!=null)
            {
                canvas.Children.Remove(tmpTextbox);
                textBoxs.Remove(tmpTextbox);
            }
        }
        
        /// <summary>
        /// Replays a single ContentChanged record by replacing the box's whole text and focusing
        /// it. Setting Text raises TextChanged, so any handler attached by AfterParseEventRegister
        /// also runs.
        /// </summary>
        private static void ParseTextChanged(Canvas canvas, List<SharpPaintObject> textboxRecords)
        {
            if (textboxRecords.Count!=1)
            {
                return;
            }

            var jObj= JObject.Parse(textboxRecords[0].JsonExtension);

            var textbox = textBoxs.FirstOrDefault(s => ParseName(s.Name).Equals(jObj["id"].ToString()));

            if (textbox != null)
            {
                textbox.Text = jObj["Content"].ToString();
                textbox.Focus();
            }
        }
        
        /// <summary>
        /// These naming rules repeat DrawHelper's; both must produce the same form for ids to
        /// match.
        /// </summary>
        private static string GenerateName(string id)
        {
            return $"key_{id}";
        }

        private static string ParseName(string name)
        {
            return name.Split(new[] { '_' })[1];
        }

        /// <summary>
        /// Attaches the static recording handlers to every box in the shared list, each one closing
        /// over this canvas and recorder. Call it after replay so that recreated boxes record edits
        /// and moves; handlers are added on each call and never removed.
        /// </summary>
        public static void AfterParseEventRegister(Canvas canvas, PaintRecorder paintRecorder)
        {
            if (textBoxs != null && textBoxs.Count > 0)
            {
                foreach (var tmpTextbox1 in textBoxs)
                {
                    tmpTextbox1.TextChanged += (sender, args) => { StaticTextBoxOnTextChanged(sender, args, canvas, paintRecorder); };

                    tmpTextbox1.LostFocus += (sender, args) => { StaticTextBoxOnFocusableChanged(sender, args, canvas, paintRecorder); };

                    tmpTextbox1.PreviewMouseMove += (sender, args) => { StaticTextBoxOnPreviewMouseMove(sender, args, canvas, paintRecorder); };

                    tmpTextbox1.PreviewMouseLeftButtonUp += (sender, args) => { StaticTextBoxOnPreviewMouseUp(sender, args, canvas, paintRecorder); };

                    tmpTextbox1.PreviewMouseLeftButtonDown += (sender, args) => { StaticTextBoxOnPreviewMouseDown(sender, args, canvas, paintRecorder); };
                }
            }
        }
        /// <summary>
        /// 清除单例里面的数据
        /// </summary>
        public void Clear()
        {
            // Clears the list shared by all instances and the static code, not just this
            // instance's boxes; the boxes stay on the canvas.
            textBoxs.Clear();
        }

        public static void ClearStatic()
        {
            // Does the same as Clear without needing an instance.
            textBoxs.Clear();
        }

        public void SetBrush(Brush brush)
        {
            // Later boxes, and later records from the instance handlers, use the new brush;
            // existing boxes keep their Foreground.
            _brush = brush;
        }

        public void SetThickness(double thickness)
        {
            // The thickness is used as the font size of later boxes and in later records.
            _thickess = thickness;
        }

        /// <summary>
        /// Drag flag and reference point for the static handlers, shared by all replayed boxes.
        /// </summary>
        private static bool _isStaticMouseDown;

        private static Point  _mouseStaicStartPoint;
    }
}
