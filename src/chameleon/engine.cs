using System;
 
namespace chameleon
{
    /// <summary>
    /// This decodes records by id and builds one delimited text row per completed sweep.
    /// SelectionKey bits pick the columns: 1 date, 2 time, 16 time marker, 32 ref level, 64 res BW,
    /// 128 clip flag, 256 spectrum, 512 trigger.
    /// </summary>
    public class engine
    {
        public struct _rtcdate
        {
            public byte month;
            public byte day;
            public byte year;
        }

        public class _rtctime
        {
            public byte hour;
            public byte minute;
            public byte second;
        }

        public class _header
        {
            public char[] ID = new char[16];
            public byte FileVersion;
            public char[] FirmwareVersion = new char[32];
            public char[] SerialNumber = new char[8];
            public _rtcdate RTCDate;
            public _rtctime RTCTime = new _rtctime();
            public _bbrcvr ReceiverInfo;
            public _bbparm CurrentParameters;

            /// <summary>
            /// Reads fixed offsets: ID from 0, file version at 16, firmware 17-48, serial 49-56,
            /// date 57-59 and time 60-62. The buffer must hold at least 63 bytes.
            /// </summary>
            public void Parse(ushort length, ref byte[] buffer)
            {
                int i;

                for(i=0;i<15;i++)
                {
                    ID[i] = (char)buffer[i];
                }
                FileVersion = buffer[16];

                for(i=0;i<32;i++)
                {
                    FirmwareVersion[i] = (char)buffer[17+i];
                }

                for(i=0;i<8;i++)
                {
                    SerialNumber[i] = (char)buffer[49+i];
                }

                RTCDate.month = buffer[57];
                RTCDate.day = buffer[58];
                RTCDate.year = buffer[59];
                RTCTime.hour = buffer[60];
                RTCTime.minute = buffer[61];
                RTCTime.second = buffer[62];
            }
        }

        public class _bbrcvr
        {
            public byte Bands;
            public uint[] Start = new uint[10];
            public uint[] Stop = new uint[10];
        }

        public class _bbparm
        {
            public byte MarkerOn;
            public uint MarkerBin;
            public byte DeltaOn;
            public uint DeltaBin;
        }

        public class _spectrum
        {
            public bool BeginOfSweep;
            public uint StartBin;

            public uint TotalBins;

            public ushort Stride;
            public ushort Samples;
            public short RefLevel;
            public byte Flags;
            public uint FirstBin;
            public ushort NumberOfBins;
            public short[] power = new short[16000];
            public ushort ResBW=50;
            public string ClipStr = "";

            /// <summary>
            /// Payload offsets are StartBin 0, TotalBins 4, Stride 8, Samples 10, RefLevel 12,
            /// Flags 14, FirstBin 15 and NumberOfBins 19. The 16-bit power values follow from
            /// offset 21.
            /// </summary>
            public int Parse(ushort length, ref byte[] buffer)
            {
                StartBin = BitConverter.ToUInt32(buffer, (0));
                TotalBins = BitConverter.ToUInt32(buffer, (4));
                Stride = BitConverter.ToUInt16(buffer, (8));
                Samples = BitConverter.ToUInt16(buffer, (10));
                RefLevel = BitConverter.ToInt16(buffer, (12));
                Flags = buffer[14];
                FirstBin = BitConverter.ToUInt32(buffer, (15));
                NumberOfBins = BitConverter.ToUInt16(buffer, (19));

                // A block beginning before the sweep's start bin is dropped. Nothing is stored and
                // no row is emitted.
                if(FirstBin < StartBin)
                {
                    return(0);
                }

                for(short i=0;i<NumberOfBins;i++)
                {
                    // This places the block within the sweep. With StartBin 1000, FirstBin 1040
                    // and Stride 4, the first value lands in power[10]. A zero Stride or an index
                    // past 16000 throws, and Read then ends the run as cancelled.
                    power[(FirstBin-StartBin)/Stride+i] = BitConverter.ToInt16(buffer,(21+i*2));
                }

                // Sample count maps to resolution bandwidth in kHz. Any other count leaves ResBW
                // at its previous value, which starts at 50.
                switch(Samples)
                {
                    case 80:
                        ResBW=1000;
                        break;
                    case 160:
                        ResBW=500;
                        break;
                    case 267:
                        ResBW=300;
                        break;
                    case 800:
                        ResBW=100;
                        break;
                    case 1600:
                        ResBW=50;
                        break;
                }

                if((Flags&0x01)>0)
                {
                    ClipStr ="yes";
                }
                else
                {
                    ClipStr ="no";
                }

                // Only a block at StartBin arms the flag. A sweep whose first block is missed or
                // rejected produces no row.
                if(FirstBin==StartBin)
                {
                    BeginOfSweep=true;
                }

                // This is the end-of-sweep test. With Stride 4 and TotalBins 100, a block at
                // offset 90 holding 10 bins gives 100. Clearing the flag means the next row needs
                // a new block at StartBin.
                if(((FirstBin-StartBin)/Stride)+NumberOfBins==TotalBins && BeginOfSweep)
                {
                    BeginOfSweep=false;
                    return(1);
                }
                return(0);

            }	
        }

