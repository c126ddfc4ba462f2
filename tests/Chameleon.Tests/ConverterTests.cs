using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using chameleon;
using Xunit;

namespace Chameleon.Tests
{
    public class ConverterTests
    {
        /// <summary>
        /// A record is the id byte, then the payload length as a ushort in BitConverter's machine
        /// byte order, then the payload. Only byte, ushort, short, uint and byte[] fields are
        /// written, and a field of any other type is dropped.
        /// </summary>
        static byte[] Record(byte id, params object[] fields)
        {
            var payload = new MemoryStream();
            var w = new BinaryWriter(payload);
            foreach (var f in fields)
            {
                switch (f)
                {
                    case byte b: w.Write(b); break;
                    case ushort u: w.Write(u); break;
                    case short s: w.Write(s); break;
                    case uint i: w.Write(i); break;
                    case byte[] bytes: w.Write(bytes); break;
                }
            }
            var data = payload.ToArray();
            return new[] { id }.Concat(BitConverter.GetBytes((ushort)data.Length)).Concat(data).ToArray();
        }

        static byte[] Header()
        {
            var payload = new byte[63];
            // These six bytes give the 01/02/2023 08:00:00 that the second test prints when no RTC
            // record comes.
            new byte[] { 1, 2, 23, 8, 0, 0 }.CopyTo(payload, 57);
            return Record(170, payload);
        }

        static byte[] Rtc(byte month, byte day, byte year, byte hour, byte minute, byte second) =>
            Record(171, month, day, year, hour, minute, second);

        static byte[] Marker(uint value) => Record(172, value);

        /// <summary>
        /// Powers are stored in sixteenths of a dB, so -80 becomes -1280.
        /// </summary>
        static object[] Powers(IEnumerable<int> dBm) => dBm.Select(p => (object)(short)(p * 16)).ToArray();

        static byte[] Spectrum(uint totalBins, ushort stride, ushort samples, short refLevel, byte flags, uint firstBin, params int[] dBm) =>
            Record(6, new object[] { 48000u, totalBins, stride, samples, refLevel, flags, firstBin, (ushort)dBm.Length }.Concat(Powers(dBm)).ToArray());

        static byte[] Trigger(uint totalBins, ushort stride, ushort samples, short power, ushort delay, short refLevel, byte flags, uint firstBin, params int[] dBm) =>
            Record(10, new object[] { 48000u, totalBins, stride, samples, power, delay, refLevel, flags, firstBin, (ushort)dBm.Length }.Concat(Powers(dBm)).ToArray());

        static conversion Start(char delimiter, int key, out string output, params byte[][] records)
        {
            var input = Path.GetTempFileName();
            output = Path.GetTempFileName();
            File.WriteAllBytes(input, records.SelectMany(r => r).ToArray());
            var converter = new conversion(delimiter, key);
            converter.Start(input, output);
            return converter;
        }

        static string[] Convert(char delimiter, int key, params byte[][] records)
        {
            var converter = Start(delimiter, key, out var output, records);
            while (!converter.Complete()) Thread.Sleep(5);
            Assert.False(converter.Abend());
            Assert.Equal(100, converter.GetPercentComplete());
            return File.ReadAllLines(output);
        }

        [Fact]
        public void ConvertsALogWithEveryRecordTypeToDelimitedText()
        {
            // Key bit 256 writes spectrum sweeps and 512 writes trigger sweeps, so the trigger
            // record here is not written. The two packets join into one row, since 48010 = 48000 +
            // 5 points × stride 2. The start of 2400.00 is bin 48000 at 0.05 MHz, and the end of
            // 2401.00 adds 10 bins × stride 2 × 0.05.
            var lines = Convert(',', 1 | 2 | 16 | 32 | 64 | 128 | 256,
                Header(), Rtc(3, 14, 24, 9, 26, 53), Marker(1000),
                Spectrum(10, 2, 800, -20, 0, 48000, -80, -81, -82, -83, -84),
                Spectrum(10, 2, 800, -20, 0, 48010, -85, -86, -87, -88, -60),
                Marker(1001), Trigger(5, 4, 267, -50, 8, -10, 1, 48000, -70, -71, -72, -73, -74));

            Assert.Equal(new[]
            {
                "\"RTC Date\",\"RTC Time\",\"Time Marker\",\"Ref Level (dBm)\",\"Res BW (kHz)\",\"Clipped?\",\"Start Frequency (MHz)\",\"End Frequency (MHz)\",\"Frequency Step (kHz)\",Power#1 (dBm)",
                "03/14/2024,09:26:53,1000,-20,100,no,2400.00,2401.00,100,-80,-81,-82,-83,-84,-85,-86,-87,-88,-60",
            }, lines);
        }

