using System;
using System.Linq;
using System.IO;

using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;


/*Interface: Duration
description: "Duration is a facility that produces new Duration Sessions."
*/
namespace Ixvera.IFace.DurationI
{
    public static class DurationMarshaller
    {
        public static int SizeOf(IDuration value)
        {
            // Only a 4-byte stub id is sent, whatever the value.
            return sizeof(int);
        }

        public static void Encode(BinaryWriter toSend, IDuration duration, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            //If the client is sending a proxy, write the proxy ID
            if (ch.IsServer == false)
            {
                IProxy proxy = duration as IProxy;
                toSend.Write(proxy.StubId);
                return;
            }

            // The server reuses the stub for an object already exported on this connection, so the
            // same object always gets the same id.
            IStub newStub =
                ch.GetOrCreateStub(
                    duration, 
                    typeof(IDuration), 
                    (key, id, handler) => { return brokers.DurationI.MakeDurationStub(key, id, handler, brokers, duration); }
                );

            toSend.Write(newStub.Id);
        }

        public static IDuration Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IDuration retVal = null;

            int stubId = data.ReadInt32();

            //The client should never get a stub
            if (ch.IsServer == false)
            {
                //Pass proper methods to GetOrCreateProxy
                retVal = ch.GetOrCreateProxy(stubId, (s, handler) => { return brokers.DurationI.MakeDurationProxy(s, handler, brokers); }) as IDuration;
                return retVal;
            }

            //If we are a server, look up our pointer in the stub table
            IStub stubRetVal = ch.GetStub(stubId);
            retVal = brokers.DurationI.GetDurationInstance(stubRetVal);

