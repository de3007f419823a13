/*
 * Checks the packet layer directly, with no device. It covers how CommandPacket frames and splits
 * the '#'-separated ASCII text, how it writes and reads decimals, when VerifyPacket calls an
 * answer complete, and how DownloadPacket judges a text header followed by binary rows.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using RALMEDEX.DASLib.Command;
using RALMEDEX.DASLib.Command.Ribeye;
using Xunit;

namespace RALMEDEX.DASLib.Tests
{
    /// <summary>
    /// The packet rules that every command rests on.
    /// </summary>
    public class PacketTests
    {
        /// <summary>
        /// A culture that writes 1.5 as "1,5", as a German or French locale does.
        /// </summary>
        internal static CultureInfo CommaDecimal()
        {
            // InvariantCulture is read-only, so it is cloned before its separators are changed.
            // With "." as the group separator, a culture-dependent parse would not read "1.5" as
            // 1.5.
            CultureInfo culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.NumberFormat.NumberDecimalSeparator = ",";
            culture.NumberFormat.NumberGroupSeparator = ".";
            return culture;
        }

        [Fact]
        public void CommandPacket_FramesParametersWithChecksum_AndSplitsAnswers()
        {
            CommandPacket packet = new CommandPacket();
            packet.Parameter = new string[3];
            packet.SetParameter(0, "ARM");
            packet.SetParameter(1, 100u);
            packet.SetParameter(2, 5u);
            packet.ComputeCRCs();

            // The checksum is the byte sum of the text through the last '#', modulo 256, as the
            // device checks it: 527 % 256 = 15, so the wire text is "ARM#100#5#15\r\n".
            int checksum = Encoding.ASCII.GetBytes("ARM#100#5#").Sum(b => b) % 256;
            Assert.Equal("ARM#100#5#" + checksum + "\r\n", Encoding.ASCII.GetString(packet.ToBytes()));

            // The trailing '#' and the line end give no empty last field.
            CommandPacket answer = new CommandPacket(Encoding.ASCII.GetBytes("0#RB-7#\r\n"));
            Assert.Equal(new[] { "0", "RB-7" }, answer.Parameter);
        }

        [Fact]
        public void CommandPacket_DecimalsUsePoint_WhateverTheCulture()
        {
            CultureInfo before = CultureInfo.CurrentCulture;
            // CurrentCulture is set per thread; restoring it in finally keeps later tests on this
            // thread unaffected.
            CultureInfo.CurrentCulture = CommaDecimal();
            try
            {
                CommandPacket packet = new CommandPacket();
                packet.Parameter = new string[2];
                packet.SetParameter(0, 1.5);
                packet.SetParameter(1, 2.25f);
                Assert.Equal(new[] { "1.5", "2.25" }, packet.Parameter);

                float value;
                new CommandPacket(Encoding.ASCII.GetBytes("0#1.5#\r\n")).GetParameter(1, out value);
                Assert.Equal(1.5f, value);
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
            }
        }

        /// <summary>
        /// Only "\r\n" closes an answer; "?" is the device's reply to a command it rejects.
        /// </summary>
        [Theory]
        [InlineData("?\r\n", CommandPacketBase.PacketState.Failed)]
        [InlineData("0#12#", CommandPacketBase.PacketState.Incomplete)]
        [InlineData("0#12#\r\n", CommandPacketBase.PacketState.Complete)]
        public void CommandPacket_VerifyPacket(string answer, CommandPacketBase.PacketState expected)
        {
            Assert.Equal(expected, new CommandPacket().VerifyPacket(Encoding.ASCII.GetBytes(answer)));
        }

        [Fact]
        public void DownloadPacket_CompletesWhenLastRowIsIn()
        {
            // 2 channels, 3 samples: rows of two Int16 and a checksum byte
            byte[] header = Encoding.ASCII.GetBytes("0#2#3#\r\n");
            // Bytes 1 to 15 make three rows of 2 × 2 + 1 = 5 bytes each. Their last bytes are not
            // row checksums, so completeness is expected to follow from length alone.
            byte[] data = Enumerable.Range(1, 15).Select(i => (byte)i).ToArray();
            byte[] whole = header.Concat(data).ToArray();
            // bytesExpected is carried by ref from call to call, as it would be across the blocks
            // of one download.
            uint bytesExpected = 0;

            // The data is cut one byte short of the first row and one byte short of the last; both
            // cuts must stay Incomplete.
            foreach (int end in new[] { header.Length + 4, whole.Length - 1 })
            {
                Assert.Equal(CommandPacketBase.PacketState.Incomplete, DownloadPacket.VerifyPacket(whole.Take(end).ToArray(), ref bytesExpected));
            }
            Assert.Equal(CommandPacketBase.PacketState.Complete, DownloadPacket.VerifyPacket(whole, ref bytesExpected));

            DownloadPacket packet = new DownloadPacket(whole);
            Assert.Equal(new[] { "0", "2", "3" }, packet.Parameter);
            Assert.Equal(data, packet.Data);
        }
    }
}
