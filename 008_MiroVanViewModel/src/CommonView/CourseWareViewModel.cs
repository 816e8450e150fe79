/*
 * Lists one page of materials for the course whose id was left in the application properties,
 * passing that id to the paging view model as the "courseId" parameter. InitData builds a panel
 * for each entry and labels it with the signed-in user's real name. Each panel gets a delete
 * command that calls the course service first and, only on success, removes the entry from the
 * paging cache and shows a confirmation. A failed delete sends its reason to the app's
 * exception-handler token.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices;
using MiroVan.IServices.Course;
using MiroVan.Model;
using MiroVan.Model.Course;
using MiroVan.Services.PagingStrategy;
using MiroVan.ViewModel.UserControl;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.CommonView
{
    public class CourseWareViewModel : ViewModelBase
    {
        private List<CourseWareModel> _courseWareModels;
        private readonly ICourseService _courseService;
        private readonly string _courseId;

        public List<CourseWarePanelViewModel> CourseWarePanelViewModels { get; set; }

        public PagingViewModel<CourseWareModel> PagingViewModel { get; set; }

        public CourseWareViewModel()
        {
            _courseService = Infrastructure.DI.IocManager.Current.ResolveOptional<ICourseService>();

            // If no course id was stored, _courseId stays null and the paging parameter carries a
            // null value.
            if (Application.Current.Properties[ConfigurationHelper.CourseDetailId] != null)
            {
                _courseId = Application.Current.Properties[ConfigurationHelper.CourseDetailId].ToString();
            }

            var parameter = new KeyValuePair<string, string>("courseId", _courseId);

            PagingViewModel = new PagingViewModel<CourseWareModel>(new CourseWarePaging(), ConfigurationHelper.RefreshCourseWareListToken,
                model =>
                {
                    // Only a successful page replaces the stored list; a failed page keeps the
                    // previous entries.
                    if (model.Success)
                    {
                        _courseWareModels = model.Result;
                    }
                }, parameter);
        }

        public async Task InitData(int currentPageSize)
        {
            await PagingViewModel.Init(currentPageSize);

            // Rebuilt on every call from the last stored page; with none stored, no panels are
            // created.
            CourseWarePanelViewModels = new List<CourseWarePanelViewModel>();
            if (_courseWareModels != null)
            {
                foreach (var courseWareModel in _courseWareModels)
                {
                    // Every entry is labelled with the current user's real name, overwriting the
                    // value the page returned.
                    courseWareModel.UploadUserName = UserInfoProviderBase.CurrentUser.UserBaseInfo.realName;
                    var model = new CourseWarePanelViewModel();
                    model.CourseWareModel = courseWareModel;
                    model.SetDelteCommand(async (string recordId) =>
                    {
                        // CommandWrapper.Wrapper runs the delete call and passes its response to
                        // the handler below.
                        await CommandWrapper.Wrapper(() => _courseService.DeleteCourseWareById(recordId),
                             async (response) =>
                             {
                                 if (response.Success)
                                 {
                                     // The cache is changed only after the server reports success,
                                     // so a failed delete leaves the row in place.
                                     await PagingViewModel.OperateCacheData((list) =>
                                     {
                                         var item = list.FirstOrDefault(s => s.Id.Equals(recordId));
                                         if (item != null)
                                         {
                                             list.Remove(item);
                                             return true;
                                         }

                                         return false;
                                     });

                                     Messenger.Default.Send(new MessengerTransmissionModel { ShowMessage = "删除成功!" },
                                             ConfigurationHelper.TokenWaterMarkTooltip);
                                 }
                                 else
                                 {
                                     // The failure reason goes to the shared exception-handler
                                     // token instead of the deletion tooltip.
                                     Messenger.Default.Send(response.Reason, ConfigurationHelper.TokenExceptionHandler);
                                 }
                             });
                    });

                    CourseWarePanelViewModels.Add(model);
                }
            }
        }
    }
}
