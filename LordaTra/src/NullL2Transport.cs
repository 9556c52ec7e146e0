using System;
using System.Collections.Generic;
using System.Linq;

namespace LordaTra
{
    // First character of every transport frame
    public enum NullL2TransportTypeCodes
    {
        UnsegmentedTypeCode = 0x01,     // The whole message fits in one frame
        FirstSegmentTypeCode = 0x02,
        MiddleSegmentTypeCode = 0x03,
        LastSegmentTypeCode = 0x04
    }

    // Cuts messages into the fixed-size frames sent over the serial port, and checks received frames
    //  Frame (63 characters):
    //      [type code][sequence number][2-character check of the payload][59 payload characters]
    //  The payload of the last (or only) frame is padded with '\0'. The port reads replies as ASCII, which turns
    //  every byte of 0x80 and above into '?', so the type code and the check are 7-bit characters.
    public static class NullL2Transport
    {
        internal const int headerLength = 4;
        internal const int payloadLength = 59;
        internal const int frameLength = headerLength + payloadLength;

        // Builds one frame
        public static string NullL2TransportLayer(NullL2TransportTypeCodes typeCode, int sequence, string payload)
        {
            payload = payload.PadRight(payloadLength, '\0');
            return ((char)typeCode).ToString() + (char)(sequence % 256) + PayloadCheck(payload) + payload;
        }

        // Cuts a whole message (length + type character + body) into frames, in sending order
        public static List<string> CreatePackets(string message)
        {
            List<string> packets = new List<string>();

            if (message.Length <= payloadLength)
            {
                packets.Add(NullL2TransportLayer(NullL2TransportTypeCodes.UnsegmentedTypeCode, 0, message));
                return packets;
            }

            int sequence = 0;
            for (int start = 0; start < message.Length; start += payloadLength)
            {
                NullL2TransportTypeCodes typeCode = NullL2TransportTypeCodes.MiddleSegmentTypeCode;
                if (start == 0)
                {
                    typeCode = NullL2TransportTypeCodes.FirstSegmentTypeCode;
                }
                else if (start + payloadLength >= message.Length)
                {
                    typeCode = NullL2TransportTypeCodes.LastSegmentTypeCode;
                }
                packets.Add(NullL2TransportLayer(typeCode, sequence++, message.Substring(start, Math.Min(payloadLength, message.Length - start))));
            }
            return packets;
        }

        // Function Returns False If the Buffer Starts with a Complete, Valid Frame, True If Not (Yet)
        public static bool ValidateNullL2TransportLayer(string buffer)
        {
            if (buffer.Length < frameLength)
            {
                return true;
            }
            if (!Enum.IsDefined(typeof(NullL2TransportTypeCodes), (int)buffer[0]))
            {
                return true;
            }
            return buffer.Substring(2, 2) != PayloadCheck(buffer.Substring(headerLength, payloadLength));
        }

        // The check is the low 8 bits of the payload's CRC-32, as 2 upper-case hex digits
        private static string PayloadCheck(string payload)
        {
            ulong crc = CRC.calculateCRC32(payload.Select(c => (byte)c).ToArray());
            return (crc & 0xFF).ToString("X2");
        }
    }
}
