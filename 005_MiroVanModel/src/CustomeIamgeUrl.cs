/*
 * Builds resized-image URLs by appending an x-oss-process=image/resize query to an absolute http
 * or https address, either as a percentage scale or as a width-and-height box. Both GetImage
 * overloads run UrlValidation first and return the input untouched when it fails. So null, empty,
 * relative, non-http(s) or already-queried URLs pass through without resizing and without any
 * argument check.
 */
using System;
using Newtonsoft.Json;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.Extension;
using System.Text;

namespace MiroVan.Model
{
    /// <summary>
    /// 定制化的图片服务，提供包括了图片缩放等功能
    /// </summary>
    public class CustomeIamgeUrl
    {
        /// <summary>
        /// 获得图片
        /// </summary>
        /// <param name="imageUrl">原图url</param>
        /// <param name="zoomRatio">缩放比例：1~1000，1-表示原图百分之1，1000-表示原图百分之1000</param>
        public static string GetImage(string imageUrl, int zoomRatio)
        {
            // Validation comes before the range check, so an invalid URL with zoomRatio 0 is
            // returned as is instead of throwing.
            if (UrlValidation(imageUrl) == false)
            {
                return imageUrl;
            }
            if (zoomRatio < 1 || zoomRatio > 1000)
            {
                throw new ArgumentOutOfRangeException("zoomRatio");
            }
            if (imageUrl.Contains("?"))
            {
                return string.Format("{0}/resize,p_{1}", imageUrl, zoomRatio);
            }
            else
            {
                return string.Format("{0}?x-oss-process=image/resize,p_{1}", imageUrl, zoomRatio);
            }
        }

        /// <summary>
        /// 获得图片
        /// </summary>
        /// <param name="imageUrl">原图url</param>
        /// <param name="width">宽度(图片实际宽度超过4096像素时，默认视为4096像素处理)：1~4096</param>
        /// <param name="height">高度(图片实际高度超过4096像素时，默认视为4096像素处理)：1~4096</param>
        /// <param name="limit">最长边限制</param>
        /// <param name="zoomType">缩放方式</param>
        /// <param name="color">填充底色</param>
        public static string GetImage(string imageUrl, int width, int height, bool limit = false, ZoomType zoomType = ZoomType.cut, string color = "000000")
        {
            if (UrlValidation(imageUrl) == false)
            {
                return imageUrl;
            }
            if (width < 1 || width > 4096)
            {
                throw new ArgumentOutOfRangeException("width");
            }
            if (height < 1 || height > 4096)
            {
                throw new ArgumentOutOfRangeException("height");
            }
            var sb = new StringBuilder();
            sb.Append(imageUrl);
            sb.Append(!imageUrl.Contains("?") ? "?x-oss-process=image/resize" : "/resize");
            // Parameters are appended in a fixed order: the mode from the ZoomType description,
            // then w and h, then limit. A limit of true appends limit_0 and false appends limit_1.
            sb.Append(string.Format(",m_{0}", zoomType.GetDescription()));
            sb.Append(string.Format(",w_{0},h_{1}", width, height));
            sb.Append(limit ? ",limit_0" : ",limit_1");
            if (zoomType == ZoomType.pad)
            {
                // Only the pad mode adds a fill colour, so color is ignored for every other mode.
                sb.Append(string.Format(",color_{0}", color));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 验证参数
        /// </summary>
        private static bool UrlValidation(string imageUrl)
        {
            if (string.IsNullOrEmpty(imageUrl))
            {
                return false;
            }
            // Any query string makes the URL count as invalid, so the caller gets it back
            // unchanged.
            if (imageUrl.Contains("?"))
            {
                return false;
            }
            Uri uri;
            if (!Uri.TryCreate(imageUrl, UriKind.Absolute, out uri) || (uri.Scheme.ToLowerInvariant() != "http" && uri.Scheme.ToLowerInvariant() != "https"))
            {
                return false;
            }
            return true;
        }
    }
}
