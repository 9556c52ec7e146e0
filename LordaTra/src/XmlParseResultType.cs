namespace LordaTra
{
    // Result of parsing an XML message or configuration file
    public enum XmlParseResultType
    {
        Success,
        Error_MalformedXml,
        Error_WrongMessageType,
        Error_WrongProtocolVersion,
        Error_MismatchedProtocolVersion,
        Error_Unspecified
    }
}
