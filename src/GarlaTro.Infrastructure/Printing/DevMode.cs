/*
 * Mirrors the Win32 DEVMODE structure for marshaling to native printing APIs, with members in
 * native order. Pack = 1 removes padding between fields. CharSet.Auto marshals the two fixed
 * 32-character name buffers as Unicode on current Windows.
 */
using System.Runtime.InteropServices;
namespace GarlaTro.Infrastructure.Printing
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 1)]
	struct DevMode
	{
		/// <summary>
		/// CCHDEVICENAME -> (32)
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string _DmDeviceName;
		public short _DmSpecVersion;
		public short _DmDriverVersion;
		/// <summary>
		/// In DEVMODE these give the size of the public part and the count of driver-private bytes
		/// that follow it; those bytes are not part of this struct.
		/// </summary>
		public short _DmSize;
		public short _DmDriverExtra;
		/// <summary>
		/// A DEVMODE bit mask telling which of the following members hold valid values.
		/// </summary>
		public int _DmFields;

		public int _DmPositionX;
		public int _DmPositionY;
		public int _DmDisplayOrientation;
		public int _DmDisplayFixedOutput;

		public short _DmColor;
		public short _DmDuplex;
		public short _DmYResolution;
		public short _DmTTOption;
		public short _DmCollate;
		/// <summary>
		/// CCHDEVICENAME -> (32)
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string _DmFormName;
		public short _DmLogPixels;
		public int _DmBitsPerPel;
		public int _DmPelsWidth;
		public int _DmPelsHeight;
		public int _DmDisplayFlags;
		public int _DmDisplayFrequency;
		public int _DmICMMethod;
		public int _DmICMIntent;
		public int _DmMediaType;
		public int _DmDitherType;
		public int _DmReserved1;
		public int _DmReserved2;
		public int _DmPanningWidth;
		public int _DmPanningHeight;
	}
}
