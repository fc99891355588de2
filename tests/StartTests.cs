/*
 * Tests of opening the service on a folder: the built install folder opens, an empty folder fails
 * with the database-not-found error that CErrorHandling recognises, and a folder lacking
 * packunpack.lmx fails with its own error.
 */
using System.IO;
using custom_exception;
using Xunit;

namespace cpservices.Tests
{
    public class StartTests
    {
        [Fact]
        public void OpensOnTheBuiltInstallFolder()
        {
            string folder = Install.Folder;
            Assert.NotNull(new CCPServices(ref folder));
        }

        [Fact]
        public void EmptyFolderRaisesDatabaseNotFoundThatCheckErrorCodeKnows()
        {
            // A new, empty temporary folder, so nothing the service needs is present.
            string folder = Directory.CreateTempSubdirectory().FullName;
            var e = Assert.Throws<CCustomException>(() => new CCPServices(ref folder));
            Assert.Equal((uint)CCustomException.HRESULT.ERR_RADIODATABASE_NOTFOUND, e.ErrorID);
            Assert.True(new CErrorHandling().CheckErrorCode(e));
        }

        [Fact]
        public void FolderWithoutPackUnpackIsRefused()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            // Copies only the top-level files of the install folder, leaving out packunpack.lmx,
            // so that file is the only one missing.
            foreach (string file in Directory.GetFiles(Install.Folder))
            {
                if (Path.GetFileName(file) != "packunpack.lmx")
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            var e = Assert.Throws<CCustomException>(() => new CCPServices(ref folder));
            Assert.Equal((uint)CCustomException.HRESULT.GI_CPSERVICES_CPST_NOT_FOUNDPACKUNPACKLMX, e.ErrorID);
        }
    }
}
