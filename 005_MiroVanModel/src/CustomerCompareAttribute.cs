/*
 * Validation attribute that passes only when the decorated value and another property of the same
 * object have equal string forms; the other property is found by exact name through reflection.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace MiroVan.Model
{
    /// <summary>
    /// 自定义两个属性的比较
    /// </summary>
    public class CustomerCompareAttribute : ValidationAttribute
    {
        private readonly string _propertyName;
        private readonly string _errorMessage;

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <param name="errorMessage">错误提示</param>
        public CustomerCompareAttribute(string propertyName, string errorMessage)
        {
            _propertyName = propertyName;
            _errorMessage = errorMessage;
        }

        /// <summary>
        /// 重写验证方法
        /// </summary>
        /// <param name="value">属性值</param>
        /// <param name="validationContext">验证容器</param>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A missing context or a null value is always reported as an error, so this also acts
            // as a required check.
            if (validationContext == null || value == null)
            {
                return new ValidationResult(_errorMessage);
            }
            else
            {
                var otherValuePropertyInfo = validationContext.ObjectType.GetProperties().FirstOrDefault(s => s.Name.Equals(_propertyName));
                var otherValue = otherValuePropertyInfo.GetValue(validationContext.ObjectInstance, null);
                if (otherValue == null)
                {
                    return new ValidationResult(_errorMessage);
                }
                // Both sides go through Convert.ToString, so an int 5 and the string "5" count as
                // equal, while "abc" and "ABC" do not.
                if (!(System.Convert.ToString(value).Equals(System.Convert.ToString(otherValue))))
                {
                    return new ValidationResult(_errorMessage);
                }
                else
                {
                    // default(ValidationResult) is null, which the validation framework reads as
                    // success.
                    return default(ValidationResult);
                }
            }
        }
    }
}
