using System;
using System.IO;
using System.Linq;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Conversions;
using JallaNix.Workspace.Manager;
using JallaNix.Workspace.Models;
using JallaNix.XMLConfiguration;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Jobs of the configuration library (003), each on its own fresh folder.
    /// </summary>
    public class WorkspaceTests
    {
        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "gk405tests", Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A new manager with one workspace holding a project with a GK405 logger and its sensor.
        /// </summary>
        public static WorkspaceManager NewWorkspace(string dir, out ProjectConfig project, out DataLoggerConfig logger)
        {
            WorkspaceManager mgr = WorkspaceManager.initializeConfiguration(dir + "Config.xml", dir + "Conversions.xml");
            WorkspaceConfig ws = new WorkspaceConfig("", "Site", "", dir + "Workspaces/Site", true);
            ws.saveAsNewConfiguration(dir + "Workspaces/Site");
            mgr.AddWorkspace(ws);
            mgr.CurrentWorkspace = ws;
            AddProject(mgr, out project, out logger);
            return mgr;
        }

        /// <summary>
        /// Adds project "Dam" with a GK405 logger and its sensor "VW1" to the current workspace.
        /// </summary>
        public static void AddProject(WorkspaceManager mgr, out ProjectConfig project, out DataLoggerConfig logger)
        {
            project = new ProjectConfig(ProjectConfig.generateNewId()) { Name = "Dam" };
            mgr.addProject(project);
            logger = new DataLoggerConfig(DataLoggerConfig.generateNewId(), "", DateTime.Now) { Model = DataLoggerModel.DataLoggerModels.GK405 };
            project.addDataLogger(logger);
            SensorConfig sensor = new SensorConfig(SensorConfig.generateNewId()) { Name = "VW1", Type = SensorType.Channel };
            sensor.GageFactor = 0.25;
            logger.addSensor(sensor);
            logger.Name = "VW1";
            logger.save();
            project.save();
        }

        [Fact]
        public void WorkspaceProjectLoggerAndSensorAreReadBack()
        {
            string dir = NewFolder();
            ProjectConfig project;
            DataLoggerConfig logger;
            NewWorkspace(dir, out project, out logger);

            WorkspaceManager again = WorkspaceManager.initializeConfiguration(dir + "Config.xml", dir + "Conversions.xml");
            Assert.Equal(new[] { "Site" }, again.WorkspaceNames);
            Assert.Equal("Site", again.CurrentWorkspace.Name);
            ProjectConfig read = again.CurrentProjects.Single();
            Assert.Equal("Dam", read.Name);
            DataLoggerConfig readLogger = DataLoggerConfig.createFromConfiguration(read.getDataLoggers().Single().FullPath);
            Assert.Equal(DataLoggerModel.DataLoggerModels.GK405, readLogger.Model);
            SensorConfig sensor = readLogger.SensorList.Single();
            Assert.Equal("VW1", sensor.Name);
            Assert.Equal(0.25, sensor.GageFactor);
            Assert.True(File.Exists(dir + "Workspaces/Site/" + read.Id + "/" + readLogger.Id + "/" + sensor.Id + "/.gage"));
            Assert.Empty(Directory.GetFileSystemEntries(dir, "*", SearchOption.AllDirectories).Where(p => p.Contains("\\") || p.Contains("file:")));
        }

        [Fact]
        public void PreferencesSurviveSavePreferences()
        {
            string dir = NewFolder();
            WorkspaceManager mgr = WorkspaceManager.initializeConfiguration(dir + "Config.xml", dir + "Conversions.xml");
            mgr.Preferences.LastComPort = "com7";
            mgr.Preferences.SetPreference("units", "metric");
            mgr.SavePreferences();

            WorkspaceManager again = WorkspaceManager.initializeConfiguration(dir + "Config.xml", dir + "Conversions.xml");
            Assert.Equal("COM7", again.Preferences.LastComPort);
            Assert.Equal("metric", again.Preferences.GetPreference("units", ""));
        }

        [Fact]
        public void ConversionsFileIsReadIntoConversions()
        {
            string dir = NewFolder();
            File.WriteAllText(dir + "Conversions.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><conversions>"
                + "<conversion><type>distance</type><from>feet</from><to>meters</to><factor>0.3048</factor></conversion>"
                + "<conversion><type>nosuch</type><from>feet</from><to>meters</to><factor>1</factor></conversion>"
                + "</conversions></configuration>");
            WorkspaceManager mgr = WorkspaceManager.initializeConfiguration(dir + "Config.xml", dir + "Conversions.xml");
            UnitConversion conversion = mgr.Conversions.Single();
            Assert.Equal(MeasurementType.DISTANCE, conversion.Type);
            Assert.Equal(0.3048, conversion.Factor);
        }

        [Fact]
        public void SettingPathsAndDefaults()
        {
            Xmlconfig config = new Xmlconfig();
            config.NewXml("configuration");
            config.Settings["list/item##"].Value = "a";
            config.Settings["list/item##"].Value = "b";
            config.Settings["list/item"].Value = "c";
            Assert.Equal(new[] { "c", "b" }, config.Settings["list"].GetNamedChildren("item").Select(s => s.Value));

            Assert.Equal("", config.Settings["missing"].Value);
            Assert.Equal(0, config.Settings["missing"].IntValue);
            Assert.False(config.Settings["missing"].BoolValue);
            Assert.Equal(7, config.Settings["missing"].ValueToInt(7));
            Assert.Equal(1.5, config.Settings["missing"].ValueToDouble(1.5));
            Assert.Equal("x", config.Settings["missing"].StringValue("x"));
            Assert.Equal("", config.Settings["missing"].GetAttributeValue("name"));
            config.Settings["word"].Value = "abc";
            Assert.Throws<FormatException>(() => config.Settings["word"].IntValue);

            config.Settings["configuration"].RemoveChildren();
            Assert.Empty(config.Settings["list"].GetNamedChildren("item"));
        }

        [Fact]
        public void CleanKeepsFilledElementsAndCommitWritesThem()
        {
            string dir = NewFolder();
            Xmlconfig config = ConfigUtils.createNewConfiguration(dir + "sub", "a.xml", "configuration");
            config.Settings["empty/deeper"].Value = "";
            config.Settings["kept"].Value = "1";
            config.Settings["flag"].SetAttributeValue("name", "n");
            config.Clean();
            config.Commit();

            Assert.Equal(dir + "sub\\", config.GetPath());
            Assert.Equal("a.xml", config.GetFile());
            string text = File.ReadAllText(dir + "sub/a.xml");
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>", text);
            Assert.DoesNotContain("empty", text);
            Xmlconfig read = ConfigUtils.getConfiguration(dir + "sub", "a.xml");
            Assert.Equal(1, read.Settings["kept"].IntValue);
            Assert.Equal("n", read.Settings["flag"].GetAttributeValue("name"));
            Assert.Null(ConfigUtils.getConfiguration(dir, "none.xml"));
        }
    }
}
