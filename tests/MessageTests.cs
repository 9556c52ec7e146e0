using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

namespace LordaTra.Tests
{
    public class MessageTests
    {
        // A message (6-digit length + type character + body) cut into frames comes back whole when
        // the frames arrive as the port delivers them (bytes as COMPort.SendSerialPort makes them,
        // read back through SerialPort's ASCII encoding) and are read the way the receive loops read
        // them: a buffer is taken when it starts with a valid frame, its Substring(4, 59) is kept and
        // 63 characters are dropped. Replies are XML, so the body is 7-bit.
        [Theory]
        [InlineData(0)]     // one unsegmented frame
        [InlineData(150)]   // first, middle and last segments
        public void CreatePacketsFramesRebuildTheMessage(int bodyLength)
        {
            string body = new string(Enumerable.Range(0, bodyLength).Select(i => (char)(i * 7 % 128)).ToArray());
            string message = MessageLength.ToHex(7 + body.Length) + "&" + body;

            List<string> packets = NullL2Transport.CreatePackets(message);
            string buffer = Encoding.ASCII.GetString(string.Concat(packets).Select(Convert.ToByte).ToArray());
            string received = "";
            while (buffer.Length > 0)
            {
                Assert.False(NullL2Transport.ValidateNullL2TransportLayer(buffer));
                received += buffer.Substring(4, 59);
                buffer = buffer.Substring(63);
            }

            Assert.Equal((message.Length + 58) / 59, packets.Count);
            Assert.Equal(message, received.Substring(0, (int)received.Substring(0, 6).FromHex()));
        }

        [Fact]
        public void CorruptedOrShortFrameIsRefused()
        {
            string frame = NullL2Transport.NullL2TransportLayer(NullL2TransportTypeCodes.UnsegmentedTypeCode, 0, MessageLength.ToHex(7) + 'U');
            string corruptedPayload = frame.Substring(0, 10) + 'x' + frame.Substring(11);
            string corruptedTypeCode = 'x' + frame.Substring(1);

            Assert.True(NullL2Transport.ValidateNullL2TransportLayer(corruptedPayload));
            Assert.True(NullL2Transport.ValidateNullL2TransportLayer(corruptedTypeCode));
            Assert.True(NullL2Transport.ValidateNullL2TransportLayer(frame.Substring(0, 62)));
        }

        [Fact]
        public void MessageLengthToHexAndFromHex()
        {
            Assert.Equal("00003F", MessageLength.ToHex(63));
            Assert.Equal("00003F", 63L.ToHex());
            Assert.Equal(63L, "00003F".FromHex());
            Assert.Equal(10L, MessageLength.FromHex("A"));
        }

        [Fact]
        public void Crc32OfTheStandardCheckString()
        {
            Assert.Equal(0xCBF43926UL, CRC.calculateCRC32(Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void RegulateCalibrateMessageHasBothChannels()
        {
            RegulateCalibrate rc = new RegulateCalibrate()
            {
                protocolVersion = "2",
                regulatoryDomain = "FCC",
                sensor1CalibrationValue = "0.5",
                sensor2CalibrationValue = "-1.25"
            };

            Assert.Equal(
                "<?xml version=\"1.0\"?><Message><MessageType>Regulate-Calibrate</MessageType><ProtocolVersion>2</ProtocolVersion>"
                + "<RegulatoryDomain setting=\"FCC\" /><SensorCalibrations><SensorCalibration channel=\"1\" value=\"0.5\" />"
                + "<SensorCalibration channel=\"2\" value=\"-1.25\" /></SensorCalibrations></Message>",
                rc.CreateRegulateCalibrateXML());
        }
    }
}
