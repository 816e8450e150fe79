/*
 * Checks that starting the host registers the service interfaces in the IoC container, leaves a
 * valid AutoMapper configuration, writes the settings file and loads the emojis. It then
 * round-trips a setting through the settings file. Both tests call TestHost.Start, which does its
 * work only on the first call. Test parallelization is off for the assembly, so the shared
 * settings file and the static ConfigurationModel are used by one test at a time.
 */
using System.IO;
using AutoMapper;
using MiroVan.CommonHelper;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices.Base;
using MiroVan.IServices.Comment;
using MiroVan.IServices.Course;
using MiroVan.IServices.Live;
using MiroVan.IServices.User;
using Xunit;

namespace MiroVan.Tests
{
    public class StartupTests
    {
        /// <summary>
        /// On Linux the backslashes make this one plain file name, which File.Exists looks up in
        /// the working folder that TestHost.Start switches to.
        /// </summary>
        private const string SettingsFile = @"D:\MiroVanConfigInfo\NomalConfig.cfg";

        [Fact]
        public void OnStartRegistersServicesMapsAndLoadsSettingsAndEmojis()
        {
            TestHost.Start();

            Assert.NotNull(IocManager.Current.Resolve<IBaseService>());
            Assert.NotNull(IocManager.Current.Resolve<ICommentService>());
            Assert.NotNull(IocManager.Current.Resolve<ICourseService>());
            Assert.NotNull(IocManager.Current.Resolve<ICurriculumService>());
            Assert.NotNull(IocManager.Current.Resolve<ILiveService>());
            Assert.NotNull(IocManager.Current.Resolve<IUserLoginService>());
            Assert.NotNull(IocManager.Current.Resolve<IUserService>());
            Mapper.AssertConfigurationIsValid();

            Assert.True(File.Exists(SettingsFile));
            Assert.Equal(ConfigurationHelper.CurrentVersion, ConfigurationFileOperate.ConfigurationModel.CurrentVersion);
            Assert.True(EmojiHelper.EmojiDic.Count > 0);
        }

        [Fact]
        public void SettingsAreReadBackAndResetWhenTheStoredVersionDiffers()
        {
            TestHost.Start();

            ConfigurationFileOperate.ModifyConfiguration(m => m.UseScreenCaptureCameraName = "Cam 2");
            // Seeing the new camera name after reloading from disk shows that ModifyConfiguration
            // saved the change.
            ConfigurationFileOperate.LoadConfigurationFile();
            Assert.Equal("Cam 2", ConfigurationFileOperate.ConfigurationModel.UseScreenCaptureCameraName);
            // The flag that was not touched keeps its true value, so saving one setting did not
            // reset the others.
            Assert.True(ConfigurationFileOperate.ConfigurationModel.IsNotifyUserFileOperateWay);

            ConfigurationFileOperate.ModifyConfiguration(m =>
            {
                m.CurrentVersion = "0.9";
                m.IsCanJumpEquipmentDetection = true;
            });
            // A stored version older than the program's makes the load reset the file: the version
            // comes back as the current one, and the flag saved with it falls back to false.
            ConfigurationFileOperate.LoadConfigurationFile();
            Assert.Equal(ConfigurationHelper.CurrentVersion, ConfigurationFileOperate.ConfigurationModel.CurrentVersion);
            Assert.False(ConfigurationFileOperate.ConfigurationModel.IsCanJumpEquipmentDetection);
        }
    }
}