            return retVal;
        }
    }
    /// <summary>
    /// this class should not be directly used by user level code, rather it should be 
    /// automatically be called by the marshaller
    /// </summary>
    internal class DurationProxy : IDuration, IProxy
    {
        /// <summary>
        /// Set before sending the release so the finalizer never sends it a second time after an
        /// explicit release.
        /// </summary>
        bool mDisposed = false;
        ConnectionHandler mConnectionHandler;
        readonly IInterfaceBrokers mBrokers;
        byte mModuleId;
        /// <summary>
        /// Starts at 1 for the creating decode and grows with each reuse; the whole count is sent
        /// in one release.
        /// </summary>
        int mReferenceCount = 1;
        public int StubId { get; }

        internal DurationProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            mModuleId = mConnectionHandler.GetModuleId("durationi");
        }

        ~DurationProxy()
        {
            //Our finalizer may be called even when 
            //we are disposed if we are within a using block.
            //That's why we keep track of disposed access.
            try
            {
                // Exceptions are swallowed because a throw from a finalizer would end the process.
                if (mDisposed == false)
                    ReleaseReferences();
            }
            catch (Exception)
            { 
                //Won't crash app even if we have connection error.
            }
        }

        public void ReleaseReferences()
        {
            // The remote count is only sent while connected; the local proxy entry is removed
            // either way.
            mDisposed = true;

            //Notification for remote reference count if we are connected to remote server
            if (mConnectionHandler.IsConnected)
            {
                // Stub id (4), module (1), function (4), count (4) = 13 bytes.
                var buffer = mConnectionHandler.Allocate(4 + 1 + 4 + 4);

                IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(buffer.Writer, (int)FunctionID.DURATION__REMOVE_REF, mConnectionHandler);
                IntMarshaller.Encode(buffer.Writer, mReferenceCount, mConnectionHandler);

                var result = mConnectionHandler.Send(buffer, true);
                mConnectionHandler.Free(result);
            }

            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            // Proxies can be handed out from several threads, so the increment is locked.
            lock (this)
            {
                mReferenceCount++;
            }
        }

        public ConnectionHandler GetConnectionHandler()
        {
            return mConnectionHandler;
        }

    #region Methods from Duration

    #region Method RegisterClient

        public IDurationSession RegisterClient()
        {
            // Header size: stub id 4 + module 1 + function 4 = 9 bytes, with no arguments.
            int aSize = 9;

            ByteStream aBuffer = mConnectionHandler.Allocate(aSize);
            IntMarshaller.Encode(aBuffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(aBuffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(aBuffer.Writer, (int)FunctionID.DURATION_REGISTER_CLIENT, mConnectionHandler);

            ByteStream ret = mConnectionHandler.Send(aBuffer, true);

            // A null reply means the connection dropped; a method with a return value cannot
            // continue.
            Dus.Assert(ret != null, "The connection was lost unexpectedly during method call but 'Duration.RegisterClient' has a return value or out params!");
            IDurationSession retVal = DurationSessionMarshaller.Decode(ret.Reader, mConnectionHandler, mBrokers);

            mConnectionHandler.Free(ret);

            // Keeps the proxy alive until the call returns so its finalizer cannot release the
            // remote reference during the call.
            GC.KeepAlive(this);
            return retVal;
        }
    #endregion Method RegisterClient

    #region Method UnregisterClient

        public void UnregisterClient()
        {
            int aSize = 9;

            ByteStream aBuffer = mConnectionHandler.Allocate(aSize);
            IntMarshaller.Encode(aBuffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(aBuffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(aBuffer.Writer, (int)FunctionID.DURATION_UNREGISTER_CLIENT, mConnectionHandler);

            ByteStream ret = mConnectionHandler.Send(aBuffer, true);

            mConnectionHandler.Free(ret);

            GC.KeepAlive(this);
        }
    #endregion Method UnregisterClient

    #endregion Methods from Duration
    }
    internal class DurationStub : IStub
    {
        readonly byte mModuleId;
        readonly ConnectionHandler mConnection;
        readonly IInterfaceBrokers mBrokers;
        int mReferenceCount = 1;
        /// <summary>
        /// Must equal CLIENT_VERSION in DurationConnector exactly, or Connect fails its assert.
        /// </summary>
        const string SERVER_VERSION = "1.1.0";

        //Methods
        internal DurationStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IDuration instance)
        {
            mModuleId = ch.GetModuleId("durationi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;

            Instance = instance;
        }
            
        internal IDuration Instance { get; }
        public int Id { get; }
        public object Key { get; }
        public bool LogCall(int methodId) { return true; }

        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream retVal = null;
            // The module byte was already used for routing; it is read only to advance the reader.
            ByteMarshaller.Decode(data.Reader, ch);//ModuleID
            int methodId = IntMarshaller.Decode(data.Reader, ch);

            FunctionID functionId = (FunctionID)methodId;
            switch (functionId)
            {
                //Connect to Duration. This will return the server version and do a handshake.
                case FunctionID.DURATION__CONNECT:
                {
                    // Count return size based on out and return parameters.
                    int aSize = 0;
                    // Reply size: 4-byte stub id plus the encoded version string.
                    aSize += DurationMarshaller.SizeOf(Instance);
                    aSize += StringMarshaller.SizeOf(SERVER_VERSION);

                    retVal = ch.Allocate(aSize);

                    //We are done with receive memory, mark free
                    ch.Free(data);

                    DurationMarshaller.Encode(retVal.Writer, Instance, ch, mBrokers);
                    StringMarshaller.Encode(retVal.Writer, SERVER_VERSION, ch);
                    break;
                }
                case FunctionID.DURATION__REMOVE_REF:
                {
                    // The amount is the proxy's whole reference count, so one message can drop
                    // several references.
                    int amount = IntMarshaller.Decode(data.Reader, ch);
                    DecreaseReferenceCountLocked(amount);

                    // Count return size based on out and return parameters.
                    int aSize = 0;

                    // An empty reply still goes back because the proxy sends and waits for an
                    // answer.
                    retVal = ch.Allocate(aSize);

                    //We are done with receive memory, mark free
                    ch.Free(data);
                    break;
                }
                case FunctionID.DURATION_REGISTER_CLIENT:
                {
                    //Now call function on the real object
                    IDurationSession result;

                    //We are done with receive memory, mark free
                    ch.Free(data);
                

                    result = Instance.RegisterClient();
                

                    //Count return size
                    int aSize = 0;
                    aSize += DurationSessionMarshaller.SizeOf(result);
                

                    //Return values to client
                    retVal = ch.Allocate(aSize);
                    DurationSessionMarshaller.Encode(retVal.Writer, result, ch, mBrokers);
                

                    break;
                }
                case FunctionID.DURATION_UNREGISTER_CLIENT:
                {
                    //Now call function on the real object

                    //We are done with receive memory, mark free
                    ch.Free(data);
                

                    Instance.UnregisterClient();
                

                    //Count return size
                    int aSize = 0;
                
                

                    //Return values to client
                    retVal = ch.Allocate(aSize);
                
                
                

                    break;
                }

                default:
                    // Any function id not handled here is treated as a fatal protocol mismatch.
                    Dus.Fatal("Unsupported method: " + methodId);
                    break;
            }

            return retVal;
        }

        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }

        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;

            // Going below zero means more releases than references were sent.
            Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            
            return mReferenceCount;
        }

        /// <summary>
        /// The connection decrements the count, so it can also drop the stub when the count reaches
        /// zero.
        /// </summary>
        void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IDuration));
        }
    }
}