        [Fact]
        public void TriggerSweepsGoToTheirOwnColumnsWithTheChosenDelimiter()
        {
            var lines = Convert(';', 1 | 2 | 16 | 32 | 64 | 128 | 512,
                Header(), Marker(7), Trigger(5, 4, 267, -50, 8, -10, 1, 48000, -70, -71, -72, -73, -74));

            Assert.EndsWith(";\"Trigger Power (dBm)\";\"Trigger Delay (nS)\";Power#1 (dBm)", lines[0]);
            // A delay of 8 prints as 100.0000, at 12.5 ns per count. 267 samples give 300 kHz,
            // stride 4 gives a 200 kHz step, and flags 1 shows as clipped.
            Assert.Equal("01/02/2023;08:00:00;7;-10;300;yes;2400.00;2401.00;200;-50;100.0000;-70;-71;-72;-73;-74", lines[1]);
        }

        [Fact]
        public void ASweepWhoseBeginningIsMissingIsNotWritten()
        {
            var lines = Convert(',', 256,
                Spectrum(4, 1, 1600, 0, 0, 48000, -1, -2), Spectrum(4, 1, 1600, 0, 0, 48002, -3, -4),
                Spectrum(4, 1, 1600, 0, 0, 48002, -5, -6));

            // The third packet starts mid-sweep at bin 48002, so it is dropped. The first two make
            // 4 bins of 50 kHz, from 2400.00 to 2400.20.
            Assert.Equal(new[] { "2400.00,2400.20,50,-1,-2,-3,-4" }, lines.Skip(1));

            // a trigger packet whose first bin lies before the sweep's start is skipped like a spectrum one
            lines = Convert(',', 512, Trigger(2, 1, 1600, 0, 0, 0, 0, 47990, -1, -2), Trigger(2, 1, 1600, 0, 0, 0, 0, 48000, -3, -4));

            Assert.Equal(new[] { "2400.00,2400.10,50,0,0.0000,-3,-4" }, lines.Skip(1));
        }

        [Theory]
        [InlineData(80, "1000")]
        [InlineData(160, "500")]
        [InlineData(267, "300")]
        [InlineData(800, "100")]
        [InlineData(1600, "50")]
        [InlineData(1234, "50")]
        public void ResolutionBandwidthFollowsTheSampleCount(int samples, string rbw)
        {
            // A count that is not in the table, such as 1234, gives 50 kHz.
            var lines = Convert(',', 64 | 256, Spectrum(1, 1, (ushort)samples, 0, 0, 48000, -1));

            Assert.StartsWith(rbw + ",", lines[1]);
        }

        [Fact]
        public void ACancelledConversionWritesOnlyTheHeaderAndSaysSo()
        {
            var input = Path.GetTempFileName();
            var output = Path.GetTempFileName();
            File.WriteAllBytes(input, Marker(1));
            var converter = new conversion(',', 16);
            // Calling Cancel before Start still stops the run after the header.
            converter.Cancel();
            converter.Start(input, output);
            while (!converter.Complete()) Thread.Sleep(5);

            Assert.True(converter.Abend());
            Assert.Equal(new[] { "\"Time Marker\"" }, File.ReadAllLines(output));
        }

        [Fact]
        public void AConversionIsCompleteOnlyWhenEveryRecordIsRead()
        {
            // An empty log still writes the header and completes without Abend.
            Assert.Equal(new[] { "\"Time Marker\"" }, Convert(',', 16));

            // a marker record two bytes short stops the conversion before the records after it
            var converter = Start(',', 16, out _, Marker(1), Record(172, (ushort)2), Marker(3));
            while (!converter.Complete()) Thread.Sleep(5);

            Assert.True(converter.Abend());
        }
    }
}
