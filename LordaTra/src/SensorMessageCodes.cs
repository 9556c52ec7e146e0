namespace LordaTra
{
    // Message type characters (the character after the 6-digit length)
    // The failure code of each is its success code + 0x10
    public enum SensorMessageCodes
    {
        ReadConfig = '"',
        ReadConfigNack = '2',
        UpdateDevice = '$',
        UpdateDeviceNack = '4',
        UpdateRadio = '%',
        UpdateRadioNack = '5',
        RegulateCalibrate = '\'',
        RegulateCalibrateNack = '7',
        UpdateClock = '*',
        UpdateClockNack = ':'
    }
}
