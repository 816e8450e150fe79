/*
 * Keeps one ConfigurationModel in a static property, backed by a SharpConfig file in a fixed
 * folder on drive D. LoadConfigurationFile must run first. It creates the folder and an empty file
 * if they are absent, reads the file, and then either seeds defaults or maps the stored section
 * onto the model. ModifyConfiguration then applies a caller's change to that same shared instance
 * and rewrites the file. LoadConfigurationFile also calls it to reset settings after a version
 * change.
 */
using SharpConfig;
using System;
using System.IO;

namespace MiroVan.CommonHelper
{
    //私有配置文件操作
    public class ConfigurationFileOperate
    {
        /// <summary>
        /// 私有配置文件位置
        /// </summary>
        private const string ConfigurationFilePath = @"D:\MiroVanConfigInfo\NomalConfig.cfg";

        /// <summary>
        /// 私有配置文件文件夹
        /// </summary>
        private const string ConfigurationFileDic = @"D:\MiroVanConfigInfo";

        /// <summary>
        /// 私有配置文件SectionName节点
        /// </summary>
        private const string ConfigurationSectionName = "NomalConfigurationModel";

        /// <summary>
        /// 当前版本
        /// </summary>
        private static readonly string CurrentVersion = ConfigurationHelper.CurrentVersion;

        /// <summary>
        /// 私有配置文件的对象
        /// </summary>
        public static ConfigurationModel ConfigurationModel { get; private set; }


        /// <summary>
        /// 加载私有配置文件
        /// </summary>
        public static void LoadConfigurationFile()
        {
            //由于是第一次获取私有配置文件, 需要将文件夹, 配置文件创建
            if (!Directory.Exists(ConfigurationFileDic))
            {
                Directory.CreateDirectory(ConfigurationFileDic);
            }
            if (!File.Exists(ConfigurationFilePath))
            {
                // Close releases the handle from File.Create at once, so the OpenRead below can
                // open the file. The new file is empty, so it loads with no sections and falls
                // into the defaults branch.
                File.Create(ConfigurationFilePath).Close();
            }
            //加载配置文件
            Configuration configuration;
            using (var fileStream = File.OpenRead(ConfigurationFilePath))
            {
                configuration = Configuration.LoadFromStream(fileStream);
            }
            //当配置文件存在配置节点时, 直接赋值, 否则添加配置节点
            if (!configuration.Contains(ConfigurationSectionName))
            {
                // Defaults are used for a first run or for a file missing this section;
                // UseScreenCaptureCameraName is left null.
                ConfigurationModel = new ConfigurationModel()
                {
                    CurrentVersion = CurrentVersion,
                    IsCanJumpEquipmentDetection = false,
                    IsNotifyUserFileOperateWay = true,
                    VirtualRoomRestPlayVedioFilePath = ConfigurationHelper.DefaultVirtualRoomRestPlayVedioFilePath
                };

                configuration.Add(Section.FromObject(ConfigurationSectionName, ConfigurationModel));
                configuration.SaveToFile(ConfigurationFilePath);
            }
            else
            {
                ConfigurationModel = configuration[ConfigurationSectionName].ToObject<ConfigurationModel>();
            }

            //当保存的版本不同时, 表明程序已更新, 重置配置文件
            if (ConfigurationModel.CurrentVersion != CurrentVersion)
            {
                // A saved version that differs from the running one, say 1.0.3 against 1.0.4,
                // resets four settings, while UseScreenCaptureCameraName keeps whatever was
                // loaded. ModifyConfiguration writes the file again right after this delete.
                File.Delete(ConfigurationFilePath);
                ModifyConfiguration(model =>
                {
                    model.CurrentVersion = CurrentVersion;
                    model.IsCanJumpEquipmentDetection = false;
                    model.IsNotifyUserFileOperateWay = true;
                    model.VirtualRoomRestPlayVedioFilePath = ConfigurationHelper.DefaultVirtualRoomRestPlayVedioFilePath;
                });
            }
        }


        /// <summary>
        /// 修改私有配置文件
        /// </summary>
        /// <param name="action"></param>
        public static void ModifyConfiguration(Action<ConfigurationModel> action)
        {
            if (action != null)
            {
                // Runs against the shared ConfigurationModel, which is null until
                // LoadConfigurationFile has run. A null action just saves the current model
                // unchanged.
                action(ConfigurationModel);
            }
            
            // A fresh Configuration holds only this one section, so saving it replaces the whole
            // file and any other sections in it are not kept.
            var configuration = new Configuration();
            configuration.Add(Section.FromObject(ConfigurationSectionName, ConfigurationModel));
            configuration.SaveToFile(ConfigurationFilePath);
        }
    }


    public class ConfigurationModel
    {

        /// <summary>
        /// 使用的摄像头名称
        /// </summary>
        public string UseScreenCaptureCameraName { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        public string CurrentVersion { get; set; }

        /// <summary>
        /// 是否能跳过设备检测
        /// </summary>
        public bool IsCanJumpEquipmentDetection { get; set; }

        /// <summary>
        /// 虚拟教室休息视频文件地址
        /// </summary>
        public string VirtualRoomRestPlayVedioFilePath { get; set; }

        /// <summary>
        /// 是否通知用户文件操作方式
        /// </summary>
        public bool IsNotifyUserFileOperateWay { get; set; }

    }
}