        public class _trigger
        {
            public bool BeginOfSweep;
            public uint StartBin;
            public uint TotalBins;
            public ushort Stride;

            public ushort Samples;
            public short TriggerPower;
            public ushort TriggerDelay;
            public short RefLevel;
            public byte Flags;
            public uint FirstBin;
            public ushort NumberOfBins;
            public short[] power = new short[16000];
            public ushort ResBW=50;
            public string ClipStr="";

            /// <summary>
            /// The layout matches _spectrum except that TriggerPower (12) and TriggerDelay (14)
            /// come first. That moves RefLevel, Flags, FirstBin and NumberOfBins 4 bytes later, and
            /// the powers start at 25.
            /// </summary>
            public int Parse(ushort length, ref byte[] buffer)
            {
                StartBin = BitConverter.ToUInt32(buffer, (0));
                TotalBins = BitConverter.ToUInt32(buffer, (4));
                Stride = BitConverter.ToUInt16(buffer, (8));
                Samples = BitConverter.ToUInt16(buffer, (10));
                TriggerPower = BitConverter.ToInt16(buffer, (12));
                TriggerDelay = BitConverter.ToUInt16(buffer, (14));
                RefLevel = BitConverter.ToInt16(buffer, (16));
                Flags = buffer[18];
                FirstBin = BitConverter.ToUInt32(buffer, (19));
                NumberOfBins = BitConverter.ToUInt16(buffer, (23));

                if(FirstBin < StartBin)
                {
                    return(0);
                }

                for(short i=0;i<NumberOfBins;i++)
                {
                    power[(FirstBin-StartBin)/Stride+i] = BitConverter.ToInt16(buffer,(25+i*2));
                }

                switch(Samples)
                {
                    case 80:
                        ResBW=1000;
                        break;
                    case 160:
                        ResBW=500;
                        break;
                    case 267:
                        ResBW=300;
                        break;
                    case 800:
                        ResBW=100;
                        break;
                    case 1600:
                        ResBW=50;
                        break;
                }
                if((Flags&0x01)>0)
                {
                    ClipStr ="yes";
                }
                else
                {
                    ClipStr ="no";
                }
                if(FirstBin==StartBin)
                {
                    BeginOfSweep=true;
                }

                if(((FirstBin-StartBin)/Stride)+NumberOfBins==TotalBins && BeginOfSweep)
                {
                    BeginOfSweep=false;
                    return(1);
                }
                return(0);
            }	
        }

        public _rtcdate RTCDATE;
        public _rtctime RTCTIME;

        public _bbrcvr BBRCVR;
        public _bbparm BBPARM;
       
        public _header Header;
        public _spectrum Spectrum;
        public _trigger Trigger;

        public int SelectionKey;
        public string HeaderString="";
        public string OutputString="";

        public byte LastID;
        public uint TimeMarker;

        public char DelimChar = ',';

        public engine()
        {
            Header = new _header();
            Spectrum = new _spectrum();
            Trigger=new _trigger();
        }

