/*
 * EEPROM layout parameters as one packed native struct: three 64-bit addresses, then eight 32-bit
 * ints, 56 bytes with no padding, so field order and MarshalAs widths must match the native
 * definition exactly.
 */
using System.Runtime.InteropServices;
using System;
namespace new_rec_Send_Gui
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CNXNAPI_EEPromParam
    {
        [MarshalAs(UnmanagedType.U8)]
        public UInt64 startAddress; // eeprom starting address
        [MarshalAs(UnmanagedType.U8)]
        public UInt64 endAddress; // eeprom ending address
        [MarshalAs(UnmanagedType.U8)]
        public UInt64 MainHeaderStartingAddress;
        [MarshalAs(UnmanagedType.I4)]
        public int packetSize;
        [MarshalAs(UnmanagedType.I4)]
        public int headerInfoSize; // this is total header info in bytes that is read from eeprom
        [MarshalAs(UnmanagedType.I4)]
        public int PacketHeaderIdx;
        /// <summary>
        /// A plain 32-bit int rather than a bool, so it always marshals as four bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int IsArrayBit;
        [MarshalAs(UnmanagedType.I4)]
        public int NbrOfVariablesIdx;
        [MarshalAs(UnmanagedType.I4)]
        public int SizeIndex;
        [MarshalAs(UnmanagedType.I4)]
        public int ArrayHeaderSize; // header size for array variable
        [MarshalAs(UnmanagedType.I4)]
        public int SingleDataHeaderSize; // header size for single variable excluding data
    }
}
