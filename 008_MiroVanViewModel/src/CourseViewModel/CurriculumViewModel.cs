/*
 * Drives the teacher's schedule screen. It loads a 35-day block of the teacher's curriculum, then
 * looks up the single nearest class; when that class starts within a day, it shows a ticking hour,
 * minute and second countdown beside its subject name. The start-class command re-checks that
 * nearest class and hands its ids to the live-room layer. It then waits for that layer's init
 * event before messaging the view to open the classroom. _startingCourse is the state shared by
 * the lookup, the command and the init handler, and OnEndClass detaches the handler that a start
 * attaches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json.Linq;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices;
using MiroVan.IServices.Course;
using MiroVan.Model;
using MiroVan.Model.Course;
using MiroVan.ViewModel.NimLiveRoom;
using MiroVan.ViewModel.UserControl;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.CourseViewModel
{
    public class CurriculumViewModel : ViewModelBase
    {
        private readonly ICurriculumService _curriculumService = IocManager.Current.Resolve<ICurriculumService>();

        #region Bind

        private string _monthInfo;
        private string _closestCourse;
        private string _countDownHour;
        private string _countDownMin;
        private string _countDownSec;
        private bool _canEnterClass;
        private string _buttonToolTips;

        public ICommand TeacherCourseListCommand { get; set; }

        /// <summary>
        /// Replaced wholesale by GetTeacherCourseList with no property-changed notification, so a
        /// bound view only sees the new list if it reads the property again.
        /// </summary>
        public List<CurriculumListItemService> CurriculumList { get; set; }

        public ICommand StartClassCommand { get; set; }

        public string MonthInfo
        {
            get { return _monthInfo; }
            set
            {
                _monthInfo = value;
                RaisePropertyChanged(() => MonthInfo);
            }
        }

        public string ClosestCourse
        {
            get { return _closestCourse; }
            set
            {
                _closestCourse = value;
                RaisePropertyChanged(() => ClosestCourse);
            }
        }

        /// <summary>
        /// The three countdown strings are always two digits, hours from "00" to "23", and are
        /// written both by AfterGetData and by the per-second handler in CountDown.
        /// </summary>
        public string CountDowmHour
        {
            get { return _countDownHour; }
            set
            {
                _countDownHour = value;
                RaisePropertyChanged(() => CountDowmHour);
            }
        }

        public string CountDowmMin
        {
            get { return _countDownMin; }
            set
            {
                _countDownMin = value;
                RaisePropertyChanged(() => CountDowmMin);
            }
        }

        public string CountDowmSec
        {
            get { return _countDownSec; }
            set
            {
                _countDownSec = value;
                RaisePropertyChanged(() => CountDowmSec);
            }
        }

        public bool CanEnterClass
        {
            get { return _canEnterClass; }
            set
            {
                _canEnterClass = value;
                RaisePropertyChanged(() => CanEnterClass);
            }
        }

        /// <summary>
        /// Starts as the hint about entering ten minutes before class, and is set to null once the
        /// nearest class has started or fewer than ten minutes remain.
        /// </summary>
        public string ButtonToolTips
        {
            get { return _buttonToolTips; }
            set
            {
                _buttonToolTips = value;
                RaisePropertyChanged(() => ButtonToolTips);
            }
        }

        #endregion

        public CurriculumViewModel()
        {
            PropertyInit();

            // The async lambda runs as a plain Action, so the command does not wait for
            // StartClassAction, and an exception from it is raised on the UI synchronization
            // context.
            StartClassCommand = new RelayCommand(async () => { await StartClassAction(); });
        }

        private void PropertyInit()
        {
            CanEnterClass = true;
            ClosestCourse = "无";

            CountDowmHour = "00";
            CountDowmMin = "00";
            CountDowmSec = "00";
            MonthInfo = $"{DateTime.Now.Month}月-{DateTime.Now.AddMonths(1).Month}月";
            ButtonToolTips = "上课前10分钟可进入教室";
        }

        /// <summary>  
        /// 倒计时,单位为s  
        /// </summary>  
        private void CountDown(int hour, int min, int sec)
        {
            // The helper receives the total in seconds, for example 1 h 2 min 5 s gives 3600 + 120
            // + 5 = 3725, while the handler keeps its own hour, min and sec copies, captured by
            // the closure, and counts them down itself.
            var count = new ViewModelHelper.CountDown((hour * 60 * 60) + (min * 60) + sec);
            count.OnSecodChanged += (sender, args) =>
            {
                if (sender is ViewModelHelper.CountDown)
                {
                    // The pre-decrement drops the displayed seconds by one each tick; once sec
                    // goes below zero, the seconds display is no longer changed.
                    if (--sec >= 0)
                    {
                        CountDowmSec = sec > 9 ? $"{sec}" : $"0{sec}";
                    }

                    // When the seconds reach zero, a minute is borrowed first and then an hour.
                    // For example, min 2 and sec 1 becomes sec 0 shown as "00", then min 1 and sec
                    // 59 shown as "01" and "59" in the same tick. With all three at zero, neither
                    // branch runs and later ticks leave "00:00:00".
                    if (sec <= 0)
                    {
                        if (min > 0)
                        {
                            min--;
                            sec = 59;
                            CountDowmMin = min > 9 ? $"{min}" : $"0{min}";
                            CountDowmSec = "59";

                            // With no hours left and fewer than ten whole minutes, the ten-minute
                            // entry hint is cleared.
                            if (hour <= 0 && min < 10)
                            {
                                ButtonToolTips = null;
                            }
                        }
                        else if (hour > 0)
                        {
                            // Hour borrow: 1:00:00 becomes 0:59:59 on the tick where the seconds
                            // hit zero.
                            hour--;
                            min = 59;
                            sec = 59;
                            CountDowmMin = "59";
                            CountDowmSec = "59";
                            CountDowmHour = hour > 9 ? $"{hour}" : $"0{hour}";
                        }
                    }
                }
            };

            count.Start();
        }

        public async Task GetTeacherCourseList(DateTime startDate)
        {
            // CurrentUser and its UserBaseInfo are dereferenced directly, so a user must be signed
            // in before this is called.
            var teacherId = UserInfoProviderBase.CurrentUser.UserBaseInfo.id;

            // A fixed window that ends 35 days after startDate, at the same time of day.
            var endDate = startDate.AddDays(35);
            var result = await _curriculumService.GetTeacherCurriculum(teacherId, startDate, endDate);
            // On failure, CurriculumList and the countdown are left as they were and AfterGetData
            // does not run.
            if (result.Success)
            {
                // Result is a Json.NET token that is converted into the item list.
                CurriculumList = result.Result.ToObject<List<CurriculumListItemService>>();
                await AfterGetData();
            }
        }

        /// <summary>
        /// The nearest class chosen by AfterGetData and used by StartClassAction; null means there
        /// is nothing to start.
        /// </summary>
        private CurriculumListItemService _startingCourse;

        private async Task AfterGetData()
        {
            // Fetches the most recent class on its own, separately from the list loaded by
            // GetTeacherCourseList.
            var result = await _curriculumService.GetRecentClass();
            if (result.Success)
            {
                var course = result.Result;
                // An empty or missing id means no upcoming class and clears _startingCourse below;
                // a failed request leaves _startingCourse unchanged.
                if (!string.IsNullOrEmpty(result.Result?.id))
                {
                    // Without a class time, the method returns and keeps whatever course was
                    // remembered before.
                    if (course.classTime != null)
                    {
                        DateTime nowTime = await TimeProvider.GetCurrentTimeAsync();
                        // A course remembered from an earlier call that has already ended is
                        // forgotten, and the newly fetched class is then weighed below.
                        if (_startingCourse?.endTime != null && _startingCourse != null && nowTime > _startingCourse.endTime.Value)
                        {
                            _startingCourse = null;
                        }

                        var timeSpan = course.classTime.Value - nowTime;

                        // The countdown runs only when the class is still ahead and within 24
                        // hours. For example, a class at 14:30:00 with the time now 12:15:20 gives
                        // 2 h 14 min 40 s, shown as "02", "14" and "40" and passed to CountDown.
                        // Each call that reaches this branch creates and starts a new CountDown.
                        if (course.classTime >= nowTime && timeSpan.TotalHours <= 24)
                        {
                            CountDowmHour = timeSpan.Hours < 10 ? $"0{timeSpan.Hours}" : timeSpan.Hours.ToString(CultureInfo.CurrentCulture);
                            CountDowmMin = timeSpan.Minutes < 10 ? $"0{timeSpan.Minutes}" : timeSpan.Minutes.ToString(CultureInfo.CurrentCulture);
                            CountDowmSec = timeSpan.Seconds < 10 ? $"0{timeSpan.Seconds}" : timeSpan.Seconds.ToString(CultureInfo.CurrentCulture);
                            ClosestCourse = course.subjectName;

                            CountDown(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                            _startingCourse = course;
                        }
                        else if (course.classTime < nowTime)
                        {
                            // A class already started becomes _startingCourse and clears the hint;
                            // a class more than a day away is only named.
                            ButtonToolTips = null;
                            _startingCourse = course;
                        }
                        ClosestCourse = course.subjectName;
                    }

                    return;
                }

                _startingCourse = null;
            }
        }

        /// <summary>
        /// 开始上课
        /// </summary>
        private async Task StartClassAction()
        {
            // Refreshes _startingCourse so the decision uses the server's current nearest class
            // rather than the one seen when the page loaded.
            await AfterGetData();

            if (_startingCourse == null)
            {
                // With no class to start, an information popup goes out through the messenger; its
                // confirm action only closes it.
                InformationPopupViewModel informationPopupViewModel = new InformationPopupViewModel
                {
                    InfomationText = "最近无要上的课程！",
                    IsOpen = true
                };

                informationPopupViewModel.SetCommiteAction((() => { informationPopupViewModel.IsOpen = false; }));
                Messenger.Default.Send(new MessengerTransmissionModel { TransmissionData = informationPopupViewModel }, ConfigurationHelper.TokenDeletePopup);

                return;
            }

            // The view is told to prepare first, then the ids are stored under "courseId" and
            // "takeClassLogId". The handler is attached before Init is called, so a success event
            // raised during Init is received.
            Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.LivePreperData);
            ParameterTransmissionHelper.PassParameter("courseId", _startingCourse.courseId);
            ParameterTransmissionHelper.PassParameter("takeClassLogId", _startingCourse.id);

            // Attached once however often the button is pressed; OnEndClass detaches it.
            LiveGlobalInfoProvider.OnInitSuccessEvent -= LiveGlobalInfoProviderOnOnInitSuccessEvent;
            LiveGlobalInfoProvider.OnInitSuccessEvent += LiveGlobalInfoProviderOnOnInitSuccessEvent;

            await LiveGlobalInfoProvider.Init(_startingCourse.courseId, _startingCourse.title, Convert.ToInt32(_startingCourse.courseTimeIndex), _startingCourse.id,
                _startingCourse.type);
        }

        private void LiveGlobalInfoProviderOnOnInitSuccessEvent(object sender,
            GlobleInitResponseModel globleInitResponseModel)
        {
            // On success the view is messaged to start the class; on failure the reason from the
            // init response is shown in the same popup used by StartClassAction.
            if (globleInitResponseModel.Success)
            {
                try
                {
                    Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.TokenStartClass);
                }
                catch (Exception e)
                {
                    // The failure is written to the file log with the current time and the user's
                    // phone, then rethrown to whoever raised the event.
                    FileOutput.WriteLog($"错误点1 时间：{DateTime.Now}\r\n 用户账号：{UserInfoProviderBase.CurrentUser.UserBaseInfo.phone} \r\n 错误消息：{e.Message} \r\n");
                    Console.WriteLine(e);
                    throw;
                }
            }
            else
            {
                InformationPopupViewModel informationPopupViewModel = new InformationPopupViewModel
                {
                    InfomationText = globleInitResponseModel.Reason,
                    IsOpen = true
                };

                informationPopupViewModel.SetCommiteAction((() => { informationPopupViewModel.IsOpen = false; }));
                Messenger.Default.Send(new MessengerTransmissionModel { TransmissionData = informationPopupViewModel }, ConfigurationHelper.TokenDeletePopup);
            }
        }

        /// <summary>
        /// Detaches the init handler, so a later live-room init no longer triggers this view
        /// model's start-class message.
        /// </summary>
        public void OnEndClass()
        {
            LiveGlobalInfoProvider.OnInitSuccessEvent -= LiveGlobalInfoProviderOnOnInitSuccessEvent;
        }
    }
}
