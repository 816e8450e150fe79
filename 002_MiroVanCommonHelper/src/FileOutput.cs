/*
 * Writes messages through one log4net logger named "Test", created once in the static constructor.
 */
using log4net;

namespace MiroVan.CommonHelper
{
    public class FileOutput
    {
        private static ILog log;

        /// <summary>
        /// 构造初始化log日志
        /// </summary>
        static FileOutput()
        {
            log = LogManager.GetLogger("Test");
        }

        /// <summary>
        /// 将此刻消息写入到Log文件中
        /// </summary>
        /// <param name="logInfo"></param>
        public static void WriteLog(string logInfo)
        {
            // Every message goes out at Error level, whatever its content.
            log.Error(logInfo);
        }
    }
}
