/*
 * Holds the display state of one file download as text fields that a bound view reads. Each setter
 * stores the value and then raises a change notification naming its property, so the view
 * refreshes whenever any field is written. Every value is a string, including the sizes, the
 * downloaded amount, the percentage and the speed. The model therefore does no arithmetic and
 * shows exactly the text it is given; any formatting is done by whoever sets the fields.
 */
namespace MiroVan.Model.DownLoad
{
    /// <summary>
    /// 下载中详细信息类
    /// </summary>
    public class DownLoadingInfoModel : GalaSoft.MvvmLight.ObservableObject
    {
        private string _serialNumber;
        /// <summary>
        /// 序号
        /// </summary>
        public string SerialNumber
        {
            get { return this._serialNumber; }
            set
            {
                this._serialNumber = value;
                // The lambda form lets the base class take the property name from the expression,
                // so the notification stays correct if the property is renamed. No equality check
                // comes first, so writing the same value again still notifies.
                this.RaisePropertyChanged(() => SerialNumber);
            }
        }

        private string _id;
        /// <summary>
        /// 编号
        /// </summary>
        public string Id
        {
            get { return this._id; }
            set
            {
                this._id = value;
                this.RaisePropertyChanged(() => Id);
            }
        }

        private string _fileName;
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName
        {
            get { return this._fileName; }
            set
            {
                this._fileName = value;
                this.RaisePropertyChanged(() => FileName);
            }
        }

        private string _fileByteSize;
        /// <summary>
        /// 字节大小
        /// </summary>
        public string FileByteSize
        {
            get { return this._fileByteSize; }
            set
            {
                this._fileByteSize = value;
                this.RaisePropertyChanged(() => FileByteSize);
            }
        }

        private string _fileDownLoadedByteSize;
        /// <summary>
        /// 已下载文件字节大小
        /// </summary>
        public string FileDownLoadedByteSize
        {
            get { return this._fileDownLoadedByteSize; }
            // FileDownLoadedByteSize and FileByteSize are separate strings with no link in this
            // class. Nothing here keeps the downloaded amount at or below the total.
            set { this._fileDownLoadedByteSize = value;
                this.RaisePropertyChanged(() => FileDownLoadedByteSize);
            }
        }

        private string _fileSize;
        /// <summary>
        /// 文件大小
        /// </summary>
        public string FileSize
        {
            get { return this._fileSize; }
            set { this._fileSize = value;
                this.RaisePropertyChanged(() => FileSize);
            }
        }

        private string _downLoadPercentage;
        /// <summary>
        /// 下载百分比
        /// </summary>
        public string DownLoadPercentage
        {
            get { return this._downLoadPercentage; }
            // The percentage is not computed from the two byte sizes. It holds whatever text the
            // caller last wrote, even if that disagrees with them.
            set { this._downLoadPercentage = value;
            this.RaisePropertyChanged(() => DownLoadPercentage);
            }
        }

        private string _downLoadSpeed;
        /// <summary>
        /// 下载速度
        /// </summary>
        public string DownLoadSpeed
        {
            get { return this._downLoadSpeed; }
            set { this._downLoadSpeed = value;
            this.RaisePropertyChanged(() => DownLoadSpeed);
            }
        }

        private string _shortFileName;
        /// <summary>
        /// 文件简称
        /// </summary>
        public string ShortFileName
        {
            get { return this._shortFileName; }
            set { this._shortFileName = value;
            this.RaisePropertyChanged(() => ShortFileName);
            }
        }


        private string _downLoadTime;
        /// <summary>
        /// 下载时间
        /// </summary>
        public string DownLoadTime
        {
            get { return this._downLoadTime; }
            set { this._downLoadTime = value;
            this.RaisePropertyChanged(() => DownLoadTime);
            }
        }

    }
}
