/*
 * Downloads files over HTTP or HTTPS into one folder, resumes partial files with byte-range
 * requests, keeps a JSON record of every item, and lets at most three downloads run at once.
 * StartDownLoad and Resume put an item into the in-memory dictionary and the JSON file, wrap
 * SetDownLoad in a PrioritizableTask, wait for a semaphore slot and start the highest-priority
 * queued task. SetDownLoad picks the transfer by URL scheme and frees the slot when the transfer
 * ends. Pause and cancel work by setting flags on the item, which the read loop checks before each
 * read. All JSON access goes through the static AsyncLock, and callers get the single instance
 * from GetCurrentAsyncs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using MiroVan.CommonHelper.AsyncHelp;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.CommonHelper.FileOperator.FilDownLoad.TaskPriority;

namespace MiroVan.CommonHelper.FileOperator.FilDownLoad
{
    public class FileDownLoadCore
    {
        #region 锁
        /// <summary>
        /// Items keyed by FileId that are queued or running in this session; removed when a
        /// download pauses, is canceled, fails or completes.
        /// </summary>
        private readonly ConcurrentDictionary<string, FileDownLoadProperty> _currentDownLoadingDic = new ConcurrentDictionary<string, FileDownLoadProperty>(); //当前下载器中的项目集合

        #endregion

        #region 私有属性
        /// <summary>
        /// Used as both the initial and the maximum count of _semaphore, so no more than this many
        /// SetDownLoad calls hold a slot at the same time.
        /// </summary>
        private const int MaxMutiThread = 3; //最大线程数
        /// <summary>
        /// Each ReadAsync call fills at most this many bytes (5120) before they are written to
        /// disk.
        /// </summary>
        private const int BufferSize = 5 * 1024;
        private const string FtpUserName = "anonymous"; //Ftp的用户名

        /// <summary>
        /// 下载锁
        /// </summary>
        private static readonly AsyncLock DownLoadCoreAsyncLock = new AsyncLock();

        /// <summary>
        /// 文件记录锁
        /// </summary>
        private static readonly AsyncLock AsyncLock = new AsyncLock();

        /// <summary>
        /// Joined to FileName by plain string concatenation, so the configured value must already
        /// end with a path separator.
        /// </summary>
        private static readonly string _downLoadFileDic = ConfigurationHelper.DownLoadingDic; //下载的文件位置

        private static readonly string DownLoadJsonFile = ConfigurationHelper.DownLoadJsonFile; //下载记录的目录

        /// <summary>
        /// Acquired in StartDownLoad and released in the finally block of SetDownLoad, or at once
        /// in StartDownLoad when no task is waiting, so every wait is paired with one release.
        /// </summary>
        private readonly SemaphoreSlim
            _semaphore = new SemaphoreSlim(MaxMutiThread, MaxMutiThread); //信号量

        #endregion
        #region 缓存

        /// <summary>
        /// Holds the queued PrioritizableTask objects; GetNextTask hands out the next one to start,
        /// and Resume raises an item's Priority above the current maximum so it is chosen next.
        /// </summary>
        private readonly PrioritizableTaskCollection
            _taskCollection = new PrioritizableTaskCollection(); //需要下载的文件集合

        private readonly string[] _sizeSuffixes =
        {
            "bytes",
            "KB",
            "MB",
            "GB",
            "TB",
            "PB",
            "EB",
            "ZB",
            "YB"
        }; //文件大小缓存

        #endregion

        #region 公共方法

        private static FileDownLoadCore _current;

        /// <summary>
        /// Creates the single instance under DownLoadCoreAsyncLock, so concurrent first callers
        /// cannot build two instances or run the JSON size correction twice.
        /// </summary>
        public static async Task<FileDownLoadCore> GetCurrentAsyncs()
        {
            using (await DownLoadCoreAsyncLock.LockAsync())
            {
                if (_current == null)
                {
                    _current = new FileDownLoadCore();
                    await InitModifyDownLoadSizeAsync(); //为了防止首次加载时，文件没有修改正确
                }
            }

            return _current;
        }

        /// <summary>
        ///     文件下载完成
        /// </summary>
        public event EventHandler<DownLoadCoreArgs> OnAnyFileDownLoadCompletedEvent;

        private void RaiseAnyFileDownLoadCompleted(FileDownLoadProperty fileDownLoadProperty)
        {
            // The null-conditional call lets a completion happen when no handler is attached.
            OnAnyFileDownLoadCompletedEvent?.Invoke(this, new DownLoadCoreArgs(fileDownLoadProperty));
        }

        /// <summary>
        ///     添加到下载器字典中
        /// </summary>
        /// <param name="fileDownLoadProperty"></param>
        private async Task AddToCurrentDictionary(FileDownLoadProperty fileDownLoadProperty)
        {
            // Only items with no JSON record yet get a renamed file name; an item that already has
            // a record keeps its name, so a resume reopens the same partial file.
            if (await IsFileExistsAsync(fileDownLoadProperty) == false)
                await DealWithFileNameAsync(fileDownLoadProperty);
            // TryAdd leaves an existing entry with the same FileId unchanged, and
            // KeepFileToJsonAsync likewise adds the record only when none with this FileId exists.
            _currentDownLoadingDic.TryAdd(fileDownLoadProperty.FileId, fileDownLoadProperty);
            await KeepFileToJsonAsync(fileDownLoadProperty);
        }

        /// <summary>
        ///     从下载器字典中移除
        /// </summary>
        /// <param name="fileDownLoadProperty"></param>
        private void RemoveFromCurrentDictionary(FileDownLoadProperty fileDownLoadProperty)
        {
            FileDownLoadProperty removedItem;
            _currentDownLoadingDic.TryRemove(fileDownLoadProperty.FileId, out removedItem);
        }

        /// <summary>
        ///     设置下载
        /// </summary>
        /// <param name="fileDownLoadProperty"></param>
        private async Task SetDownLoad(FileDownLoadProperty fileDownLoadProperty)
        {
            // Runs inside the task that StartDownLoad starts, so the finally block is what returns
            // the concurrency slot, whether the transfer succeeds, throws or is stopped early.
            try
            {
                // A malformed FileUrl throws here and ends in the popup below; any scheme other
                // than http or https goes to the FTP branch.
                var uri = new Uri(fileDownLoadProperty.FileUrl);
                //根据下载链接的不同返回不同下载方式
                if ((uri.Scheme == Uri.UriSchemeHttp) || (uri.Scheme == Uri.UriSchemeHttps))
                {
                    await HttpDownloadFileAsync(fileDownLoadProperty);
                    return;
                }

                await FtpDownLoadFileAsync(fileDownLoadProperty);
            }
            catch (Exception ex)
            {
                PopupHandler.PopupException(ex.Message);
            }
            finally
            {
                _semaphore.Release(); //释放信号量
            }
        }

        #region DownLoad工具

        private async Task HttpDownloadFileAsync(FileDownLoadProperty fileDownLoadProperty)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(fileDownLoadProperty.FileUrl);
                //记录下载文件总尺寸并返回给UI
                request.ServicePoint.ConnectionLimit = 3;
                // Resume needs all three: a partial file on disk, a saved byte count above zero,
                // and an item not yet marked complete. Otherwise the request asks for the whole
                // file.
                bool reumeDown = File.Exists(_downLoadFileDic + fileDownLoadProperty.FileName) &&
                                 fileDownLoadProperty.DownLoadByteSize > 0 && fileDownLoadProperty.IsCompelete == false;
                if (reumeDown)
                {
                    // Asks the server only for bytes from DownLoadByteSize onward.
                    request.AddRange(fileDownLoadProperty.DownLoadByteSize);
                }

                using (WebResponse response = await request.GetResponseAsync().ConfigureAwait(false))
                {
                    // ContentLength is -1 when the server gives no length. For a range response it
                    // counts only the remaining bytes, so the saved count is added back: 4000
                    // bytes already saved plus a reply of 6000 gives FileByteSize 10000.
                    long fileByteSize = response.ContentLength;
                    if (reumeDown && fileByteSize >= 0)
                    {
                        fileByteSize += fileDownLoadProperty.DownLoadByteSize;
                    }

                    // Math.Max keeps an unknown length of -1 out of SizeSuffix, which throws on
                    // negatives, while FileByteSize itself still stores the -1.
                    Tuple<decimal, FileSizeEnum> fileSizeAndSuffix = SizeSuffix(Math.Max(fileByteSize, 0));
                    fileDownLoadProperty.FileSize = fileSizeAndSuffix.Item1;
                    fileDownLoadProperty.FileSizeUnit = fileSizeAndSuffix.Item2;
                    fileDownLoadProperty.FileByteSize = fileByteSize;
                    fileDownLoadProperty.RaiseInitFileSizeInited();

                    await
                        UpdateToJsonFileAsync(fileDownLoadProperty);
                    //记录下载速度、已下载大小等数据
                    var stopwatch = new Stopwatch();
                    long byteProcessed = 0;
                    var buffer = new byte[BufferSize];
                    // OpenWrite does not truncate an existing file, which lets a resumed download
                    // keep its earlier bytes and write after them.
                    using (var fileStream = File.OpenWrite(_downLoadFileDic + fileDownLoadProperty.FileName))
                    {
                        fileDownLoadProperty.RaiseOnStartDownLoad();
                        using (Stream readStream = response.GetResponseStream())
                        {
                            if (readStream != null)
                            {
                                fileDownLoadProperty.IsStart = true;
                                int lastBytes = 0;

                                stopwatch.Start();
                                int bytesRead = 0;
                                do
                                {
                                    // Checked before every read. On pause the last reported byte
                                    // count is saved to JSON, so a later Resume can request the
                                    // range from that point.
                                    if (fileDownLoadProperty.IsPaused)
                                    {
                                        RemoveFromCurrentDictionary(fileDownLoadProperty);
                                        fileDownLoadProperty.IsStart = false;
                                        await UpdateToJsonFileAsync(fileDownLoadProperty);
                                        fileDownLoadProperty.RaiseOnDownLoadPaused();
                                        break;
                                    }

                                    // On cancel the loop only stops here; the partial file and its
                                    // record are deleted after the streams are closed, further
                                    // down.
                                    if (fileDownLoadProperty.IsCanceled)
                                    {
                                        RemoveFromCurrentDictionary(fileDownLoadProperty);
                                        fileDownLoadProperty.IsStart = false;
                                        break;
                                    }

                                    // Runs once, on the first pass: it counts the saved bytes as
                                    // processed and moves the write position to the end of the
                                    // data already on disk, so new bytes are appended there.
                                    if (reumeDown)
                                    {
                                        byteProcessed += fileDownLoadProperty.DownLoadByteSize;
                                        fileStream.Position = byteProcessed;
                                        reumeDown = false;
                                    }

                                    bytesRead = await readStream.ReadAsync(buffer, 0, buffer.Length);
                                    await fileStream.WriteAsync(buffer, 0, bytesRead);
                                    byteProcessed += bytesRead;
                                    lastBytes += bytesRead;
                                    // A zero here means this read returned nothing and nothing is
                                    // waiting to be reported; continue in a do-while jumps to the
                                    // condition, so the loop ends when bytesRead is 0.
                                    if (lastBytes == 0)
                                    {
                                        continue;
                                    }

                                    // Progress is reported about once per second, or on every read
                                    // once byteProcessed reaches FileByteSize. When FileByteSize
                                    // is -1 (unknown length), the second test is always false, so
                                    // every read is reported.
                                    if ((stopwatch.Elapsed.TotalSeconds < 1) &&
                                        (byteProcessed < fileDownLoadProperty.FileByteSize))
                                    {
                                        continue;
                                    }

                                    // Bytes since the last report divided by elapsed milliseconds,
                                    // times 1000, gives bytes per second: 51200 bytes over 1000 ms
                                    // gives 51200, which SizeSuffix turns into 50 with magnitude
                                    // 1.
                                    long byteSpeed =
                                        Convert.ToInt64(lastBytes/stopwatch.Elapsed.TotalMilliseconds*1000);
                                    Tuple<decimal, FileSizeEnum> speedAndSuffix = SizeSuffix(byteSpeed);
                                    fileDownLoadProperty.CurrentDownloadSpeed = speedAndSuffix.Item1;
                                    fileDownLoadProperty.CurrentDownloadUnit = speedAndSuffix.Item2;
                                    fileDownLoadProperty.CurrentByteSize = byteSpeed;
                                    fileDownLoadProperty.RaiseDownLoadSpeedChanged();
                                    Tuple<decimal, FileSizeEnum> byteProcessedAndSuffix = SizeSuffix(byteProcessed);
                                    fileDownLoadProperty.DownLoadedSize = byteProcessedAndSuffix.Item1;
                                    fileDownLoadProperty.DownLoadedSizeUnit = byteProcessedAndSuffix.Item2;
                                    // DownLoadByteSize changes only at these reports, so it can be
                                    // behind the bytes already written; the correction at startup
                                    // in InitModifyDownLoadSizeAsync reads the real file length
                                    // instead.
                                    fileDownLoadProperty.DownLoadByteSize = byteProcessed;
                                    fileDownLoadProperty.RaiseTotalDownLoadSizeChanged();
                                    // Resetting the counter and the stopwatch makes each speed
                                    // value cover only the interval since the previous report.
                                    lastBytes = 0;
                                    stopwatch.Restart();
                                } while (bytesRead > 0);
                            }

                            stopwatch.Stop();
                        }
                    }

                    //文件下载完成时
                    if (fileDownLoadProperty.IsCanceled == false && fileDownLoadProperty.IsPaused == false)
                    {
                        // Reached when the stream ended with neither flag set; the item leaves the
                        // dictionary and its JSON record is updated before both completion events
                        // are raised, so handlers see the saved state.
                        fileDownLoadProperty.IsCompelete = true;
                        fileDownLoadProperty.FileDownLoadTime = DateTime.Now;
                        //在全局字典中移除文件
                        FileDownLoadProperty removedItem;
                        _currentDownLoadingDic.TryRemove(fileDownLoadProperty.FileId, out removedItem);
                        //修改Json文件
                        await
                            UpdateToJsonFileAsync(fileDownLoadProperty);
                        //文件下载完成，发送通知
                        fileDownLoadProperty.RaiseCompleted();
                        RaiseAnyFileDownLoadCompleted(fileDownLoadProperty);
                    }

                    if (fileDownLoadProperty.IsCanceled)
                    {
                        //下载取消后删除下载的文件
                        await DeleteCanceldFileAsync(fileDownLoadProperty);
                        fileDownLoadProperty.RaiseOnCanceld();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure takes the item out of the running set and clears IsStart, so Resume
                // treats it as stopped and can queue it again.
                RemoveFromCurrentDictionary(fileDownLoadProperty);
                fileDownLoadProperty.IsStart = false;
                var webException = e as WebException;

                // An HTTP 404 removes both the JSON record and any partial file; other protocol
                // errors and all other exceptions only show their message and keep the record.
                if (webException?.Status == WebExceptionStatus.ProtocolError)
                {
                    if (((HttpWebResponse)webException.Response).StatusCode == HttpStatusCode.NotFound)
                    {
                        PopupHandler.PopupException("该文件不存在，或已被移除！");
                        await DeleteCanceldFileAsync(fileDownLoadProperty);
                        return;
                    }

                    PopupHandler.PopupException(e.Message);
                }
                else
                {
                    PopupHandler.PopupException(e.Message);
                }
            }
        }

        private async Task FtpDownLoadFileAsync(FileDownLoadProperty fileDownLoadProperty)
        {
            // Reports by popup that FTP is unsupported and transfers nothing.
            PopupHandler.PopupException("暂不支持FTP下载");
        }

        #endregion
        #region Resume操作

        /// <summary>
        ///     开始下载
        /// </summary>
        /// <param name="fileDownLoadProperty"></param>
        public async Task StartDownLoad(FileDownLoadProperty fileDownLoadProperty)
        {
            // Registers and queues a new task only for an unknown FileId; the semaphore wait below
            // still runs either way, and Resume relies on that when it calls this method after
            // registering the item itself.
            if (_currentDownLoadingDic.ContainsKey(fileDownLoadProperty.FileId) == false)
            {
                await AddToCurrentDictionary(fileDownLoadProperty);
                // The task is created cold and is started later by the queue. Because its delegate
                // is async, the Task object completes at the first await; the concurrency slot
                // stays held until SetDownLoad's finally runs.
                fileDownLoadProperty.FileTask = new PrioritizableTask(new Task(async () =>
                {
                    await SetDownLoad(fileDownLoadProperty);
                }), 0);
                _taskCollection.Add(fileDownLoadProperty.FileTask);
            }

            //线程同步
            await _semaphore.WaitAsync();

            // The task started need not be the one just added: the queue returns its next task by
            // priority.
            Task taskInRun = _taskCollection.GetNextTask();
            if (taskInRun == null)
            {
                // With nothing to run, the slot taken just above is handed back at once, so it is
                // not held with no download using it.
                _semaphore.Release();
            }
            taskInRun?.Start();
        }

        /// <summary>
        ///     获取正在下载的文件信息
        /// </summary>
        /// <returns></returns>
        public List<FileDownLoadProperty> GetDownLoadingFileInfo()
        {
            // A snapshot of in-memory items only; paused items from earlier sessions are not
            // included.
            return _currentDownLoadingDic.Values.ToList();
        }
        
        /// <summary>
        /// 获取已经下载完成的文件信息
        /// </summary>
        /// <returns></returns>
        public async Task<List<FileDownLoadProperty>> GetJsonFileItemCompletedAsync()
        {
            // Holding the lock keeps the read from running alongside a write to the JSON file
            // through the other locked methods.
            using (await AsyncLock.LockAsync())
            {
                
                List<FileDownLoadProperty> allFileList =
                    await JsonFileOperateHelper.GetAllItemsAsync<FileDownLoadProperty>(DownLoadJsonFile);
                return allFileList.Where(item => item.IsCompelete).ToList();
            }
        }

        /// <summary>
        /// 获取暂停和正在下载的列表
        /// </summary>
        /// <returns></returns>
        public async Task<List<FileDownLoadProperty>> GetPauseAndDownLoadingListAsync()
        {
            using (await AsyncLock.LockAsync())
            {
                // In-memory objects are added first, so when an item appears both in memory and in
                // the JSON file, the live object is returned rather than the stored copy.
                List<FileDownLoadProperty> finalList = new List<FileDownLoadProperty>();

                //获取内存中的正在下载列表
                finalList.AddRange(_currentDownLoadingDic.Values);

                //获取所有暂停的项目
                var allStopList = await GetPausingFileInfoAsync();

                //开始对比是否有重复项
                foreach (FileDownLoadProperty item in allStopList)
                {
                    if (finalList.FirstOrDefault(p => p.FileId.Equals(item.FileId)) != null)
                    {
                        continue;
                    }

                    //将暂停的项目添加到列表中
                    finalList.Add(item);
                }

                return finalList;
            }
        }

        /// <summary>
        ///     继续
        /// </summary>
        /// <param name="fileDownLoadProperty"></param>
        public async Task Resume(FileDownLoadProperty fileDownLoadProperty)
        {
            // A null argument does nothing. The item is acted on only if it is paused or not
            // started; a running item is left alone.
            if (fileDownLoadProperty != null)
                if (fileDownLoadProperty.IsPaused || (fileDownLoadProperty.IsStart == false))
                {
                    fileDownLoadProperty.IsPaused = false;

                    //如果文件存在于下载列表中
                    if (_currentDownLoadingDic.ContainsKey(fileDownLoadProperty.FileId))
                    {
                        // The item is already queued, so only its priority changes: one above the
                        // current maximum makes it the next task handed out.
                        fileDownLoadProperty.FileTask.Priority = _taskCollection.GetCurrentMaxPriority() + 1;

                        //当下载内容大于3时暂停
                        if (_currentDownLoadingDic.Values.Count(item => item.IsStart) >= 3)
                        {
                            _currentDownLoadingDic.Values.FirstOrDefault(item => item.IsStart).IsPaused = true;
                        }
                    }
                    else
                    {
                        // The priority is read before registration so the new task ranks above
                        // every task queued so far.
                        int priority = _taskCollection.GetCurrentMaxPriority() + 1;
                        await AddToCurrentDictionary(fileDownLoadProperty); //如果文件不在下载列表中则添加
                        fileDownLoadProperty.FileTask = new PrioritizableTask(new Task(async () =>
                        {
                            await SetDownLoad(fileDownLoadProperty);
                        }), priority);
                        _taskCollection.Add(fileDownLoadProperty.FileTask);
                        if (_currentDownLoadingDic.Values.Count(item => item.IsStart) >= 3)
                        {
                            _currentDownLoadingDic.Values.FirstOrDefault(item => item.IsStart).IsPaused = true;
                        }

                        // StartDownLoad finds the FileId already in the dictionary, skips queuing
                        // a second task, and goes straight to waiting for a slot and starting the
                        // next task.
                        await StartDownLoad(fileDownLoadProperty);
                    }
                }
        }

        /// <summary>
        ///     下载取消
        /// </summary>
        /// <param name="fileDownLoadProperty"></param>
        public async Task Cancel(FileDownLoadProperty fileDownLoadProperty)
        {
            //文件下载未取消
            if (fileDownLoadProperty.IsCanceled == false)
            {
                //当文件没有开始下载时
                if (fileDownLoadProperty.IsStart == false)
                {
                    await DeleteCanceldFileAsync(fileDownLoadProperty); //删除文件
                }

                fileDownLoadProperty.IsCanceled = true; //取消下载
            }
        }

        /// <summary>
        ///     文件下载完成时，修改文件列表
        /// </summary>
        /// <param name="fileDownLoadProperty"></param>
        public async Task CompletedDeleteFile(FileDownLoadProperty fileDownLoadProperty)
        {
            // Only completed items are affected; this removes the JSON record and the downloaded
            // file from the folder.
            if (fileDownLoadProperty.IsCompelete)
            {
                await DeleteCanceldFileAsync(fileDownLoadProperty); //删除文件
            }
        }

        /// <summary>
        /// 暂停所有任务
        /// </summary>
        public void PausingAllFileDownLoad()
        {
            // Flags running items as paused so their loops stop and save their position, then
            // empties the dictionary and the task queue so no queued download starts later.
            if (_currentDownLoadingDic.Values.Any())
            {
                IEnumerable<FileDownLoadProperty> pausingItems =
                    _currentDownLoadingDic.Values.Where(item => item.IsStart);
                _currentDownLoadingDic.Clear();
                _taskCollection.ClearAll();
                foreach (FileDownLoadProperty item in pausingItems)
                {
                    item.IsPaused = true;
                }
            }
        }

        #endregion

        #endregion

        #region 静态方法

        /// <summary>
        /// Runs once, when the instance is created. For every unfinished record whose file exists,
        /// the saved byte count is replaced by the real file length, so the next range request
        /// starts where the data on disk ends. The whole list is then written back.
        /// </summary>
        private static async Task InitModifyDownLoadSizeAsync()
        {
            using (await AsyncLock.LockAsync())
            {
                List<FileDownLoadProperty> allStopList =
                    await JsonFileOperateHelper.GetAllItemsAsync<FileDownLoadProperty>(DownLoadJsonFile);
                foreach (FileDownLoadProperty item in allStopList)
                {
                    if (item.IsCompelete || !File.Exists(_downLoadFileDic + item.FileName))
                    {
                        continue;
                    }

                    var fileInfo = new FileInfo(_downLoadFileDic + item.FileName);
                    item.DownLoadByteSize = fileInfo.Length;
                }

                await JsonFileOperateHelper.CoverFile(DownLoadJsonFile, allStopList);
            }
        }

        /// <summary>
        /// 获取当前暂停的项目列表
        /// </summary>
        /// <returns></returns>
        private async Task<List<FileDownLoadProperty>> GetPausingFileInfoAsync()
        {
            // Unfinished records count as paused here, since running items are kept in memory;
            // callers must hold AsyncLock.
            List<FileDownLoadProperty> allFileList =
                await JsonFileOperateHelper.GetAllItemsAsync<FileDownLoadProperty>(DownLoadJsonFile);
            return allFileList.Where(item => !item.IsCompelete).ToList();
        }

        /// <summary>
        ///     添加到缓存
        /// </summary>
        /// <param name="fileDownLoadProperty"></param>
        private async Task KeepFileToJsonAsync(FileDownLoadProperty fileDownLoadProperty)
        {
            // The predicate matches on FileId, so calling this again for an item already recorded
            // leaves the file as it is.
            using (await AsyncLock.LockAsync())
            {
                await
                    JsonFileOperateHelper.AddListItemToFileIfNotExistAsync(DownLoadJsonFile, fileDownLoadProperty,
                        item => item.FileId.Equals(fileDownLoadProperty.FileId));
            }
        }

        /// <summary>
        ///     判断文件是否存在
        /// </summary>
        /// <param name="fileDownLoadProperty"></param>
        /// <returns></returns>
        private async Task<bool> IsFileExistsAsync(FileDownLoadProperty fileDownLoadProperty)
        {
            //des Json
            bool isItemExists =
                await
                    JsonFileOperateHelper.IsItemExistsAsync<FileDownLoadProperty>(DownLoadJsonFile,
                        item => item.FileId.Equals(fileDownLoadProperty.FileId));
            return isItemExists;
        }

        /// <summary>
        ///     以文件Id为键更新到JSON文件
        /// </summary>
        /// <param name="fileDownLoadProperty"></param>
        private async Task UpdateToJsonFileAsync(FileDownLoadProperty fileDownLoadProperty)
        {
            // Replaces the stored record whose FileId matches with the current state of the
            // object, including byte counts, flags and size fields.
            using (await AsyncLock.LockAsync())
            {
                await
                    JsonFileOperateHelper.UpdateItemAsync(DownLoadJsonFile,
                        item => item.FileId.Equals(fileDownLoadProperty.FileId), fileDownLoadProperty);
            }
        }

        /// <summary>
        ///     删除Json文件记录，文件记录
        /// </summary>
        /// <param name="fileDownLoadProperty"></param>
        private async Task DeleteCanceldFileAsync(FileDownLoadProperty fileDownLoadProperty)
        {
            using (await AsyncLock.LockAsync())
            {
                FileDownLoadProperty removedItem =
                    await
                        JsonFileOperateHelper.RemoveItemFromListAsync<FileDownLoadProperty>(DownLoadJsonFile,
                            item => item.FileId.Equals(fileDownLoadProperty.FileId));
                // The file on disk is deleted only when a JSON record was actually removed; an
                // item with no record keeps its file.
                if ((removedItem != null) && File.Exists(_downLoadFileDic + fileDownLoadProperty.FileName))
                {
                    File.Delete(_downLoadFileDic + fileDownLoadProperty.FileName);
                }
            }
        }

        /// <summary>
        ///     解决文件名重复
        /// </summary>
        /// <param name="fileDownLoadProperty"></param>
        private async Task DealWithFileNameAsync(FileDownLoadProperty fileDownLoadProperty)
        {
            bool fileExists;
            using (await AsyncLock.LockAsync())
            {
                // The lock only covers the disk check; the check for names in use below runs
                // outside it.
                fileExists = File.Exists(_downLoadFileDic + fileDownLoadProperty.FileName);
            }

            // A name counts as taken if a file with it already exists in the download folder, or
            // if another item in the dictionary uses it.
            if (fileExists ||
                (_currentDownLoadingDic.Values.FirstOrDefault(item => item.FileName.Equals(fileDownLoadProperty.FileName)) != null))
            {
                string fileName = fileDownLoadProperty.FileName;
                // Matches names ending in "(digits)" followed by a dot and an extension, so
                // "a(2).txt" matches but "a.txt" and a name without a dot such as "a(2)" do not.
                const string regexstr = @"^[\s\S]*\(\d*\)\.\S*$";
                if (Regex.IsMatch(fileName, regexstr))
                {
                    int separatorIndex = fileName.LastIndexOf("(", StringComparison.Ordinal);
                    int less = fileName.LastIndexOf(")", StringComparison.Ordinal);
                    // Takes the digits between the last "(" and the last ")" and adds one:
                    // "a(2).txt" becomes "a(3).txt".
                    int number = Convert.ToInt32(fileName.Substring(separatorIndex + 1, less - separatorIndex - 1));
                    number++;
                    fileName = fileName.Substring(0, separatorIndex + 1) + number + fileName.Substring(less);
                    fileDownLoadProperty.FileName = fileName;
                    // The recursive call checks the new name again and keeps adding one until the
                    // name is free both on disk and in the dictionary.
                    await DealWithFileNameAsync(fileDownLoadProperty);
                }
                else
                {
                    // A name without the numbered form gets "(1)" before its last dot: "a.txt"
                    // becomes "a(1).txt", and "a" with no dot becomes "a(1)".
                    int dotIndex = fileName.LastIndexOf('.');
                    fileDownLoadProperty.FileName = dotIndex < 0
                        ? fileName + $"({1})"
                        : fileName.Substring(0, dotIndex) + $"({1})" + fileName.Substring(dotIndex);
                    await DealWithFileNameAsync(fileDownLoadProperty);
                }
            }
        }

        /// <summary>
        ///     获得文件大小或下载速度单位及后缀
        /// </summary>
        /// <param name="value">大小或下载速度</param>
        /// <returns>单位及后缀</returns>
        private Tuple<decimal, FileSizeEnum> SizeSuffix(long value)
        {
            // Callers pass lengths clamped with Math.Max, or byte counts and speeds that start at
            // zero, so this check holds on the normal path.
            if (value < 0)
            {
                throw new ArgumentException("byte必须大于0");
            }

            int mag = 0;
            decimal adjustedSize = value;
            // Divides by 1024 while the value rounded to one decimal is at least 1000: 1,500,000
            // becomes 1464.84 and then about 1.43, with magnitude 2. The rounding means 999.96 is
            // also divided, so the result does not show as 1000 of the smaller unit.
            while (Math.Round(adjustedSize, 1) >= 1000)
            {
                adjustedSize /= 1024;
                mag += 1;
            }

            // The returned number is not rounded; the count of divisions is cast straight to
            // FileSizeEnum.
            return new Tuple<decimal, FileSizeEnum>(adjustedSize, (FileSizeEnum)mag);
        }

        #endregion
    }

    /// <summary>
    /// Carries the finished item to handlers of OnAnyFileDownLoadCompletedEvent.
    /// </summary>
    public class DownLoadCoreArgs : EventArgs
    {
        public DownLoadCoreArgs(FileDownLoadProperty fileDownLoadProperty)
        {
            FileDownLoadProperty = fileDownLoadProperty;
        }

        public FileDownLoadProperty FileDownLoadProperty { get; }
    }
}
