/*
 * Builds a five-week course calendar starting on the current week's Monday, and handles the
 * messages around starting a live class. The constructor binds the page to a CurriculumViewModel,
 * starts the asynchronous calendar build and registers the live-class handlers. Starting a class
 * moves through three messages. Preparation disables the course button and shows a loading window.
 * The start message opens the live room and minimizes the main window. The delete-popup message
 * re-enables the button and closes the loading window. Closing the live room restores the main
 * window and ends the class in the view model.
 */
using MahApps.Metro.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Model.Course;
using MiroVan.Teacher.CustomUserControl.Tooltip;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.CourseViewModel;

namespace MiroVan.Teacher.Views.CurriculumManager
{
    /// <summary>
    /// MainCurriculum.xaml 的交互逻辑
    /// </summary>
    public partial class MainCurriculum : Page
    {
        private readonly CurriculumViewModel _curriculumViewModel;

        private CustomUserControl.window.CommentUplodWindow _commentUplodWindow;
        //主窗口
        private Window _maindWindow;
        //加载数据dialog
        private CustomUserControl.window.LiveLoadingWindow _liveLoadingWindow;

        public MainCurriculum()
        {
            InitializeComponent();
            _curriculumViewModel = new CurriculumViewModel();
            DataContext = _curriculumViewModel;
            GenerateCalendar();
            RegisterStartClassMessenger();
        }

        /// <summary>
        /// A field initializer, so it is set when the page object is created, before the
        /// constructor body calls GenerateCalendar; GetMondayDate reads it instead of its
        /// argument's own day.
        /// </summary>
        private DayOfWeek dayOfWeek = DateTime.Now.DayOfWeek;

        private async void GenerateCalendar()
        {
            // Today at midnight, so the comparisons below work on whole days.
            var newDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

            //得到的是当天所在星期的星期一的日期
            newDate = GetMondayDate(newDate);
            // The course list is fetched before any cell is built, so the calendar stays empty
            // until this await completes.
            await _curriculumViewModel.GetTeacherCourseList(newDate);
            var curriculumServiceList = _curriculumViewModel.CurriculumList;
            var calendarGrid = new Grid()
            {
                ShowGridLines = false
            };

            // Five rows of seven columns give 35 cells, one per day, walked row by row from
            // Monday.
            for (int i = 0; i < 5; i++)
            {
                calendarGrid.RowDefinitions.Add(new RowDefinition());
            }

            for (int i = 0; i < 7; i++)
            {
                calendarGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }


            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    var calendarRect = new Rectangle
                    {
                        Fill = Brushes.Transparent,
                        Stroke = new SolidColorBrush(Color.FromRgb(230, 230, 230)),
                        StrokeThickness = 0.3
                    };
                    //格子中日期的控件
                    var textBlockOfDay = new TextBlock()
                    {
                        Text = newDate.Day.ToString(),
                        FontFamily = new FontFamily("微软雅黑"),
                        FontSize = 14,
                        Foreground = new SolidColorBrush(Color.FromRgb(157, 157, 157)),
                        Margin = new Thickness(8, 8, 0, 0)
                    };

                    calendarRect.SetValue(Grid.RowProperty, i);
                    calendarRect.SetValue(Grid.ColumnProperty, j);
                    textBlockOfDay.SetValue(Grid.RowProperty, i);
                    textBlockOfDay.SetValue(Grid.ColumnProperty, j);
                    calendarGrid.Children.Add(calendarRect);
                    calendarGrid.Children.Add(textBlockOfDay);

                    // Today at midnight, used to pick out today's cell.
                    var currentTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

                    if (curriculumServiceList != null)
                    {
                        // A course falls on this cell's day when its classTime is at or after that
                        // midnight and before the next one.
                        if (curriculumServiceList.Count(item => item.classTime >= newDate && item.classTime < newDate.AddDays(1)) > 0)
                        {
                            //某天的课程列表
                            var date = newDate;
                            // ToList captures this day's classes now, so the hover tooltip later
                            // shows them even though newDate keeps advancing.
                            var classList = curriculumServiceList.Where(item => item.classTime >= date && item.classTime < date.AddDays(1)).ToList();

                            SolidColorBrush brush;
                            // Today's courses are drawn in red and other days in gray; the day
                            // number takes the same color.
                            if ((newDate >= currentTime && newDate < currentTime.AddDays(1)))
                            {
                                brush = new SolidColorBrush(Color.FromRgb(255, 76, 79));
                            }
                            else
                            {
                                brush = new SolidColorBrush(Color.FromRgb(157, 157, 157));
                            }
                            var button = new Button()
                            {
                                Style = Application.Current.FindResource("CircleButton") as Style,
                                Background = brush,
                                Margin = new Thickness(30, 12, 0, 0)
                            };

                            button.SetValue(Grid.RowProperty, i);
                            button.SetValue(Grid.ColumnProperty, j);

                            textBlockOfDay.Foreground = brush;

                            // Each hover adds a new CustomTooltip at row 2, column 1 of
                            // GridOfTooltip; MouseLeave clears every child of that grid.
                            button.MouseEnter += (sender, args) =>
                            {
                                var popup = new CustomTooltip();
                                popup.SetDataContext(classList);
                                popup.SetValue(Grid.RowProperty, 2);
                                popup.SetValue(Grid.ColumnProperty, 1);
                                GridOfTooltip.Children.Add(popup);
                            };

                            button.MouseLeave += (sender, args) =>
                            {
                                GridOfTooltip.Children.Clear();
                            };


                            calendarGrid.Children.Add(button);
                            var textBlock = new TextBlock()
                            {
                                Foreground = brush,
                                VerticalAlignment = VerticalAlignment.Bottom,
                                FontFamily = new FontFamily("微软雅黑"),
                                HorizontalAlignment = HorizontalAlignment.Left,
                                Margin = new Thickness(8, 0, 0, 5),
                                FontSize = 12
                            };
                            // Subject label: one class shows its name, two show both names, and
                            // more than two show the first name followed by "....".
                            var firstName = "";
                            var secondName = "";
                            firstName = classList[0].subjectName;
                            if (classList.Count == 2)
                            {
                                secondName = classList[1].subjectName;
                            }
                            else if (classList.Count > 2)
                            {
                                secondName = "....";
                            }

                            textBlock.Text = $"{firstName} {secondName}";

                            textBlock.SetValue(Grid.RowProperty, i);
                            textBlock.SetValue(Grid.ColumnProperty, j);
                            // The label is only added to today's cell; other days with courses
                            // show just the button.
                            if (newDate >= currentTime && newDate < currentTime.AddDays(1))
                            {
                                calendarGrid.Children.Add(textBlock);
                            }

                        }
                    }
                    // Advances one day per cell: row 0 runs from this week's Monday to Sunday, and
                    // the last cell is 34 days after that Monday.
                    newDate = newDate.AddDays(1);
                }
            }

