/*
 * Lists one page of the teacher's homework. A paging view model fetches the page, and its callback
 * keeps the results. InitData then wraps each entry in a panel view model whose delete command
 * calls back into RefreshLocalCache, which deletes it through ICourseService.DeleteHomeWork and, once
 * that succeeds, removes the entry from the paging cache by id and shows a success tooltip through
 * the messenger.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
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
    public class HomeWorkViewModel : ViewModelBase
    {
        private List<HomeWorkModel> _homeWorkModels;
        private readonly ICourseService _courseService = Infrastructure.DI.IocManager.Current.ResolveOptional<ICourseService>();

        public List<HomeWorkPanelViewModel> HomeWorkPanelViewModel { get; set; }

        public PagingViewModel<HomeWorkModel> PagingViewModel { get; set; }

        public HomeWorkViewModel()
        {
            PagingViewModel = new PagingViewModel<HomeWorkModel>(new HomeWorkPaging(), ConfigurationHelper.RefreshCourseWareListToken,
                model =>
                {
                    // Only a successful page replaces the stored list; a failed page leaves the
                    // earlier entries in place.
                    if (model.Success)
                    {
                        _homeWorkModels = model.Result;
                    }
                });
        }

        public async Task InitData(int currentPageSize)
        {
            await PagingViewModel.Init(currentPageSize);

            // Rebuilt on every call from the last stored page; when nothing has been stored yet,
            // the list is empty.
            HomeWorkPanelViewModel = new List<HomeWorkPanelViewModel>();
            if (_homeWorkModels != null)
            {
                foreach (var homeWorkModel in _homeWorkModels)
                {
                    var model = new HomeWorkPanelViewModel();
                    model.HomeWorkModel = homeWorkModel;
                    model.SetDelteCommand(RefreshLocalCache);

                    HomeWorkPanelViewModel.Add(model);
                }
            }
        }

        /// <summary>
        /// Declared async void because it is handed to each panel as a plain callback that receives
        /// the record id.
        /// </summary>
        private async void RefreshLocalCache(string recordId)
        {
            var isSuccess = false;
            await CommandWrapper.Wrapper(() => _courseService.DeleteHomeWork(new List<string> { recordId }), model => isSuccess = model.Success);
            if (!isSuccess)
            {
                Messenger.Default.Send(new MessengerTransmissionModel { ShowMessage = "删除失败，请重试!" }, ConfigurationHelper.TokenWaterMarkTooltip);
                return;
            }

            // Removal matches on Id, and the lambda reports whether anything was removed; the
            // tooltip below is sent either way.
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

            Messenger.Default.Send(new MessengerTransmissionModel {ShowMessage = "删除成功!"},
                ConfigurationHelper.TokenWaterMarkTooltip);
        }
    }
}
