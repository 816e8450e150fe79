/*
 * Size and speed units in ascending order, from Bytes as 0 up to YB as 8.
 */
namespace MiroVan.CommonHelper.FileOperator.FilDownLoad
{
    /// <summary>
    /// 文件下载相关
    /// </summary>
    public enum FileSizeEnum
    {
        Bytes = 0,
        KB = 1,
        MB = 2,
        GB = 3,
        TB = 4,
        PB = 5,
        EB = 6,
        ZB = 7,
        YB = 8
    }
}
