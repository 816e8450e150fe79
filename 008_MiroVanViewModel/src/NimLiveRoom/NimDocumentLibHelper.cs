/*
 * Uploads course documents for server-side transcoding, downloads the transcoded pages as local
 * images and keeps a record of what has been downloaded. On upload, Word files are first converted
 * to PDF on a worker thread, the extension is checked, and course details are packed into a
 * pipe-separated string that travels with the upload. On download, that string is read back from
 * DocTransInfo.Extension. A cover and every page are saved into a folder named after the document
 * ID, and a FileSaveInfo record is written to a JSON manager file and to
 * LiveGlobalInfoProvider.DocumentDowloadList. The HttpClient, the record cache and both AsyncLocks
 * are static, so every instance shares them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Aliyun.OSS;
using NIM.DocTransition;
using NIM.Nos;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.AsyncHelp;

namespace MiroVan.ViewModel.NimLiveRoom
{
    /// <summary>
    /// 文档库管理类
    /// </summary>
    public class NimDocumentLibHelper
    {
        /// <summary>
        /// Suffixes accepted after lower-casing. .doc and .docx are absent because UploadFile
        /// converts them to .pdf before this check runs.
        /// </summary>
        private readonly List<string> _uploadFileSuffix = new List<string>()
        {
            ".ppt",
            ".pptx",
            ".pdf"
        };

        /// <summary>
        /// Root folder that holds one subfolder of page images per downloaded document ID.
        /// </summary>
        private readonly  string _localFilePath = ConfigurationHelper.LiveRoomFileSavePath;
        /// <summary>
        /// JSON file listing every FileSaveInfo record; it is read, inserted into and rewritten as
        /// a whole by the methods below.
        /// </summary>
        private readonly  string _loacalFileManagerPath = ConfigurationHelper.LiveRoomFileManageFilePath;




        #region private
       
        /// <summary>
        /// Single client reused for every page download.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        /// <summary>
        /// In-memory copy of the manager file's records. CustomGetLocalFileInfo fills it, and
        /// DeleteLocalFile prunes it.
        /// </summary>
        private static List<FileSaveInfo> _customeFileSaveInfos = new List<FileSaveInfo>(); 
        /// <summary>
        /// Taken around the insert in DownLoadFileAsync and the read in CustomGetLocalFileInfo, so
        /// that read never overlaps that insert.
        /// </summary>
        private static AsyncLock _asyncLock = new AsyncLock();
        /// <summary>
        /// Serializes the slow path of CustomGetLocalFileInfo so that only one lookup, and any
        /// download it starts, runs at a time.
        /// </summary>
        private static AsyncLock _customGetLock = new AsyncLock();

        #endregion






        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="fileName">文件的本地路径</param>
        /// <param name="taskId">文件的任务ID</param>
        /// <param name="uploadResultHandler">上传结果回调</param>
        /// <param name="progressResultHandler">进度回调</param>
        /// <returns>上传文件结果</returns>
        public async Task<FileUploadResponseCode> UploadFile(string fileName, string taskId,string classId,string takeClassLogId,int courseTimeIndex, UploadCb uploadResultHandler, UploadPrgCb progressResultHandler)
        {
            //step 1 word类文件转pdf文件类型
            var tmpFileName = await ConvertWordToPdfAsync(fileName);
            // Empty means the Word conversion failed or the path had no extension.
            if (string.IsNullOrEmpty(tmpFileName))
            {
                return FileUploadResponseCode.WordToPdfError;
            }

            //step 2 判断文件类型是否合法 
            if (!IsFileLegal(tmpFileName))
            {
                return FileUploadResponseCode.FileSuffixError;
            }

           
            //step 3 获取文件类型
            NIMDocTranscodingFileType fileType = GetFileType(tmpFileName);

            //step 4 继续组装taskId (直接放在taskId中累赘)
            FileExtensionInfo fileExtensionInfo = new FileExtensionInfo()
            {
                CourseId = classId,
                UploadTime = System.DateTime.Now,
                LocalFilePath = fileName,
                TakeClassId = takeClassLogId,
                CourseTimeIndex = courseTimeIndex
            };
           

            //step 5 文件上传
            LivingCore.UploadFile(tmpFileName, fileType, taskId, uploadResultHandler, progressResultHandler, fileExtensionInfo.ToString());
            // The upload above sends the converted PDF, but the metadata keeps the original path.
            // This result only means the upload was handed off; completion and progress arrive
            // through the two callbacks.
            return FileUploadResponseCode.FileStartUpload;
        }

        /// <summary>
        /// 停止文件的上传
        /// </summary>
        /// <param name="taskId">文件的任务ID</param>
        public void StopFileUpload(string taskId)
        {
            // Uses the same taskId that was given to UploadFile.
            LivingCore.StopUploadFile(taskId);
        }

        /// <summary>
        /// 注册转码返回的事件回调
        /// </summary>
        /// <param name="callBack">转码进度返回的回调</param>
        public void RegiterTransCodingCallBack(DocTransDelegate callBack)
        {
            LivingCore.RegiterTransCodingCallBack(callBack);
        }


        /// <summary>
        /// Path.GetExtension returns an empty string for a name with no extension, which is not in
        /// the list, so it returns false. For example, "Lesson.PPTX" becomes ".pptx" and returns
        /// true.
        /// </summary>
        private bool IsFileLegal(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            if (extension != null && _uploadFileSuffix.Contains(extension.ToLower()))
                return true;
            return false;
        }

        /// <summary>
        /// Returns true with the new PDF path for .doc/.docx, true with the name unchanged for any
        /// other extension, false with the original name when conversion fails, and false with an
        /// empty name when the extension is null.
        /// </summary>
        private bool ConvertWordToPdf(string fileName, out string newFileName)
        {
            newFileName = string.Empty;
            string extension = Path.GetExtension(fileName);
            // The PDF goes next to the source with the same base name. For example,
            // C:\a\Lesson.docx gives C:\a\Lesson.pdf.
            var filePath = Path.GetDirectoryName(fileName)+"\\"+Path.GetFileNameWithoutExtension(fileName);
            
            if (extension != null)
            {
                if (extension.Equals(".doc", StringComparison.OrdinalIgnoreCase) || extension.Equals(".docx", StringComparison.OrdinalIgnoreCase))
                {
                    if (FileConverter.WordToPdf(fileName, $"{filePath}.pdf"))
                    {
                        newFileName = $"{filePath}.pdf";
                        return true;
                    }
                    newFileName = fileName;
                    return false;
                }
                else
                {
                    newFileName = fileName;
                    return true;
                }
            }
            return false;
        }

        private async Task<string> ConvertWordToPdfAsync(string fileName)
        {
            string tempFileName = string.Empty;
            // Runs the conversion on the thread pool; the lambda assigns the captured local
            // through the out parameter.
            var tmpFlag = await Task.Run(() => ConvertWordToPdf(fileName, out tempFileName));
            // Any failure yields an empty name, even though ConvertWordToPdf may have set the
            // original name.
            if (!tmpFlag)
                tempFileName = string.Empty;
            return tempFileName;

        }

        /// <summary>
        /// The unknown branch cannot be reached from UploadFile, because IsFileLegal already limits
        /// the name to these three suffixes.
        /// </summary>
        private NIMDocTranscodingFileType GetFileType(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            if (extension != null)
            {
                switch (extension.ToLower())
                {
                    case ".ppt":
                        return NIMDocTranscodingFileType.ppt;
                    case ".pptx":
                        return NIMDocTranscodingFileType.pptx;
                    case ".pdf":
                        return NIMDocTranscodingFileType.pdf;
                }
            }
            return NIMDocTranscodingFileType.unknown;
        }



        /// <summary>
        /// 获取图片路径
        /// </summary>
        /// <param name="urlPrefix">图片的URL前缀</param>
        /// <param name="pageNum">要显示的是第几页</param>
        /// <returns></returns>
        public string GetPictureUrl(string urlPrefix,NIMDocTranscodingImageType iamgeType, NIMDocTranscodingQuality quality, int pageNum)
        {
            // Page numbers are 1-based, as DownLoadFileAsync passes them.
            return DocTransApi.GetPageUrl(urlPrefix, iamgeType, quality, pageNum);
        }

       


        /// <summary>
        /// 文档下载
        /// </summary>
        /// <param name="docTransInfo"></param>
        /// <returns></returns>
        public async Task<FileSaveInfo> DownLoadFileAsync(DocTransInfo docTransInfo)
        {
            //step 1 文档下载并保存
            if (docTransInfo.PictureList == null || docTransInfo.PictureList.Count <= 0)
            {
                // With no pictures there is nothing to save, and no record is written.
                return null;
            }

            // Extension must be the five-field string built by FileExtensionInfo.ToString in
            // UploadFile. The date is written and parsed with the current culture.
            var fileExtensionInfo = FileExtensionInfo.CreateObjectByStr(docTransInfo.Extension);

            //step 2 创建文件保存信息
            FileSaveInfo fileSaveInfo = new FileSaveInfo()
            {
                CourseId = fileExtensionInfo.CourseId,
                TakeClassId = fileExtensionInfo.TakeClassId,
                FileDownLoadTime = System.DateTime.Now,
                FileUploadTime = Convert.ToDateTime(fileExtensionInfo.UploadTime),
                Id = docTransInfo.ID

            };
            // One slot for the cover plus one per picture.
            List<LoaclPictureInfo>  localPictureInfos = new List<LoaclPictureInfo>(docTransInfo.PictureList.Count+1);

            // Creates the root and the per-document folder if they are missing.
            var fileSaveDirectory = GetFileSavaPath(docTransInfo.ID);
            //封面保存
            var coveUrl = GetPictureUrl(docTransInfo.UrlPrefix, docTransInfo.DestImageType, NIMDocTranscodingQuality.large, 1);
            // The cover is page 1 at large quality, saved as cover.png or cover.jpg, with its size
            // taken from the first picture.
            var coverFileName = GenerateFileName("cover", docTransInfo.DestImageType);
            await DownLoadFileAndSave(coveUrl, $"{fileSaveDirectory}\\{coverFileName}");
            // The cover uses Index 0, so GetImageByIndex never confuses it with a page.
            localPictureInfos.Add(new LoaclPictureInfo()
            {
                Height = docTransInfo.PictureList[0].Height,
                Width = docTransInfo.PictureList[0].Width,
                Index = 0,
                IsCoverImage = true,
                Path = $"{fileSaveDirectory}\\{coverFileName}"
            });
            //预览保存
            for (var i = 0; i < docTransInfo.PageNum; i++)
            {
                // Pages use original quality. For example, PageNum 3 saves 1, 2 and 3 with Index 1
                // to 3 and no width or height.
                var url = GetPictureUrl(docTransInfo.UrlPrefix, docTransInfo.DestImageType, NIMDocTranscodingQuality.original, i + 1);
                var fileName = GenerateFileName((i + 1).ToString(), docTransInfo.DestImageType);

                try
                {
                    var filePath = $"{fileSaveDirectory}\\{fileName}";
                    await DownLoadFileAndSave(url, filePath);
                    localPictureInfos.Add(new LoaclPictureInfo()
                    {
                            Index = i + 1,
                            IsCoverImage = false,
                            Path = filePath
                    });
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    // The error is rethrown, so no record is written, and files already saved stay
                    // in the folder.
                    throw;
                }

            }

            fileSaveInfo.PictureInfos = localPictureInfos;
            // The lock keeps CustomGetLocalFileInfo's read from overlapping this write.
            using (await _asyncLock.LockAsync())
                await JsonFileOperateHelper.InsertListItemToFileAsync(_loacalFileManagerPath, fileSaveInfo, 0);
            // The shared in-memory list is updated only after the file write completes.
            LiveGlobalInfoProvider.DocumentDowloadList.Add(fileSaveInfo);
            return fileSaveInfo;
        }

        private async Task DownLoadFileAndSave(string url, string destFilePath)
        {
            // A malformed URL throws here, outside the try.
            var uri = new Uri(url);
            try
            {

                using (var response = await Client.GetAsync(uri))
                {
                    // A non-success status throws, which the catch below turns into a plain
                    // exception.
                    response.EnsureSuccessStatusCode();
                    using (var stream = await response.Content.ReadAsStreamAsync())
                    {
                        // FileMode.Create overwrites an existing file, so downloading the same
                        // document again replaces its images.
                        using (var fileStream = new FileStream(destFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            await stream.CopyToAsync(fileStream);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message survives, so callers see Exception rather than
                // HttpRequestException or IOException.
                throw new Exception(e.Message);

            }
        }


        /// <summary>
        /// Sends a synchronous HEAD request and checks whether the Content-Type starts with image/,
        /// ignoring case.
        /// </summary>
        private bool IsImageUrl(string url)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "HEAD";
            using (var resp = req.GetResponse())
            {
                return resp.ContentType.ToLower(System.Globalization.CultureInfo.InvariantCulture)
                    .StartsWith("image/");
            }
        }

        

        /// <summary>
        /// Returns root\fileId after creating both levels if needed.
        /// </summary>
        private string GetFileSavaPath(string fileId)
        {
            if (!System.IO.Directory.Exists(_localFilePath))
            {
                System.IO.Directory.CreateDirectory(_localFilePath);
            }
            if (!Directory.Exists($"{_localFilePath}\\{fileId}"))
            {
                Directory.CreateDirectory($"{_localFilePath}\\{fileId}");
            }
           
            return $"{_localFilePath}\\{fileId}";
        }

        /// <summary>
        /// The web image type is stored as PNG; any other type is stored as JPG.
        /// </summary>
        private string GenerateFileName(string name, NIMDocTranscodingImageType imageType)
        {
            if (imageType == NIMDocTranscodingImageType.web)
                return $"{name}.png";
            return $"{name}.jpg";
        }

        /// <summary>
        /// 删除服务器文件
        /// </summary>
        /// <param name="fileId">文件的ID</param>
        /// <param name="callBack">结果回调</param>
        public void DeleteFile(string fileId, DocTransDelegate callBack)
        {
            // Deletes only on the server; local images and records are removed by DeleteLocalFile.
            LivingCore.DeleteFile(fileId,callBack);
        }


        /// <summary>
        /// 删除文件下载到本地的文件
        /// </summary>
        /// <param name="fileId">已经保存的文件ID</param>
        public async Task DeleteLocalFile(string fileId)
        {
            if(string.IsNullOrEmpty(fileId))
            {
                return;
            }
            var tmpFileSaveInfos =await JsonFileOperateHelper.GetAllItemsAsync<FileSaveInfo>(_loacalFileManagerPath);
            // The ID match ignores case here, unlike the lookups in CustomGetLocalFileInfo.
            var tmpFileSaveInfo = tmpFileSaveInfos.FirstOrDefault(s=>s.Id.Equals(fileId,StringComparison.OrdinalIgnoreCase));
            if (tmpFileSaveInfo != null)
            {
                DirectoryInfo directoryInfo;
                if (Directory.Exists($"{_localFilePath}\\{tmpFileSaveInfo.Id}"))
                {
                    //删除具体文件
                    directoryInfo = new DirectoryInfo($"{_localFilePath}\\{tmpFileSaveInfo.Id}");
                    // Files are removed first, then subfolders, then the folder itself
                    // recursively.
                    foreach (var fileInfo in directoryInfo.GetFiles())
                    {
                        fileInfo.Delete();
                    }
                   
                    foreach (var firInfo in directoryInfo.GetDirectories())
                    {
                        firInfo.Delete();
                    }

                    directoryInfo.Delete(true);
                }
                // The record is dropped from the file list, the static cache and the global list,
                // and the file is then rewritten with the remaining records. This happens even
                // when the folder was already gone.
                tmpFileSaveInfos.Remove(tmpFileSaveInfo);
                _customeFileSaveInfos.RemoveAll(s => s.Id.Equals(fileId, StringComparison.OrdinalIgnoreCase));
                LiveGlobalInfoProvider.DocumentDowloadList.RemoveAll(s => s.Id.Equals(fileId, StringComparison.OrdinalIgnoreCase));
                await JsonFileOperateHelper.CoverFile(_loacalFileManagerPath, tmpFileSaveInfos);
            }
        }



        /// <summary>
        /// 获取转码文件的信息
        /// </summary>
        /// <param name="fileId">文件的ID</param>
        /// <param name="callBack">获取转码文档的回调</param>
        public  void GetTranscodingFileInfo(string fileId, DocTransDelegate callBack)
        {
            DocTransApi.GetTransitionInfo(fileId,callBack);
        }

        /// <summary>
        /// 获取指定appkey下的所有转码过的文档列表。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="limit"></param>
        /// <param name="callBack"></param>
        public void GetTransitionDocumentList(string id, int limit, GetTransListDelegate callBack)
        {
            // Zero throws and values above 30 become 30; for example, 50 is sent as 30. Negative
            // values pass through unchanged.
            if (limit == 0)
            {
                throw new ArgumentException();
            }
            if (limit > 30)
            {
                limit = 30;
            }

           DocTransApi.GetTransitionInfoList(id,limit,callBack);
        }


        /// <summary>
        /// 获取本地文件下载
        /// </summary>
        /// <returns></returns>
        public async Task<List<FileSaveInfo>> GetLocalDownloadFile()
        {
             // No lock is taken here; CustomGetLocalFileInfo wraps this call in _asyncLock.
             var list =  await JsonFileOperateHelper.GetAllItemsAsync<FileSaveInfo>(_loacalFileManagerPath);
            return list;
        }


        /// <summary>
        /// async void, so callers cannot await it; the record arrives only through callBack.
        /// </summary>
        public async void CustomGetLocalFileInfo(string fileId, Action<FileSaveInfo> callBack)
        {
            // Fast path: a cached record is returned without taking any lock. The ID comparison is
            // case-sensitive.
            if (_customeFileSaveInfos.Count > 0) 
        {
                var fileSaveInfo = _customeFileSaveInfos.FirstOrDefault(s => s.Id.Equals(fileId));
                if (fileSaveInfo != null)
                {
                    callBack?.Invoke(fileSaveInfo);
                    return;
                }
            }


            // Later callers wait here and then re-read the file, so they can find a record that an
            // earlier caller just downloaded.
            using (await _customGetLock.LockAsync())
            {
                //有文档存在
                List<FileSaveInfo> fileSaveInfos;
                // Locks are taken in the order _customGetLock, then _asyncLock; DownLoadFileAsync
                // below uses the same order.
                using (await _asyncLock.LockAsync())
                    fileSaveInfos = await GetLocalDownloadFile();
                var tmpFileSaveInfo = fileSaveInfos.FirstOrDefault(s => s.Id.Equals(fileId));
                if (tmpFileSaveInfo != null)
                {
                    // The cache is replaced by the whole file list only when it contains the
                    // requested ID.
                    _customeFileSaveInfos = fileSaveInfos;
                    callBack?.Invoke(tmpFileSaveInfo);
                    return;
                }
                //加载远程
                var remoteInfoSource = new TaskCompletionSource<DocTransInfo>();
                // Turns the SDK callback into an awaitable result: code 200 gives the info, and
                // any other code gives null.
                GetTranscodingFileInfo(fileId, (int code, DocTransInfo info) =>
                {
                    remoteInfoSource.TrySetResult(code == 200 ? info : null);
                });
                var remoteInfo = await remoteInfoSource.Task;
                // If the remote lookup fails, callBack is never invoked.
                if (remoteInfo != null)
                {
                    //预先保存
                    FileSaveInfo localFileInfo = null;
                    try
                    {
                        localFileInfo = await DownLoadFileAsync(remoteInfo);
                        
                    }
                    catch (Exception ex)
                    {
                        // A failed download is logged, and callBack then receives null.
                        Console.WriteLine(ex);
                    }
                    callBack?.Invoke(localFileInfo);
                }
            }


        }



       
        
    }


    /// <summary>
    /// 本地的文档资源
    /// </summary>
    public class LoaclPictureInfo
    {
        /// <summary>
        /// Set only on the cover; page entries keep 0.
        /// </summary>
        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// 图片的本地路径
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Only one entry per document is created with this flag, at Index 0.
        /// </summary>
        public bool IsCoverImage { get; set; }

        /// <summary>
        /// 如果是预览图片，则显示为第几页的预览
        /// </summary>
        public int Index { get; set; }
    }

    /// <summary>
    /// One downloaded document as stored in the JSON manager file.
    /// </summary>
    public class  FileSaveInfo
    {
        /// <summary>
        /// Transcoding ID, which is also the name of the image folder.
        /// </summary>
        public string Id { get; set; }

        public List<LoaclPictureInfo> PictureInfos { get; set; }

        /// <summary>
        /// 上传文件的日期
        /// </summary>
        public DateTime FileUploadTime { get; set; }

        /// <summary>
        /// 下载文件的日期
        /// </summary>
        public DateTime FileDownLoadTime { get; set; }


        public string TakeClassId { get; set; }

        public string CourseId { get; set; }

        /// <summary>
        /// 获取封面图片
        /// </summary>
        /// <returns></returns>
        public LoaclPictureInfo GetCoverImage()
        {
            // Returns the first entry flagged as the cover, or null if there is none.
            if(PictureInfos==null || PictureInfos.Count <= 0) return null;
            foreach (var localPictureInfo in PictureInfos)
            {
                if (localPictureInfo.IsCoverImage)
                {
                    return localPictureInfo;
                }
            }
            return null;
        }

       

        /// <summary>
        /// 获取指定序号的预览图
        /// </summary>
        /// <param name="index">第几张预览图</param>
        /// <returns></returns>
        public LoaclPictureInfo GetImageByIndex(int index)
        {
            // Pages are numbered from 1, so an index of 0 finds nothing because the cover is
            // skipped.
            if (PictureInfos == null || PictureInfos.Count <= 0) return null;
            foreach (var localPictureInfo in PictureInfos)
            {
                if (localPictureInfo.IsCoverImage == false && localPictureInfo.Index == index)
                {
                    return localPictureInfo;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// 保存文件时所携带的信息 
    /// </summary>
    public class FileExtensionInfo
    {
        public string TakeClassId { get; set; }

        public string CourseId { get; set; }

        public int CourseTimeIndex { get; set; }

        public DateTime UploadTime { get; set; }

        public string LocalFilePath { get; set; }

        /// <summary>
        /// The field order must match the indexes in CreateObjectByStr. For example,
        /// T1|C9|2|time|C:\a\Lesson.docx.
        /// </summary>
        public override string ToString()
        {
            return $"{TakeClassId}|{CourseId}|{CourseTimeIndex}|{UploadTime}|{LocalFilePath}";
        }

        public static FileExtensionInfo CreateObjectByStr(string str)
        {
            // A '|' inside any field changes the part count, and the method then returns null.
            var datas = str.Split('|');
            if (datas.Length != 5)
                return null;
            return new FileExtensionInfo()
            {
                TakeClassId=datas[0],
                CourseId=datas[1],
                CourseTimeIndex=Convert.ToInt32(datas[2]),
                UploadTime=Convert.ToDateTime(datas[3]),
                LocalFilePath = datas[4]
            };
        }
    }

}
