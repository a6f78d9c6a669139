// Stand-in for the maker's Ipc2 framework, which no registry serves: a message buffer.
using System.IO;

namespace Ixvera.Proglibs.Ipc2
{
    /// <summary>
    /// One request or reply; the writer fills a buffer from ConnectionHandler.Allocate, the reader
    /// reads a received one.
    /// </summary>
    public class ByteStream
    {
        readonly MemoryStream mStream;

        internal ByteStream(MemoryStream stream)
        {
            mStream = stream;
            Writer = new BinaryWriter(stream);
            Reader = new BinaryReader(stream);
        }

        public BinaryWriter Writer { get; }

        public BinaryReader Reader { get; }

        internal byte[] ToArray()
        {
            return mStream.ToArray();
        }

        internal void Release()
        {
            mStream.Dispose();
        }
    }
}
