using Newtonsoft.Json;

namespace MiroVan.Services.Http
{
    public class ResponseDataModel<T>
    {
        /// <summary>
        /// 错误码
        /// </summary>
        public string errCode { get; set; }

        /// <summary>
        /// 是否调用接口成功
        /// </summary>
        public bool success;

        /// <summary>
        /// 错误原因
        /// </summary>
        public string reason { get; set; }

        /// <summary>
        /// 服务的数据结果
        /// </summary>
        public T result { get; set; }

        /// <summary>
        /// 对象ToString的重写
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
