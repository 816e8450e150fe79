/*
 * Wraps one file download in a bindable panel model. The constructor initialises a FileDownLoader
 * from the given property object, fills DownLoadingInfoModel with size, name and speed text, and
 * subscribes to the downloader's events so the model follows progress. A single pause/resume
 * button is driven by _pauseOrResumeFunc, which each pause or resume step swaps for the opposite
 * action along with the button's image key. Cancel and completion are passed to the owner through
 * callbacks set by SetCanceledAction and SetCompleteAction; a callback that is still unset is
 * skipped.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.FileOperator.FilDownLoad;
using MiroVan.Model;
using MiroVan.Model.DownLoad;

namespace MiroVan.ViewModel.UserControl
{
    public class DownLoadingPanelViewModel : ViewModelBase
    {
        private readonly FileDownLoadProperty _fileDownLoadProperty;
        public DownLoadingInfoModel DownLoadingInfoModel { get; set; }
        public string AlterBackGroundCorlor { get; set; }
        private string _pauseOrResumeButtonContent;
        private const string PausingImageUrl = "pause";
        private const string StartImageUrl = "start";
        private Action<DownLoadingInfoModel> _onCompleteAction;
        /// <summary>
        /// Holds the action the next button press runs. It stays paired with
        /// PauseOrResumeButtonContent: the "pause" key means the next press pauses, and the "start"
        /// key means it resumes.
        /// </summary>
        private Func<Task> _pauseOrResumeFunc;
        private Action<DownLoadingInfoModel> _oncanceledAction;
        public string PauseOrResumeButtonContent
        {
            get { return _pauseOrResumeButtonContent; }
            set
            {
                _pauseOrResumeButtonContent = value;
                // Only this property raises change notification; the other properties here are
                // plain auto-properties.
                RaisePropertyChanged(() => PauseOrResumeButtonContent);
            }
        }

        public ICommand PauseOrResumeCommand { get; set; }
        public ICommand CancelCommand { get; set; }


        private readonly FileDownLoader _fileDownLoader = new FileDownLoader();
        public DownLoadingPanelViewModel(FileDownLoadProperty fileDownLoadProperty)
        {
            _fileDownLoadProperty = fileDownLoadProperty;
            //初始化方法
            _fileDownLoader.InitFileDownLoader(fileDownLoadProperty);
            // InitInfo runs after InitFileDownLoader, because it subscribes to that downloader's
            // events and asks it for the file name.
            InitInfo();

            //按钮事件
            PauseOrResumeCommand = new RelayCommand(async () =>
            {
                if (_pauseOrResumeFunc != null)
                {
                    await _pauseOrResumeFunc();
                }
            });
            CancelCommand = new RelayCommand(async () =>
            {
                //文件流时可能需要时间
                await CanceledAction();
            });
        }

        private void InitInfo()
        {

            DownLoadingInfoModel = new DownLoadingInfoModel() { Id = _fileDownLoadProperty.FileId };
            // IsStart picks the starting state. A running download shows the pause key and pauses
            // on the next press; otherwise the panel shows the start key and resumes.
            if (_fileDownLoadProperty.IsStart)
            {
                PauseOrResumeButtonContent = PausingImageUrl;
                _pauseOrResumeFunc = PauseActionAsync;
            }
            else
            {
                PauseOrResumeButtonContent = StartImageUrl;
                _pauseOrResumeFunc = ResumeActionAsync;
            }

            // With no known byte size, the size shows placeholder text and FileByteSize is set to
            // "100". The downloaded count stays unset until progress events arrive.
            if (_fileDownLoadProperty.FileByteSize <= 0)
            {
                DownLoadingInfoModel.FileSize = "未知";
                DownLoadingInfoModel.FileByteSize = "100";
                DownLoadingInfoModel.DownLoadSpeed = "已暂停";
            }
            else
            {
                DownLoadingInfoModel.FileSize = _fileDownLoadProperty.FileSize.ToString("#.#") + _fileDownLoadProperty.FileSizeUnit.ToString();
                DownLoadingInfoModel.FileByteSize = _fileDownLoadProperty.FileByteSize.ToString();
                DownLoadingInfoModel.FileDownLoadedByteSize = _fileDownLoadProperty.DownLoadByteSize.ToString();
                DownLoadingInfoModel.DownLoadSpeed = "已暂停";
            }
            // When the downloader reports the size, the panel switches to the running state. It
            // refreshes the size text from the property object rather than from the event args.
            _fileDownLoader.OnInitFileSizeInited += (sender, args) =>
            {
                PauseOrResumeButtonContent = PausingImageUrl;
                _pauseOrResumeFunc = PauseActionAsync;
                DownLoadingInfoModel.FileSize = _fileDownLoadProperty.FileSize.ToString("#.#") +
                                                _fileDownLoadProperty.FileSizeUnit.ToString();
                DownLoadingInfoModel.FileByteSize = _fileDownLoadProperty.FileByteSize.ToString();
            };

            //下载即时速度
            _fileDownLoader.OnDownLoadSpeedChanged += (sender, args) =>
            {
                DownLoadingInfoModel.DownLoadSpeed = args.FileSize.ToString("#.#") + "  " +
                                                   args.FileSizeUnit.ToString() + "/s";
            };

            _fileDownLoader.OnTotalDownLoadSizeChanged += (sender, args) =>
            {
                DownLoadingInfoModel.FileDownLoadedByteSize = args.FileByteSize.ToString();
                // Without a known total, the percentage stays at 0%, which avoids a division by
                // zero.
                if (_fileDownLoadProperty.FileByteSize <= 0)
                {
                    DownLoadingInfoModel.DownLoadPercentage = "0%";
                    return;
                }
                // For example, 512 bytes downloaded of 2048 gives 512 / 2048 * 100 = 25.0%.
                DownLoadingInfoModel.DownLoadPercentage =
                    (Convert.ToDecimal(args.FileByteSize) / _fileDownLoadProperty.FileByteSize * 100).ToString("0.0") +
                    "%";
            };

            _fileDownLoader.OnDownLoadPaused += (sender, args) =>
            {
                DownLoadingInfoModel.DownLoadSpeed = "已暂停";
                // The check skips the switch when PauseActionAsync has already set the start
                // state.
                if (PauseOrResumeButtonContent != StartImageUrl)
                {
                    PauseOrResumeButtonContent = StartImageUrl;
                    _pauseOrResumeFunc = ResumeActionAsync;
                }
            };


            _fileDownLoader.OnCompleted += (sender, args) =>
            {
                _onCompleteAction?.Invoke(DownLoadingInfoModel);
            };


            DownLoadingInfoModel.FileName = _fileDownLoader.GetFileName();
            DownLoadingInfoModel.ShortFileName = Utils.StringCutting(DownLoadingInfoModel.FileName, 12, 10, "...");

        }


        public void SetOtherInfo(int serialNumber)
        {
            // Single digits are padded, so 7 becomes "07" while 12 stays "12". Even numbers get
            // the lighter background, so the rows alternate in colour.
            DownLoadingInfoModel.SerialNumber = serialNumber < 10 ? $"0{serialNumber}" : serialNumber.ToString();
            AlterBackGroundCorlor = serialNumber % 2 == 0 ? "#fbfbfb" : "#f6f6f6";
        }

        private async Task PauseActionAsync()
        {
            PauseOrResumeButtonContent = StartImageUrl;
            _fileDownLoader.Pause();
            _pauseOrResumeFunc = ResumeActionAsync;
            // The zero delay only gives the method something to await; Pause itself is called
            // synchronously.
            await Task.Delay(0);
        }
        private async Task ResumeActionAsync()
        {
            // The state flips before Resume is awaited, so a press during the resume already goes
            // to PauseActionAsync.
            PauseOrResumeButtonContent = PausingImageUrl;
            _pauseOrResumeFunc = PauseActionAsync;
            await _fileDownLoader.Resume();
        }
        private async Task CanceledAction()
        {
            // The owner's callback runs only after Cancel has finished.
            await _fileDownLoader.Cancel();
            _oncanceledAction?.Invoke(DownLoadingInfoModel);
        }


        public void SetCompleteAction(Action<DownLoadingInfoModel> downloadCompleteAction)
        {
            _onCompleteAction = downloadCompleteAction;
        }

        public void SetCanceledAction(Action<DownLoadingInfoModel> canceledAction)
        {
            _oncanceledAction = canceledAction;
        }
    }
}
