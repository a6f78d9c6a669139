/*
 * Writes and reads a FeedingDirection as a four-byte integer; SizeOf reports that fixed size
 * whatever the value, so callers can reserve space before encoding.
 */
using System;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.DurationI
{
    public static class FeedingDirectionMarshaller
    {
        public static int SizeOf(FeedingDirection value)
        {
            return sizeof(Int32);
        }
        public static void Encode(System.IO.BinaryWriter toSend, FeedingDirection value, ConnectionHandler ch)
        {
            toSend.Write ((Int32)value);
        }

        /// <summary>
        /// The cast does not check the integer against the named members.
        /// </summary>
        public static FeedingDirection Decode(System.IO.BinaryReader data, ConnectionHandler ch)
        {
            { return (FeedingDirection)data.ReadInt32 (); }
        }
    }
}
