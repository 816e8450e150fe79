/*
 * Lists downloads that are still running or paused, with numbered rows, a pause-all command and a
 * button that opens the download folder. Init fetches the paused and downloading files from the
 * shared download core and wraps each one in a DownLoadingPanelViewModel. Each panel gets
 * callbacks for completion and cancellation. Both callbacks lead to NotifyUserAndRefreshUiAction,
 * which removes the panel on the UI thread, renumbers the remaining rows and asks the download
 * page to refresh.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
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
using MiroVan.Model.DownLoad;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.ViewModel.DownLoad
{
	/// <summary>
	/// 下载队列视图
	/// </summary>
	public class DownLoadingViewModel : ViewModelBase
	{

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

				// Paths longer than 15 characters are cut to their first 13 characters plus "...".
				// A 20-character path becomes 16 characters, and a path of exactly 15 is kept
				// whole.
				if (_dicPath.Length > 15)
				{
					ShortDicPath = _dicPath.Substring(0, 13) + "...";
				}
				else
				{
					ShortDicPath = _dicPath;
				}

				RaisePropertyChanged(() => DicPath);
			}
		}

		/// <summary>
		///     打开指定文件夹
		/// </summary>
		public ICommand OpenSpecifiedFodlerCommand { get; set; }


		/// <summary>
		///     暂停全部
		/// </summary>
		public ICommand PausingAllCommand { get; set; }


		public List<DownLoadingPanelViewModel> DownLoadingPanelViewModels = new List<DownLoadingPanelViewModel>();

		public DownLoadingViewModel()
		{
			OpenSpecifiedFodlerCommand = new RelayCommand(() =>
			{
				if (!Directory.Exists(DicPath))
				{
					Directory.CreateDirectory((DicPath));
				}

				Process.Start(DicPath);
			});

			PausingAllCommand = new RelayCommand(
				async () =>
				{
					// The command is async because the shared download core is obtained through an
					// awaited call before all downloads are paused.
					var fileDownLoadCore = await FileDownLoadCore.GetCurrentAsyncs();

					fileDownLoadCore.PausingAllFileDownLoad();
				});
		}

		public async Task Init()
		{
			var fileDownLoadCore = await FileDownLoadCore.GetCurrentAsyncs();

			var files = await fileDownLoadCore.GetPauseAndDownLoadingListAsync();

			// Numbering starts at 1 and follows the order in which the core returns the files.
			var serialNumber = 1;

			if (files != null && files.Count > 0)
			{
				foreach (var file in files)
				{
					var panelViewModel = new DownLoadingPanelViewModel(file);
					panelViewModel.SetOtherInfo(serialNumber);
					// Completion and cancellation follow the same removal path and differ only in
					// the message shown to the user.
					panelViewModel.SetCompleteAction(
						model =>
						{
							NotifyUserAndRefreshUiAction(model.Id, $"文件 \"{model.FileName}\" 已下载完成！");
						});

					panelViewModel.SetCanceledAction(
						model =>
						{
							NotifyUserAndRefreshUiAction(model.Id, $"文件 \"{model.FileName}\" 已删除！");
						});

					DownLoadingPanelViewModels.Add(panelViewModel);

					serialNumber++;
				}

			}

			DicPath = ConfigurationHelper.DownLoadingDic;
		}
		/// <summary>
		/// 通知用户并更新界面
		/// </summary>
		/// <param name="downLoadFileId"></param>
		/// <param name="notifyMessage"></param>
		private void NotifyUserAndRefreshUiAction(string downLoadFileId, string notifyMessage)
		{

			// Panels are matched by download Id. If no panel matches, for example because it was
			// already removed, nothing is shown or changed.
			var panleViewModel = DownLoadingPanelViewModels.FirstOrDefault(s => s.DownLoadingInfoModel.Id.Equals(downLoadFileId));

			if (panleViewModel != null)
			{
				// The tooltip, the list removal and the page-refresh message all run inside one
				// Dispatcher.Invoke, so they happen on the UI thread in this order.
				Application.Current.Dispatcher.Invoke(() =>
				{
					Messenger.Default.Send(new MessengerTransmissionModel
					{
						ShowMessage = notifyMessage,
						TransmissionData = 2500
					},
					ConfigurationHelper.TokenWaterMarkTooltip);

					DownLoadingPanelViewModels.Remove(panleViewModel);

					// Renumbering after removal keeps the rows continuous. Removing row 2 from
					// rows 1, 2, 3 leaves rows 1 and 2.
					ResetSerialNumber();

					Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.TokenRefreshDownLoadPage);
				});

			}


		}


		//重置序列号
		private void ResetSerialNumber()
		{
			var number = 1;

			// SetOtherInfo receives the running counter, so each panel's number matches its list
			// position plus one.
			DownLoadingPanelViewModels.ForEach(s =>
			{
				s.SetOtherInfo(number);
				number++;
			});
		}

	}
}
