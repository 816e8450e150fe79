namespace MiroVan.Model
{
    /// <summary>
    /// 数据业务层接口返回数据实体
    /// </summary>
    public class BllResponseDataModel<T>
    {
        /// <summary>
        /// 构造器
        /// </summary>
        public BllResponseDataModel()
        {
            Success = false;
            Result = default(T);
        }
        /// <summary>
        /// 数据服务调用成功标记
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 结果
        /// </summary>
        public T Result { get; set; }

        /// <summary>
        /// 原因
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// 将当前对象装换到object对象
        /// </summary>
        /// <param name="value">当前T对象</param>
        public static implicit operator BllResponseDataModel<object>(BllResponseDataModel<T> value)
        {
            return new BllResponseDataModel<object>() { Reason = value.Reason, Result = value.Result, Success = value.Success };
        }
    }
}
