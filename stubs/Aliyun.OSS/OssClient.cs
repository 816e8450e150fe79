// Replacement of the Aliyun OSS client members MiroVan calls (the object storage service cannot be
// reached here): objects are kept as files under the folder "OssObjects/<bucket>/<key>" of the
// working folder; uploads are copied in chunks, reporting progress, and can be cancelled.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Aliyun.OSS
{
    /// <summary>
    /// Empty in this stub, unlike the SDK's ObjectMetadata, which carries headers such as
    /// ContentType and ContentLength; the metadata a request holds is never written with the object
    /// here.
    /// </summary>
    public class ObjectMetadata
    {
    }

    public class StreamTransferProgressArgs : EventArgs
    {
        public StreamTransferProgressArgs(long transferredBytes, long totalBytes)
        {
            TransferredBytes = transferredBytes;
            TotalBytes = totalBytes;
        }

        public long TransferredBytes { get; }
        public long TotalBytes { get; }
        public int PercentDone => TotalBytes == 0 ? 100 : (int)(TransferredBytes * 100 / TotalBytes);
    }

    public class PutObjectRequest
    {
        public PutObjectRequest(string bucketName, string key, Stream content, ObjectMetadata metadata)
        {
            BucketName = bucketName;
            Key = key;
            Content = content;
            Metadata = metadata;
        }

        public string BucketName { get; }
        public string Key { get; }
        public Stream Content { get; }
        public ObjectMetadata Metadata { get; }

        public event EventHandler<StreamTransferProgressArgs> StreamTransferProgress;

        internal void OnProgress(long transferred, long total) => StreamTransferProgress?.Invoke(this, new StreamTransferProgressArgs(transferred, total));
    }

    public class OssClient
    {
        public OssClient(Uri endpoint, string accessKeyId, string accessKeySecret, string securityToken)
        {
            if (string.IsNullOrEmpty(accessKeyId) || string.IsNullOrEmpty(accessKeySecret)) throw new ArgumentException("access key");
        }

        private static string PathOf(string bucketName, string key) => Path.Combine(Path.GetFullPath("OssObjects"), bucketName, key);

        public async Task<HttpResponseMessage> PutObjectAsync(PutObjectRequest request, CancellationToken cancellationToken)
        {
            var path = PathOf(request.BucketName, request.Key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var total = request.Content.Length - request.Content.Position;
            var buffer = new byte[81920];
            long done = 0;
            try
            {
                using (var file = File.Create(path))
                {
                    int read;
                    while ((read = await request.Content.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        await file.WriteAsync(buffer, 0, read, cancellationToken);
                        request.OnProgress(done += read, total);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                File.Delete(path);
                throw;
            }
            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        public void DeleteObject(string bucketName, string key) => File.Delete(PathOf(bucketName, key));
    }
}
