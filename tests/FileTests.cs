/*
 * Tests saving a codeplug to a file and opening it again: values, product and ranges after
 * reopening, password locks, file locking, GetDocument and RecoverCP, and the errors raised for
 * files that are not codeplugs. Saved reads the factory radio, applies settings, writes the file
 * and closes the service. Opened reads the file into a new service and asks IsPasswordRequired
 * right after ReadArchive, the same order that Program follows.
 */
using System.Collections;
using System.IO;
using custom_exception;
using stubs;
using Xunit;
using static cpservices.Tests.Install;

namespace cpservices.Tests
{
    public class FileTests
    {
        /// <summary>
        /// Each call makes a new temporary directory, so files of different tests never share a
        /// path.
        /// </summary>
        static string NewFile() => Path.Combine(Directory.CreateTempSubdirectory().FullName, "codeplug.lmx");

        /// <summary>
        /// Reads the factory radio, sets the given settings and saves the codeplug to a new file.
        /// </summary>
        static string Saved(params (string tag, string value)[] settings)
        {
            CCPServices service = Read(new SimulatedRadio());
            foreach (var (tag, value) in settings)
                Modify(service, tag, value);
            string file = NewFile();
            service.WriteArchive(file);
            // Close releases the file, so another service can open it later (see
            // CloseReleasesTheFile).
            service.Close();
            return file;
        }

        static CCPServices Opened(string file, out bool passwordRequired)
        {
            CCPServices service = Open();
            service.ReadArchive(file);
            passwordRequired = false;
            service.IsPasswordRequired(null, ARCHIVE, ref passwordRequired);
            return service;
        }

        [Fact]
        public void SavedCodeplugOpensWithItsValuesAndDevice()
        {
            string file = Saved(("RWS_TOT", "120"), ("CH_ALIAS", "BASE"));

            CCPServices service = Opened(file, out bool required);
            Assert.False(required);
            Assert.Equal("120", Value(service, "RWS_TOT"));
            Assert.Equal("BASE", Value(service, "CH_ALIAS"));
            string product = string.Empty, model = string.Empty;
            service.GetProductInfo(ref product, ref model);
            Assert.Equal("RX8 UHF Portable", product);
            string range = string.Empty;
            service.RetrieveRange(new ArrayList { "RWS_TOT" }, new ArrayList { 0 }, new ArrayList { -1 }, false, ref range);
            Assert.Contains("<Max>300</Max>", range);
        }

        [Fact]
        public void SaveIsRefusedWhileEditsAreLocked()
        {
            var radio = new SimulatedRadio { Password = "4711" };
            CCPServices service = Read(radio);
            string file = NewFile();
            // A radio with a password leaves edits locked, so the save is refused before any file
            // is created.
            var e = Assert.Throws<CCustomException>(() => service.WriteArchive(file));
            Assert.Equal((uint)customErrors.ERR_INVALID_PASSWORD, e.ErrorID);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void PasswordOfAFileLocksItsEdits()
        {
            string open = Saved();
            string locked = Saved(("RWS_PWD", "4711"));

            CCPServices service = Opened(open, out bool required);
            Assert.False(required);
            // Close lets the same service instance read another file.
            service.Close();
            service.ReadArchive(locked);
            service.IsPasswordRequired(null, ARCHIVE, ref required);
            Assert.True(required);
            var e = Assert.Throws<CCustomException>(() => Value(service, "RWS_TOT"));
            Assert.Equal((uint)customErrors.ERR_INVALID_PASSWORD, e.ErrorID);

            bool valid = false;
            // A wrong password leaves the lock in place. Only "4711" unlocks, and the factory
            // time-out of 60 then reads back.
            service.ValidatePassword("0000", ARCHIVE, ref valid);
            Assert.False(valid);
            Assert.Throws<CCustomException>(() => Value(service, "RWS_TOT"));
            service.ValidatePassword("4711", ARCHIVE, ref valid);
            Assert.True(valid);
            Assert.Equal("60", Value(service, "RWS_TOT"));
        }

        [Fact]
        public void CloseReleasesTheFile()
        {
            string file = Saved();
            CCPServices holder = Opened(file, out _);

            CCPServices other = Open();
            // While holder keeps the file open, a second service is refused with
            // HR_BC_CP_FILE_IN_USE.
            var e = Assert.Throws<CCustomException>(() => other.ReadArchive(file));
            Assert.Equal((uint)CCustomException.HRESULT.HR_BC_CP_FILE_IN_USE, e.ErrorID);
            holder.Close();
            other.ReadArchive(file);
        }

        [Fact]
        public void GetDocumentGivesTheWholeCodeplug()
        {
            var radio = new SimulatedRadio();
            CCPServices service = Open();
            string read = string.Empty, document = string.Empty;
            bool autoCorrect = false, required = false;
            service.ReadDevice(radio, ref read, ref autoCorrect, null);
            service.IsPasswordRequired(radio, RADIO, ref required);
            service.GetDocument(ref document);
            // GetDocument returns the same text that ReadDevice returned.
            Assert.Equal(read, document);
        }

        [Fact]
        public void RecoveredCodeplugAnswersTheNextCalls()
        {
            CCPServices service = Opened(Saved(), out bool required);
            Assert.False(required);
            string document = string.Empty;
            service.GetDocument(ref document);
            // The document is edited as text: the time-out becomes 90, and the empty factory
            // password becomes 4711.
            document = document.Replace(">60</RWS_TOT>", ">90</RWS_TOT>")
                .Replace("<RWS_PWD Applicable=\"Enabled\" ListID=\"0\"></RWS_PWD>", "<RWS_PWD Applicable=\"Enabled\" ListID=\"0\">4711</RWS_PWD>");

            // RecoverCP loads the edited document in place of the current one, so the new password
            // also locks the codeplug.
            service.RecoverCP(document);
            Assert.Equal("90", Value(service, "RWS_TOT"));
            service.IsPasswordRequired(null, ARCHIVE, ref required);
            Assert.True(required);
        }

        [Fact]
        public void FileThatIsNotACodeplugOrIsMissingIsRefused()
        {
            string file = NewFile();
            File.WriteAllText(file, "<BEACON_CODEPLUG/>");
            // Well-formed XML that is not a codeplug raises a different id from a path that does
            // not exist.
            var e = Assert.Throws<CCustomException>(() => Open().ReadArchive(file));
            Assert.Equal((uint)CCustomException.HRESULT.HRF_INVALID_CP_DATA_FILE, e.ErrorID);

            e = Assert.Throws<CCustomException>(() => Open().ReadArchive(file + ".missing"));
            Assert.Equal((uint)CCustomException.HRESULT.HR_BC_CP_FILE_NOT_EXIST, e.ErrorID);
        }
    }
}
