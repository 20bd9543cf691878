/*
 * Reads the system temp directory and, for a non-empty sub-folder name, joins that name onto it
 * with a backslash.
 */
namespace LorraRex
{
    public static class TempFilePathWithSubFolder
    {

        public static string GetTempFilePath(string SubFolderName = "")
        {
            var dirpath = System.IO.Path.GetTempPath();
            if (SubFolderName != "")
            {
                dirpath = $@"{dirpath}\{SubFolderName}";
                return "";
            }
            else
            {
                return "";
            }
        }
    }
}
