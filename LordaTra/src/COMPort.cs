using System;
using System.IO.Ports;
using System.Linq;


namespace LordaTra
{
    // Contains code for all of the COM port operations
    public static class COMPort
    {
        // Port Handle
        static SerialPort sPort;

        //
        // Stored String to Compare for Changes 
        //
        public static string previousComPort = "";

        //
        // Stored String to Reconnect the Open Port
        //
        public static string activeComPort = "";

        //
        // Port Configuration
        //
        private const int SerialPortReadTimeout = 200;              // 200ms Port Read Timeout
        private const int SerialPortWriteTimeout = 50;              // 50ms Port Write Timeout
        private const int SerialPortDataRate = 115200;              // BAUD Rate
        private const int SerialPortDataBits = 8;                   // 8 Bits per Character
        private const Parity SerialPortParityType = Parity.None;    // No Parity
        private const StopBits SerialPortStopBits = StopBits.One;   // 1 Stop Bit
        private const Handshake SerialPortHandshakeType = Handshake.None; // No Handshake On Data Line
        private const bool SerialPortDTRenable = true;              // Force DTR (Data Terminal Ready) On
        private const bool SerialPortRTSenable = true;              // Force RTS (Request To Send) On

        //
        // OpenSerialPort
        //  Function:
        //      Creates an object for the port to operate on and initializes it to a specific data rate, bit configuration, and handshake.
        //
        public static void OpenSerialPort(string whichPort)
        {
            sPort = new SerialPort(whichPort, SerialPortDataRate, SerialPortParityType, SerialPortDataBits, SerialPortStopBits)
            {
                Handshake = SerialPortHandshakeType,
                ReadTimeout = SerialPortReadTimeout,
                WriteTimeout = SerialPortWriteTimeout,
                DtrEnable = SerialPortDTRenable,
                RtsEnable = SerialPortRTSenable,
            };

            sPort.Open();            
        }

        //
        // CloseSerialPort
        //  Function:
        //      Closes the connection to the port that is in use.
        //
        public static void CloseSerialPort()
        {
            // Port May be Already Closed, so Place in Error Handler
            try
            {
                sPort.Close();
            }
            catch
            {
                // Do Nothing
            }
        }

        //
        // SendSerialPort
        //  Function:
        //      Converts the Characters in a String to Integers, because the send function only supports byte arrays, this is done in LINQ in one line.
        //
        public static void SendSerialPort(string s)
        {
            byte[] buffer = s.Select(Convert.ToByte).ToArray();
            sPort.Write(buffer, 0, s.Length);
        }

        //
        // ReadSerialPort
        //  Function:
        //      Returns the String that is Transmitted by the Device. Note That Any Control Characters will Remain (i.e. / r or / n) and will need removed
        //      Buffer Read is from the Port API.
        //
        public static string ReadSerialPort()
        {
            char[] buffer = new char[2048];
            int count = sPort.Read(buffer, 0, 2048);
            return new string(buffer, 0, count);
        }

        //
        // GetSerialPortCTS
        //  Function:
        //      Returns the Current State of the CTS (Clear To Send) Control Line.
        //
        public static bool GetSerialPortCTS()
        {
            return sPort.CtsHolding;
        }
    };
}
