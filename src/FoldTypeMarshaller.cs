/*
 * Carries a FoldType across the connection as its four-byte integer value; Encode and Decode must
 * stay paired so the reader stays aligned with later fields.
 */
using System;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.DurationI
{
    public static class FoldTypeMarshaller
    {
        public static int SizeOf(FoldType value)
        {
            return sizeof(Int32);
        }
        public static void Encode(System.IO.BinaryWriter toSend, FoldType value, ConnectionHandler ch)
        {
            toSend.Write ((Int32)value);
        }

        public static FoldType Decode(System.IO.BinaryReader data, ConnectionHandler ch)
        {
            { return (FoldType)data.ReadInt32 (); }
        }
    }
}
