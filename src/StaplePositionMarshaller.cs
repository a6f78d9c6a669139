/*
 * Carries a StaplePosition as a four-byte integer, with SizeOf, Encode and Decode agreeing on that
 * fixed width so fields after it stay aligned.
 */
using System;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.DurationI
{
    public static class StaplePositionMarshaller
    {
        public static int SizeOf(StaplePosition value)
        {
            return sizeof(Int32);
        }
        public static void Encode(System.IO.BinaryWriter toSend, StaplePosition value, ConnectionHandler ch)
        {
            toSend.Write ((Int32)value);
        }

        public static StaplePosition Decode(System.IO.BinaryReader data, ConnectionHandler ch)
        {
            { return (StaplePosition)data.ReadInt32 (); }
        }
    }
}
