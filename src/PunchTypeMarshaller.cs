/*
 * Carries a PunchType as a four-byte integer: SizeOf returns that fixed size, Encode writes the
 * cast value and Decode casts the read integer back.
 */
using System;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.DurationI
{
    public static class PunchTypeMarshaller
    {
        public static int SizeOf(PunchType value)
        {
            return sizeof(Int32);
        }
        public static void Encode(System.IO.BinaryWriter toSend, PunchType value, ConnectionHandler ch)
        {
            toSend.Write ((Int32)value);
        }

        public static PunchType Decode(System.IO.BinaryReader data, ConnectionHandler ch)
        {
            { return (PunchType)data.ReadInt32 (); }
        }
    }
}
