// Stand-in for the maker's Ipc2 framework, which no registry serves: one TCP connection between a
// client and a server, with only the members that src/ and this stand-in call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace Ixvera.Proglibs.Ipc2
{
    /// <summary>
    /// Requests and replies are frames: a 4-byte length, then the bytes. A request starts with the
    /// id of the stub it is for. The server side holds the stubs it exported on this connection,
    /// the client side the proxies it made for them.
    /// </summary>
    public class ConnectionHandler
    {
        #region private members

        readonly TcpClient mClient;
        readonly NetworkStream mStream;
        readonly List<string> mProtocols;
        readonly object mSendLock = new object();
        readonly Dictionary<int, (IStub Stub, Type Type)> mStubs = new Dictionary<int, (IStub Stub, Type Type)>();
        int mNextStubId;
        /// <summary>
        /// Weak, so that a proxy that nobody holds is finalized and releases its stub.
        /// </summary>
        readonly Dictionary<int, WeakReference<IProxy>> mProxies = new Dictionary<int, WeakReference<IProxy>>();

        #endregion

        internal ConnectionHandler(TcpClient client, bool isServer, List<string> protocols)
        {
            mClient = client;
            mClient.NoDelay = true;
            mStream = client.GetStream();
            mProtocols = protocols;
            IsServer = isServer;
            IsConnected = true;
        }

        public bool IsServer { get; }

        public bool IsConnected { get; private set; }

        public byte GetModuleId(string name)
        {
            return (byte)mProtocols.IndexOf(name);
        }

    #region Buffers

        public ByteStream Allocate(int size)
        {
            return new ByteStream(new MemoryStream(size));
        }

        public void Free(ByteStream buffer)
        {
            buffer?.Release();
        }

        /// <summary>
        /// Sends what was written to the buffer and returns the reply, or null once the connection
        /// is lost. Only the waiting form is called. Sends are serialized, because proxy finalizers
        /// release references from another thread.
        /// </summary>
        public ByteStream Send(ByteStream buffer, bool waitForReply)
        {
            ByteStream reply = null;
            lock (mSendLock)
            {
                try
                {
                    if (IsConnected)
                    {
                        WriteFrame(buffer);
                        reply = ReadFrame();
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    // The other side closed the connection.
                }
                Free(buffer);
            }
            if (reply == null)
                Close();
            return reply;
        }

    #endregion

    #region Server side

        /// <summary>
        /// Returns the stub already exported on this connection for the same object and type, with
        /// one more reference, or makes one with the next id.
        /// </summary>
        public IStub GetOrCreateStub(object key, Type type, Func<object, int, ConnectionHandler, IStub> factory)
        {
            foreach (var entry in mStubs.Values)
            {
                if (ReferenceEquals(entry.Stub.Key, key) && entry.Type == type)
                {
                    entry.Stub.IncreaseReferenceCount();
                    return entry.Stub;
                }
            }
            IStub stub = factory(key, mNextStubId, this);
            mStubs[mNextStubId++] = (stub, type);
            return stub;
        }

        public IStub GetStub(int id)
        {
            return mStubs.TryGetValue(id, out var entry) ? entry.Stub : null;
        }

        public void DecreaseStubReferenceCount(IStub stub, int amount, Type type)
        {
            if (stub.DecreaseReferenceCount(amount) == 0)
                mStubs.Remove(stub.Id);
        }

        /// <summary>
        /// Answers requests until the client leaves. A request for a stub that this connection does
        /// not hold, or a call that throws, closes the connection, so the client gets no reply.
        /// </summary>
        internal void Serve()
        {
            try
            {
                while (true)
                {
                    ByteStream request = ReadFrame();
                    IStub stub = GetStub(request.Reader.ReadInt32());
                    if (stub == null)
                        break;
                    ByteStream reply = stub.Receive(request, this);
                    WriteFrame(reply);
                    Free(reply);
                }
            }
            catch (Exception)
            {
                // The client left, or the call threw: this connection ends either way.
            }
            Close();
        }

    #endregion

    #region Client side

        /// <summary>
        /// Returns the live proxy for the stub id, with one more reference, or makes one.
        /// </summary>
        public IProxy GetOrCreateProxy(int stubId, Func<int, ConnectionHandler, IProxy> factory)
        {
            lock (mProxies)
            {
                if (mProxies.TryGetValue(stubId, out var weak) && weak.TryGetTarget(out IProxy proxy))
                {
                    proxy.IncreaseReferenceCount();
                    return proxy;
                }
                proxy = factory(stubId, this);
                mProxies[stubId] = new WeakReference<IProxy>(proxy);
                return proxy;
            }
        }

        public void RemoveProxy(int stubId)
        {
            lock (mProxies)
            {
                mProxies.Remove(stubId);
            }
        }

    #endregion

        internal void Close()
        {
            IsConnected = false;
            mClient.Close();
        }

        void WriteFrame(ByteStream buffer)
        {
            byte[] bytes = buffer.ToArray();
            mStream.Write(BitConverter.GetBytes(bytes.Length));
            mStream.Write(bytes);
        }

        ByteStream ReadFrame()
        {
            byte[] length = new byte[sizeof(int)];
            mStream.ReadExactly(length);
            byte[] bytes = new byte[BitConverter.ToInt32(length)];
            mStream.ReadExactly(bytes);
            return new ByteStream(new MemoryStream(bytes));
        }
    }
}
