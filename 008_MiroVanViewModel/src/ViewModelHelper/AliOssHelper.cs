/*
 * Uploads files to one fixed OSS bucket and deletes objects from it, using temporary credentials
 * fetched from the base service. The helper is a lazily built singleton.
 * CreateAliOssHelperSingleton runs InitOssClient under an async lock and caches the instance only
 * when an OssClient was actually created. The public UploadFileAsync validates arguments, builds
 * an object key, and then takes one of three semaphore slots. It passes control to the private
 * overload, which checks the file size, streams the file with progress reporting and returns
 * success as a bool. A cancelled upload deletes whatever was stored under the new key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Aliyun.OSS;
using MiroVan.CommonHelper.AsyncHelp;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Model.Base;
using MiroVan.IServices.Base;
using MiroVan.Infrastructure.DI;

namespace MiroVan.ViewModel.ViewModelHelper
{
    public class AliOssHelper
    {
        /// <summary>
        /// Both the initial and maximum count of the semaphore, so at most three uploads run at
        /// once across all callers of the singleton.
        /// </summary>
        private const int MaxThread = 3;
        private AliOssAccessOauthModel _accessOauthModel;
        private OssClient _ossClient;

        private readonly string _endpoint = "http://oss-cn-shenzhen.aliyuncs.com";
        private readonly string _bucket = "mirovan-private";
        /// <summary>
        /// Starts empty and nothing here adds to it; while it is empty, every suffix passes the
        /// check in UploadFileAsync.
        /// </summary>
        private readonly List<string> _legalSuffix;

        private readonly IBaseService _baseService = IocManager.Current.ResolveOptional<IBaseService>();
        /// <summary>
        /// 500*1024*1024 = 524,288,000 bytes, compared against the file's length before upload.
        /// </summary>
        private readonly long _uplodaFileSizeLimit = 500*1024*1024; //文件大小上限
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(MaxThread, MaxThread);

        #region 单例

        private static AliOssHelper _ossHelper;
        private static readonly AsyncLock _asyncLock = new AsyncLock();

        private AliOssHelper()
        {
            _legalSuffix = new List<string>();
        }

        /// <summary>
        /// 创建 AliOssHelper 的异步单例
        /// </summary>
        /// <returns></returns>
        public static async Task<AliOssHelper> CreateAliOssHelperSingleton()
        {
            // The async lock keeps concurrent first callers from each building and initialising
            // their own client.
            using (await _asyncLock.LockAsync())
            {
                if (_ossHelper == null)
                {
                    var helper = new AliOssHelper();
                    await helper.InitOssClient();
                    // A helper without a client is returned but not cached, so the next call
                    // retries fetching credentials and creating the client.
                    if (helper._ossClient == null)
                        return helper;
                    _ossHelper = helper;
                }

                return _ossHelper;
            }
        }

        #endregion

        #region config

        private async Task InitOssClient()
        {
            if(_accessOauthModel == null)
                await GetAliOauthAccessModel();
            // The client is built only once credentials exist; it takes the key id, secret and
            // security token from the fetched model.
            if(_ossClient == null && _accessOauthModel != null)
                _ossClient = new OssClient(new Uri(_endpoint), _accessOauthModel.AccessKeyId,
                    _accessOauthModel.AccessKeySecret, _accessOauthModel.SecurityToken);
        }

        /// <summary>
        /// 获取阿里云上传授权并缓存
        /// </summary>
        /// <returns></returns>
        private async Task GetAliOauthAccessModel()
        {
            await CommandWrapper.Wrapper(
                async () => await _baseService.AliOssAauth(_bucket),
                (model =>
                {
                    // On failure the Reason is sent through the messenger under the exception
                    // token, and _accessOauthModel stays null, so no client is created.
                    if (model.Success)
                    {
                        _accessOauthModel = model.Result;
                        return;
                    }
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(model.Reason, CommonHelper.ConfigurationHelper.TokenExceptionHandler);
                }), "", "", "");
        }

        #endregion

        /// <summary>
        ///     上传文件（异步上传）
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="fileName"></param>
        /// <param name="courseId"></param>
        /// <param name="progressCallBack"></param>
        /// <param name="cancelSource"></param>
        /// <returns></returns>
        public  async Task<string> UploadFileAsync(string userId, string fileName, string courseId, Action<object , StreamTransferProgressArgs> progressCallBack,
            CancellationTokenSource cancelSource)
        {
            // cancelSource is not checked here, but the private overload reads its Token directly,
            // so it must be non-null; progressCallBack may be null.
            if (string.IsNullOrEmpty(userId))
                throw new ArgumentNullException(nameof(userId));
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException(nameof(fileName));
            if (string.IsNullOrEmpty(courseId))
                throw new ArgumentNullException(nameof(courseId));
            if (string.IsNullOrEmpty(courseId))
                throw new ArgumentNullException(nameof(courseId));

            // Format "N" gives 32 hex digits without hyphens, so two uploads of the same file name
            // never share a key.
            var rGuidStr = Guid.NewGuid().ToString("N");
            var suffix = Path.GetExtension(fileName);
            var rName = Path.GetFileNameWithoutExtension(fileName);
            // Drops one leading slash or backslash so the key gets no empty path segment after the
            // course id.
            if (rName.StartsWith("/") || rName.StartsWith("\\")) rName = rName.Substring(1);

            //限制文件类型
            if (_legalSuffix != null && _legalSuffix.Count > 0 && (!_legalSuffix.Contains(suffix)))
                throw new ArgumentException("不能上传指定文件（后缀名不合法）！");

            ////课件      MIROVAN_BUCKET/用户id/课程id/yyyyMMdd/xxw.xxw
            var newFileName = $"{userId}/{courseId}/{DateTime.Now:yyyyMMdd}/{rName}_{rGuidStr}{suffix}";
            try
            {
                // Waits for a free slot before any file is opened, so queued uploads hold no file
                // handles.
                await _semaphore.WaitAsync();
                var isSuccess = await UploadFileAsync(fileName, newFileName, progressCallBack, cancelSource);

                // A false result covers an oversized file, a non-success status and a
                // cancellation, and callers see it as an empty string.
                if (!isSuccess)
                    return "";

                return newFileName;
            }
            catch (Exception ex)
            {
                // Callers get a plain Exception carrying only the original message.
                throw new Exception(ex.Message);
            }
            finally
            {
                // Returns the slot whether the upload succeeded, failed or threw.
                _semaphore.Release();
            }
        }

        //单文件上传（异步）
        private async Task<bool> UploadFileAsync(string fileName, string newFileName,
            Action<object, StreamTransferProgressArgs> progressCallBack, CancellationTokenSource cancelSource)
        {
            //文件大小
            try
            {
                // FileShare.ReadWrite lets the file be read even while another handle has it open
                // for writing.
                using (var fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Position = 0;
                    if (fs.Length > _uplodaFileSizeLimit)
                    {
                        // The size limit is reported through a popup rather than an exception.
                        PopupHandler.PopupException("文件过大，不能超过500M！");
                        return false;
                    }

                    var putObjectRequest = new PutObjectRequest(_bucket, newFileName, fs, new ObjectMetadata());
                    //设置上传进度回调
                    putObjectRequest.StreamTransferProgress += (sender, args) =>
                    {
                        progressCallBack?.Invoke(sender, args);
                    };

                    //开始上传
                    using (var msgResponse = await _ossClient.PutObjectAsync(putObjectRequest, cancelSource.Token))
                    {
                        if (msgResponse.IsSuccessStatusCode)
                        {
                            return true;
                        }
                        return false;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // On cancellation the new key is deleted; if that delete throws, the exception
                // from DeleteFile propagates out of this catch.
                DeleteFile(newFileName);
                return false;
            }
        }
        
        public void DeleteFile(string key)
        {
            try
            {
                // Synchronous delete in the same bucket used for uploads.
                _ossClient.DeleteObject(_bucket, key);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
