/*
 * Converts a FaceOrientation to and from a four-byte integer, so SizeOf, Encode and Decode agree
 * on its wire size.
 */
using System;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.DurationI
{
    public static class FaceOrientationMarshaller
    {
        public static int SizeOf(FaceOrientation value)
        {
            return sizeof(Int32);
        }
        public static void Encode(System.IO.BinaryWriter toSend, FaceOrientation value, ConnectionHandler ch)
        {
            toSend.Write ((Int32)value);
        }

        /// <summary>
        /// Any integer read is cast back as it is, so values outside the named members pass
        /// through.
        /// </summary>
        public static FaceOrientation Decode(System.IO.BinaryReader data, ConnectionHandler ch)
        {
            { return (FaceOrientation)data.ReadInt32 (); }
        }
    }
}
