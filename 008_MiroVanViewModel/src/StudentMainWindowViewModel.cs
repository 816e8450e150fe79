/*
 * Drives the student's main window, in the shape of the teacher's CurriculumViewModel. It loads a
 * 35-day block of the student's timetable for the calendar. StartClassCommand asks for the classes
 * going on now: they are offered for choice on TokenStudentClassChoosing, or, when there is none, a
 * notice goes out on StudentTokenPopupInfo. StartClass hands the chosen class to the live-room layer
 * and waits for its init event before messaging the view to open the classroom; OnEndClass detaches
 * that handler. Closing the window logs out of the IM and shuts the application down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices.Course;
using MiroVan.Model.Course;
using MiroVan.ViewModel.NimLiveRoom;
using MiroVan.ViewModel.StudentViewModel;
using MiroVan.ViewModel.UserControl;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel
{
    public class StudentMainWindowViewModel : ViewModelBase
    {
        private readonly ICurriculumService _curriculumService = IocManager.Current.Resolve<ICurriculumService>();

        /// <summary>
        /// 正在上的课程（供选择上课）
        /// </summary>
        private List<CurriculumListItemService> _classingList = new List<CurriculumListItemService>();

        public List<CurriculumListItemService> CurriculumList { get; set; }

        public List<ClassChoosingViewModel> ClassChoosingViewModels { get; set; }

        public ICommand StartClassCommand { get; set; }

        public ICommand CloseWindowCommand { get; set; }

        public StudentMainWindowViewModel()
        {
            StartClassCommand = new RelayCommand(async () => { await ChooseClassAction(); });
            CloseWindowCommand = new RelayCommand(() =>
            {
                LivingCore.Release();
                Application.Current.Shutdown();
            });
        }

        /// <summary>
        /// 获取学生从 startDate 起35天的课程表
        /// </summary>
        public async Task GetTeacherCourseList(DateTime startDate)
        {
            var result = await _curriculumService.GetStudentCurriculum(startDate, startDate.AddDays(35));
            if (result.Success)
            {
                CurriculumList = result.Result;
            }
        }

        /// <summary>
        /// 获取正在上的课程，供学生选择
        /// </summary>
        private async Task ChooseClassAction()
        {
            var today = (await TimeProvider.GetCurrentTimeAsync()).Date;
            var result = await _curriculumService.GetStudentCurriculumOnClassing(today.AddDays(-1), today.AddDays(1));
            if (!result.Success || result.Result == null || result.Result.Count <= 0)
            {
                SendPopupInfo(result.Success ? "当前没有正在上的课程！" : result.Reason);
                return;
            }

            _classingList = result.Result;
            ClassChoosingViewModels = _classingList.Select(item => new ClassChoosingViewModel
            {
                Id = item.id,
                CourseName = item.title,
                ClassTimeSpan = $"{item.classTime:HH:mm} - {item.endTime:HH:mm}"
            }).ToList();
            Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.TokenStudentClassChoosing);
        }

        /// <summary>
        /// 进入选中的课程
        /// </summary>
        public async Task StartClass()
        {
            var chosen = ClassChoosingViewModels?.FirstOrDefault(s => s.IsChecked);
            var course = _classingList.FirstOrDefault(s => s.id == chosen?.Id);
            if (course == null)
            {
                return;
            }

            LiveGlobalInfoProvider.TeacherId = course.teacherId;
            Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.LivePreperData);
            ParameterTransmissionHelper.PassParameter("courseId", course.courseId);
            ParameterTransmissionHelper.PassParameter("takeClassLogId", course.id);
            LiveGlobalInfoProvider.OnInitSuccessEvent -= LiveGlobalInfoProviderOnOnInitSuccessEvent;
            LiveGlobalInfoProvider.OnInitSuccessEvent += LiveGlobalInfoProviderOnOnInitSuccessEvent;
            await LiveGlobalInfoProvider.Init(course.courseId, course.title, Convert.ToInt32(course.courseTimeIndex), course.id, course.type);
        }

        private void LiveGlobalInfoProviderOnOnInitSuccessEvent(object sender, GlobleInitResponseModel globleInitResponseModel)
        {
            if (globleInitResponseModel.Success)
            {
                Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.TokenStartClass);
                return;
            }

            SendPopupInfo(globleInitResponseModel.Reason);
        }

        /// <summary>
        /// 弹出提示信息，确定后关闭
        /// </summary>
        private static void SendPopupInfo(string text)
        {
            var informationPopupViewModel = new InformationPopupViewModel
            {
                InfomationText = text,
                IsOpen = true
            };
            informationPopupViewModel.SetCommiteAction(() => { informationPopupViewModel.IsOpen = false; });
            Messenger.Default.Send(new MessengerTransmissionModel { TransmissionData = informationPopupViewModel }, ConfigurationHelper.StudentTokenPopupInfo);
        }

        public void OnEndClass()
        {
            LiveGlobalInfoProvider.OnInitSuccessEvent -= LiveGlobalInfoProviderOnOnInitSuccessEvent;
        }
    }
}
