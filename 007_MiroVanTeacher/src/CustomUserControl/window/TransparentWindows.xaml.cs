/*
 * A full-screen transparent window for drawing over the primary screen. Presses, moves, releases
 * and leaves on PaintSurface are sent by BurshType to handlers for freehand lines, rectangles,
 * ellipses, arrows and text boxes, and those handlers share _startPoint and the shape in progress.
 * Freehand strokes are built from many short Line children, and _lineIndex brackets each stroke so
 * Undo can remove a whole stroke at once. Setting BurshType to Close or Undo runs that action
 * instead of changing the brush. ToolKit must be set before drawing, because every new shape reads
 * its Brush and Size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.Teacher.Hepler.ArrowLine;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using Line = System.Windows.Shapes.Line;
using TextBox = System.Windows.Controls.TextBox;

namespace MiroVan.Teacher.CustomUserControl.window
{
    /// <summary>
    /// 透明Window
    /// </summary>
    public partial class TransparentWindow
    {
        #region Properties

        /// <summary>
        /// The screen size is read once, when the window is built, and the window is sized to it.
        /// </summary>
        private readonly double _screenWidth = SystemParameters.PrimaryScreenWidth;
        private readonly double _screenHeight = SystemParameters.PrimaryScreenHeight;
        /// <summary>
        /// Pairs of child indexes, a start pushed on press and an end pushed on release, bracket
        /// each freehand stroke; an odd count means a stroke is still open. For example, with 3
        /// children already present, a 5-segment stroke leaves 3 then 8 on top.
        /// </summary>
        private readonly Stack<int> _lineIndex = new Stack<int>();
        private ScreenBurshType _screenBurshType;
        /// <summary>
        /// This is the press point, and for the line brush also the end of the previous segment;
        /// (-1, -1) marks that the pointer left the surface.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// The shape being dragged; it is null between gestures so later moves don't resize a
        /// finished shape.
        /// </summary>
        private Rectangle _rect;
        private Ellipse _ellipse;
        /// <summary>
        /// The last text box placed and not yet typed into; it is removed when the next text box is
        /// placed.
        /// </summary>
        private TextBox _emptyTextBox;
        /// <summary>
        /// This field and _mouseStartPoint hold the drag state for moving a text box, in surface
        /// coordinates.
        /// </summary>
        private bool _isMouseDown;
        private Point _mouseStartPoint;
        /// <summary>
        /// Whether the text boxes are enabled at the moment, so a brush change only walks the
        /// children when the state must flip.
        /// </summary>
        private bool _isAllEnable;
        private ArrowLine _arrowLine;

        public ToolKit ToolKit { get; set; }

        /// <summary>
        /// Close and Undo are never stored: they act and return, so the brush in use stays the
        /// same. Any other value is stored and then enables or disables the text boxes.
        /// </summary>
        public ScreenBurshType BurshType
        {
            get { return _screenBurshType; }
            set
            {
                if (value == ScreenBurshType.Close)
                {
                    Close_Window();
                    return;
                }

                if (value == ScreenBurshType.Undo)
                {
                    Undo();
                    return;
                }
                
                _screenBurshType = value;
                SetTextBoxIsEnable();
            }
        }

        #endregion

        #region CTOR

        public TransparentWindow(double width)
        {
            this.InitializeComponent();

            // The window covers the primary screen from its top-left corner.
            this.Top = 0;
            this.Left = 0;

            this.Width = _screenWidth;
            this.Height = _screenHeight;

            // The window's tunneling PreviewKeyDown sees keys before the focused child, so Esc and
            // Ctrl+Z work even while a text box has focus.
            this.PreviewKeyDown += (sender, args) =>
            {
                if (args.Key == Key.Escape)
                    Close_Window();
                if(args.Key == Key.Z)
                {
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        Undo();
                    }
                }
            };
        }

        #endregion

        #region Private Methods

        #region 画布鼠标事件
        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A line stroke whose mouse-up fell outside the surface ends at the next press, whatever the brush.
            if (_lineIndex.Count % 2 == 1)
                DrawLine_OnMouseUp();
            // The press point is stored relative to the surface before dispatch, because every
            // shape handler starts from it.
            _startPoint = e.GetPosition(PaintSurface);

            this.PaintSurface.Focus();

            // Text reacts only to a press; moving a text box is handled by the text box's own
            // preview handlers.
            switch (BurshType)
            {
                case ScreenBurshType.Line:
                    DrawLine_OnMouseDown(e);
                    break;
                case ScreenBurshType.Rectangle:
                    DrawRect_OnMouseDown(e);
                    break;
                case ScreenBurshType.Ellipse:
                    DrawEllipse_OnMouseDown(e);
                    break;
                case ScreenBurshType.Text:
                    DrawTextInputArea_MouseDown(e);
                    break;
                case ScreenBurshType.ArrowLine:
                    DrawArrowLine_OnMouseDown(e);
                    break;
            }
        }

        /// <summary>
        /// The shape grows only while the left button is held; each handler checks this itself.
        /// </summary>
        private void UIElement_OnMouseMove(object sender, MouseEventArgs e)
        {
            switch (BurshType)
            {
                case ScreenBurshType.Line:
                    DrawLine_OnMouseMove(e);
                    break;
                case ScreenBurshType.Rectangle:
                    DrawRect_OnMouseMove(e);
                    break;
                case ScreenBurshType.Ellipse:
                    DrawEllipse_OnMouseMove(e);
                    break;
                case ScreenBurshType.ArrowLine:
                    DrawArrowLine_OnMouseMove(e);
                    break;
            }
        }

        private void PaintSurface_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            switch (BurshType)
            {
                case ScreenBurshType.Line:
                    DrawLine_OnMouseUp();
                    break;
                case ScreenBurshType.Rectangle:
                    DrawRect_OnMouseUp();
                    break;
                case ScreenBurshType.Ellipse:
                    DrawEllipse_OnMouseUp();
                    break;
                case ScreenBurshType.ArrowLine:
                    DrawArrowLine_OnMouseUp();
                    break;
            }
        }

        /// <summary>
        /// For freehand lines, leaving only breaks the chain of segments and keeps the stroke open;
        /// other shapes end as though the button was released.
        /// </summary>
        private void PaintSurface_OnMouseLeave(object sender, MouseEventArgs e)
        {
            switch (BurshType)
            {
                case ScreenBurshType.Line:
                    DrawLine_MouseLeave();
                    break;
                case ScreenBurshType.Rectangle:
                    DrawRect_OnMouseUp();
                    break;
                case ScreenBurshType.Ellipse:
                    DrawEllipse_OnMouseUp();
                    break;
                case ScreenBurshType.ArrowLine:
                    DrawArrowLine_OnMouseUp();
                    break;
            }
        }
        #endregion

        private void Close_Window()
        {
            // The canvas and _lineIndex are cleared together so no stale stroke indexes remain.
            // Hide, not Close, lets the same window be shown again, and a message with the
            // configured token then tells the main view the drawing panel closed.
            if (IsVisible)
            {
                PaintSurface.Children.Clear();
                _lineIndex.Clear();
                Hide();
                //发送消息通知主界面清空画板相关资源
                Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.TokenClosedDrawPaenl);
            }
        }

        /// <summary>
        /// Line is the shapes Line by the alias above. If the top child is a Line, the whole stroke
        /// ending there is removed; otherwise only the top child, such as a rectangle, ellipse,
        /// arrow or text box, is removed.
        /// </summary>
        private void Undo()
        {
            if (PaintSurface.Children.Count > 0)
            {
                if (PaintSurface.Children[PaintSurface.Children.Count - 1] is Line)
                    UndoDrawLine();
                else
                    PaintSurface.Children.RemoveAt(PaintSurface.Children.Count - 1);
            }
        }

        #region 画线

        private void DrawLine_OnMouseDown(MouseEventArgs e)
        {
            // Records the index where this stroke's first segment will go.
            _lineIndex.Push(PaintSurface.Children.Count);
        }

        /// <summary>
        /// Each move adds one short Line from the previous point to the current one, so a stroke is
        /// a chain of segments.
        /// </summary>
        private void DrawLine_OnMouseMove(MouseEventArgs e)
        {
            //判断是否左键点击
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            var line = new Line
            {
                Stroke = ToolKit.Brush,
                StrokeThickness = ToolKit.Size,
                X1 = _startPoint.X,
                Y1 = _startPoint.Y,
            };

            var endPoint = e.GetPosition(PaintSurface);
            // This is the first move after re-entering the surface: it only resets the start, so
            // no segment jumps across the gap outside.
            if (_startPoint == new Point(-1, -1))
            {
                _startPoint = endPoint;
                return;
            }
            var endX = endPoint.X;
            var endY = endPoint.Y;

            // The segment end is clamped to the surface; on an 800-wide surface, a pointer at x =
            // 830 ends the segment at 800. _startPoint still takes the unclamped point.
            if (endX < 0)
            {
                endX = 0;
            }
            else if (endX > PaintSurface.ActualWidth)
            {
                endX = PaintSurface.ActualWidth;
            }

            if (endY < 0)
            {
                endY = 0;
            }
            else if (endY > PaintSurface.ActualHeight)
            {
                endY = PaintSurface.ActualHeight;
            }


            line.X2 = endX;
            line.Y2 = endY;
            _startPoint = endPoint;
            PaintSurface.Children.Add(line);
        }

        private void DrawLine_OnMouseUp()
        {
            // An even count means no stroke is open, so there is nothing to close.
            if (_lineIndex.Count % 2 == 0)
                return;
            // If no segment was added since the press, the start index is popped so a plain click
            // leaves no empty pair. Otherwise the current count is pushed as the end, closing the
            // pair, for example 3 and 8.
            if (_lineIndex.Peek() == PaintSurface.Children.Count)
                _lineIndex.Pop();
            else
                _lineIndex.Push(PaintSurface.Children.Count);
        }

        private void DrawLine_MouseLeave()
        {
            // The (-1, -1) marker makes the next move restart the chain instead of drawing a line
            // across the gap.
            _startPoint = new Point(-1, -1);
        }

        private void UndoDrawLine()
        {
            // An open stroke is closed first so the top two entries form a pair.
            if (_lineIndex.Count % 2 == 1)
                DrawLine_OnMouseUp();
            // With fewer than two entries, every child of the surface is cleared.
            if (_lineIndex.Count < 2)
            {
                PaintSurface.Children.Clear();
            }
            else
            {
                // End is popped before start; the pair 3, 8 removes children 3 through 7, the five
                // segments of that stroke.
                var endIndex = _lineIndex.Pop();
                var startIndex = _lineIndex.Pop();
                PaintSurface.Children.RemoveRange(startIndex, endIndex - startIndex);
            }
        }
        #endregion

        #region 画矩形
        private void DrawRect_OnMouseDown(MouseButtonEventArgs e)
        {
            // The rectangle is added at the press point with no size yet, so a click with no drag
            // still leaves a child that Undo can remove.
            _rect = new Rectangle
            {
                Stroke = ToolKit.Brush,
                StrokeThickness = ToolKit.Size,
            };
            Canvas.SetLeft(_rect, _startPoint.X);
            Canvas.SetTop(_rect, _startPoint.Y);
            PaintSurface.Children.Add(_rect);
        }

        private void DrawRect_OnMouseMove(MouseEventArgs e)
        {
            //判断是否左键点击
            if (e.LeftButton != MouseButtonState.Pressed || _rect == null)
                return;

            var endPoint = e.GetPosition(PaintSurface);

            // The box is normalized so dragging up or left works: from a start of (100, 100) to
            // (40, 160) gives left 40, top 100, width 60 and height 60. It is not clamped to the
            // surface.
            var x = Math.Min(endPoint.X, _startPoint.X);
            var y = Math.Min(endPoint.Y, _startPoint.Y);
            var w = Math.Max(endPoint.X, _startPoint.X) - x;
            var h = Math.Max(endPoint.Y, _startPoint.Y) - y;
            _rect.Width = w;
            _rect.Height = h;
            Canvas.SetLeft(_rect, x);
            Canvas.SetTop(_rect, y);
        }

        private void DrawRect_OnMouseUp()
        {
            // Clearing the reference makes later moves ignore this rectangle.
            _rect = null;
        }
        #endregion

        #region 画椭圆
        private void DrawEllipse_OnMouseDown(MouseButtonEventArgs e)
        {
            // This works like the rectangle: the ellipse fills the box spanned by the press point
            // and the pointer.
            _ellipse = new Ellipse
            {
                Stroke = ToolKit.Brush,
                StrokeThickness = ToolKit.Size,
            };
            Canvas.SetLeft(_ellipse, _startPoint.X);
            Canvas.SetTop(_ellipse, _startPoint.Y);
            PaintSurface.Children.Add(_ellipse);
        }

        private void DrawEllipse_OnMouseMove(MouseEventArgs e)
        {
            //判断是否左键点击
            if (e.LeftButton != MouseButtonState.Pressed || _ellipse == null)
                return;

            var endPoint = e.GetPosition(PaintSurface);

            var x = Math.Min(endPoint.X, _startPoint.X);
            var y = Math.Min(endPoint.Y, _startPoint.Y);
            var w = Math.Max(endPoint.X, _startPoint.X) - x;
            var h = Math.Max(endPoint.Y, _startPoint.Y) - y;
            _ellipse.Width = w;
            _ellipse.Height = h;
            Canvas.SetLeft(_ellipse, x);
            Canvas.SetTop(_ellipse, y);
        }

        private void DrawEllipse_OnMouseUp()
        {
            // Clearing the reference makes later moves ignore this ellipse.
            _ellipse = null;
        }
        #endregion

        #region 文字输入框
        private void DrawTextInputArea_MouseDown(MouseButtonEventArgs e)
        {
            // A previous box that was never typed into is dropped so stray clicks don't pile up
            // empty boxes.
            if (_emptyTextBox != null)
                PaintSurface.Children.Remove(_emptyTextBox);
            // The minimum size follows ToolKit.Size, so a size of 20 gives 30 by 40. The maximum
            // stops the box from growing past the right and bottom edges: a press at x = 1800 on a
            // 1920-wide surface caps the width at 120.
            var textBox = new TextBox
            {
                Style = FindResource("DashedTextBoxStyle") as Style,
                FontSize = ToolKit.Size,
                Foreground = ToolKit.Brush,
                MinWidth = ToolKit.Size + 10,
                MinHeight = ToolKit.Size + 20,
                MaxWidth = PaintSurface.ActualWidth - _startPoint.X,
                MaxHeight = PaintSurface.ActualHeight - _startPoint.Y
            };
            Canvas.SetTop(textBox, _startPoint.Y);
            Canvas.SetLeft(textBox, _startPoint.X);
            PaintSurface.Children.Add(textBox);
            textBox.ForceCursor = true;
            textBox.AllowDrop = true;
            textBox.Focus();
            // These handlers mark the box as used on its first change and let it be dragged with
            // the mouse.
            textBox.TextChanged += TextBoxOnTextChanged;
            textBox.PreviewMouseMove += TextBoxOnMouseMove;
            textBox.PreviewMouseUp += TextBoxOnMouseUp;
            textBox.PreviewMouseDown += TextBoxOnMouseLeftButtonDown;
            _emptyTextBox = textBox;
        }

        /// <summary>
        /// TextBox拖拽功能事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="dragEventArgs"></param>
        private void TextBoxOnPreviewDragEnter(object sender, DragEventArgs dragEventArgs)
        {
            dragEventArgs.Effects = DragDropEffects.Copy;
        }

        /// <summary>
        /// TextBox拖拽功能事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="mouseButtonEventArgs"></param>
        private void TextBoxOnMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // The drag starts here, on the box's preview press, with the pointer stored in surface
            // coordinates.
            var textBoxBase = sender as FrameworkElement;
            if (textBoxBase != null && (mouseButtonEventArgs.LeftButton == MouseButtonState.Pressed))
            {
                _isMouseDown = true;
                _mouseStartPoint = mouseButtonEventArgs.GetPosition(PaintSurface);
            }
        }

        /// <summary>
        /// TextBox拖拽功能事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="mouseEventArgs"></param>
        private void TextBoxOnMouseMove(object sender, MouseEventArgs mouseEventArgs)
        {
            var textBoxBase = sender as TextBox;

            if (textBoxBase != null && _isMouseDown)
            {
                if (!Equals(textBoxBase.Cursor, Cursors.ScrollAll))
                {
                    textBoxBase.Cursor = Cursors.ScrollAll;
                }

                var nowPoint = mouseEventArgs.GetPosition(PaintSurface);
                var currentX = Canvas.GetLeft(textBoxBase);
                var currentY = Canvas.GetTop(textBoxBase);

                // The box moves by the pointer's delta since the last event: with left 100 and the
                // pointer going from 150 to 160, x = 160 - (150 - 100) = 110.
                var x = nowPoint.X - (_mouseStartPoint.X - currentX);
                var y = nowPoint.Y - (_mouseStartPoint.Y - currentY);


                //边界
                if (x < 0)
                {
                    x = 0;
                }
                else if ((x + textBoxBase.ActualWidth) > PaintSurface.ActualWidth)
                {
                    x = PaintSurface.ActualWidth - textBoxBase.ActualWidth;
                }

                if (y < 0)
                {
                    y = 0;
                }
                else if ((y + textBoxBase.ActualHeight) > PaintSurface.ActualHeight)
                {
                    y = PaintSurface.ActualHeight - textBoxBase.ActualHeight;
                }

                Canvas.SetLeft(textBoxBase, x);
                Canvas.SetTop(textBoxBase, y);
                // Storing the current point makes the next move's delta incremental.
                _mouseStartPoint = nowPoint;
            }
        }

        /// <summary>
        /// TextBox拖拽功能事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="mouseButtonEventArgs"></param>
        private void TextBoxOnMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            var textBoxBase = sender as FrameworkElement;

            // The drag ends only when the left button is released, and the text cursor comes back.
            if (textBoxBase != null && (mouseButtonEventArgs.LeftButton == MouseButtonState.Released))
            {
                _isMouseDown = false;
                textBoxBase.Cursor = Cursors.IBeam;
            }
        }

        private void SetTextBoxIsEnable()
        {
            // Under the Text brush every text box is enabled so it can be edited and dragged; any
            // other brush disables them all. The flag skips the walk when the state already
            // matches.
            if (BurshType == ScreenBurshType.Text)
            {
                if (!_isAllEnable)
                {
                    foreach (var child in PaintSurface.Children)
                    {
                        var tb = child as TextBox;
                        if (tb != null)
                            tb.IsEnabled = true;
                    }
                    _isAllEnable = true;
                }
            }
            else
            {
                if (_isAllEnable)
                {
                    foreach (object child in PaintSurface.Children)
                    {
                        var tb = child as TextBox;
                        if (tb != null)
                            tb.IsEnabled = false;
                    }
                    _isAllEnable = false;
                }
            }
        }

        /// <summary>
        /// TextBox 文字发生变化发生事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="textChangedEventArgs"></param>
        private void TextBoxOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            var textBox = sender as TextBox;

            // Any change, even deleting text, marks the box as used, so it is kept when the next
            // text box is placed.
            if (textChangedEventArgs.Changes.Count > 0)
            {
                if (Equals(_emptyTextBox, textBox))
                    _emptyTextBox = null;
            }
        }

        #endregion

        #region 画箭头
        private void DrawArrowLine_OnMouseDown(MouseButtonEventArgs e)
        {
            // The arrow starts at the press point and gets its end from the moves that follow,
            // which are not clamped to the surface.
            _arrowLine = new ArrowLine
            {
                X1 = _startPoint.X,
                Y1 = _startPoint.Y,
                Stroke = ToolKit.Brush,
                StrokeThickness = ToolKit.Size,
            };
            PaintSurface.Children.Add(_arrowLine);
        }

        private void DrawArrowLine_OnMouseMove(MouseEventArgs e)
        {
            //判断是否左键点击
            if (e.LeftButton != MouseButtonState.Pressed || _arrowLine == null)
                return;
            var endPoint = e.GetPosition(PaintSurface);
            _arrowLine.X2 = endPoint.X;
            _arrowLine.Y2 = endPoint.Y;
        }

        private void DrawArrowLine_OnMouseUp()
        {
            // Clearing the reference makes later moves ignore this arrow.
            _arrowLine = null;
        }
        #endregion
        #endregion
    }

}