            BorderCalendar.Child = calendarGrid;
        }
        /// <summary>
        /// 得到某天当前星期的星期一的日期
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private DateTime GetMondayDate(DateTime date)
        {

            // Steps back to Monday from the weekday held in dayOfWeek, e.g. on a Wednesday it
            // returns date minus 2 days, on a Sunday date minus 6.
            switch (dayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return date.AddDays(-6);
                case DayOfWeek.Monday:
                    return date;
                case DayOfWeek.Tuesday:
                    return date.AddDays(-1);
                case DayOfWeek.Wednesday:
                    return date.AddDays(-2);
                case DayOfWeek.Thursday:
                    return date.AddDays(-3);
                case DayOfWeek.Friday:
                    return date.AddDays(-4);
                case DayOfWeek.Saturday:
                    return date.AddDays(-5);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// 开课相关信镇注册
        /// </summary>
        private void RegisterStartClassMessenger()
        {
            //注册开课前置处理
            MessengerHelper.MessengerRegister<MessengerTransmissionModel>(this, ConfigurationHelper.LivePreperData, model =>
              {
                  try
                  {
                      // The button stays disabled until the delete-popup message or the room
                      // closing re-enables it.
                      CourseButton.IsEnabled = false;
                      _liveLoadingWindow = new CustomUserControl.window.LiveLoadingWindow();
                      _liveLoadingWindow.Show();
                  }
                  catch (Exception ex)
                  {
                      // Rethrows with only the original message, so the inner exception and its
                      // stack trace are not carried along.
                      throw new Exception(ex.Message);
                  }
              });
            //注册开课通知
            MessengerHelper.MessengerRegister<MessengerTransmissionModel>(this, ConfigurationHelper.TokenStartClass, model =>
            {
                ((Application.Current)).Invoke(() =>
                {
                    // Runs inside Application.Current.Invoke, so the room window is created and
                    // shown on the UI dispatcher.
                    var cameraWindow = new MiroVan.Teacher.Views.NimLiveRoom.VirtualRoom();

                    // Hooked before Show so closing the room restores the main window and
                    // re-enables the button.
                    cameraWindow.Closed += CameraWindowOnClosed;

                    cameraWindow.Show();
                    //隐藏主窗口
                    _maindWindow = Application.Current.MainWindow;
                    // _maindWindow is assigned in the same dispatcher call that shows the room, so
                    // it is set before the room can raise Closed and CameraWindowOnClosed reads
                    // it.
                    _maindWindow.WindowState = WindowState.Minimized;
                    //关闭loading页
                    _liveLoadingWindow?.Close();

                });

            });
            //防止登录异常导致没有刷新
            MessengerHelper.MessengerRegister<MessengerTransmissionModel>(this, ConfigurationHelper.TokenDeletePopup, model =>
            {
                ((Application.Current)).Invoke(() =>
                {
                    // Restores the button when the class does not start, and closes the loading
                    // window if preparation created one.
                    CourseButton.IsEnabled = true;
                    //关闭loading页
                    _liveLoadingWindow?.Close();
                });
            });
        }

        //窗口回调
        private void CameraWindowOnClosed(object sender, EventArgs eventArgs)
        {
            // Un-minimizes the window stored when the room opened, re-enables the course button,
            // then lets the view model end the class.
            _maindWindow.WindowState = WindowState.Normal;
            CourseButton.IsEnabled = true;
            _curriculumViewModel.OnEndClass();
        }
    }
}
