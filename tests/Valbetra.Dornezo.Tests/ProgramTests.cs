/*
 * Covers view-model logic that runs without a window: enumeration choice lists, the IP and MAC
 * address editors, and the VOC setpoint text. It also covers part titles, the role rules the
 * policeman applies on a raid, password login and the firmware update check. Each test starts from
 * the registrations TestProgram.Start makes in the shared container.
 */
using System;
using System.IO;
using System.Linq;
using Unity;
using Valbetra.Dornezo.Configurator.Policy;
using Valbetra.Dornezo.Configurator.Properties;
using Valbetra.Dornezo.Configurator.ViewModels;
using Valbetra.Dornezo.Core;
using Valbetra.Dornezo.Core.Containers;
using Xunit;

namespace Valbetra.Dornezo.Tests
{
    public class ProgramTests
    {
        public ProgramTests()
        {
            // xUnit creates a new instance of the class for each test, so Start runs once for
            // every test.
            TestProgram.Start();
        }

        [Fact]
        public void Job9_EnumChoicesStartEmptyForAValueOutsideTheListAndSelectOnlyListedValues()
        {
            var di1 = new Di1ViewModelManager();
            var changed = 0;
            di1.Changed += item => changed++;

            // A fresh DI1 manager has no selection, while FireplaceViewModelManager starts at
            // NotPresent.
            Assert.Null(di1.Selected);
            Assert.Equal(Resources.SettingsTab_ExtOver_SmokeAlarm, di1.Items.Last().Title);
            Assert.Equal(FireplaceInHouse.NotPresent, new FireplaceViewModelManager().Selected.Value);

            di1.SetSelected(DigitalInput1Kind.FanStepTwo);
            // Disable is not a listed choice, so this call leaves FanStepTwo selected and raises
            // no second Changed.
            di1.SetSelected(DigitalInput1Kind.Disable);
            Assert.Equal(DigitalInput1Kind.FanStepTwo, di1.Selected.Value);
            Assert.Equal(1, changed);
            // Selecting from code does not mark the choice as changed by the user.
            Assert.False(di1.IsUserChanged);

            // The WithoutNotify variant never raises Changed. An unlisted value still clears the
            // selection to null here, rather than being ignored as SetSelected does.
            di1.SetSelectedWithoutNotify(DigitalInput1Kind.SmokeAlarm);
            Assert.Equal(DigitalInput1Kind.SmokeAlarm, di1.Selected.Value);
            di1.SetSelectedWithoutNotify(DigitalInput1Kind.Disable);
            Assert.Null(di1.Selected);
            Assert.Equal(1, changed);
        }

        [Fact]
        public void Job9_IpAndMacAddressesConvertBothWays()
        {
            var ip = new IpAddressViewModel();
            // SetValue reads the uint most significant byte first, so 0xC0A8010A gives 192, 168,
            // 1, 10 in Data0 to Data3. GetValue packs the bytes back the same way.
            ip.SetValue(0xC0A8010A);
            Assert.Equal(new byte[] { 192, 168, 1, 10 }, new[] { ip.Data0, ip.Data1, ip.Data2, ip.Data3 });
            Assert.Equal(0xC0A8010Au, ip.GetValue());
            // SetValue1 takes the opposite byte order: 0x0A01A8C0 yields the same four bytes.
            ip.SetValue1(0x0A01A8C0);
            Assert.Equal(new byte[] { 192, 168, 1, 10 }, new[] { ip.Data0, ip.Data1, ip.Data2, ip.Data3 });

            var mac = new MacAddressViewModel();
            // Only the low 16 bits of First are used, so 0xFFFF001A supplies 0x00 and 0x1A and
            // Second supplies the other four bytes. GetValue then returns First as 0x001A, without
            // the upper bits.
            mac.SetValue(new Pair<uint, uint> { First = 0xFFFF001A, Second = 0x2B3C4D5E });
            Assert.Equal(new byte[] { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E }, new[] { mac.Data0, mac.Data1, mac.Data2, mac.Data3, mac.Data4, mac.Data5 });
            var value = mac.GetValue();
            Assert.Equal(Tuple.Create(0x001Au, 0x2B3C4D5Eu), Tuple.Create(value.First, value.Second));
        }

        [Fact]
        public void Job9_VocSetpointTextIsMediumForOneHighForTwoAndLowOtherwise()
        {
            var setpoint = new RangeSettingTextViewModel();
            // The query is lazy, so each value is set and its text read in order while
            // Assert.Equal enumerates it.
            var texts = new[] { 0, 1, 1.5, 2, 3 }.Select(v => { setpoint.Value = v; return setpoint.ValueString; });

            // Only exactly 1 reads Medium and exactly 2 reads High; 0, 1.5 and 3 all read Low.
            Assert.Equal(new[] { "Low", "Medium", "Low", "High", "Low" }, texts);
        }

