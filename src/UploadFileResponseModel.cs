/*
 * Describes an uploaded file returned to callers and decides whether it is an image by matching
 * its extension against a shared, settable list. IsPicture may fill in Extension from FileName, so
 * later reads see the derived value.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 文件上传返回模型对象
    /// </summary>
    public class UploadFileResponseModel
    {
        /// <summary>
        /// 文件key
        /// </summary>
        [DefaultValue(null)]
        public string Key { get; set; }
        /// <summary>
        /// 文件名，不带后缀
        /// </summary>
        [DefaultValue(null)]
        public string FileName { get; set; }
        /// <summary>
        /// 文件后缀名
        /// </summary>
        [DefaultValue(null)]
        public string Extension { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>
        [DefaultValue(null)]
        public string ContentType { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        [DefaultValue(0)]
        public long? Size { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [DefaultValue(null)]
        public string Url { get; set; }
        /// <summary>
        /// 缩略图地址
        /// </summary>
        [DefaultValue(null)]
        public string ThumbUrl { get; set; }
        /// <summary>
        /// 状态标识。done:完成，error:错误
        /// </summary>
        [DefaultValue(null)]
        public string State { get; set; }

        /// <summary>
        /// 是否是图片，注意文件的Extension属性必须有后缀，如为空，将从文件名中提取后缀。
        /// </summary>
        /// <returns></returns>
        [DefaultValue(false)]
        public bool IsPicture()
        {
            // Extension is derived only when it is null or empty. A non-empty Extension is used as
            // it is, so one without a leading dot matches no entry in the list.
            if (string.IsNullOrEmpty(Extension))
            {
                if (string.IsNullOrEmpty(FileName))
                {
                    return false;
                }
                // The last dot is used, so "photo.tar.png" gives ".png", keeping the dot that the
                // list entries carry.
                var dotIndex = FileName.LastIndexOf('.');
                if (dotIndex < 0)
                {
                    return false;
                }

                Extension = FileName.Substring(dotIndex);
            }
            
            // Case is ignored, so ".PNG" matches ".png". ImageExtensions is static, so replacing
            // it changes the result for every instance.
            return ImageExtensions.Any(imageExt => imageExt.Equals(Extension, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// 图片后缀名
        /// </summary>
        public static string[] ImageExtensions { get; set; } = { ".jpg", ".png", ".gif", ".ico", ".jfif", ".jpeg", ".bmp", ".tga", ".svg", ".tif", ".webp" };
    }
}
