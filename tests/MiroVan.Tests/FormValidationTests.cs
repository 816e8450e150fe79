/*
 * Checks that form validation raises each property it checks and exposes that property's error
 * through the model's string indexer. It covers the registration form as a whole and chosen fields
 * of the password-reset form. The Errors helper subscribes before validating and records
 * model[name] at the moment each property is raised, so a test reads what a bound view would show.
 * Clearing the dictionary between runs keeps earlier results out of later asserts.
 */
using System.Collections.Generic;
using MiroVan.Model;
using MiroVan.Model.UserLogin;
using Xunit;

namespace MiroVan.Tests
{
    public class FormValidationTests
    {
        /// <summary>
        /// Reads the error of each property as a WPF binding does: when the property is raised.
        /// </summary>
        private static Dictionary<string, string> Errors(ValidateModelBase model)
        {
            var errors = new Dictionary<string, string>();
            // The handler writes by key, so a property raised twice keeps only its last error. The
            // dictionary stays attached to the model, so callers clear it between runs rather than
            // calling Errors again, which would add a second handler.
            model.PropertyChanged += (s, e) => errors[e.PropertyName] = model[e.PropertyName];
            return errors;
        }

        [Fact]
        public void RegisterFormReportsTheFirstBadFieldAndNothingForGoodInput()
        {
            var model = new UserRegister { Account = "", Password = "123456", ValidateCode = "1234" };
            var errors = Errors(model);
            Assert.False(model.ValidateAll());
            Assert.Equal("不能为空", errors["Account"]);

            model.Account = "12345678901";
            errors.Clear();
            Assert.False(model.ValidateAll());
            Assert.Equal("手机号不正确", errors["Account"]);

            model.Account = "1,123456789";
            errors.Clear();
            Assert.False(model.ValidateAll());
            Assert.Equal("手机号不正确", errors["Account"]);

            model.Account = "17712345678";
            errors.Clear();
            Assert.True(model.ValidateAll());

            model.Account = "13800000001";
            errors.Clear();
            Assert.True(model.ValidateAll());
            Assert.Empty(errors);
        }

        [Fact]
        public void ForgetPwdFormValidatesTheNamedFields()
        {
            var model = new UserForgetPwd { Account = "13800000001", Password = "123", ValidateCode = "" };
            var errors = Errors(model);
            Assert.False(model.ValidateProperties("Password", "ValidateCode"));
            Assert.Equal("最少6位", errors["Password"]);
            Assert.Equal("不能为空", errors["ValidateCode"]);
            // Account was not named to ValidateProperties, so it was never raised and has no entry
            // here.
            Assert.False(errors.ContainsKey("Account"));

            model.Password = "123456";
            model.ValidateCode = "1234";
            errors.Clear();
            Assert.True(model.ValidateProperties("Account", "Password", "ValidateCode"));
            Assert.Empty(errors);
        }
    }
}