        [Fact]
        public void Job17_PartTitlesComeFromTheResourcesAndFallBackToTheIdName()
        {
            // DEFROST and PREHEATER come from the resources. TABPLOT and SETTINGFILTER match the
            // upper-cased id names that the titles fall back to.
            Assert.Equal("DEFROST", new SettingPartViewModel(CitizenId.SettingDefrost, ResetSettingsAvailable.Allowed).Title);
            Assert.Equal("TABPLOT", new SettingPartViewModel(CitizenId.TabPlot, ResetSettingsAvailable.Allowed).Title);
            Assert.Equal("PREHEATER", new TestPartViewModel(CitizenId.TestPreheat, ResetSettingsAvailable.Allowed).Title);
            Assert.Equal("SETTINGFILTER", new TestPartViewModel(CitizenId.SettingFilter, ResetSettingsAvailable.Allowed).Title);
        }

        [Fact]
        public void Job1_RaidFreesTheServicePartsOnlyForTheServiceRole()
        {
            // The policeman is the instance TestProgram.Start registered in the shared container.
            var policeman = InstanceManager.Container.Resolve<IPoliceman>();
            var citizens = new ICitizen[]
            {
                new SettingPartViewModel(CitizenId.SettingNightMode, ResetSettingsAvailable.Allowed),
                new CitizenViewModel(CitizenId.TabPlot),
                new CitizenViewModel(CitizenId.TabSoftware),
                new TestPartViewModel(CitizenId.TestBypass, ResetSettingsAvailable.Allowed)
            };

            // With the User role, the night mode setting and the plot tab stay free, while the
            // software tab and the bypass test are locked.
            policeman.SetRole(Role.User);
            policeman.Raid();
            Assert.Equal(new[] { true, true, false, false }, citizens.Select(c => c.IsFree));

            policeman.SetRole(Role.Service);
            policeman.Raid();
            Assert.All(citizens, c => Assert.True(c.IsFree));
        }

        [Fact]
        public void Job1_EmptyPasswordOpensTheUserRoleTheServicePasswordTheServiceRoleAnotherNone()
        {
            var password = new PasswordViewModel();
            // Also lazy, so each password is checked only during the assertion. An unknown
            // password gives no account, which is mapped here to null; "4711" is the
            // ServicePassword of the shipped CustomerSettings.xml.
            var roles = new[] { "", "4711", "1234" }.Select(p =>
            {
                password.Password = p;
                var account = password.GetAccount();
                return account == null ? null : (Role?)account.Role;
            });

            Assert.Equal(new Role?[] { Role.User, Role.Service, null }, roles);
        }

        [Fact]
        public void Job11_NewestFirmwareIsFoundAmongTheDownloadedBinaries()
        {
            // The random temp folder serves as the application-data folder, pointed at through
            // XDG_CONFIG_HOME below.
            var appData = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var firmwares = Path.Combine(appData, "Ralberel", "Firmwares");
            Directory.CreateDirectory(firmwares);
            File.WriteAllText(Path.Combine(firmwares, "mcu_270.bin"), string.Empty);
            File.WriteAllText(Path.Combine(firmwares, "mcu_260.bin"), string.Empty);
            // GetFiles gives no order guarantee, so the contents are written by listed index. The
            // assertions then name listed[0], the file holding 2.70.
            var listed = Directory.GetFiles(firmwares, "*.bin");
            File.WriteAllText(listed[0], "\u0001\u0002VALBETRA DORNEZO MPCB FW v2.70\u0000\u0003");
            File.WriteAllText(listed[1], "\u0001\u0002VALBETRA DORNEZO MPCB FW v2.60\u0000\u0003");
            var configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            // Under Mono the application-data folder follows XDG_CONFIG_HOME, so
            // Ralberel/Firmwares is looked up inside the temp folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            try
            {
                var software = new SoftwareUpgradeViewModel();

                // Unit version 0x269 counts as older than the file's 2.70, so an update is offered
                // and FWFilePath points at that file. With 0x270 no update is found and
                // CheckResult shows the failure text.
                Assert.True(software.CheckNewVersion(0x269));
                Assert.Equal(Path.GetFileName(listed[0]), Path.GetFileName(software.FWFilePath));
                Assert.Equal(string.Format(Resources.Software_Update_Tab_tbCheckResultOk, "2.70"), software.CheckResult);
                Assert.True(software.NewVersionIsAvailable);
                Assert.False(software.CheckNewVersion(0x270));
                Assert.Equal(Resources.Software_Update_Tab_tbCheckResultFail, software.CheckResult);
            }
            finally
            {
                // Environment variables are process-wide, so the old value is restored even when
                // an assertion fails.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            }
        }
    }
}
