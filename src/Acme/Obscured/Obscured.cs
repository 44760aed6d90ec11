/*
 * Three structs give byte-by-byte access to 16, 8 and 4 bytes. Each field is pinned by an explicit
 * offset to the next byte, so no fields overlap and each struct's size equals its byte count.
 */
using System.Runtime.InteropServices;

namespace Acme.Obscured
{
    #region helper ULL structures
    /// <summary>
    /// Fields B1 to B16 sit at offsets 0 to 15, so B1 is the lowest byte in memory.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]

    public struct Byte16
    {
        [FieldOffset(0)]
        public byte B1; [FieldOffset(1)]
        public byte B2; [FieldOffset(2)]
        public byte B3; [FieldOffset(3)]
        public byte B4; [FieldOffset(4)]
        public byte B5; [FieldOffset(5)]
        public byte B6; [FieldOffset(6)]
        public byte B7; [FieldOffset(7)]
        public byte B8; [FieldOffset(8)]
        public byte B9; [FieldOffset(9)]
        public byte B10; [FieldOffset(10)]
        public byte B11; [FieldOffset(11)]
        public byte B12; [FieldOffset(12)]
        public byte B13; [FieldOffset(13)]
        public byte B14; [FieldOffset(14)]
        public byte B15; [FieldOffset(15)]
        public byte B16;

    }

    /// <summary>
    /// Same layout as Byte16 over 8 bytes, with B1 at offset 0 and B8 at offset 7.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]

    public struct Byte8
    {
        [FieldOffset(0)]
        public byte B1; [FieldOffset(1)]
        public byte B2; [FieldOffset(2)]
        public byte B3; [FieldOffset(3)]
        public byte B4; [FieldOffset(4)]
        public byte B5; [FieldOffset(5)]
        public byte B6; [FieldOffset(6)]
        public byte B7; [FieldOffset(7)]
        public byte B8;
    }

    /// <summary>
    /// Same layout over 4 bytes, with B1 at offset 0 and B4 at offset 3.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]

    public struct Byte4
    {
        [FieldOffset(0)]
        public byte B1; [FieldOffset(1)]
        public byte B2; [FieldOffset(2)]
        public byte B3; [FieldOffset(3)]
        public byte B4;
    }

    #endregion
}
