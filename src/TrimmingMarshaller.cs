/*
 * Writes and reads a Trimming value as a four-byte integer; the read value is cast back without
 * range checks.
 */
using System;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.DurationI
{
    public static class TrimmingMarshaller
    {
        public static int SizeOf(Trimming value)
        {
            return sizeof(Int32);
        }
        public static void Encode(System.IO.BinaryWriter toSend, Trimming value, ConnectionHandler ch)
        {
            toSend.Write ((Int32)value);
        }

        public static Trimming Decode(System.IO.BinaryReader data, ConnectionHandler ch)
        {
            { return (Trimming)data.ReadInt32 (); }
        }
    }
}
