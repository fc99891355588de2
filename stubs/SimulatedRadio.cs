// Stand-in for a radio on its programming cable: it is not the radio's firmware, only a
// plain simulation that lets the codeplug services run. It holds a codeplug byte image and the
// radio's identity, answers the queries from that state and reads and writes the image. It knows
// nothing of the codeplug layout; the library does all the packing.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using CommunicationController;

namespace stubs
{
	public class SimulatedRadio : IRadioCodeplugController
	{
		public byte[] Image;
		public string Region = "3";
		public string CodeplugVersion = "V07.10";
		public string ModelNumber = "RX8-U430";
		public string SerialNumber = "523TNA0001";
		public string FirmwareVersion = "R01.02.05";
		public string BatteryStatus = "0";
		public string Password = "";
		public int ResetCount;

		/// <summary>
		/// A radio as it leaves the factory: the image from factory.hex, beside this assembly.
		/// </summary>
		public SimulatedRadio()
		{
			// Lines that start with # are comments.
			string sHex = Regex.Replace(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "factory.hex")), "^#.*$", "", RegexOptions.Multiline);
			string[] asBytes = sHex.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			Image = new byte[asBytes.Length];
			for (int i = 0; i < asBytes.Length; i++)
			{
				Image[i] = byte.Parse(asBytes[i], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			}
		}

		public void IoControl(string sQuery, ref string sReply)
		{
			switch (sQuery)
			{
				case "QUERYRADIOREGION": sReply = Region; break;
				case "QUERYRADIOCODEPLUGVERSION": sReply = CodeplugVersion; break;
				case "QUERYRADIOMODELNUMBER": sReply = ModelNumber; break;
				case "QUERYRADIOFIRMWAREVERSION": sReply = FirmwareVersion; break;
				case "QUERYRADIOSERIALNUMBER": sReply = SerialNumber; break;
				case "QUERYRADIOBATTERYSTATUS": sReply = BatteryStatus; break;
				case "QUERYRADIOPASSWORD": sReply = Password; break;
				case "QUERYRADIORESET": ResetCount++; sReply = string.Empty; break;
				default: throw new NotSupportedException("The radio does not answer " + sQuery);
			}
		}

		public void ReadSection(uint ulOffset, ushort usLength, ref byte[] abData)
		{
			abData = new byte[usLength];
			Array.Copy(Image, ulOffset, abData, 0, usLength);
		}

		public void WriteSection(uint ulOffset, ref byte[] abData)
		{
			Array.Copy(abData, 0, Image, ulOffset, abData.Length);
		}
	}
}
