/*
 * Serializes StapleSettings as the staple count followed by the position, in the same order in
 * SizeOf, Encode and Decode; Decode fills a new instance.
 */
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.DurationI
{
    public static class StapleSettingsMarshaller
    {
        /// <summary>
        /// Adds the int size and the four-byte position size; a null value throws
        /// NullReferenceException.
        /// </summary>
        public static int SizeOf(StapleSettings value)
        {
            int size = 0;
            size += IntMarshaller.SizeOf(value.NumberOfStaples);
            size += StaplePositionMarshaller.SizeOf(value.StaplePosition);
            return size;
        }
            public static void Encode(System.IO.BinaryWriter toSend, StapleSettings item, ConnectionHandler ch, IInterfaceBrokers brokers)
            {
                IntMarshaller.Encode(toSend, item.NumberOfStaples, ch);
                StaplePositionMarshaller.Encode(toSend, item.StaplePosition, ch);
            }

            /// <summary>
            /// Must read in the order Encode writes, count first.
            /// </summary>
            public static StapleSettings Decode(System.IO.BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
            {
                StapleSettings tmp = new StapleSettings();
                tmp.NumberOfStaples = IntMarshaller.Decode(data, ch);
                tmp.StaplePosition = StaplePositionMarshaller.Decode(data, ch);
                return tmp;
            }
        }
}
