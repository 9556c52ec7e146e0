using System.IO;


namespace LordaTra
{
    // Class that Reads and Writes XML-formatted Device Configuration Files
    public static class ConfigurationFile
    {
        // Read in a Device Config File
        // NOTE: This routine Returns an Empty String if File Not Found or Stream is Empty (i.e. Blank)
        public static string ReadConfigFile(string pathFile)
        {
            // Check if File Exists First
            if (File.Exists(pathFile))
            {
                string encryptedText = File.ReadAllText(pathFile);
                string decryptedText = StringAES.Decrypt(encryptedText, Password.GetCurrentPassword());

                if (decryptedText.Length == 0) 
                {
                    // If Empty, Maybe the File used the older encryption scheme?
                    decryptedText = StringAES.OldDecrypt(encryptedText, Password.GetCurrentPassword());
                }

                return decryptedText;
            }

            // If Doesnt Exist, Return Empty String
            return "";
        }

        // Writes a Configuration File (XML)
        public static void WriteConfigFile(string pathFile, string config)
        {
            // Encrypt and store...
            string encryptedText = StringAES.Encrypt(config, Password.GetCurrentPassword());
            File.WriteAllText(pathFile, encryptedText);
        }

        // Validates that a Device Configuration File (XML) Exists and if so, is Fomatted Properly
        // Function Returns False If the File Parses Cleanly, True If Not Found, Not Decryptable or Not Parsed Cleanly
        public static bool ValidateConfigFile(string pathFile)
        {
            // For Debugging
            MustangDevice.ReportMethodEntry();

            // Check if File Exists First
            if (File.Exists(pathFile))
            {

                //
                // Decrypt the Data Stream
                //
                string encryptedText = File.ReadAllText(pathFile);
                string decryptedText = StringAES.Decrypt(encryptedText, Password.GetCurrentPassword());

                // If Decrypted Doesn't Return Anything, Try to Parse it All Over Again with the Old Encryption Scheme
                if (decryptedText.Length == 0)
                {
                    decryptedText = StringAES.OldDecrypt(encryptedText, Password.GetCurrentPassword());
                }

                // Check If it's STILL Blank 
                if (decryptedText.Length == 0)
                {
                    // If So, Password is Wrong
                    return true;
                }


                //
                // Parse the File
                //
                WriteConfig writeConfig = new WriteConfig();
                XmlParseResultType status = writeConfig.ParseWriteConfigXML(decryptedText);
                if (status == XmlParseResultType.Success)
                {
                    return false;
                }
                else
                {
                    // Give it the Benefit of the Doubt and Run, WriteConfig will Perform a More Complete Validation
                    return true;
                }
            }

            // If Doesnt Exist, Return true
            return true;
        }
    }
}
