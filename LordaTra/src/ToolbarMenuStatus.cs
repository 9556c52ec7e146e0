/*
 * Holds one on/off flag per toolbar or menu command. Survey and Test start off, and every other
 * flag starts on.
 */
namespace LordaTra
{
    class ToolbarMenuStatus
    {
        public bool Survey = false;
        public bool Test = false;
        public bool NewSensor = true;
        public bool NewAnalogClock = true;
        public bool NewLcdClock = true;
        public bool NewLedClock = true;
        public bool Open = true;
        public bool Save = true;
        public bool SaveAs = true;
        public bool Print = true;
        public bool Connect = true;
        public bool Read = true;
        public bool Write = true;
        public bool Password = true;
        public bool Advanced = true;
    }
}
