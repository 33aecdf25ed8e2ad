/*
 * Tests of the workspace configuration library, each building its files under a fresh temporary
 * folder and then reading them back through a new load. The shared helpers create a folder, a
 * manager with one saved and current workspace, and a project holding one logger and one sensor.
 * Most tests write through one object, reload from disk through `initializeConfiguration` or a
 * `createFromConfiguration` method, and compare what comes back. The last three tests work on
 * `Xmlconfig` directly: setting paths, defaults for missing settings, and cleaning before a
 * commit.
 */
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
            // The "N" format gives a GUID without hyphens, so each call gets its own folder. The
            // trailing "/" lets callers append file and folder names by plain concatenation, as
            // every test does.
            string dir = Path.Combine(Path.GetTempPath(), "gk405tests", Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// A new manager with one workspace holding a project with a GK405 logger and its sensor.
        /// </summary>
        public static WorkspaceManager NewWorkspace(string dir, out ProjectConfig project, out DataLoggerConfig logger)
        {
            // The manager is opened on two files in the new folder. The first test reopens it on
            // the same two paths and finds the workspace again, so the state set up here reaches
            // disk.
            WorkspaceManager mgr = WorkspaceManager.initializeConfiguration(dir + "Config.xml", dir + "Conversions.xml");
            WorkspaceConfig ws = new WorkspaceConfig("", "Site", "", dir + "Workspaces/Site", true);
            // The workspace is saved before it is added and gets a project. The last assertion of
            // the second test shows that a workspace that was never saved refuses `addProject`
            // with an exception.
            ws.saveAsNewConfiguration(dir + "Workspaces/Site");
            mgr.AddWorkspace(ws);
            // Making this workspace current is what lets `AddProject` reach it through
            // `mgr.addProject`.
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
            // The logger is added to the project before its sensor is added. The logger and then
            // the project are saved, so that a reload finds the logger file and, under it, the
            // sensor's ".gage" file.
            logger = new DataLoggerConfig(DataLoggerConfig.generateNewId(), "", DateTime.Now) { Model = DataLoggerModel.DataLoggerModels.GK405 };
            project.addDataLogger(logger);
            SensorConfig sensor = new SensorConfig(SensorConfig.generateNewId()) { Name = "VW1", Type = SensorType.Channel };
            sensor.GageFactor = 0.25;
            logger.addSensor(sensor);
            logger.Name = "VW1";
            logger.save();
            project.save();
        }

        /// <summary>
        /// The whole tree written by `NewWorkspace` comes back from a fresh manager: the workspace
        /// name, the current workspace, the project, the logger model and the sensor's gage factor.
        /// </summary>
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
            // The logger is reloaded from its `FullPath`, so its sensor list is read from disk and
            // not taken from objects already in memory.
            DataLoggerConfig readLogger = DataLoggerConfig.createFromConfiguration(read.getDataLoggers().Single().FullPath);
            Assert.Equal(DataLoggerModel.DataLoggerModels.GK405, readLogger.Model);
            SensorConfig sensor = readLogger.SensorList.Single();
            Assert.Equal("VW1", sensor.Name);
            Assert.Equal(0.25, sensor.GageFactor);
            // The sensor's ".gage" file is expected at
            // Workspaces/Site/projectId/loggerId/sensorId/.gage, one folder per level keyed by id.
            Assert.True(File.Exists(dir + "Workspaces/Site/" + read.Id + "/" + readLogger.Id + "/" + sensor.Id + "/.gage"));
            // The test also checks that no file or folder created under the test folder has a
            // backslash or "file:" in its path.
            Assert.Empty(Directory.GetFileSystemEntries(dir, "*", SearchOption.AllDirectories).Where(p => p.Contains("\\") || p.Contains("file:")));
        }

        /// <summary>
        /// Projects stored under one ordinal all load; the single-file start reads every
        /// workspace; selecting the current one keeps it current; an unsaved workspace refuses a
        /// project.
        /// </summary>
        [Fact]
        public void WorkspacesAndTheirProjectsLoadWhole()
        {
            string dir = NewFolder();
            ProjectConfig project;
            DataLoggerConfig logger;
            WorkspaceManager mgr = NewWorkspace(dir, out project, out logger);
            foreach (string name in new[] { "Spillway", "Intake" })
            {
                // These two projects get fixed ids ("proj_Spillway", "proj_Intake") rather than
                // generated ones.
                mgr.addProject(new ProjectConfig("proj_" + name) { Name = name });
            }
            // Every project except Spillway, Dam included, gets ordinalPosition "2" written
            // straight into its ".proj" file. Two projects then share one ordinal, and the reload
            // below must still return all three.
            foreach (ProjectConfig p in mgr.CurrentProjects.Where(p => p.Name != "Spillway"))
            {
                Xmlconfig file = ConfigUtils.getConfiguration(p.FullPath, ".proj");
                file.Settings["ordinalPosition"].Value = "2";
                file.Commit();
            }
            WorkspaceConfig quarry = new WorkspaceConfig("", "Quarry", "", dir + "Workspaces/Quarry", false);
            quarry.saveAsNewConfiguration(dir + "Workspaces/Quarry");
            mgr.AddWorkspace(quarry);
            // "Site" is already current here, so this checks that selecting the current workspace
            // again leaves it current.
            mgr.SetCurrentWorkspace("Site");
            Assert.True(WorkspaceConfig.IsCurrentWorkspace(mgr.GetWorkspacePath("Site")));

            // The single-file start takes the file in the working folder.
            string working = Environment.CurrentDirectory;
            // `Environment.CurrentDirectory` is process-wide. It is restored straight after the
            // one-argument load, which resolves "Config.xml" against the working folder.
            Environment.CurrentDirectory = dir;
            WorkspaceManager again = WorkspaceManager.initializeConfiguration("Config.xml");
            Environment.CurrentDirectory = working;
            // Names are sorted before comparing, so only which workspaces loaded is checked, not
            // their order.
            Assert.Equal(new[] { "Quarry", "Site" }, again.WorkspaceNames.OrderBy(n => n));
            Assert.Equal("Site", again.CurrentWorkspace.Name);
            Assert.Equal(new[] { "Dam", "Intake", "Spillway" }, again.CurrentProjects.Select(p => p.Name).OrderBy(n => n));
            Assert.Throws<CaltetixConfigurationException>(() => new WorkspaceConfig("W").addProject(new ProjectConfig("P") { Name = "P" }));
        }

        /// <summary>
        /// A project keeps its modems and strings through a save, moves its children one place,
        /// deletes a string or a modem for good, and loads without a logger whose file is gone.
        /// </summary>
        [Fact]
        public void ProjectChildrenMoveDeleteAndReload()
        {
            ProjectConfig project;
            DataLoggerConfig logger;
            NewWorkspace(NewFolder(), out project, out logger);
            ModemConfig modem = new ModemConfig("MDM1") { Name = "Modem" };
            project.AddModem(modem);
            AddressableStringConfig addr = new AddressableStringConfig("STR1") { Name = "String" };
            project.AddString(addr);
            HoleConfig hole = new HoleConfig("H1") { Name = "Hole" };
            project.AddHole(hole);
            // If children are listed in the order they were added, the order is [logger, MDM1,
            // STR1, H1]. Moving the hole up gives [logger, MDM1, H1, STR1], and moving the modem
            // down gives [logger, H1, MDM1, STR1], which is the order asserted below.
            project.moveChildNodeUp(hole);
            project.moveChildNodeDown(modem);
            project.save();
            Assert.Equal(new[] { logger.Id, "H1", "MDM1", "STR1" }, project.getOrderedChildList().Select(c => c.Id));

            // The string is deleted on the live project, and the reload that follows shows the
            // deletion is already on disk.
            project.delete(addr);
            ProjectConfig read = ProjectConfig.createFromConfiguration(project.FullPath);
            Assert.Equal("MDM1", read.Modems.Single().Id);
            Assert.Empty(read.AddrStrings);
            read.delete(read.Modems.Single());
            // Removing only the logger's ".logger" file is enough for the next load to come back
            // with no loggers while keeping the hole.
            File.Delete(logger.FullPath + ".logger");
            read = ProjectConfig.createFromConfiguration(project.FullPath);
            Assert.Empty(read.Modems);
            Assert.Equal("H1", read.Holes.Single().Id);
            Assert.Empty(read.getDataLoggers());
        }

        /// <summary>
        /// A new network lists its loggers in the order they are moved to, and reloads them all.
        /// </summary>
        [Fact]
        public void NetworkKeepsItsLoggersInOrder()
        {
            string dir = NewFolder();
            NetworkConfig network = new NetworkConfig("NET1");
            // The network folder is saved first, then the loggers are added and saved.
            network.saveAsNewConfiguration(dir);
            DataLoggerConfig[] loggers = Enumerable.Range(0, 3).Select(i => new DataLoggerConfig("LC" + i, "", DateTime.Now) { Name = "L" + i, Model = DataLoggerModel.DataLoggerModels.GK405 }).ToArray();
            foreach (DataLoggerConfig logger in loggers) network.addDataLogger(logger);
            network.save();
            // The loggers start as [LC0, LC1, LC2]. Moving LC2 up gives [LC0, LC2, LC1], and
            // moving LC0 down then gives [LC2, LC0, LC1].
            network.moveDataLoggerUp(loggers[2]);
            network.moveDataLoggerDown(loggers[0]);
            network.save();
            Assert.Equal(new[] { "LC2", "LC0", "LC1" }, network.getDataLoggers().Select(l => l.Id));
            // The reloaded ids are sorted, so this checks only that all three loggers come back,
            // not their order.
            Assert.Equal(new[] { "LC0", "LC1", "LC2" }, NetworkConfig.createFromConfiguration(dir).getDataLoggers().Select(l => l.Id).OrderBy(i => i));
        }

        /// <summary>
        /// A hole saved as new elsewhere, and copies of a hole or a probe under another id, leave
        /// the original's file as it was.
        /// </summary>
        [Fact]
        public void CopiesKeepTheOriginalsFile()
        {
            string dir = NewFolder();
            new HoleConfig("H1") { Name = "Hole 1" }.saveAsNewConfiguration(dir + "H1");
            HoleConfig loaded = HoleConfig.createFromConfiguration(dir + "H1");
            loaded.Name = "Hole 2";
            // The hole loaded from H1 is renamed and saved as new under H2. H1 must keep "Hole 1".
            loaded.saveAsNewConfiguration(dir + "H2");
            HoleConfig copy = loaded.Clone("H3");
            copy.Name = "Hole 3";
            // The clone is saved before it has a folder of its own. The assertion below shows this
            // `save` does not change H1's or H2's file.
            copy.save();
            copy.saveAsNewConfiguration(dir + "H3");
            new ProbeConfig("PRB1") { Name = "Probe 1" }.saveAsNewConfiguration(dir + "PRB1");
            ProbeConfig probe = ProbeConfig.createFromConfiguration(dir + "PRB1").Clone("PRB2");
            probe.Name = "Probe 2";
            // Saving the probe clone under "PRB2" must leave PRB1's file reading "Probe 1".
            probe.save();

            Assert.Equal(new[] { "Hole 1", "Hole 2", "Hole 3" }, new[] { "H1", "H2", "H3" }.Select(h => HoleConfig.createFromConfiguration(dir + h).Name));
            Assert.Equal("Probe 1", ProbeConfig.createFromConfiguration(dir + "PRB1").Name);
        }

        /// <summary>
        /// A new library takes its first probes; one whose file is lost leaves a gap that lookups
        /// pass over and a save closes; gage parameters given B first fill channel B, then A.
        /// </summary>
        [Fact]
        public void ProbeLibraryAndGageParameters()
        {
            string folder = NewFolder();
            ProbeLibConfig library = new ProbeLibConfig("", "Probes", "", folder, true);
            library.saveAsNewConfiguration(folder);
            library.AddProbe(new ProbeConfig("PRB1") { Name = "One", SerialNumber = "S1", Type = ProbeType.DIGITAL });
            library.AddProbe(new ProbeConfig("PRB2") { Name = "Two", SerialNumber = "S2", Type = ProbeType.DIGITAL });
            // The file of PRB1 is deleted through a separate load, so `read` is built from disk
            // with that probe missing.
            File.Delete(ProbeLibConfig.createFromConfiguration(folder).GetProbe("PRB1").FullPath + ".probe");
            ProbeLibConfig read = ProbeLibConfig.createFromConfiguration(folder);
            Assert.Equal("PRB2", read.GetProbeWithSerialNum("S2").Id);
            Assert.Equal("PRB2", read.GetProbeId("Two"));
            // Saving closes the gap. PRB2 is left as the only probe and moves to ordinal 0.
            read.save();
            Assert.Equal(new[] { "PRB2" }, read.Probes.Select(p => p.Id));
            Assert.Equal(0, read.Probes[0].OrdinalPosition);

            // Each "GT:" entry names a gage and channel, and the values after it belong to that
            // channel. Here 1B comes first with ZR 2, then 1A with ZR 4. The channels are filled
            // as named, not in order of appearance, so A reads 4.0 and B reads 2.0.
            ProbeConfig probe = ProbeConfig.CreateFromProbeParameters("GT:1B ZR:2.000000 GF:3.000000 GO:0.000000 GT:1A ZR:4.000000 GF:5.000000 GO:0.000000", "S3", "6100D-E");
            Assert.Equal(new[] { 4.0, 2.0 }, new[] { probe.ZeroReadingA, probe.ZeroReadingB });
        }

        [Fact]
        public void PreferencesSurviveSavePreferences()
        {
            string dir = NewFolder();
            WorkspaceManager mgr = WorkspaceManager.initializeConfiguration(dir + "Config.xml", dir + "Conversions.xml");
            // The port is stored in lower case, and the reload below expects "COM7".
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
            // The second conversion has an unknown type. Only the "distance" one is expected to
            // survive the load.
            File.WriteAllText(dir + "Conversions.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><conversions>"
                + "<conversion><type>distance</type><from>feet</from><to>meters</to><factor>0.3048</factor></conversion>"
                + "<conversion><type>nosuch</type><from>feet</from><to>meters</to><factor>1</factor></conversion>"
                + "</conversions></configuration>");
            WorkspaceManager mgr = WorkspaceManager.initializeConfiguration(dir + "Config.xml", dir + "Conversions.xml");
            UnitConversion conversion = mgr.Conversions.Single();
            Assert.Equal(MeasurementType.DISTANCE, conversion.Type);
            Assert.Equal(0.3048, conversion.Factor);
            // The codes are checked as literal strings only.
            Assert.Equal(new[] { "8", "9" }, new[] { DateFormat.getCode(DateFormat.Type.VDV), DateFormat.getCode(DateFormat.Type.INVALID) });
        }

        [Fact]
        public void SettingPathsAndDefaults()
        {
            Xmlconfig config = new Xmlconfig();
            config.NewXml("configuration");
            // A path ending in "##" adds a new "item" each time, giving items "a" and "b". The
            // plain path "list/item" then addresses the first existing item and overwrites "a"
            // with "c", so the children read [c, b].
            config.Settings["list/item##"].Value = "a";
            config.Settings["list/item##"].Value = "b";
            config.Settings["list/item"].Value = "c";
            Assert.Equal(new[] { "c", "b" }, config.Settings["list"].GetNamedChildren("item").Select(s => s.Value));

            // A missing setting reads as "", 0 or false, and the methods that take a default
            // return that default.
            Assert.Equal("", config.Settings["missing"].Value);
            Assert.Equal(0, config.Settings["missing"].IntValue);
            Assert.False(config.Settings["missing"].BoolValue);
            Assert.Equal(7, config.Settings["missing"].ValueToInt(7));
            Assert.Equal(1.5, config.Settings["missing"].ValueToDouble(1.5));
            Assert.Equal("x", config.Settings["missing"].StringValue("x"));
            Assert.Equal("", config.Settings["missing"].GetAttributeValue("name"));
            config.Settings["word"].Value = "abc";
            // A value that is not a number makes `IntValue` throw `FormatException` rather than
            // fall back to 0.
            Assert.Throws<FormatException>(() => config.Settings["word"].IntValue);
            // "configuration" here addresses the root element created by `NewXml`.
            Assert.Equal(5, ConfigUtils.GetConfigInteger(config.Settings["configuration"], "absent", 5));

            config.Settings["configuration"].RemoveChildren();
            Assert.Empty(config.Settings["list"].GetNamedChildren("item"));
        }

        [Fact]
        public void CleanKeepsFilledElementsAndCommitWritesThem()
        {
            string dir = NewFolder();
            Xmlconfig config = ConfigUtils.createNewConfiguration(dir + "sub", "a.xml", "configuration");
            // Setting an empty value still creates the "empty" and "deeper" elements. `Clean` then
            // drops them, while "kept", which has a value, and "flag", which has only an
            // attribute, stay.
            config.Settings["empty/deeper"].Value = "";
            config.Settings["kept"].Value = "1";
            config.Settings["flag"].SetAttributeValue("name", "n");
            config.Clean();
            config.Commit();

            // `GetPath` is expected to return the folder passed to `createNewConfiguration` with a
            // backslash appended.
            Assert.Equal(dir + "sub\\", config.GetPath());
            Assert.Equal("a.xml", config.GetFile());
            string text = File.ReadAllText(dir + "sub/a.xml");
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>", text);
            Assert.DoesNotContain("empty", text);
            Xmlconfig read = ConfigUtils.getConfiguration(dir + "sub", "a.xml");
            Assert.Equal(1, read.Settings["kept"].IntValue);
            Assert.Equal("n", read.Settings["flag"].GetAttributeValue("name"));
            // Opening a file that does not exist gives null rather than throwing.
            Assert.Null(ConfigUtils.getConfiguration(dir, "none.xml"));
        }
    }
}
