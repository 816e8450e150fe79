/*
 * Pairs a session document's local download record with its transcoding info, and IsDownLoad
 * decides whether GetFileState returns Finish.
 */
using NIM.DocTransition;

namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
   public class DocumentInfo
    {
        /// <summary>
        /// 是否已经下载
        /// </summary>
        public bool IsDownLoad { get; set; }
        /// <summary>
        /// 本地下载文件信息
        /// </summary>
        public FileSaveInfo LoaclFileInfo { get; set; }
        /// <summary>
        /// 文档信息
        /// </summary>
        public DocTransInfo TransDocumentInfo { get; set; }

    }
}
