using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using MiroVan.CommonHelper;
using MiroVan.Infrastructure;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiroVan.Tests
{
    /// <summary>
    /// Starts the program once for the whole run, as App does: ApplicationStart.OnStart() in a fresh
    /// working folder (the settings and download files live under "D:\..." relative to it here).
    /// </summary>
    public static class TestHost
    {
        private static readonly object Gate = new object();
        private static bool _started;
        private static Assembly _presentationCore;
        private static Assembly _presentationFramework;

        public static string WorkDir { get; private set; }

        public static void Start()
        {
            lock (Gate)
            {
                if (_started) return;
                // The test runner's AppDomain has its base folder without the trailing separator that a
                // started program's has, and the program appends file names to it.
                var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
                setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
                WorkDir = Path.Combine(Path.GetTempPath(), "mirovan-tests-" + Guid.NewGuid().ToString("N"));
                // The program's Windows paths ("D:\MiroVanUserInfo", "Config\emojis.json") are, on Linux,
                // plain names with a backslash in them: the folder the installer makes on drive D: is
                // made in the working folder, and the shipped Config/emojis.json is copied to the name
                // EmojiHelper opens.
                Directory.CreateDirectory(WorkDir);
                Directory.CreateDirectory(Path.Combine(WorkDir, ConfigurationHelper.DownLoadingDic));
                var baseDir = AppDomain.CurrentDomain.BaseDirectory;
                File.Copy(Path.Combine(baseDir, "Config", "emojis.json"), baseDir + @"Config\emojis.json", true);
                Environment.CurrentDirectory = WorkDir;
                // Mono's HttpUtility looks its encoder up in System.Web's configuration, which then stands in
                // for the tests' own (RequestBaseUrl and the other settings would be gone for later tests).
                System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
                // Mono has no PresentationCore. LivingCore declares an event of its BitmapImage (local
                // video frames, which the NIM stand-in never sends): an empty type of that name lets it load.
                // Nor PresentationFramework: the comment rows' border Thickness, set and never read here.
                AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                {
                    if (e.Name.StartsWith("PresentationFramework,")) return _presentationFramework ?? (_presentationFramework = Thickness());
                    if (!e.Name.StartsWith("PresentationCore,")) return null;
                    if (_presentationCore != null) return _presentationCore;
                    var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
                    assembly.DefineDynamicModule("PresentationCore").DefineType("System.Windows.Media.Imaging.BitmapImage", TypeAttributes.Public).CreateType();
                    return _presentationCore = assembly;
                };
                ApplicationStart.OnStart();
                _started = true;
            }
        }

        /// <summary>A PresentationFramework of one struct, System.Windows.Thickness(left, top, right, bottom).</summary>
        private static Assembly Thickness()
        {
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            var type = assembly.DefineDynamicModule("PresentationFramework").DefineType("System.Windows.Thickness", TypeAttributes.Public | TypeAttributes.Sealed, typeof(ValueType));
            type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(double), typeof(double), typeof(double), typeof(double) }).GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            return assembly;
        }
    }
}
