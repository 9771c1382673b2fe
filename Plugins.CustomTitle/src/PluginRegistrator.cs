/*
 * Sets up the title rules feature at plugin load. It builds the retriever with the global and
 * local configuration directories. It then moves a rules file from the application data folder to
 * the common rules path, or writes the built-in default rules there if no file exists. Finally it
 * registers the retriever as a document retriever service. Disposal is passed on to the retriever.
 */
using Finkit.ManicTime.Shared.AppSettings;
using Finkit.ManicTime.Shared.Plugins;
using Finkit.ManicTime.Shared.Plugins.ServiceProviders.Manager;
using Finkit.ManicTime.Shared.Logging;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using System;
using System.IO;

namespace Plugins.CustomTitle
{
    [Plugin]
    public class PluginRegistrator : IDisposable
    {
        private readonly CustomTitleRetreiver retreiver;

        public PluginRegistrator(IGlobalAppSettingsSnapshot appSettingsSnapshot, IServiceRegistry serviceRegistry, PluginContext pluginContext)
        {
            retreiver = new CustomTitleRetreiver(
                commonRulesDir: pluginContext.GetGlobalConfigDirectory(),
                localRulesDir: pluginContext.GetLocalConfigDirectory());

            // Migration runs before deployment, so a kept old file takes precedence over writing
            // defaults.
            MoveRulesFile(Path.Combine(appSettingsSnapshot.DataFolder, StringTable.Get(8131)), retreiver.GetCommonRulesFilePath());
            DeployRulesFile(retreiver.GetCommonRulesFilePath());

            serviceRegistry.RegisterInstance<IDocumentRetreiver>(retreiver);
        }

        /// <summary>
        /// Each failure is logged and ignored, leaving both files as they were at that point.
        /// </summary>
        private void MoveRulesFile(string oldFile, string newFile)
        {
            try
            {
                if (!File.Exists(oldFile)) return;

                // an old file holding only the default rules is not kept
                if (string.Equals(File.ReadAllText(oldFile), Resource.plugin_default_rules_txt))
                {
                    File.Delete(oldFile);
                    return;
                }

                // With no file at the new path, the old one is simply moved there.
                if (!File.Exists(newFile))
                {
                    CreateDirectory(newFile);
                    File.Move(oldFile, newFile);
                    return;
                }

                // replace the new file only while it still holds the default rules
                if (!string.Equals(File.ReadAllText(newFile), Resource.plugin_default_rules_txt)) return;

                File.Delete(newFile);
                File.Move(oldFile, newFile);
            }
            catch (Exception x) { Log.Exception(x); }
        }

        private void DeployRulesFile(string file)
        {
            try
            {
                // An existing file, default or edited, is never overwritten.
                if (File.Exists(file)) return;

                CreateDirectory(file);
                File.WriteAllText(file, Resource.plugin_default_rules_txt);
                Log.Debug(StringTable.Get(7979), file);
            }
            catch (Exception x) { Log.Exception(x); }
        }

        private static void CreateDirectory(string path)
        {
            var directory = Path.GetDirectoryName(path);
            // GetDirectoryName gives null for a root path, in which case nothing is created.
            if (directory == null) return;

            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
        }

        public void Dispose()
        {
            retreiver.Dispose();
        }
    }
}
