using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelveLio;
using BelveLio.Connections;
using BelveLio.Settings.Probe;
using JallaNix.Workspace.Configuration;
using JallaNix.Workspace.Models;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The probe reel connection against the device stand-in, with a probe library of its own.
    /// </summary>
    public class ProbeReelTests
    {
        /// <summary>
        /// Makes an empty probe library in a new folder and returns that folder, so each test's
        /// probe lookups start with no known probes.
        /// </summary>
        private static string NewProbeLibrary()
        {
            string folder = WorkspaceTests.NewFolder();
            new ProbeLibConfig("", "Probes", "", folder, true).saveAsNewConfiguration(folder);
            return folder;
        }

        private static RemoteModuleConnection Connect(DeviceStandIn device, string library, HoleConfig hole = null)
        {
            // StartProbeConnection may show dialogs modally, so Ui.Check after it only passes once
            // every act registered before the call has run.
            RemoteModuleConnection reel = new RemoteModuleConnection(library, hole, device.Port);
            reel.StartProbeConnection();
            Ui.Check();
            return reel;
        }

        [Fact]
        public void NewDigitalProbeIsReportedAndLandsInTheLibrary()
        {
            string library = NewProbeLibrary();
            using (DeviceStandIn device = new DeviceStandIn("21.5", "400 6100D-E/SN123/12.5/2.25/-0.5/3/1/0"))
            {
                // Registered alongside the properties dialog's act; each gets its own timer, and
                // Check requires both to have run during the connection.
                Ui.Answer("OK");
                Ui.When<ProbePropertiesDialog>(d =>
                {
                    // Find returns the first match in depth-first order, and only an empty box is
                    // sought; the saved Name asserted below confirms it is the name field.
                    Ui.Find<TextBox>(d, t => t.Text == "").Text = "Reel probe";
                    // On to the coefficients, where gage factor A is the third box.
                    typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Ui.Find<ImageButton>(d, b => b.Enabled), new object[] { EventArgs.Empty });
                    // With a match of true, Find takes the first conversion pane and grouping
                    // panel it meets, so an extra panel ahead of it would change which boxes are
                    // edited.
                    Ui.Find<GroupingPanel>(Ui.Find<ProbeConversionPane>(d, p => true), g => true).Controls.OfType<TextBox>().ElementAt(2).Text = "2.5";
                    Ui.Menu(d, "Save Settings");
                });
                RemoteModuleConnection reel = Connect(device, library);
                Assert.True(reel.IsConnected);
                Assert.True(reel.FoundNew);
                Assert.Equal("6100D-E", reel.ModelNumber);
                Assert.Equal("SN123", reel.SerialNumber);
                Assert.Equal("V2.1.0", reel.ProbeVersion.ToString());
                Assert.Equal("V1.4.1", reel.ReelVersion.ToString());
                reel.Close();
            }
            ProbeConfig probe = ProbeLibConfig.createFromConfiguration(library).Probes.Single();
            Assert.Equal(new object[] { "Reel probe", "SN123", ProbeType.DIGITAL, 12.5, 2.5, -0.5, 3.0 },
                new object[] { probe.Name, probe.SerialNumber, probe.Type, probe.ZeroReadingA, probe.GageFactorA, probe.GageOffsetA, probe.ZeroReadingB });
            Assert.True(File.Exists(library + "prblib.sav"));
        }

        /// <summary>
        /// A probe the library knows, with other settings on the probe: the library's settings are
        /// uploaded, channel A then B, and the probe answers them from then on.
        /// </summary>
        [Fact]
        public void KnownProbeWithOtherSettingsGetsTheLibrarysUploaded()
        {
            string library = NewProbeLibrary();
            ProbeLibConfig probes = ProbeLibConfig.createFromConfiguration(library);
            // GageOffsetA and GageOffsetB are left unset, which is why the uploaded settings read
            // back GO:0.000000 on both channels.
            ProbeConfig known = new ProbeConfig("PRB1") { Name = "Known", SerialNumber = "SN123", Type = ProbeType.DIGITAL, ZeroReadingA = 1.5, GageFactorA = 2, ZeroReadingB = -0.25, GageFactorB = 0.5 };
            probes.AddProbe(known);
            probes.save();
            using (DeviceStandIn device = new DeviceStandIn("21.5", "400 6100D-E/SN123"))
            {
                Ui.When<ProbeSettingsMismatch>(d => Ui.Menu(d, "Upload Settings to Probe"));
                RemoteModuleConnection reel = Connect(device, library);
                Assert.True(reel.IsConnected);
                Assert.False(reel.FoundNew);
                Assert.Equal("PRB1", reel.CurrentProbe.Id);
                string answer = null;
                // Subscribed before sending so the reply to "G" cannot arrive unseen.
                reel.RecvdMsgEvent += (o, e) => answer = e.TextReceived;
                reel.SendCommand("G", true);
                Assert.True(LiveReadingsTests.WaitFor(() => answer != null));
                // Values come back with six decimals, channel A then B: ZeroReadingA 1.5 reads as
                // ZR:1.500000.
                Assert.Equal("GT:1A ZR:1.500000 GF:2.000000 GO:0.000000 GT:1B ZR:-0.250000 GF:0.500000 GO:0.000000", answer);
                reel.Close();
            }
        }

        /// <summary>
        /// A module that answers the gage query as neither a digital nor an analog reel connects
        /// to nothing; a tiltmeter whose version query goes unanswered connects with no version.
        /// </summary>
        [Fact]
        public void ModulesOfOtherAnswers()
        {
            using (DeviceStandIn device = new DeviceStandIn("while IFS= read -r -d $'\\r' c; do printf 'E2 VER 1.0\\r\\n'; done"))
            {
                RemoteModuleConnection reel = Connect(device, NewProbeLibrary());
                Assert.False(reel.IsConnected);
                reel.Close();
            }
            // Only "G" and "#" get real answers; anything else, the version query included, gets
            // "?", which leaves ProbeVersion null.
            using (DeviceStandIn device = new DeviceStandIn("while IFS= read -r -d $'\\r' c; do case \"$c\" in G) r='GT:1A ZR:0.000000 GF:1.000000 GO:0.000000 GT:1B ZR:0.000000 GF:1.000000 GO:0.000000';; '#') r='6101D-E,SN7';; *) r='?';; esac; printf '%s\\r\\n' \"$r\"; done"))
            {
                RemoteModuleConnection reel = Connect(device, "");
                Assert.True(reel.IsConnected);
                Assert.Equal(ProbeType.DIG_TILTMTR, reel.CurrentProbe.Type);
                Assert.Null(reel.ProbeVersion);
                reel.Close();
            }
        }

        /// <summary>
        /// A pressure probe edited under a hole, not a probe library, is saved to its own file.
        /// </summary>
        [Fact]
        public void ProbeDialogSavesAProbeOutsideALibrary()
        {
            string folder = WorkspaceTests.NewFolder();
            // The probe is saved on its own in the folder, with no library, so the dialog has to
            // write the probe file itself.
            new ProbeConfig("PRB1") { Name = "Gauge", Type = ProbeType.Pressure }.saveAsNewConfiguration(folder);
            Ui.When<ProbePropertiesDialog>(d =>
            {
                Ui.Find<TextBox>(d, t => t.Text == "Gauge").Text = "Gauge 2";
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Ui.Find<ImageButton>(d, b => b.Enabled), new object[] { EventArgs.Empty });
                Ui.Menu(d, "Save Settings");
            });
            // Run shows the dialog modally and checks that the act above ran before the result is
            // compared.
            Assert.Equal(DialogResult.OK, Ui.Run(new ProbePropertiesDialog(new HoleConfig("H1"), ProbeConfig.createFromConfiguration(folder))));
            // Read back from disk, so the assertion sees the saved file and not the object the
            // dialog edited.
            Assert.Equal("Gauge 2", ProbeConfig.createFromConfiguration(folder).Name);
        }

        /// <summary>
        /// An analog reel answers "?" to the gage query and reports its own version; a metric
        /// probe on a hole in feet is refused.
        /// </summary>
        [Fact]
        public void AnalogReelAndProbeOfOtherUnitsThanTheHole()
        {
            using (DeviceStandIn device = new DeviceStandIn("21.5", "400"))
            {
                RemoteModuleConnection reel = Connect(device, NewProbeLibrary());
                Assert.True(reel.IsConnected);
                Assert.Equal(ProbeType.ANALOG, reel.CurrentProbe.Type);
                Assert.Equal("V1.3.1", reel.ReelVersion.ToString());
                // Parsing the version text with a trailing " USB" yields the same version, so
                // trailing text after the number is ignored.
                Assert.Equal("V1.3.1", new BelveLio.utils.SoftwareVersion(reel.ReelVersion + " USB").ToString());
                reel.Close();
            }
            using (DeviceStandIn device = new DeviceStandIn("21.5", "400 6100D-M/SN9"))
            {
                // The units refusal shows a message box that needs an answer; Connect's Check
                // fails if it never came up.
                Ui.Answer("OK");
                RemoteModuleConnection reel = Connect(device, NewProbeLibrary(), new HoleConfig("H1"));
                Assert.False(reel.IsConnected);
                Assert.Equal(ComFailStat.UNITS_MISMATCH, reel.FailureStatus);
                reel.Close();
            }
        }
    }
}
