/*
 * Wraps one download's shared state object so callers can subscribe to its events and start,
 * pause, resume or cancel it. Every event accessor forwards to the FileDownLoadProperty held in
 * _fileDownLoadProperty, so the handlers live on that object, not here. Start, resume and cancel
 * first await FileDownLoadCore.GetCurrentAsyncs() and then hand this same property object to the
 * result. Pause only flips a flag on it. The property must exist before events are subscribed: use
 * the string constructor, or the parameterless one followed by InitFileDownLoader.
 */
using System;
using System.Threading.Tasks;

namespace MiroVan.CommonHelper.FileOperator.FilDownLoad
{
    /// <summary>
    /// 文件下载器
    /// </summary>
    public class FileDownLoader
    {
        /// <summary>
        /// 文件Property
        /// </summary>
        private FileDownLoadProperty _fileDownLoadProperty;

            #region 事件

            ////////////// EVENTS /////////////

            /// <summary>
            /// 当文件大小接收到（文件长度不是0），无论是否已经下载
            /// </summary>
            public event EventHandler<FileDownLoadEventArgs> OnInitFileSizeInited
        {
            // While _fileDownLoadProperty is null the subscription is dropped without error. The
            // same holds for every event accessor below, so subscribe only after the property is
            // set.
            add
            {
                if (_fileDownLoadProperty != null)
                    _fileDownLoadProperty.OnInitFileSizeInited += value;
            }
            remove
            {
                if (_fileDownLoadProperty != null)
                    _fileDownLoadProperty.OnInitFileSizeInited -= value;
            }
        }

        /// <summary>
        /// 当下载速度改变，事件参数中包括下载速度
        /// </summary>
        public event EventHandler<FileDownLoadEventArgs> OnDownLoadSpeedChanged
        {
            add
            {
                if (_fileDownLoadProperty != null)
                    _fileDownLoadProperty.OnDownLoadSpeedChanged += value;
            }
            remove
            {
                if (_fileDownLoadProperty != null)
                    _fileDownLoadProperty.OnDownLoadSpeedChanged -= value;
            }
        }


        /// <summary>
        /// 当整个文件的下载进度（所有已下载大小）发生改变，通常用于进度条 
        /// </summary>
        public event EventHandler<FileDownLoadEventArgs> OnTotalDownLoadSizeChanged
        {
            add
            {
                if (_fileDownLoadProperty != null)
                    _fileDownLoadProperty.OnTotalDownLoadSizeChanged += value;
            }
            remove
            {
                if (_fileDownLoadProperty != null)
                    _fileDownLoadProperty.OnTotalDownLoadSizeChanged -= value;
            }
        }

        /// <summary>
        /// 当文件下载暂停
        /// </summary>
        public event EventHandler OnDownLoadPaused
        {
            add
            {
                if (_fileDownLoadProperty != null)
                    _fileDownLoadProperty.OnDownLoadPaused += value;
            }
            remove
            {
                if (_fileDownLoadProperty != null) _fileDownLoadProperty.OnDownLoadPaused -= value;
            }
        }

        /// <summary>
        /// 文件下载完成时触发的事件
        /// </summary>
        public event EventHandler OnCompleted
        {
            add
            {
                if (_fileDownLoadProperty != null) _fileDownLoadProperty.OnCompleted += value;
            }
            remove
            {
                if (_fileDownLoadProperty != null) _fileDownLoadProperty.OnCompleted -= value;
            }
        }

        /// <summary>
        /// 当取消下载
        /// </summary>
        public event EventHandler OnCanceld
        {
            add
            {
                if (_fileDownLoadProperty != null) _fileDownLoadProperty.OnCanceld += value;
            }
            remove
            {
                if (_fileDownLoadProperty != null) _fileDownLoadProperty.OnCanceld -= value;
            }
        }

        public event EventHandler OnStartDownLoad
        {
            add
            {
                if (_fileDownLoadProperty != null) _fileDownLoadProperty.OnStartDownLoad += value;
            }
            remove
            {
                if (_fileDownLoadProperty != null) _fileDownLoadProperty.OnStartDownLoad -= value;
            }

        }



        #endregion

        #region 构造函数


        /// <summary>
        /// Swaps in a property built elsewhere, such as by CreateFileDownLoadProperty. Handlers
        /// added earlier stay on the old object and are not moved to the new one.
        /// </summary>
        public void InitFileDownLoader(FileDownLoadProperty fileDownLoadProperty)
        {
            this._fileDownLoadProperty = fileDownLoadProperty;
        }

        public FileDownLoader() { }

        /// <summary>
        /// 根据URL新建一个文件下载器
        /// </summary>
        /// <param name="filePath">下载路径</param>
        public FileDownLoader(string filePath)  {
            int idx = filePath.LastIndexOf("/", StringComparison.CurrentCulture);
            string fileName = filePath.Substring(idx);
            // FileId is a new GUID written as 32 hex digits with no hyphens. Sizes start at 0 and
            // all state flags start at false.
            _fileDownLoadProperty = new FileDownLoadProperty()
            {
                FileId = Guid.NewGuid().ToString("N"),
                FileUrl = filePath,
                FileName = fileName,
                FileSize = 0,
                DownLoadedSize = 0,
                IsCompelete =false,
                IsStart = false,
                IsCanceled = false,
                IsPaused = false
            };
        }

        #endregion

        /// <summary>
        /// Builds the same initial state as the string constructor without creating a downloader,
        /// for passing to InitFileDownLoader.
        /// </summary>
        public static FileDownLoadProperty CreateFileDownLoadProperty(string filePath)
        {
            int idx = filePath.LastIndexOf("/", StringComparison.CurrentCulture);
            string fileName = filePath.Substring(idx);
            return new FileDownLoadProperty()
            {
                FileId = Guid.NewGuid().ToString("N"),
                FileUrl = filePath,
                FileName = fileName,
                FileSize = 0,
                DownLoadedSize = 0,
                IsCompelete =false,
                IsStart = false,
                IsCanceled = false,
                IsPaused = false
            };
        }

        /// <summary>
        /// Drops the leading slash stored by the constructors, so "/b.mp4" becomes "b.mp4". Throws
        /// if no property was set.
        /// </summary>
        public string GetFileName()
        {
            return this._fileDownLoadProperty.FileName.Substring(1);
        }

        public async Task StartDownLoad()
        {
            // The inner await fetches the instance and the outer one waits for its download call.
            // Resume and Cancel below follow the same pattern with the same property object.
            await (await FileDownLoadCore.GetCurrentAsyncs()).StartDownLoad(_fileDownLoadProperty);
        }
        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            // Only sets the flag, raises no event and returns at once. A second call finds the
            // flag already true and does nothing.
            if (!_fileDownLoadProperty.IsPaused)
                _fileDownLoadProperty.IsPaused = true;
        }

        /// <summary>
        /// 继续下载
        /// </summary>
        /// <returns></returns>
        public async Task Resume()
        {
            await (await FileDownLoadCore.GetCurrentAsyncs()).Resume(_fileDownLoadProperty);
        }

        public async Task Cancel()
        {
            await (await FileDownLoadCore.GetCurrentAsyncs()).Cancel(_fileDownLoadProperty);
        }

    }
}
