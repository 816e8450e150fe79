/*
 * Shows finished downloads as a paged, searchable list and opens the download folder on request. A
 * PagingViewModel created in InitPage hands each successful page result to a callback, which
 * stores it in _downLoadProperties and copies the total count. Init must run after InitPage: it
 * awaits the paging load, then wraps each cached item in a DownLoadedPanelViewModel numbered by
 * its absolute position and wired to refresh after a delete. Searching swaps in a new
 * PagingViewModel and runs Init again with the old page size. When any download completes, the
 * download core's event triggers a refresh of the list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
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
using MiroVan.Model;
using MiroVan.Model.DownLoad;
using MiroVan.Services.PagingStrategy;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.ViewModel.DownLoad
{
	/// <summary>
	/// 已下载完成视图模型
	/// </summary>
	public class DownLoadedViewModel : ViewModelBase
	{

		public DownLoadedViewModel()
		{

			InitPage(null);

			// The folder is created first if it is missing, so Process.Start always gets an
			// existing directory to open.
			OpenSpecifiedFodlerCommand = new RelayCommand(() =>
			{
				if (!Directory.Exists(DicPath))
				{
					Directory.CreateDirectory((DicPath));
				}

				Process.Start(DicPath);
			});

			//搜索命令
			SearchCommand = new RelayCommand(async () => await SearchCommandAction());

			// The handler is attached only after the download core task finishes. Each completion
			// then refreshes to the last page (TotalPageCount) on the UI dispatcher, where a newly
			// finished file would most likely appear.
			FileDownLoadCore.GetCurrentAsyncs().ContinueWith(core => core.Result.OnAnyFileDownLoadCompletedEvent +=
				(sender, args) => Application.Current.Dispatcher.Invoke(async () => await PagingViewModel.RefreshUi(PagingViewModel.PagingInfo.TotalPageCount, true)));

		}


		#region 公有变量/属性
		/// <summary>
		/// 分页视图模型（侧重后台）
		/// </summary>
		public PagingViewModel<FileDownLoadProperty> PagingViewModel { get; set; }

		/// <summary>
		/// 下载队列视图
		/// </summary>
		public List<DownLoadedPanelViewModel> DownLoadingPanelViewModels;

		#region 视图属性

		/// <summary>
		/// 当前缓存页数据
		/// </summary>
		private List<FileDownLoadProperty> _downLoadProperties;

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
		/// 精简短下载位置
		/// </summary>
		private string _shortDicPaht;

		/// <summary>
		/// 精简短下载位置
		/// </summary>
		public string ShortDicPath
		{
			get { return _shortDicPaht; }
			set { _shortDicPaht = value; RaisePropertyChanged(() => ShortDicPath); }
		}


		/// <summary>
		/// 下载位置
		/// </summary>
		private string _dicPath;

		/// <summary>
		/// 下载位置
		/// </summary>
		public string DicPath
		{
			get { return _dicPath; }
			set
			{
				_dicPath = value;

				// ShortDicPath is recomputed on every DicPath assignment, so the shortened display
				// text never drifts from the full path.
				ShortDicPath = Utils.StringCutting(_dicPath, 15, 13, "...");

				RaisePropertyChanged(() => DicPath);
			}
		}


		#endregion


		#region 命令
		/// <summary>
		///     打开指定文件夹
		/// </summary>
		public ICommand OpenSpecifiedFodlerCommand { get; set; }

		/// <summary>
		/// 搜索命令
		/// </summary>
		public ICommand SearchCommand { get; set; }

		#endregion
		#endregion

		#region 公有方法

		/// <summary>
		///     数据初始化命令
		/// </summary>
		/// <returns></returns>
		public async Task Init(int currentPageSize)
		{

			await PagingViewModel.Init(currentPageSize);

			DownLoadingPanelViewModels = new List<DownLoadedPanelViewModel>();

			// Rows are numbered by their absolute position, not their place on the page: PageIndex
			// 3 with PageSize 10 gives (3-1)*10+1 = 21, so that page shows 21 to 30.
			var startNumber = (PagingViewModel.PagingInfo.PageIndex - 1) * PagingViewModel.PagingInfo.PageSize + 1;

			// _downLoadProperties is assigned only by the success callback in InitPage. If no
			// successful result has arrived, no panels are built and the list stays empty.
			if (_downLoadProperties != null && _downLoadProperties.Count > 0)
			{
				foreach (var downLoadProperty in _downLoadProperties)
				{
					var model = new DownLoadedPanelViewModel(downLoadProperty);
					model.SetOtherInfo(startNumber);
					model.SetDelteAction(RefreshAfterDeleteAction);
					DownLoadingPanelViewModels.Add(model);

					startNumber++;
				}
			}

			DicPath = ConfigurationHelper.DownLoadingDic;

			await Task.Delay(0);

		}

		#endregion

		#region 私有方法

		/// <summary>
		///     初始化分页信息
		/// </summary>
		/// <param name="paramList"></param>
		private void InitPage(params KeyValuePair<string, string>[] paramList)
		{
			PagingViewModel = new PagingViewModel<FileDownLoadProperty>(
						new DownLoadedPaging(),
						ConfigurationHelper.RefreshListToken,
						model =>
						{
							if (model.Success)
							{
								_downLoadProperties = model.Result;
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
			// The page size is read before the old PagingViewModel is dropped, so the new search
			// keeps the same page size.
			var currentPageSize = PagingViewModel.PagingInfo.PageSize;

			PagingViewModel = null;


			// An empty keyword rebuilds the paging without a filter, which clears an earlier
			// search. Otherwise the results are filtered by "FileName".
			if (!string.IsNullOrEmpty(SearchKeyWords))
			{

				InitPage(new KeyValuePair<string, string>("FileName", SearchKeyWords));

			}
			else
			{
				InitPage(null);
			}

			await Init(currentPageSize);

			// The message tells listeners on this token to redraw the list and its pager for the
			// new PagingViewModel.
			Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.RefreshCourseWareListAndPagingToken);
		}




		//刷新列表并提示删除成功
		private async void RefreshAfterDeleteAction()
		{
			// The refresh stays on the current PageIndex so the user keeps their place after a row
			// is removed. The success tooltip is sent only after the refresh is awaited.
			await PagingViewModel.RefreshUi(PagingViewModel.PagingInfo.PageIndex, true);

			Messenger.Default.Send(new MessengerTransmissionModel { ShowMessage = "删除成功!" }, ConfigurationHelper.TokenWaterMarkTooltip);
		}

		#endregion
	}
}
