/*
 * Serializes TrimSettings as trimming mode, width and height in that fixed order, used alike by
 * SizeOf, Encode and Decode so the stub reads back what the proxy wrote.
 */
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.DurationI
{
    public static class TrimSettingsMarshaller
    {
        /// <summary>
        /// Adds four bytes for the mode to the sizes of the two ints.
        /// </summary>
        public static int SizeOf(TrimSettings value)
        {
            int size = 0;
            size += TrimmingMarshaller.SizeOf(value.Trimming);
            size += IntMarshaller.SizeOf(value.TrimWidth);
            size += IntMarshaller.SizeOf(value.TrimHeight);
            return size;
        }
            public static void Encode(System.IO.BinaryWriter toSend, TrimSettings item, ConnectionHandler ch, IInterfaceBrokers brokers)
            {
                TrimmingMarshaller.Encode(toSend, item.Trimming, ch);
                IntMarshaller.Encode(toSend, item.TrimWidth, ch);
                IntMarshaller.Encode(toSend, item.TrimHeight, ch);
            }

            /// <summary>
            /// Builds a fresh instance and fills it in the order Encode writes.
            /// </summary>
            public static TrimSettings Decode(System.IO.BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
            {
                TrimSettings tmp = new TrimSettings();
                tmp.Trimming = TrimmingMarshaller.Decode(data, ch);
                tmp.TrimWidth = IntMarshaller.Decode(data, ch);
                tmp.TrimHeight = IntMarshaller.Decode(data, ch);
                return tmp;
            }
        }
}
