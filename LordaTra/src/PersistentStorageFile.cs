using System.IO;

namespace LordaTra
{
    // Class that Reads and Writes the Unencrypted Path of the Last Used Device Configuration File
    public static class PersistentStorageFile
    {
        // File Which Contains the Most Recent File Opened for Use at Startup to Avoid Network Share Latency
        private const string storagePathFile = "c:\\Fenteria Wireless\\ps4cu";

        // Read in a the Path & Filename of the Last Used PWG File
        // NOTE: This routine Returns an Empty String if File Not Found or Stream is Empty (i.e. Blank)
        public static string GetLastPWG()
        {
            // Check if File Exists First
            if (File.Exists(storagePathFile))
            {
                return File.ReadAllText(storagePathFile);
            }
            
            // If Doesnt Exist, Return Empty String
            return "";
        }

        // Stores the Path & Filename of the Last Used PWG File
        public static void SaveLastPWG(string PWGpathFile)
        {
            // The folder may not exist yet on a new computer
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(storagePathFile)));
            File.WriteAllText(storagePathFile, PWGpathFile);
        }

    }
}
