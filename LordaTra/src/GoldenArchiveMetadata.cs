namespace LordaTra
{
    /// <summary>
    /// One file taken out of a golden image archive (.tgz): its name inside the archive, the
    /// temporary file it was extracted to, and the manifest category ("viewProcessor",
    /// "commsProcessor" or "wirelessModule") the manifest gives it ("" when it has none).
    /// </summary>
    public class GoldenArchiveMetadata
    {
        public string originalFilename = "";
        public string temporaryPathFilename = "";
        public string manifestCategory = "";
    }
}
