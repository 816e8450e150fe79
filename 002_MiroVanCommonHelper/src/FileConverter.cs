/*
 * Converts a Word document to PDF with Aspose.Words, loading sourcePath and saving to targetPath.
 */
using Aspose.Words;
using System;

namespace MiroVan.CommonHelper
{
    /// <summary>
    /// 文件格式转换
    /// </summary>
    public class FileConverter
    {
        /// <summary>
        /// 该方法用于Word转换为PDf格式
        /// </summary>
        /// <param name="sourcePath">需要转换文件路径全名</param>
        /// <param name="targetPath">转换完成后的保存路径</param>
        /// <returns></returns>
        public static bool WordToPdf(string sourcePath, string targetPath)
        {
            var result = false;
            try
            {
                var doc = new Document(sourcePath);
                doc.Save(targetPath, SaveFormat.Pdf);
                result = true;
            }
            catch (Exception)
            {
                // Any load or save failure is reported only as false; the exception itself is
                // discarded.
                result = false;
            }
            return result;
        }
    }
}
