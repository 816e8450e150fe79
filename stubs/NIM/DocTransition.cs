// Plain stand-in for the NIM SDK's upload (NIM.Nos) and document transcoding (NIM.DocTransition)
// service. An uploaded document is kept in a local folder and in this client's document list; it is
// then reported transcoded (Completed) with its page count (the pages a PDF declares, else one).
// Rendering is the service's work: the stand-in serves its files over HTTP on this machine, at the
// NimDocumentUrl setting (default http://127.0.0.1:18082/): the kept source file, and for each page
// it reports a plain blank placeholder image.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using NIM.DocTransition;

namespace NIM.Nos
{
    public enum NIMNosUploadType { kNIMNosUploadTypeNormal, kNIMNosUploadTypeDocTransition }

    public class DocTransitionParams
    {
        public NIMNosUploadType UploadType { get; set; }
        public NIMDocTranscodingFileType SourceType { get; set; }
        public string TaskID { get; set; }
        public NIMDocTranscodingImageType PictureType { get; set; }
        public string TransitionFileName { get; set; }
        public string DocTransitionExt { get; set; }
    }

    public delegate void UploadCb(int rescode, string url, string jsonExtension, IntPtr userData);
    public delegate void UploadPrgCb(long uploadedSize, long fileSize, string jsonExtension, IntPtr userData);
    public delegate void UploadSpeedCb(long speed, string jsonExtension, IntPtr userData);
    public delegate void UploadInfoCb(long actualSize, long speed, string jsonExtension, IntPtr userData);

    public static class NosAPI
    {
        public static void UploadEx(string filePath, DocTransitionParams param, UploadCb resCb, IntPtr resUserData, UploadPrgCb prgCb, IntPtr prgUserData,
            UploadSpeedCb speedCb, IntPtr speedUserData, UploadInfoCb infoCb, IntPtr infoUserData)
        {
            // The whole file is taken in one step, so progress is reported once at full size, and
            // the speed and info callbacks are never called.
            ClientAPI.Later(() =>
            {
                if (!File.Exists(filePath))
                {
                    resCb?.Invoke(404, null, "{}", resUserData);
                    return;
                }
                var info = DocTransApi.Keep(filePath, param);
                var size = new FileInfo(filePath).Length;
                prgCb?.Invoke(size, size, "", prgUserData);
                resCb?.Invoke(200, DocTransApi.GetSourceFileUrl(info.UrlPrefix, info.SourceFileType), "{\"res_id\":\"" + info.ID + "\"}", resUserData);
                DocTransApi.Notify(info);
            });
        }

        /// <summary>
        /// This stub does nothing here, so an upload already started still completes and fires its
        /// callbacks.
        /// </summary>
        public static void StopUploadEx(string taskId, string jsonExtension) { }
    }
}

namespace NIM.DocTransition
{
    public enum NIMDocTranscodingState { Waiting, Processing, Completed, Failed, Renewal, kNIMDocTranscodingStateCompleted = Completed, Fail = Failed }
    public enum NIMDocTranscodingFileType { unknown, ppt, pptx, pdf }
    public enum NIMDocTranscodingImageType { kNIMDocTranscodingImageTypeJpg, web }
    public enum NIMDocTranscodingQuality { original, General, large }

