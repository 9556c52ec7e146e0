using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace LordaTra
{
    // State of the device (or configuration) being worked on, and the communications log
    public static class MustangDevice
    {
        public enum Family { Unknown, Sensor, ClockGeneric, ClockAnalog, ClockLcd, ClockLed, ClockBridge }

        public static Family currentMustangFamily = Family.Unknown;

        // XML protocol versions: of the device or new configuration, of the device last connected
        // (replies must match it), and of the configuration file last loaded
        public static string currentXmlProtocolVersion = "";
        public static string consistencyCheckXmlProtocolVersion = "";
        public static string loadedConfigurationXmlProtocolVersion = "";

        // The main window's communications log (set by textBoxCommunicationLog_Initialized)
        public static TextBox communicationLog;

        // For Debugging: Logs the Name of the Calling Method
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReportMethodEntry()
        {
            ReportMessage(new StackFrame(1).GetMethod().Name + "\n");
        }

        // Logs a Timestamped Message (the Caller Ends it with "\n")
        public static void ReportMessage(string message)
        {
            communicationLog.Text += DateTime.Now.ToString("HH:mm:ss") + "." + DateTime.Now.Millisecond.ToString("000") + " " + message;
        }

        // Maps a clock type code (see Window3.ClockTypes) to its family
        public static Family SetFamilyFromType(string clockType)
        {
            switch (clockType)
            {
                case "96":
                case "212":
                case "214":
                case "215":
                    return Family.ClockAnalog;
                case "196":
                case "197":
                case "198":
                case "199":
                case "202":
                    return Family.ClockLed;
                case "BC100":
                case "BC100-E":
                    return Family.ClockBridge;
                default:
                    return Family.ClockGeneric;
            }
        }
    }
}
