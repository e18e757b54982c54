using System;
using System.Linq;
using System.Runtime.Serialization;

namespace System.Runtime.CompilerServices
{
    // The attribute the compiler looks for; .NET Framework 4.8 does not define it.
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Obrinix.Tests
{
    /// <summary>
    /// Under Mono no WPF element class can be set up (PresentationCore needs WindowsBase types that
    /// Mono lacks), and once one test has touched such a class, every class laid out later with a
    /// field of that type fails too. So before any test runs, the classes the tests reach that hold
    /// such fields, with their nested (compiler-made) classes, are laid out: an object of each is
    /// made without running any constructor.
    /// </summary>
    static class WpfHolders
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void LayOutFirst()
        {
            var holders = new[]
            {
                "Obrinix.Data.Agent.NicoNicoAgent, Obrinix.Data.Agent",
                "Obrinix.Presentation.ComDef.AppSettingMgr, Obrinix.Presentation.ComDef",
                "Obrinix.Presentation.ComDef.DeviceManager, Obrinix.Presentation.ComDef",
                "Obrinix.Presentation.ComDef.DeviceOperator, Obrinix.Presentation.ComDef",
                "Obrinix.Presentation.ComDef.NetDataMgr, Obrinix.Presentation.ComDef",
                "Obrinix.Presentation.ComDef.ObrinixPCommonFactory, Obrinix.Presentation.ComDef",
                "Obrinix.Presentation.ComDef.QueryLocalDataBase, Obrinix.Presentation.ComDef",
                "Obrinix.Presentation.ScheduleDialog.CheckNotification, Obrinix.Presentation",
                "Obrinix.Presentation.ScheduleDialog.MessageDialogUtil, Obrinix.Presentation",
                "Obrinix.Presentation.ScheduleDialog.ScheduleCommon, Obrinix.Presentation",
                "Obrinix.Presentation.UISharedControl.CheckUpdateForSell, Obrinix.Presentation.UISharedControl",
                "Obrinix.UIPluginManager.PluginManager, Obrinix",
                "Obrinix.Presentation.AppSettingPlugin.AppSettingViewModel, Obrinix.Presentation.AppSettingPlugin",
                "Obrinix.Presentation.AppSettingPlugin.AppSettingNicoNicoPlayerSheet, Obrinix.Presentation.AppSettingPlugin",
                "Obrinix.Presentation.BDDVDMovePlugin.BDDVDMoveBoot, Obrinix.Presentation.BDDVDMovePlugin",
                "Obrinix.Presentation.GuidePlugin.EPGDeviceManager, Obrinix.Presentation.GuidePlugin",
                "Obrinix.Presentation.GuidePlugin.GuidePluginMode, Obrinix.Presentation.GuidePlugin",
                "Obrinix.Presentation.GuidePlugin.ScheduleDataMgr, Obrinix.Presentation.GuidePlugin",
                "Obrinix.Presentation.HDDMovePlugin.HDDMoveMgr, Obrinix.Presentation.HDDMovePlugin",
                "Obrinix.Presentation.HDDMovePlugin.HDDMoveMode, Obrinix.Presentation.HDDMovePlugin",
                "Obrinix.Presentation.HDDMovePlugin.HDDMoveViewMode, Obrinix.Presentation.HDDMovePlugin",
                "Obrinix.Presentation.InitializeSettingPlugin.InitializeSettingModel, Obrinix.Presentation.InitializeSettingPlugin",
                "Obrinix.Presentation.SchedulePlugin.SchedulePluginModel, Obrinix.Presentation.SchedulePlugin",
                "Obrinix.Presentation.SchedulePlugin.SchedulePluginModelEx, Obrinix.Presentation.SchedulePlugin",
                "Obrinix.Presentation.SchedulePlugin.SchedulePluginViewModel, Obrinix.Presentation.SchedulePlugin",
                "Obrinix.Presentation.VideoPlugin.VideoPluginModel, Obrinix.Presentation.VideoPlugin",
                "Obrinix.Presentation.TVPlugin.PlayService, Obrinix.Presentation.TVPlugin",
            }.Select(name => Type.GetType(name, true)).ToArray();
            foreach (var type in holders.Concat(holders.SelectMany(h => h.GetNestedTypes(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))))
            {
                if (!type.IsAbstract && !type.ContainsGenericParameters)
                {
                    FormatterServices.GetUninitializedObject(type);
                }
            }
        }
    }
}
