/*
 * One measurement: a value in the given unit plus its raw byte count.
 */
using System;


namespace MiroVan.CommonHelper.FileOperator.FilDownLoad
{
    public class FileDownLoadEventArgs : EventArgs
    {
        public decimal FileSize { get; set; }

        public FileSizeEnum FileSizeUnit { get; set; }

        public Int64 FileByteSize { get; set; }

    }
}