    public class DocTransPicture
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class DocTransInfo
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Extension { get; set; }
        public string UrlPrefix { get; set; }
        public NIMDocTranscodingState TransitionState { get; set; }
        public NIMDocTranscodingImageType DestImageType { get; set; }
        public NIMDocTranscodingFileType SourceFileType { get; set; }
        public int PageNum { get; set; }
        public List<DocTransPicture> PictureList { get; set; }
    }

    public class DocTransInfoList
    {
        /// <summary>Documents from the requested position on; TransList holds the first of them.</summary>
        public int Count { get; set; }
        public List<DocTransInfo> TransList { get; set; }
    }

    public delegate void DocTransDelegate(int code, DocTransInfo info);
    public delegate void GetTransListDelegate(int code, DocTransInfoList list);

    public static class DocTransApi
    {
        private static readonly List<DocTransInfo> Documents = new List<DocTransInfo>();
        private static readonly string BaseUrl = (ConfigurationManager.AppSettings["NimDocumentUrl"] ?? "http://127.0.0.1:18082").TrimEnd('/') + "/";
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "nim-documents");
        // 16x9 white pages
        private static readonly byte[] BlankJpg = Convert.FromBase64String("/9j/2wBDAAEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQH/wAALCAAJABABAREA/8QAFQABAQAAAAAAAAAAAAAAAAAACgD/xAAUEAEAAAAAAAAAAAAAAAAAAAAA/9oACAEBAAA/AH8JJ//Z");
        private static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAABAAAAAJCAAAAAAeQfPuAAAAD0lEQVR42mP4jwYYBokAAOAHj3EdG5ZfAAAAAElFTkSuQmCC");
        private static HttpListener _listener;
        private static DocTransDelegate _notify;
        private static readonly object NotifyOrder = new object();

        internal static DocTransInfo Keep(string filePath, NIM.Nos.DocTransitionParams param)
        {
            Serve();
            var id = Guid.NewGuid().ToString("N");
            var folder = Directory.CreateDirectory(Path.Combine(Folder, id)).FullName;
            File.Copy(filePath, Path.Combine(folder, "source." + param.SourceType));
            var text = File.ReadAllText(filePath, Encoding.GetEncoding("ISO-8859-1"));
            var pages = param.SourceType == NIMDocTranscodingFileType.pdf ? Math.Max(1, Regex.Matches(text, @"/Type\s*/Page\b").Count) : 1;
            var info = new DocTransInfo
            {
                ID = id, Name = param.TransitionFileName, Extension = param.DocTransitionExt, UrlPrefix = BaseUrl + id,
                TransitionState = NIMDocTranscodingState.Completed, DestImageType = param.PictureType, SourceFileType = param.SourceType, PageNum = pages,
                PictureList = Enumerable.Range(0, pages).Select(i => new DocTransPicture { Width = 1280, Height = 720 }).ToList()
            };
            lock (Documents) Documents.Insert(0, info);
            return info;
        }

        // Like the SDK's one callback thread, notices are delivered one at a time.
        internal static void Notify(DocTransInfo info)
        {
            lock (NotifyOrder) _notify?.Invoke(200, info);
        }

        private static void Serve()
        {
            lock (Documents)
            {
                if (_listener != null) return;
                _listener = new HttpListener();
                _listener.Prefixes.Add(BaseUrl);
                _listener.Start();
            }
            ClientAPI.Later(() =>
            {
                while (true) Answer(_listener.GetContext());
            });
        }

        /// <summary>GET {id}/source.{type} gives the kept file, {id}/{quality}/{page}.jpg|png a blank page of 1..PageNum.</summary>
        private static void Answer(HttpListenerContext context)
        {
            var parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            DocTransInfo info;
            lock (Documents) info = Documents.FirstOrDefault(d => d.ID == parts[0]);
            byte[] body = null;
            int page;
            if (info != null && parts.Length == 2 && parts[1] == "source." + info.SourceFileType)
                body = File.ReadAllBytes(Path.Combine(Folder, info.ID, parts[1]));
            else if (info != null && parts.Length == 3 && int.TryParse(Path.GetFileNameWithoutExtension(parts[2]), out page) && page >= 1 && page <= info.PageNum)
                body = parts[2].EndsWith(".png") ? BlankPng : BlankJpg;
            context.Response.StatusCode = body == null ? 404 : 200;
            if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public static void RegisterNotifyCallback(DocTransDelegate cb) => _notify = cb;

        public static void GetTransitionInfo(string id, DocTransDelegate cb)
        {
            DocTransInfo info;
            lock (Documents) info = Documents.FirstOrDefault(d => d.ID == id);
            ClientAPI.Later(() => cb?.Invoke(info == null ? 404 : 200, info));
        }

        public static void GetTransitionInfoList(string lastId, int limit, GetTransListDelegate cb)
        {
            List<DocTransInfo> rest;
            lock (Documents) rest = Documents.SkipWhile(d => !string.IsNullOrEmpty(lastId) && d.ID != lastId).Skip(string.IsNullOrEmpty(lastId) ? 0 : 1).ToList();
            ClientAPI.Later(() => cb?.Invoke(200, new DocTransInfoList { Count = rest.Count, TransList = rest.Take(limit).ToList() }));
        }

        public static void DeleteTransition(string id, DocTransDelegate cb)
        {
            DocTransInfo info;
            lock (Documents)
            {
                info = Documents.FirstOrDefault(d => d.ID == id);
                Documents.Remove(info);
            }
            ClientAPI.Later(() => cb?.Invoke(info == null ? 404 : 200, info));
        }

        public static string GetSourceFileUrl(string urlPrefix, NIMDocTranscodingFileType fileType) => urlPrefix + "/source." + fileType;

        public static string GetPageUrl(string urlPrefix, NIMDocTranscodingImageType imageType, NIMDocTranscodingQuality quality, int page) =>
            urlPrefix + "/" + quality + "/" + page + (imageType == NIMDocTranscodingImageType.web ? ".png" : ".jpg");
    }
}
