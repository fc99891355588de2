/*
 * Tests the lookups of a service that has read the factory radio: ranges, availability, tree
 * nodes, pictures, product and radio type, and the errors they raise for unknown names. xUnit
 * creates a new DeviceTests instance for each test, so each test reads its own radio, and an edit
 * in one test does not reach another.
 */
using System.Collections;
using custom_exception;
using stubs;
using Xunit;
using static cpservices.Tests.Install;

namespace cpservices.Tests
{
    public class DeviceTests
    {
        readonly CCPServices service = Read(new SimulatedRadio());

        string Range(string tag, bool currentChoiceOnly)
        {
            string range = string.Empty;
            // The three ArrayLists run in parallel, one entry per item: the tag, list 0 and -1 as
            // the listlet, the same values that Program.Setting passes for a plain setting.
            service.RetrieveRange(new ArrayList { tag }, new ArrayList { 0 }, new ArrayList { -1 }, currentChoiceOnly, ref range);
            return range;
        }

        [Fact]
        public void RangesOfANumberAChoiceAndTheCurrentChoice()
        {
            Assert.Contains("<Min>0</Min><Max>300</Max><StepSize>10</StepSize>", Range("RWS_TOT", false));
            string choices = Range("RWS_KEYBEEP", false);
            Assert.Contains("<OFF CP=\"0\" />", choices);
            Assert.Contains("<ON CP=\"1\" Default=\"true\" />", choices);

            // Once the key beep is OFF, asking for only the current choice returns just that
            // choice; ON and its Default mark drop out of the range.
            Modify(service, "RWS_KEYBEEP", "OFF");
            string current = Range("RWS_KEYBEEP", true);
            Assert.Contains("<RANGE><OFF CP=\"0\" /></RANGE>", current);
            Assert.DoesNotContain("<ON", current);
        }

        [Fact]
        public void AvailabilityFollowsTheDefinitionsAndTheModel()
        {
            service.GetAvail("CH_RXTPLCODE", "ANALOG", out bool available);
            Assert.True(available);
            service.GetAvail("CH_RXTPLCODE", "DIGITAL", out available);
            Assert.False(available);
            service.GetAvail("RWS_TOT", "NA", out available);
            Assert.True(available);
            // The phone switch needs a model with a phone.
            service.GetAvail("CH_PHONEEN", "NA", out available);
            Assert.False(available);

            service.GetTreeNodeAvail("TN_SCANLIST", out bool valid);
            Assert.True(valid);
            service.GetTreeNodeAvail("TN_PHONE", out valid);
            Assert.False(valid);

            // The model has one scan list.
            foreach (var (values, enabled) in new[] { ("1,3", true), ("2~5", false), ("3+", false), ("4-", true) })
            {
                service.GetMDFFdEnabled("MD_SCANLISTQTY", values, out bool result);
                Assert.Equal(enabled, result);
            }
        }

        [Fact]
        public void ImageOfAPicture()
        {
            string resource = string.Empty, file = string.Empty;
            service.GetImageInfo("PIC_RADIO", ref resource, ref file);
            Assert.Equal(("IMG_RX8_FRONT", "rx8_front.png"), (resource, file));
        }

        [Fact]
        public void ProductOfTheModel()
        {
            string product = string.Empty, model = string.Empty;
            service.GetProductInfo(ref product, ref model);
            Assert.Equal("RX8 UHF Portable", product);
            Assert.NotEmpty(model);
        }

        [Fact]
        public void RadioTypeOfAModel()
        {
            // A service that has read no radio can still give the type of a named model.
            CCPServices start = Open();
            string type = string.Empty;
            start.GetRadioType("RX8-U430", ref type);
            Assert.Equal("PORTABLE", type);
            start.GetRadioType("RX8-V150", ref type);
            Assert.Equal("MOBILE", type);
        }

        [Fact]
        public void UnknownModelTagAndPictureAreRefused()
        {
            string type = string.Empty;
            // Each kind of unknown name is raised with an id from a different enum: the model from
            // customErrors, the tag and the picture from CPSERVICESERROR.
            var e = Assert.Throws<CCustomException>(() => service.GetRadioType("RX9-X000", ref type));
            Assert.Equal((uint)customErrors.ERR_INVALID_MODEL, e.ErrorID);

            e = Assert.Throws<CCustomException>(() => service.GetAvail("RWS_NOSUCH", "NA", out _));
            Assert.Equal((uint)CPSERVICESERROR.VALIDATE_AVAIL_ERROR, e.ErrorID);

            string resource = string.Empty, file = string.Empty;
            e = Assert.Throws<CCustomException>(() => service.GetImageInfo("PIC_NOSUCH", ref resource, ref file));
            Assert.Equal((uint)CPSERVICESERROR.TAG_NOT_FOUND, e.ErrorID);
        }
    }
}