        /// <summary>
        /// Returns 1 only when a spectrum or trigger block completes a sweep, and only then is
        /// OutputString rebuilt. Ids 170, 171 and 172 just update state that later rows print.
        /// Spectrum and trigger records are skipped unless their selection bit is set, and unknown
        /// ids are ignored.
        /// </summary>
        public int Parse(byte id, ushort length, ref byte[] buffer)
        {
            int result=0;

            switch(id)
            {
                case 170:
                {
                    Header.Parse(length, ref buffer);
                    break;
                }
                case 171:
                {
                    // The payload holds month, day, year, hour, minute and second in bytes 0-5.
                    // Rows print these until the next 170 or 171 record.
                    Header.RTCDate.month=buffer[0];
                    Header.RTCDate.day=buffer[1];
                    Header.RTCDate.year=buffer[2];
                    Header.RTCTime.hour=buffer[3];
                    Header.RTCTime.minute=buffer[4];
                    Header.RTCTime.second=buffer[5];
                    break;
                }
                case 6:
                {
                    if((SelectionKey&256)>0)
                    {
                        result = Spectrum.Parse(length, ref buffer);
                    }
                    break;
                }
                case 10:
                {
                    if((SelectionKey&512)>0)
                    {
                        result = Trigger.Parse(length, ref buffer);
                    }
                    break;
                }
                case 172:
                {
                        // The marker is kept until the next 172 record and printed in every row.
                        TimeMarker = BitConverter.ToUInt32(buffer, (0));
                    break;
                }
            }
            // LastID is set before CreateOutputString runs. It decides whether the ref level,
            // bandwidth and clip columns come from Spectrum (id 6) or Trigger.
            LastID = id;
            if(result == 1)
            {
                CreateOutputString();
            }
            return(result);
        }
        
        /// <summary>
        /// Column order and bit tests must match CreateOutputString so titles line up with values.
        /// A delimiter goes before every column except the first.
        /// </summary>
        public void CreateHeaderString()
        {
            bool needDelim=false;

            HeaderString="";

            if((SelectionKey&1)>0)
            {
                HeaderString +="\"RTC Date\"";
                needDelim=true;
            }
            if((SelectionKey&2)>0)
            {
                if(needDelim == true)
                {
                    HeaderString +=DelimChar;
                }
                else
                {
                    needDelim = true;
                }
                HeaderString +="\"RTC Time\"";
            }
            if((SelectionKey&16)>0)
            {
                if(needDelim == true)
                {
                    HeaderString+=DelimChar;
                }
                else
                {
                    needDelim = true;
                }
                HeaderString +="\"Time Marker\"";
            }

            if((SelectionKey&32)>0)
            {
                if(needDelim)
                {
                    HeaderString +=DelimChar;
                }
                else
                {
                    needDelim=true;
                }
                HeaderString +="\"Ref Level (dBm)\"";
            }
            if((SelectionKey&64)>0)
            {
                if(needDelim)
                {
                    HeaderString += DelimChar;
                }
                else
                {
                    needDelim=true;
                }
                HeaderString +="\"Res BW (kHz)\"";
            }
            if((SelectionKey&128)>0)
            {
                if(needDelim)
                {
                    HeaderString +=DelimChar;
                }
                else
                {
                    needDelim=true;
                }
                HeaderString +="\"Clipped?\"";
            }
            if((SelectionKey&256)>0)
            {
                if(needDelim)
                {
                    HeaderString +=DelimChar;
                }
                else
                {
                    needDelim=true;
                }
                HeaderString +="\"Start Frequency (MHz)\"";
                HeaderString +=DelimChar;
                HeaderString +="\"End Frequency (MHz)\"";
                HeaderString +=DelimChar;
                HeaderString +="\"Frequency Step (kHz)\"";
                HeaderString +=DelimChar;
                HeaderString +="Power#1 (dBm)";
            }
            if((SelectionKey&512)>0)
            {
                if(needDelim)
                {
                    HeaderString +=DelimChar;
                }
                else
                {
                    needDelim=true;
                }
                HeaderString +="\"Start Frequency (MHz)\"";
                HeaderString +=DelimChar;
                HeaderString +="\"End Frequency (MHz)\"";
                HeaderString +=DelimChar;
                HeaderString +="\"Frequency Spacing (kHz)\"";
                HeaderString +=DelimChar;
                HeaderString +="\"Trigger Power (dBm)\"";
                HeaderString +=DelimChar;
                HeaderString +="\"Trigger Delay (nS)\"";
                HeaderString +=DelimChar;
                HeaderString +="Power#1 (dBm)";
            }
        }
 
