using System;
using System.IO;

namespace cpservices.Tests
{
    /// <summary>
    /// The install folder that the build made beside the tests.
    /// </summary>
    static class Install
    {
        public static string Folder => Path.Combine(AppContext.BaseDirectory, "install");
    }
}
