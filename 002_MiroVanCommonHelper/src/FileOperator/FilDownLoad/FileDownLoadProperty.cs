/*
 * Holds the state of one download together with the events that report on it. Each Raise method
 * invokes its event only when a handler is attached. The three size-type events copy a value, unit
 * and byte-count triple from these properties into a new FileDownLoadEventArgs at the moment of
 * raising, so the properties must be updated before the matching Raise call. FileDownLoader
 * forwards its event subscriptions here.
 */
using System;
using MiroVan.CommonHelper.FileOperator.FilDownLoad.TaskPriority;

namespace MiroVan.CommonHelper.FileOperator.FilDownLoad
{
    public class FileDownLoadProperty
    {
        /// <summary>
        /// 当文件大小接收到（文件长度不是0），无论是否已经下载
        /// </summary>
        public event EventHandler<FileDownLoadEventArgs> OnInitFileSizeInited;

        public event EventHandler OnStartDownLoad;

        /// <summary>
        /// 当下载速度改变，事件参数中包括下载速度
        /// </summary>
        public event EventHandler<FileDownLoadEventArgs> OnDownLoadSpeedChanged;

        /// <summary>
        /// 当整个文件的下载进度（所有已下载大小）发生改变，通常用于进度条 
        /// </summary>
        public event EventHandler<FileDownLoadEventArgs> OnTotalDownLoadSizeChanged;

        /// <summary>
        /// 当文件下载暂停
        /// </summary>
        public event EventHandler OnDownLoadPaused;

        /// <summary>
        /// 文件下载完成时触发的事件
        /// </summary>
        public event EventHandler OnCompleted;
        /// <summary>
        /// 当取消下载
        /// </summary>
        public event EventHandler OnCanceld;

        /// <summary>
        /// Handlers get this property object as sender, so they can read any field besides the
        /// event arguments. The same holds for every Raise method.
        /// </summary>
        public void RaiseOnStartDownLoad()
        {
            if (OnStartDownLoad != null)
                OnStartDownLoad(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reports the total file size: FileSize in FileSizeUnit plus the exact FileByteSize.
        /// </summary>
        public void RaiseInitFileSizeInited() {
            if (OnInitFileSizeInited != null)
                OnInitFileSizeInited(this, new FileDownLoadEventArgs()
                {
                    FileSize = this.FileSize,
                    FileSizeUnit = this.FileSizeUnit,
                    FileByteSize = this.FileByteSize
                });
        }

        /// <summary>
        /// Reuses the FileSize slot of the arguments for the speed, so handlers must read it
        /// according to the event, not the field name. CurrentByteSize goes into FileByteSize.
        /// </summary>
        public void RaiseDownLoadSpeedChanged()
        {
            if (OnDownLoadSpeedChanged != null)
                OnDownLoadSpeedChanged(this, new FileDownLoadEventArgs()
                {
                    FileSize = this.CurrentDownloadSpeed,
                    FileSizeUnit = this.CurrentDownloadUnit,
                    FileByteSize = this.CurrentByteSize
                });
        }

        /// <summary>
        /// Reports progress from DownLoadedSize, DownLoadedSizeUnit and DownLoadByteSize, again
        /// through the FileSize-named slots.
        /// </summary>
        public void RaiseTotalDownLoadSizeChanged()
        {
            if (OnTotalDownLoadSizeChanged != null)
                OnTotalDownLoadSizeChanged(this, new FileDownLoadEventArgs()
                {
                    FileSize = this.DownLoadedSize,
                    FileSizeUnit = this.DownLoadedSizeUnit,
                    FileByteSize = this.DownLoadByteSize
                });
        }

        /// <summary>
        /// Completion, pause and cancel carry no data. A new EventArgs and EventArgs.Empty look the
        /// same to handlers.
        /// </summary>
        public void RaiseCompleted()
        {
            if (OnCompleted != null)
                OnCompleted(this, new EventArgs());
        }

        public void RaiseOnDownLoadPaused()
        {
            if (OnDownLoadPaused != null)
                OnDownLoadPaused(this, new EventArgs());
        }

        public void RaiseOnCanceld()
        {
            if (OnCanceld != null) OnCanceld(this, EventArgs.Empty);
        }


        /// <summary>
        /// Set by FileDownLoader to a 32-digit hex GUID, so each created property gets a distinct
        /// identifier.
        /// </summary>
        public string FileId { get; set; }
        /// <summary>
        /// 文件URL
        /// </summary>
        public string FileUrl { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        public DateTime FileDownLoadTime { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public decimal FileSize { get; set; }

        /// <summary>
        /// Unit in which FileSize is expressed. FileByteSize holds the same size as a plain byte
        /// count.
        /// </summary>
        public FileSizeEnum FileSizeUnit { get; set; }
        /// <summary>
        /// 下载是否已经完成
        /// </summary>
        public bool IsCompelete { get; set; }
        /// <summary>
        /// 下载开始标志
        /// </summary>
        public bool IsStart { get; set; }
        /// <summary>
        /// 当前下载的速度
        /// </summary>
        public decimal CurrentDownloadSpeed { get; set; }
        /// <summary>
        /// 速度的单位
        /// </summary>
        public FileSizeEnum CurrentDownloadUnit { get; set; }
        /// <summary>
        /// 已经下载的大小
        /// </summary>
        public decimal DownLoadedSize { get; set; }
        /// <summary>
        /// 已经下载大小的单位
        /// </summary>
        public FileSizeEnum DownLoadedSizeUnit { get; set; }
        /// <summary>
        /// 当前当前Byte大小
        /// </summary>
        public Int64 CurrentByteSize { get; set; }
        /// <summary>
        /// 文件Byte大小
        /// </summary>
        public Int64 FileByteSize { get; set; }
        /// <summary>
        /// 下载完成的Byte大小
        /// </summary>
        public Int64 DownLoadByteSize { get; set; }
        /// <summary>
        /// 暂停
        /// </summary>
        public bool IsPaused { get; set; }
        /// <summary>
        /// 取消
        /// </summary>
        public bool IsCanceled { get; set; }

        /// <summary>
        /// The queued form of this download: a Task paired with a priority, the type that
        /// PrioritizableTaskCollection stores.
        /// </summary>
        public PrioritizableTask FileTask { get; set; }


    }
}