        void CreateOutputString()
        {
            bool needDelim=false;

            OutputString="";

            if((SelectionKey&1)>0)
            {
                // The year byte is an offset from 2000: month 3, day 7, year 24 prints
                // "03/07/2024".
                OutputString = String.Format("{0:D2}/{1:D2}/{2:D2}",Header.RTCDate.month,Header.RTCDate.day,
                                                Header.RTCDate.year+2000);
                needDelim=true;
            }
            if((SelectionKey&2)>0)
            {
                if(needDelim)
                {
                    OutputString+= DelimChar;
                }
                else
                {
                    needDelim=true;
                }
                OutputString +=String.Format("{0:D2}:{1:D2}:{2:D2}",Header.RTCTime.hour,Header.RTCTime.minute,
                                                Header.RTCTime.second);
            }
            if((SelectionKey&16)>0)
            {
                if(needDelim)
                {
                    OutputString+=DelimChar;
                }
                else
                {
                    needDelim=true;
                }

               OutputString +=String.Format("{0:D}",TimeMarker);
            }

            if((SelectionKey&32)>0)
            {
                if(needDelim)
                {
                    OutputString +=DelimChar;
                }
                else
                {
                    needDelim=true;
                }

                // Any last id other than 6 takes the Trigger values.
                if(LastID ==6)
                {
                    OutputString +=String.Format("{0:D}",Spectrum.RefLevel);
                }
                else
                {
                    OutputString +=String.Format("{0:D}",Trigger.RefLevel);
                }

            }
            if((SelectionKey&64)>0)
            {
                if(needDelim)
                {
                    OutputString += DelimChar;
                }
                else
                {
                    needDelim=true;
                }
                if(LastID == 6)
                {
                    OutputString +=String.Format("{0:D}",Spectrum.ResBW);
                }
                else
                {
                    OutputString +=String.Format("{0:D}",Trigger.ResBW);
                }
            }
            if((SelectionKey&128)>0)
            {
                if(needDelim)
                {
                    OutputString +=DelimChar;
                }
                else
                {
                    needDelim=true;
                }
                if(LastID == 6)
                {
                    OutputString +=Spectrum.ClipStr;
                }
                else
                {
                    OutputString +=Trigger.ClipStr;
                }
            }
            if((SelectionKey&256)>0)
            {
                if(needDelim)
                {
                    OutputString +=DelimChar;
                }
                else
                {
                    needDelim=true;
                }
                // Bins are 0.05 MHz apart, so StartBin 2000 prints 100.00. The end adds
                // TotalBins*Stride bins, and the step is Stride*50 kHz, so Stride 2 gives 100.
                OutputString +=String.Format("{0:F}",Spectrum.StartBin*0.05);
                OutputString +=DelimChar;
                OutputString +=String.Format("{0:F}",(Spectrum.StartBin+(Spectrum.TotalBins*Spectrum.Stride))*0.05);
                OutputString +=DelimChar;
                OutputString +=String.Format("{0:D}",Spectrum.Stride*50);
                for(short i=0;i<Spectrum.TotalBins;i++)
                {
                    OutputString +=DelimChar;
                    // Stored power is in sixteenths of a dBm. Integer division truncates toward
                    // zero, so -1000 prints -62.
                    OutputString +=String.Format("{0:D}",(Spectrum.power[i]/16));
                }
            }
            if((SelectionKey&512)>0)
            {
                if(needDelim)
                {
                    OutputString +=DelimChar;
                }
                else
                {
                    needDelim=true;
                }
                OutputString +=String.Format("{0:F}",Trigger.StartBin*0.05);
                OutputString +=DelimChar;
                OutputString +=String.Format("{0:F}",(Trigger.StartBin+(Trigger.TotalBins*Trigger.Stride))*0.05);
                OutputString +=DelimChar;
                OutputString +=String.Format("{0:D}",Trigger.Stride*50);
                OutputString +=DelimChar;
                OutputString +=String.Format("{0:D}",Trigger.TriggerPower);
                OutputString +=DelimChar;
                // The delay counts 12.5 ns units, so 8 prints 100.0000.
                OutputString +=String.Format("{0:F4}",Trigger.TriggerDelay*12.5);
                for(short i=0;i<Trigger.TotalBins;i++)
                {
                    OutputString +=DelimChar;
                    OutputString +=String.Format("{0:D}",(Trigger.power[i]/16));
                }
            }
        }		
    }
}
