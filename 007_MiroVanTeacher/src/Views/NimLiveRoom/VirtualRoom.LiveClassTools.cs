/*
 * The live room's class tools: the tool kit opens the document library (ImportFile), the sign-in
 * window (Sign) and the end-of-class comment/homework/courseware window (Courseware); a student is
 * shown the sign-in window when the teacher starts a sign-in. The whiteboard (PaintCommand) shows the
 * documents used until the room closes.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.Hepler;
using MiroVan.Teacher.Views.NimLiveRoom.PopupPanel;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;

namespace MiroVan.Teacher.Views.NimLiveRoom
{
    public partial class VirtualRoom
    {
        private readonly LivingRoomDocumentLibWindow _documentLibWindow = new LivingRoomDocumentLibWindow();
        private readonly SignWindow _signWindow = new SignWindow();
        private readonly StudentSignWindow _studentSignWindow = new StudentSignWindow();
        private readonly CommentCoursewareHomeWork _commentCoursewareHomeWork = new CommentCoursewareHomeWork();

        private void InitLiveClassTools()
        {
            ToolKit.OnBurshTypeChanged += (sender, args) =>
            {
                switch (args.ScreenBurshType)
                {
                    case ScreenBurshType.ImportFile:
                        _documentLibWindow.Show();
                        break;
                    case ScreenBurshType.Sign:
                        _signWindow.SetViewModel(_viewModel.GetSignViewModel());
                        _signWindow.ShowWindow();
                        break;
                    case ScreenBurshType.Courseware:
                        _commentCoursewareHomeWork.ShowWindow();
                        break;
                }
            };
            Closed += (sender, args) => Messenger.Default.Unregister(_paintCommand);
            // 学生端：老师发起签到
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.NotifyStudentNeedToSignChanged, model => Dispatcher.Invoke(() =>
            {
                _studentSignWindow.SetViewModel((StudentSignViewModel)model.TransmissionData);
                _studentSignWindow.ShowWindow();
            }));
        }
    }
}
