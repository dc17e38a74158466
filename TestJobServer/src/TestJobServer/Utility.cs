using System;
using System.IO;
using System.Reflection;
namespace TestJobServer
{
    public static class Utility
    {
        public const string TEST_FOLDER_NAME = "TestDatas";
        public static string FindTestDataDir(string path = "")
        {
            if (string.IsNullOrEmpty(path))
            {
                path = Assembly.GetAssembly(typeof(Utility)).Location;
                // Cuts the file name, leaving the folder that holds this assembly.
                path = path.Substring(0, path.LastIndexOf(Path.DirectorySeparatorChar));
            }

            var testFolder = Path.Combine(path, TEST_FOLDER_NAME);

            if (!Directory.Exists(testFolder))
            {
                // A path of three characters or fewer, such as "C:\", is taken as a drive root,
                // where the upward search stops; so is a folder with no parent, such as a share root.
                if (path.Length <= 3 || Directory.GetParent(path) == null)
                {
                    return string.Empty;
                }
                // Searches upward one parent folder at a time until a TestDatas folder is found.
                return FindTestDataDir(Directory.GetParent(path).FullName);
            }
            return testFolder;
        }
    }
}
