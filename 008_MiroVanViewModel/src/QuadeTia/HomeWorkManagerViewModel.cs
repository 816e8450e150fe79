/*
 * Manages homework records in a paged list. The records can be searched by name, deleted one at a
 * time or deleted a whole page at once, and students' uploaded files can be downloaded. A
 * PagingViewModel built in InitPage passes successful page results to a callback that fills
 * _homeWorkModels and TotalDataCount. InitData then wraps each record in a HomeWorkPanelViewModel,
 * attaching the delete handler and a download action for every student upload. Deletions call the
 * course service first and then remove the records from the paging cache through OperateCacheData.
 * Results are reported through tooltip messages sent on the Messenger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.CommonHelper.FileOperator.FilDownLoad;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices.Course;
using MiroVan.Model;
using MiroVan.Model.Course;
using MiroVan.Services.PagingStrategy;
using MiroVan.ViewModel.CourseViewModel;
using MiroVan.ViewModel.UserControl;
using MiroVan.ViewModel.ViewModelHelper;
using Task = System.Threading.Tasks.Task;

namespace MiroVan.ViewModel.QuadeTia
{
	/// <summary>
	/// 作业管理视图
	/// </summary>
	public class HomeWorkManagerViewModel : ViewModelBase
	{

		/// <summary>
		/// The course service is resolved once when the view model is built, and every delete path
		/// uses it through DeleteHomeWorkAsync.
		/// </summary>
		private readonly ICourseService _courseService = IocManager.Current.ResolveOptional<ICourseService>("");

		/// <summary>
		/// 前台显示的数据视图模型
		/// </summary>
		public List<HomeWorkPanelViewModel> HomeWorkPanelViewModel { get; set; }

		/// <summary>
		/// 分页视图模型（侧重后台）
		/// </summary>
		public PagingViewModel<HomeWorkModel> PagingViewModel { get; set; }

		/// <summary>
		/// 当前缓存页数据
		/// </summary>
		private List<HomeWorkModel> _homeWorkModels;

		/// <summary>
		/// 总数据条数
		/// </summary>
		private int _totalDataCount;

		/// <summary>
		/// 总数据条数
		/// </summary>
		public int TotalDataCount
		{
			get { return _totalDataCount; }
			set
			{
				_totalDataCount = value;
				RaisePropertyChanged(() => TotalDataCount);
			}
		}

		/// <summary>
		/// 搜索关键字
		/// </summary>
		private string _searchKeyWords;

		/// <summary>
		/// 搜索关键字
		/// </summary>
		public string SearchKeyWords
		{
			get { return _searchKeyWords; }
			set
			{
				_searchKeyWords = value;
				RaisePropertyChanged(() => SearchKeyWords);
			}
		}

		/// <summary>
		/// 搜索命令
		/// </summary>
		public ICommand SearchCommand { get; set; }

		/// <summary>
		/// 清除当前页面
		/// </summary>
		public ICommand ClearCurrentPageCommand { get; set; }


		public HomeWorkManagerViewModel()
		{
			InitPage();

			SearchCommand = new RelayCommand(async () => await SearchCommandAction());

			ClearCurrentPageCommand = new RelayCommand(ClearCurrentPageAction);

		}

		/// <summary>
		/// 数据初始化命令
		/// </summary>
		/// <returns></returns>
		public async Task InitData(int currentPageSize)
		{

			await PagingViewModel.Init(currentPageSize);

			HomeWorkPanelViewModel = new List<HomeWorkPanelViewModel>();

			// _homeWorkModels is set only by the success callback in InitPage, so no panels are
			// built until a page has loaded successfully.
			if (_homeWorkModels != null && _homeWorkModels.Count > 0)
			{
				foreach (var model in _homeWorkModels)
				{
					var homeWorkPanelViewModel = new HomeWorkPanelViewModel
					{
						HomeWorkModel = model
					};

					homeWorkPanelViewModel.SetDelteCommand(DeleteRecordAction);

					// Each upload gets its own lambda. The foreach variable is fresh on every
					// iteration, so each button downloads its own file rather than the last one in
					// the loop.
					foreach (var studentHomeWorkUploadModel in homeWorkPanelViewModel.HomeWorkModel.StudentHomeWorkUploadModels)
					{
						studentHomeWorkUploadModel.DownLoadHomeWorkAction = () => DownLoadHomeWorkAction(studentHomeWorkUploadModel);

					}

					HomeWorkPanelViewModel.Add(homeWorkPanelViewModel);
				}
			}
		}

		/// <summary>
		/// 下载学生作业
		/// </summary>
		/// <param name="model"></param>
		private async void DownLoadHomeWorkAction(StudentHomeWorkUploadModel model)
		{
			var fileDownLoadCore = await FileDownLoadCore.GetCurrentAsyncs();

			// The download starts from the upload's FileUrl. The popups are marshalled to the UI
			// dispatcher because the start and completion events are raised by the download core.
			var fileDownLoadProperty = FileDownLoader.CreateFileDownLoadProperty(model.FileUrl);
			fileDownLoadProperty.OnStartDownLoad += (sender, args) => Application.Current.Dispatcher.Invoke(() => PopupHandler.WaterMarkPopup("开始下载文件！", 3000));
			fileDownLoadProperty.OnCompleted += (sender, args) => Application.Current.Dispatcher.Invoke(() => PopupHandler.WaterMarkPopup("文件已下载完成！", 3000));
			await fileDownLoadCore.StartDownLoad(fileDownLoadProperty);
		}


		/// <summary>
		/// 初始化分页信息
		/// </summary>
		/// <param name="paramList"></param>
		private void InitPage(params KeyValuePair<string, string>[] paramList)
		{
			PagingViewModel = new PagingViewModel<HomeWorkModel>(
						new HomeWorkPaging(),
						ConfigurationHelper.RefreshCourseWareListToken,
						model =>
						{
							if (model.Success)
							{
								_homeWorkModels = model.Result;
								TotalDataCount = PagingViewModel.PagingInfo.TotalDataCount;
							}
						}
						, paramList
						);
		}


		/// <summary>
		/// 搜索命令响应
		/// </summary>
		/// <returns></returns>
		private async Task SearchCommandAction()
		{
			// An empty keyword returns early, leaving the current paging and any earlier filter in
			// place. There is no way to clear a search from here.
			if (string.IsNullOrEmpty(SearchKeyWords))
			{
				return;
			}

			// The page size is read from the old PagingViewModel before it is replaced, so results
			// come back at the same size, filtered by "Name".
			var currentPageSize = PagingViewModel.PagingInfo.PageSize;

			PagingViewModel = null;

			InitPage(new KeyValuePair<string, string>("Name", SearchKeyWords));

			await InitData(currentPageSize);

			Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.RefreshCourseWareListAndPagingToken);

		}

		/// <summary>
		/// 清除当前页面
		/// </summary>
		private void ClearCurrentPageAction()
		{
			// The popup is only a confirmation. Nothing is deleted until its commit action runs.
			var model = new InformationPopupViewModel
			{
				InfomationText = "确定本页数据？",
				IsOpen = true
			};


			model.SetCommiteAction(async () =>
			{

				//删除本页作业
				var idList = _homeWorkModels.Select(s => s.Id).ToList();

				var isSuccess = await DeleteHomeWorkAsync(idList);

				if (!isSuccess)
				{

					Messenger.Default.Send
					(
						new MessengerTransmissionModel
						{
							ShowMessage = "删除失败，请重试!"
						},
						ConfigurationHelper.TokenWaterMarkTooltip
					);

					// On failure the popup stays open and the cache is left untouched, so the user
					// can retry.
					return;
				}

				// Records are removed from the paging cache only after the server reports success.
				// The callback returns true to mark the cache as changed.
				await PagingViewModel.OperateCacheData(list =>
				{
					foreach (var homeWorkModel in _homeWorkModels)
					{
						list.Remove(homeWorkModel);
					}

					return true;
				});


				model.IsOpen = false;

				Messenger.Default.Send(new MessengerTransmissionModel { ShowMessage = "清除成功!" }, ConfigurationHelper.TokenWaterMarkTooltip);
			});

			// The popup is sent to the view for display. The commit action above runs later, when
			// the user confirms.
			Messenger.Default.Send(new MessengerTransmissionModel { TransmissionData = model }, ConfigurationHelper.TokenDeletePopup);
		}

		private async Task<bool> DeleteHomeWorkAsync(List<string> idList)
		{
			// isSuccess stays false unless the wrapper's result callback runs with a successful
			// result.
			var isSuccess = false;
			await ViewModelHelper.CommandWrapper.Wrapper(
				 async () => await _courseService.DeleteHomeWork(idList),
				 model => isSuccess = model.Success,
				 ""
				 );

			return isSuccess;
		}

		private async void DeleteRecordAction(string recordId)
		{
			// Deleting a single record reuses the list-based delete with a list of one id.
			var isSuccess = await DeleteHomeWorkAsync(new List<string>(1) { recordId });

			if (!isSuccess)
			{

				Messenger.Default.Send
				(
					new MessengerTransmissionModel
					{
						ShowMessage = "删除失败，请重试!"
					},
					ConfigurationHelper.TokenWaterMarkTooltip
				);

				return;
			}

			await PagingViewModel.OperateCacheData(list =>
			{

				// The callback returns false if the record is no longer in the cache, so nothing
				// is reported as changed.
				var homeWorkModel = list.FirstOrDefault(s => s.Id.Equals(recordId));

				if (homeWorkModel != null)
				{
					list.Remove(homeWorkModel);

					return true;
				}

				return false;
			});

			Messenger.Default.Send(new MessengerTransmissionModel { ShowMessage = "删除成功!" }, ConfigurationHelper.TokenWaterMarkTooltip);
		}

	}
}
