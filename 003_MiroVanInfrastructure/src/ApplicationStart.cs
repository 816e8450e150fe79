/*
 * Runs start-up in order: builds the Autofac container via IocManager, registers AutoMapper
 * profiles, then loads configuration and the emoji dictionary.
 */
using MiroVan.CommonHelper;
using MiroVan.Infrastructure.AutoMapper;
using MiroVan.Infrastructure.DI;

namespace MiroVan.Infrastructure
{
    public class ApplicationStart
    {
        public static void OnStart()
        {
            // Set before IocManager.Current, which otherwise throws NotImplementedException.
            IocManager.AutofacRegister = new AutoFacInit();
            IocManager.Current.Initialize();

            AutoMapperInit.RegisterAutoMapper();

            ConfigurationFileOperate.LoadConfigurationFile();
            EmojiHelper.InitEmojiDic();
        }
    }

    public static class RegisterPersonalDi
    {
        public static void Register(Autofac.ContainerBuilder builder)
        {
        }
    }
}
