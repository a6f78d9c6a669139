/*
 * Serializes a Media field by field using the primitive marshallers, in one fixed order shared by
 * SizeOf, Encode and Decode. A new field must be added at the same position in all three methods
 * and in the Media class, or the stub reads misaligned data.
 */
using System;
using Ixvera.Proglibs.Ipc2;

namespace Ixvera.IFace.DurationI
{
    public static class MediaMarshaller
    {
        /// <summary>
        /// Sums the sizes of three strings, two bools and five ints, which is what the proxy
        /// reserves for a media argument; a null value throws NullReferenceException.
        /// </summary>
        public static int SizeOf(Media value)
        {
            int size = 0;
            size += StringMarshaller.SizeOf(value.Name);
            size += StringMarshaller.SizeOf(value.Type);
            size += BoolMarshaller.SizeOf(value.IsTab);
            size += BoolMarshaller.SizeOf(value.IsInsert);
            size += IntMarshaller.SizeOf(value.Width);
            size += IntMarshaller.SizeOf(value.Length);
            size += IntMarshaller.SizeOf(value.Weight);
            size += StringMarshaller.SizeOf(value.ColorName);
            size += IntMarshaller.SizeOf(value.PunchCount);
            size += IntMarshaller.SizeOf(value.CycleLength);
            return size;
        }
            /// <summary>
            /// Writes the fields in the order SizeOf counts them.
            /// </summary>
            public static void Encode(System.IO.BinaryWriter toSend, Media item, ConnectionHandler ch, IInterfaceBrokers brokers)
            {
                StringMarshaller.Encode(toSend, item.Name, ch);
                StringMarshaller.Encode(toSend, item.Type, ch);
                BoolMarshaller.Encode(toSend, item.IsTab, ch);
                BoolMarshaller.Encode(toSend, item.IsInsert, ch);
                IntMarshaller.Encode(toSend, item.Width, ch);
                IntMarshaller.Encode(toSend, item.Length, ch);
                IntMarshaller.Encode(toSend, item.Weight, ch);
                StringMarshaller.Encode(toSend, item.ColorName, ch);
                IntMarshaller.Encode(toSend, item.PunchCount, ch);
                IntMarshaller.Encode(toSend, item.CycleLength, ch);
            }

            /// <summary>
            /// Starts from a fresh Media and overwrites every property, so the defaults never
            /// survive into the result; the order must match Encode exactly.
            /// </summary>
            public static Media Decode(System.IO.BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
            {
                Media tmp = new Media();
                tmp.Name = StringMarshaller.Decode(data, ch);
                tmp.Type = StringMarshaller.Decode(data, ch);
                tmp.IsTab = BoolMarshaller.Decode(data, ch);
                tmp.IsInsert = BoolMarshaller.Decode(data, ch);
                tmp.Width = IntMarshaller.Decode(data, ch);
                tmp.Length = IntMarshaller.Decode(data, ch);
                tmp.Weight = IntMarshaller.Decode(data, ch);
                tmp.ColorName = StringMarshaller.Decode(data, ch);
                tmp.PunchCount = IntMarshaller.Decode(data, ch);
                tmp.CycleLength = IntMarshaller.Decode(data, ch);
                return tmp;
            }
        }
}
