/*
 * Converts a binary record file into text lines on a background thread while other threads poll
 * progress and request cancellation. Start opens both files and launches Read, which writes the
 * engine header, then reads each record as an id byte, a little-endian two-byte length and that
 * many bytes, and writes the engine's output when Parse returns 1. State is shared through
 * volatile flags and an interlocked byte count.
 */
using System;
using System.IO;
using System.Threading;

namespace chameleon
{
	public class conversion
	{
		FileStream input;
		FileStream output;		
		BinaryReader reader;
		StreamWriter writer;

		Thread ReadThread;
		Thread WriteThread;
	
		volatile bool ShuttingDown;

		long BytesRead;
		long InputLength;
		volatile bool Completed;
		volatile bool Cancelled;

		engine Engine;
		
		public conversion(char DelimChar, int SelectionKey)
		{
			Engine = new engine();
			Engine.DelimChar =DelimChar;
			Engine.SelectionKey=SelectionKey;
		}
		
		byte id;
		ushort length;
		byte[] buffer = new byte[1024];


		public void Start(string infile, string outfile)
		{
			input = new FileStream(infile,FileMode.Open, FileAccess.Read);
			reader = new BinaryReader(input);
			InputLength = input.Length;

			try
			{
				// If the output can't be created, the open reader is closed before rethrowing.
				output = new FileStream(outfile, FileMode.Create, FileAccess.Write);
			}
			catch(Exception)
			{
				reader.Close();
				throw;
			}
			writer = new StreamWriter(output);

			BytesRead=0;
			Completed=false;
			Cancelled=false;

			ReadThread = new Thread(new ThreadStart(Read));
			ReadThread.Start();
		}
		public void Read()
		{
			Engine.CreateHeaderString();
			writer.WriteLine(Engine.HeaderString);
			while(!ShuttingDown && BytesRead<InputLength)
			{
				try
				{
					id=reader.ReadByte();
					Interlocked.Add(ref BytesRead, 1);

					length=reader.ReadUInt16();
					Interlocked.Add(ref BytesRead, 2);

					buffer = reader.ReadBytes(length);
					Interlocked.Add(ref BytesRead, buffer.Length);

					int outputit = Engine.Parse(id, length, ref buffer);
			
                    if(outputit==1)
                    {
                        writer.WriteLine(Engine.OutputString);
                    }
					
				}
				catch(Exception)
				{
					// Any read or parse error, including a truncated final record, ends the run as
					// cancelled.
					Cancelled=true;
					break;
				}
			}
			if(ShuttingDown)
			{
				Cancelled=true;
				// Resetting the flag lets the object run again.
				ShuttingDown=false;
			}
			reader.Close();
			writer.Close();
			input.Close();
			output.Close();
			Completed=true;
		}
		public int GetPercentComplete()
		{
			if(InputLength==0)
			{
				return(100);
			}
			// Example: 512 of 2048 bytes read gives 25.
			return((int)((Interlocked.Read(ref BytesRead)*100)/InputLength));
		}

		public bool Complete()
		{
			return(Completed);
		}

		public bool Abend()
		{
			return(Cancelled);
		}
		public void Cancel()
		{
			ShuttingDown=true;
		}
	}
}
