/*
 * Tests that drive the service against a simulated radio: reading its image into XML, password
 * gating, writing and reading back, refused writes, cloning, update type and reset counts. Most
 * tests go through the shared Install steps, which open a service on the built install folder,
 * read the radio and query its password before any lookup. A service is tied to the codeplug it
 * last read, so a fresh service is opened whenever a test checks what the radio itself now holds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using constants;
using custom_exception;
using stubs;
using Xunit;
using static cpservices.Tests.Install;

namespace cpservices.Tests
{
    public class RadioTests
    {
        [Fact]
        public void ReadDeviceGivesTheValuesOfTheRadiosImage()
        {
            CCPServices service = Open();
            var progress = new List<int>();
            string xml = string.Empty;
            bool autoCorrect = false;
            service.ReadDevice(new SimulatedRadio(), ref xml, ref autoCorrect, progress.Add);

            var doc = new XmlDocument();
            doc.LoadXml(xml);
            // SelectSingleNode returns null for a path with no match, so a missing element fails
            // the test with a NullReferenceException rather than an assertion.
            string Text(string path) => doc.SelectSingleNode(path).InnerText;
            Assert.Equal("RX8-U430", Text("//MD_MODELNUM"));
            Assert.Equal("EMEA", Text("//MD_REGION"));
            Assert.Equal("60", Text("//RWS_TOT"));
            Assert.Equal("ON", Text("//RWS_KEYBEEP"));
            Assert.Equal("DEPOT", Text("//CALL[@ListID='1']/RWS_CALLALIAS"));
            Assert.Equal("2002", Text("//CALL[@ListID='1']/RWS_CALLNUMBER"));
            Assert.Equal("1", Text("//SCANCH[@ListLetID='1']/RWS_SLSCANCH"));
            Assert.Equal("REPEATER", Text("//CHANNEL[@ListID='2']/CH_ALIAS"));
            Assert.Equal("440.100000", Text("//CHANNEL[@ListID='2']/CH_RXFREQ"));
            Assert.Equal("445.100000", Text("//CHANNEL[@ListID='2']/CH_TXFREQ"));
            Assert.Equal("DPL_025N", Text("//CHANNEL[@ListID='2']/CH_RXDPLCODE"));
            Assert.Equal("0", Text("//CHANNEL[@ListID='3']/CH_ENABLED"));
            Assert.Contains((int)CCPTags.ProgressID.PROGRESSID_READSTATICDATA, progress);
            // The carrier squelch channels carry no tone, so their tone fields are corrected.
            Assert.True(autoCorrect);
        }

        [Fact]
        public void SecondReadInOneServiceAnswersFromTheNewCodeplug()
        {
            var first = new SimulatedRadio();
            CCPServices service = Read(first);
            // The same service is later given a different radio, and the write check must pass for
            // each radio after its own read.
            Assert.True(service.CanWriteDevice(first, false));

            // The write check compares the serial number of the codeplug with the radio's.
            SimulatedRadio second = SecondRadio();
            string xml = string.Empty;
            bool autoCorrect = false;
            service.ReadDevice(second, ref xml, ref autoCorrect, null);
            Assert.True(service.CanWriteDevice(second, false));
        }

        [Fact]
        public void PasswordOfTheRadioGatesTheEdits()
        {
            var radio = new SimulatedRadio { Password = "4711" };
            CCPServices service = Open();
            string xml = string.Empty;
            bool autoCorrect = false, required = false, valid = false;
            service.ReadDevice(radio, ref xml, ref autoCorrect, null);
            service.IsPasswordRequired(radio, RADIO, ref required);
            Assert.True(required);
            // Before any password is given, every lookup is refused, not just edits.
            AssertRefused(service);

            // A wrong password leaves valid false and the refusal in place.
            service.ValidatePassword("0000", RADIO, ref valid);
            Assert.False(valid);
            AssertRefused(service);

            service.ValidatePassword("4711", RADIO, ref valid);
            Assert.True(valid);
            Assert.Equal("60", Value(service, "RWS_TOT"));

            var open = new SimulatedRadio();
            service = Open();
            service.ReadDevice(open, ref xml, ref autoCorrect, null);
            // Required still holds true from the first radio, so asserting false here also shows
            // that the call overwrites the ref argument.
            service.IsPasswordRequired(open, RADIO, ref required);
            Assert.False(required);
            Assert.Equal("60", Value(service, "RWS_TOT"));
        }

        /// <summary>
        /// Asks for RWS_TOT and expects the lookup to throw with the invalid-password error ID.
        /// </summary>
        static void AssertRefused(CCPServices service)
        {
            var e = Assert.Throws<CCustomException>(() => Value(service, "RWS_TOT"));
            Assert.Equal((uint)customErrors.ERR_INVALID_PASSWORD, e.ErrorID);
        }

        [Fact]
        public void WrittenSettingIsReadBackFromTheRadio()
        {
            var radio = new SimulatedRadio();
            CCPServices service = Read(radio);
            Modify(service, "RWS_TOT", "120");
            // Sixteen calls fill the two call-strip flag bytes exactly; the byte after them is the first call's alias.
            ArrayList added = null;
            service.Add("CALL", new ArrayList(new int[14]), ref added);
            var progress = new List<int>();
            service.WriteDevice(radio, progress.Add, false);

            Assert.Contains((int)CCPTags.ProgressID.PROGRESSID_WRITESTATICDATA, progress);
            // A new service reads the radio again, so the values come from the written image and
            // not from the first service's memory.
            CCPServices again = Read(radio);
            Assert.Equal("120", Value(again, "RWS_TOT"));
            Assert.Equal("OFFICE", Value(again, "RWS_CALLALIAS"));
        }

        [Theory]
        [InlineData("SerialNumber", "523TNA0002", customErrors.ERR_CANNOT_CLONE_SAME_RADIO)]
        [InlineData("ModelNumber", "RX8-V150", customErrors.ERR_MODIFIED_MODEL_NUMBER)]
        [InlineData("ModelNumber", "RX9-X000", customErrors.ERR_INVALID_MODEL)]
        [InlineData("BatteryStatus", "1", customErrors.ERR_BATTERY_LEVEL_LOW)]
        [InlineData("Region", "0", customErrors.ERR_REGION_INVALID)]
        [InlineData("CodeplugVersion", "V08.00", customErrors.ERR_INVALID_CPVER)]
        public void WriteIsRefusedToAnotherRadioOrState(string field, string value, customErrors expected)
        {
            var radio = new SimulatedRadio();
            CCPServices service = Read(radio);
            // GetField finds only public fields by this name, and the value is set as a string, so
            // each named field must be a public string field of SimulatedRadio.
            typeof(SimulatedRadio).GetField(field).SetValue(radio, value);
            byte[] before = (byte[])radio.Image.Clone();

            var e = Assert.Throws<CCustomException>(() => service.WriteDevice(radio, null, false));
            Assert.Equal((uint)expected, e.ErrorID);
            Assert.Equal(before, radio.Image);
        }

        [Fact]
        public void CloneGivesTheSecondRadioTheFirstRadiosSettings()
        {
            var first = new SimulatedRadio();
            CCPServices service = Read(first);
            Modify(service, "RWS_TOT", "120");

            // Cloning back onto the radio that was just read is refused.
            var e = Assert.Throws<CCustomException>(() => service.CloneDevice(first, null));
            Assert.Equal((uint)customErrors.ERR_CANNOT_WRITE_SAME_RADIO, e.ErrorID);

            SimulatedRadio second = SecondRadio();
            service.CloneDevice(second, null);
            CCPServices clone = Read(second);
            Assert.Equal("120", Value(clone, "RWS_TOT"));
            // The clone takes the first radio's edited timer but keeps the second radio's own
            // serial number.
            Assert.Equal("523TNA0002", Value(clone, "MD_SERIALNUM"));
        }

        [Fact]
        public void UpdateTypeFollowsTheRadiosCodeplugVersion()
        {
            var radio = new SimulatedRadio();
            CCPServices service = Read(radio);
            ushort type = 99;

            service.GetUpdateInfo(radio, ref type);
            Assert.Equal((ushort)CCPTags.CP_UPDATETYPE.CP_UPDATETYPE_NONE, type);
            // Against the radio's default version the answer is NONE; V06.20 gives FULL and V08.00
            // gives PARTIAL, though the theory above shows a write is refused for V08.00.
            radio.CodeplugVersion = "V06.20";
            service.GetUpdateInfo(radio, ref type);
            Assert.Equal((ushort)CCPTags.CP_UPDATETYPE.CP_UPDATETYPE_FULL, type);
            radio.CodeplugVersion = "V08.00";
            service.GetUpdateInfo(radio, ref type);
            Assert.Equal((ushort)CCPTags.CP_UPDATETYPE.CP_UPDATETYPE_PARTIAL, type);
        }

        [Fact]
        public void ReadAndWriteResetTheRadio()
        {
            var radio = new SimulatedRadio();
            CCPServices service = Read(radio);
            // The count is kept on the radio object: one reset from the read, one more from the
            // write and one from the explicit reset.
            Assert.Equal(1, radio.ResetCount);
            service.WriteDevice(radio, null, false);
            Assert.Equal(2, radio.ResetCount);
            service.ResetDevice(radio);
            Assert.Equal(3, radio.ResetCount);
        }
    }
}
