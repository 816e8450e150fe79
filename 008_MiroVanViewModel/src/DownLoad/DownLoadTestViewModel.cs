/*
 * Drives a single file download and exposes its file name, total size, speed and downloaded bytes
 * for binding. StartDownLoad must run first. It creates the downloader and resumes the first
 * unfinished download that the download core reports, if there is one. It then wires the
 * downloader's events to the bound properties and awaits the transfer. Pause, Resume and Cancel
 * all act on that same downloader instance, so calling them before StartDownLoad has created it
 * throws a NullReferenceException.
 */
namespace MiroVan.ViewModel.DownLoad
{
    using System.Threading.Tasks;
    using GalaSoft.MvvmLight;
    using CommonHelper.FileOperator.FilDownLoad;

    public class DownLoadTestViewModel : ViewModelBase
    {
        private string downLoadPath;
        private FileDownLoader _fileDownLoader;
        /// <summary>
        /// 下载属性
        /// </summary>
        private FileDownLoadProperty _fileDownLoadProperty;

        /// <summary>
        /// 文件名
        /// </summary>
        private string _fileName;
        public string FileName
        {
            get { return this._fileName; }
            set
            {
                this._fileName = value;
                this.RaisePropertyChanged(() => this.FileName);
            }
        }

        /// <summary>
        /// 下载速度
        /// </summary>
        private string _speed;
        public string Speed
        {
            get { return this._speed; }
            set
            {
                this._speed = value;
                this.RaisePropertyChanged(() => this.Speed);
            }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        private string _totalSize;
        public string TotalSize
        {
            get { return this._totalSize; }
            set
            {
                this._totalSize = value;
                this.RaisePropertyChanged(() => this.TotalSize);
            }
        }

        /// <summary>
        /// 文件总共的大小（字节）
        /// </summary>
        private decimal _totalByte;
        /// <summary>
        /// Raw byte counts let a view compute progress as DownLoadByte divided by TotalByte. For
        /// example, 512 of 2048 bytes is 25%.
        /// </summary>
        public decimal TotalByte
        {
            get { return this._totalByte; }
            set
            {
                this._totalByte = value;
                this.RaisePropertyChanged(() => this.TotalByte);
            }
        }

        /// <summary>
        /// 已下载的字节
        /// </summary>
        private decimal _downLoadByte;
        /// <summary>
        /// Updated only by the OnTotalDownLoadSizeChanged handler while the transfer runs.
        /// </summary>
        public decimal DownLoadByte
        {
            get { return this._downLoadByte; }
            set
            {
                this._downLoadByte = value;
                this.RaisePropertyChanged(() => this.DownLoadByte);
            }
        }

        public DownLoadTestViewModel()
        {
        }

        public async Task StartDownLoad(string path)
        {
            this.downLoadPath = path;
            this._fileDownLoader = new FileDownLoader();
            // The download core is obtained asynchronously. Its list of unfinished downloads
            // decides whether this call resumes an earlier download.
            var fileDownLoadCore = await FileDownLoadCore.GetCurrentAsyncs();
            var fileInfo = fileDownLoadCore.GetDownLoadingFileInfo();
            // Only the first unfinished entry is resumed. Its size is already known, so TotalSize
            // and TotalByte are filled before any event fires.
            if (fileInfo != null && fileInfo.Count > 0)
            {
                var info = fileInfo[0];
                this._fileDownLoader.InitFileDownLoader(info);
                // The "#.#" format keeps at most one decimal and drops a trailing zero. For
                // example, 12.0 with unit MB gives "12MB" and 3.46 gives "3.5MB".
                this.TotalSize = info.FileSize.ToString("#.#") + info.FileSizeUnit;
                this.TotalByte = info.FileByteSize;
            }
            else
            {
                this._fileDownLoadProperty = FileDownLoader.CreateFileDownLoadProperty(path);
                this._fileDownLoader.InitFileDownLoader(this._fileDownLoadProperty);
            }

            // Handlers are attached after initialization but before the transfer starts, so every
            // size, speed and progress event raised during the download reaches the properties.
            // The size event also covers a fresh download whose size was unknown.
            this._fileDownLoader.OnInitFileSizeInited += delegate(object sender, FileDownLoadEventArgs args)
            {
                this.TotalSize = args.FileSize.ToString("#.#") + args.FileSizeUnit;
                this.TotalByte = args.FileByteSize;
            };

            this._fileDownLoader.OnDownLoadSpeedChanged += delegate(object sender, FileDownLoadEventArgs args)
            {
                // Speed reuses the event's size fields and appends "/s", with two spaces before
                // the unit. For example, 1.5 with KB gives "1.5  KB/s".
                this.Speed = args.FileSize.ToString("#.#") + "  " + args.FileSizeUnit + "/s";
            };

            this._fileDownLoader.OnTotalDownLoadSizeChanged += delegate(object sender, FileDownLoadEventArgs args)
            {
                this.DownLoadByte = args.FileByteSize;
            };

            // The name is read before starting, so it is visible for the whole transfer.
            this.FileName = this._fileDownLoader.GetFileName();
            // The returned task completes only when the downloader's own StartDownLoad task
            // completes.
            await this._fileDownLoader.StartDownLoad();
        }

        public void Pause()
        {
            this._fileDownLoader.Pause();
        }

        /// <summary>
        /// Unlike Pause, resuming is asynchronous and is awaited so that callers can observe its
        /// completion.
        /// </summary>
        public async Task Resume()
        {
            await this._fileDownLoader.Resume();
        }

        public void Cancel()
        {
            this._fileDownLoader.Cancel();
        }
    }
}
