/*
 * Base for validating form models, implementing IDataErrorInfo by running the data-annotation
 * attributes of the requested property, but only while EnableValidate is true, so fields show no
 * errors while the user types. ValidateProperties and ValidateAll switch validation on and check
 * attributes through the TypeContent built for the runtime type. They raise PropertyChanged for
 * each failing property so listeners query the indexer while it is still active, then switch it
 * off again. SetErrorInfo separately queues one message for one property, which the indexer
 * returns once.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using MiroVan.CommonHelper.TypeReflector;

namespace MiroVan.Model
{
    /// <summary>
    /// 校验模型的基类
    /// </summary>
    public class ValidateModelBase : ObservableObject, System.ComponentModel.IDataErrorInfo
    {
        #region 私有成员
        /// <summary>
        /// 实体类型
        /// </summary>
        private readonly Type _thisType;

        /// <summary>
        /// 实体类型信息
        /// </summary>
        private readonly TypeContent _typeContent;

        /// <summary>
        /// 有错误的属性列表
        /// </summary>
        private List<string> _validateProperties;

        /// <summary>
        /// 需要设置的属性名称
        /// </summary>
        private string _propertyName;

        /// <summary>
        /// 错误信息
        /// </summary>
        private string _errMessage;

        #endregion 私有成员

        #region 公共功能
        /// <summary>
        /// 是否允许校验
        /// </summary>
        public bool EnableValidate { get; set; }
        /// <summary>
        /// 构造器
        /// </summary>
        public ValidateModelBase()
        {
            // GetType gives the derived form type, so the attributes found are those on the
            // subclass properties.
            _thisType = GetType();

            _typeContent = new TypeContent(_thisType);

            EnableValidate = false;
        }

        /// <summary>
        /// 批量验证属性
        /// </summary>
        /// <param name="propeytyNames">属性名称列表</param>
        public bool ValidateProperties(params string[] propeytyNames)
        {
            EnableValidate = true;

            var propertyInfos = _typeContent.GetPropertyInfos(_thisType);

            // A fresh list per call, so failures from earlier runs are not carried over.
            _validateProperties = new List<string>();

            foreach (var prop in propertyInfos)
            {
                if (propeytyNames.Contains(prop.Name))
                {
                    var validateAttributes = _typeContent.GetValidationAttributes(_thisType, prop.Name);

                    var propValue = prop.GetValue(this, null);

                    // Counts the attributes whose IsValid(value) is false; one failure is enough
                    // to flag the property.
                    var result = validateAttributes.Count(v => !(v.IsValid(propValue)));

                    if (result > 0)
                    {
                        _validateProperties.Add(prop.Name);

                        RaisePropertyChanged(prop.Name);
                    }
                }
            }
            // Switched off again so later indexer reads stop reporting attribute errors until the
            // next validation call.
            EnableValidate = false;
            if (_validateProperties.Count > 0)
                return false;
            return true;
        }

        /// <summary>
        /// 全部属性校验
        /// </summary>
        public bool ValidateAll()
        {
            try
            {
                EnableValidate = true;

                var propertyInfos = _typeContent.GetPropertyInfos(_thisType);

                _validateProperties = new List<string>();

                foreach (var prop in propertyInfos)
                {
                    var validateAttributes = _typeContent.GetValidationAttributes(_thisType, prop.Name);

                    var propValue = prop.GetValue(this, null);

                    var result = validateAttributes.Count(v => !(v.IsValid(propValue)));

                    if (result > 0)
                    {
                        _validateProperties.Add(prop.Name);

                        RaisePropertyChanged(prop.Name);
                        // Stops at the first failing property, so only that one is flagged and
                        // notified, unlike ValidateProperties, which checks every named property.
                        break;
                    }
                }
                EnableValidate = false;
                if (_validateProperties.Count > 0)
                    return false;
                return true;
            }
            catch (Exception)
            {
                // Any exception during the check counts as a failed validation.
                return false;
            }
        }

        /// <summary>
        /// 设置一个错误信息
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        /// <param name="errMessage">错误信息</param>
        public void SetErrorInfo(string propertyName, string errMessage)
        {
            _propertyName = propertyName;
            _errMessage = errMessage;
            // Notifying the property makes listeners read the indexer, which returns this message.
            RaisePropertyChanged(propertyName);
        }
        #region IDataErrorInfo 成员

        /// <summary>
        /// 触发改属性，验证属性值
        /// </summary>
        /// <param name="columnName">属性名</param>
        public string this[string columnName]
        {
            get
            {
                if (!string.IsNullOrEmpty(_propertyName) && columnName.Equals(_propertyName))
                {
                    // Clearing the name makes the message one-shot, so the next read for the same
                    // property falls through to normal validation. A second SetErrorInfo before
                    // that read replaces the first.
                    _propertyName = string.Empty;
                    return _errMessage;
                }
                // Without a pending manual message and outside a validation call, every property
                // reports no error.
                if (!EnableValidate)
                    return null;
                var propertyInfo = _typeContent.GetPropertyInfo(_thisType, columnName);
                var validationAttributes = _typeContent.GetValidationAttributes(_thisType, columnName);
                var value = propertyInfo.GetValue(this, null);
                foreach (var validationAttribute in validationAttributes)
                {
                    if (!validationAttribute.IsValid(value))
                    {
                        // Returns the first failing attribute's message; for UserLogin, an empty
                        // UserName yields its Required text.
                        return validationAttribute.ErrorMessage; //获取属性的特性，查看属性值是否满足设置的特性的要求
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// 错误信息，未使用
        /// </summary>
        public string Error
        {
            // Always null, so object-level errors are never reported.
            get { return null; }
        }
        #endregion IDataErrorInfo 成员

        #endregion 公共功能


    }
}
