/*
 * Shows the student's timetable as a five-week, seven-day grid starting at the Monday of the week
 * the window was built in, and reacts to messenger tokens that walk a class from preparation to
 * the live room and back. The constructor binds the view model, draws the grid once, then
 * registers every handler, so later work is driven by messages and by the choosing window's click.
 * A class runs as: LivePreperData disables the course button and shows a loading window,
 * TokenStartClass opens the live room and minimizes the main window, and closing that room
 * restores it, shows the comment window and ends the class. The handlers share the loading window,
 * the saved main window and the closing flag. TokenDeletePopup is registered in both registration
 * methods.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using MahApps.Metro.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Model.Course;
using MiroVan.Teacher.CustomUserControl.Tooltip;
using MiroVan.Teacher.CustomUserControl.window;
using MiroVan.Teacher.Hepler;
using MiroVan.Teacher.Views.NimLiveRoom;
using MiroVan.Teacher.Views.NimLiveRoom.PopupPanel;
using MiroVan.ViewModel;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.StudentView
{
    /// <summary>
    /// StudentMainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StudentMainWindow
    {
        /// <summary>
        /// Bound as DataContext; supplies the course list, the class choices and the start, end and
        /// close commands used below.
        /// </summary>
        private readonly StudentMainWindowViewModel _viewModel = new StudentMainWindowViewModel();

        /// <summary>
        /// Captured once at construction; GetMondayDate reads this rather than the date it is
        /// given.
        /// </summary>
        private DayOfWeek _dayOfWeek = DateTime.Now.DayOfWeek;
        /// <summary>
        /// Set when this window starts closing, so a live room closed afterwards doesn't restore
        /// the main window or end the class.
        /// </summary>
        private bool _isClosed;
        /// <summary>
        /// Created once and reused; each TokenStudentClassChoosing message refills and reshows this
        /// same instance.
        /// </summary>
        private readonly ChoosingClassWindow _choosingClassWindow = new ChoosingClassWindow();
        /// <summary>
        /// Filled only by the TokenStartClass handler, before the live room's Closed handler is
        /// attached, so CameraWindowOnClosed finds it set.
        /// </summary>
        private Window _maindWindow;

        private readonly StudentCommentWindow _studentCommentWindow =
            new StudentCommentWindow();

        /// <summary>
        /// A new instance is made per LivePreperData message; later handlers close whichever one is
        /// current, and the null-conditional calls cover messages that arrive before any was made.
        /// </summary>
        private LiveLoadingWindow _liveLoadingWindow;

        public StudentMainWindow()
        {
            InitializeComponent();
            DataContext = _viewModel;

            Loaded += (sender, args) =>
            {
            };
            // Every close request is cancelled here and handed to the view model's close command;
            // the flag is set first so a later live-room close is ignored.
            Closing += (sender, args) =>
            {
                _isClosed = true;
                _viewModel.CloseWindowCommand.Execute(null);
                args.Cancel = true;
            };
            // Not awaited: the grid fills in after the course list request returns, while the
            // handlers below are already registered.
            GeneteCalander();
            MessengerRegister();
            RegisterStartClassMessenger();
            _choosingClassWindow.ClickedEvent += ChoosingClassWindowOnClickedEvent;
        }

        /// <summary>
        /// Only triggers the view model's StartClass; the choosing window's data came from the same
        /// view model's ClassChoosingViewModels.
        /// </summary>
        private void ChoosingClassWindowOnClickedEvent(object sender, EventArgs eventArgs)
        {
            _viewModel.StartClass();
        }


        #region 方法

        /// <summary>
        /// 绘制表盘
        /// </summary>
        private async void GeneteCalander()
        {

            // Starts from today's date at midnight, moved back to this week's Monday, and loads
            // the course list for that Monday before drawing anything.
            var newDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            newDate = GetMondayDate(newDate);
            await _viewModel.GetTeacherCourseList(newDate);
            var courseList = _viewModel.CurriculumList;

            // Row and column definitions are appended, so the grid ends with 5 rows and 7 columns
            // only because this runs once, from the constructor.
            for (var i = 0; i < 5; i++)
            {
                StudentCurriculumGrid.RowDefinitions.Add(new RowDefinition());
            }
            for (var i = 0; i < 7; i++)
            {
                StudentCurriculumGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }


            // Cells are filled row by row while newDate advances one day per cell, so cell (i, j)
            // shows Monday plus 7*i + j days; for example row 1, column 2 is Monday plus 9 days,
            // and the grid spans 35 consecutive days.
            for (var i = 0; i < 5; i++)
            {
                for (var j = 0; j < 7; j++)
                {
                    var background = new Rectangle
                    {
                        Fill = Brushes.Transparent,
                        Stroke = new SolidColorBrush(Color.FromRgb(230, 230, 230)),
                        StrokeThickness = 0.3
                    };
                    var calanderTextBox = new TextBlock
                    {
                        Text = newDate.Day.ToString(),
                        FontFamily = new FontFamily("微软雅黑"),
                        FontSize = 14,
                        Foreground = new SolidColorBrush(Color.FromRgb(157, 157, 157)),
                        Margin = new Thickness(8, 8, 0, 0)
                    };
                    background.SetValue(Grid.RowProperty, i);
                    background.SetValue(Grid.ColumnProperty, j);
                    calanderTextBox.SetValue(Grid.RowProperty, i);
                    calanderTextBox.SetValue(Grid.ColumnProperty, j);
                    StudentCurriculumGrid.Children.Add(background);
                    StudentCurriculumGrid.Children.Add(calanderTextBox);
                    // Today at midnight, used to pick the highlight colour and to decide whether
                    // the subject label is shown.
                    var currentDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month,
                        DateTime.Now.Day);
                    // With no course list, each cell gets only its border and day number.
                    if (courseList != null)
                    {
                        // A course belongs to the cell when its classTime falls in the half-open
                        // range from the cell's midnight up to the next midnight.
                        if (courseList.Count(item => item.classTime >= newDate &&
                                                     item.classTime < newDate.AddDays(1)) > 0)
                        {
                            // The matching courses are copied into a list here, so the hover
                            // tooltip shows this day's courses even after newDate moves on.
                            var newDate1 = newDate;
                            var list =
                                courseList.Where(
                                    item => item.classTime >= newDate1 && item.classTime < newDate1.AddDays(1))
                                    .ToList();
                            SolidColorBrush backgroundColorBrush;
                            // Today's course days are drawn in red, other course days in grey; the
                            // day number takes the same colour.
                            if (newDate >= currentDate && newDate < currentDate.AddDays(1))
                            {
                                backgroundColorBrush = new SolidColorBrush(Color.FromRgb(255, 76, 79));
                            }
                            else
                            {
                                backgroundColorBrush = new SolidColorBrush(Color.FromRgb(157, 157, 157));
                            }
                            var button = new Button
                            {
                                Style = Application.Current.FindResource("CircleButton") as Style,
                                Background = backgroundColorBrush,
                                Margin = new Thickness(30, 12, 0, 0)
                            };
                            button.SetValue(Grid.RowProperty, i);
                            button.SetValue(Grid.ColumnProperty, j);
                            calanderTextBox.Foreground = backgroundColorBrush;
                            // Each hover adds a new tooltip and leaving clears every child of
                            // GridOfTooltip, so tooltips don't pile up across hovers.
                            button.MouseEnter += (sender, args) =>
                            {
                                var tooltip = new CustomTooltip();
                                tooltip.SetDataContext(list);
                                GridOfTooltip.Children.Add(tooltip);
                            };
                            button.MouseLeave += (sender, args) => { GridOfTooltip.Children.Clear(); };
                            StudentCurriculumGrid.Children.Add(button);
                            var subjectNmae = new TextBlock()
                            {
                                Foreground = backgroundColorBrush,
                                VerticalAlignment = VerticalAlignment.Bottom,
                                FontFamily = new FontFamily("微软雅黑"),
                                HorizontalAlignment = HorizontalAlignment.Left,
                                Margin = new Thickness(8, 0, 0, 5),
                                FontSize = 12
                            };
                            // The label shows the first subject, the second subject when there are
                            // exactly two, and "...." in its place for three or more; a single
                            // course gives the first name plus a trailing space.
                            var firstSubject = "";
                            var secondSubject = "";
                            firstSubject = list[0].subjectName;
                            if (list.Count == 2)
                            {
                                secondSubject = list[1].subjectName;
                            }
                            else if (list.Count > 2)
                            {
                                secondSubject = "....";
                            }
                            subjectNmae.Text = string.Format("{0} {1}", firstSubject, secondSubject);
                            subjectNmae.SetValue(Grid.RowProperty, i);
                            subjectNmae.SetValue(Grid.ColumnProperty, j);
                            // The subject label is added only for today's cell; other course days
                            // show just the circle button.
                            if (newDate >= currentDate && newDate < currentDate.AddDays(1))
                            {
                                StudentCurriculumGrid.Children.Add(subjectNmae);
                            }
                        }
                    }
                    // Advanced for every cell, with or without courses, so the dates stay
                    // consecutive.
                    newDate = newDate.AddDays(1);
                }
            }
        }

        /// <summary>
        /// 获取当前周一的日期
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private DateTime GetMondayDate(DateTime date)
        {
            // Offsets come from the day of week captured at construction, not from the given date;
            // e.g. if the window was built on a Thursday, the result is three days before the
            // argument.
            switch (_dayOfWeek)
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

        #endregion

        #region Messenger

        private void RegisterStartClassMessenger()
        {
            // Disables the course button until a popup, a delete-popup message or the live room's
            // close re-enables it, and shows a fresh loading window; errors are rethrown as a
            // plain Exception with the same message.
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.LivePreperData,
                model =>
                {
                    try
                    {
                        CourseButton.IsEnabled = false;
                        _liveLoadingWindow = new LiveLoadingWindow();
                        _liveLoadingWindow.Show();
                    }
                    catch (Exception e)
                    {
                        throw new Exception(e.Message);
                    }
                });
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenStartClass,
                model =>
                {
                    // The remaining handlers run their UI work through Application.Current.Invoke,
                    // so they may be sent from any thread.
                    Application.Current.Invoke(() =>
                    {
                        var virtualRoomWindow = new VirtualRoom();
                        virtualRoomWindow.Closed += CameraWindowOnClosed;
                        virtualRoomWindow.Show();
                        // The application's main window is kept so CameraWindowOnClosed can
                        // restore it after it is minimized here.
                        _maindWindow = Application.Current.MainWindow;
                        _maindWindow.WindowState = WindowState.Minimized;
                        // The loading window is closed only once the live room is showing.
                        _liveLoadingWindow?.Close();
                    });
                });
            // Ends the loading state by re-enabling the course button and closing the loading
            // window; MessengerRegister adds a second handler for this token that updates the
            // information popup.
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenDeletePopup,
                model =>
                {
                    Application.Current.Invoke(() =>
                    {
                        CourseButton.IsEnabled = true;
                        _liveLoadingWindow?.Close();
                    });
                });
            // Refills the reused choosing window from the view model's current choices before each
            // show.
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenStudentClassChoosing,
                model =>
                {
                    Application.Current.Invoke(() =>
                    {
                        _choosingClassWindow.SetData(_viewModel.ClassChoosingViewModels);
                        _choosingClassWindow.Show();
                    });
                });
        }

        private void CameraWindowOnClosed(object sender, EventArgs eventArgs)
        {
            // Skipped when this window is closing, so the comment window isn't shown and
            // OnEndClass isn't run during shutdown.
            if (!_isClosed)
            {
                _maindWindow.WindowState = WindowState.Normal;
                CourseButton.IsEnabled = true;
                _studentCommentWindow.Show();
                _viewModel.OnEndClass();
            }
        }

        private void MessengerRegister()
        {
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenWaterMarkTooltip,
                model =>
                {
                    // The popup duration changes only when the message carries data, otherwise the
                    // previous duration stays; data that Convert.ToInt32 cannot turn into an int
                    // throws.
                    if (model.TransmissionData != null)
                    {
                        WaterMarkTooltipPopup.DurationTimeSpan = Convert.ToInt32(model.TransmissionData);
                    }
                    WaterMarkTooltipPopup.TooltipLabel.Content = model.ShowMessage;
                    WaterMarkTooltipPopup.TooltipPopup.IsOpen = true;
                });

            MessengerHelper.MessengerRegister(this, ConfigurationHelper.StudentTokenPopupInfo,
                model =>
                {
                    try
                    {
                        // A message carrying an InformationPopupViewModel is shown as is;
                        // otherwise one is built from ShowMessage alone.
                        var informationPopupViewModel = model.TransmissionData as InformationPopupViewModel ??
                                                        new InformationPopupViewModel()
                                                        {
                                                            InfomationText = model.ShowMessage
                                                        };
                        Application.Current.Invoke(() =>
                        {
                            // Same reset as the TokenDeletePopup handler above: the course button
                            // comes back and any loading window closes before the popup is shown.
                            CourseButton.IsEnabled = true;
                            _liveLoadingWindow?.Close();
                            InformationPopup.SetDataContext(informationPopupViewModel);
                        });
                    }
                    catch (Exception e)
                    {
                        // The exception is written to the console and then rethrown unchanged.
                        Console.WriteLine(e);
                        throw;
                    }
                });
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenDeletePopup,
                model =>
                {
                    try
                    {
                        // Uses the same fallback as the handler above but only sets the popup; the
                        // button and loading window are handled by the TokenDeletePopup handler in
                        // RegisterStartClassMessenger.
                        var informationPopupViewModel = model.TransmissionData as InformationPopupViewModel ??
                                                        new InformationPopupViewModel()
                                                        {
                                                            InfomationText = model.ShowMessage
                                                        };
                        Application.Current.Invoke(() =>
                        {
                            InformationPopup.SetDataContext(informationPopupViewModel);
                        });
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                        throw;
                    }
                });
        }
        #endregion
    }
}
