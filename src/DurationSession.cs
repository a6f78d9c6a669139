/*
 * Carries IDurationSession calls across a connection. The marshaller sends a session as a 4-byte
 * id. A client sends the id its proxy stores, while a server gets or creates a stub for the real
 * object and sends that stub's id. Decoding reverses this: a client turns the id into a proxy and
 * a server looks the id up in its stub table. DurationSessionProxy sends each call as a 9-byte
 * header (stub id int, module byte, function id int) followed by the arguments, then decodes the
 * reply. DurationSessionStub reads that request, calls the real session and encodes the result.
 * When a proxy is released it sends its reference count, and the stub subtracts that count through
 * the connection.
 */
using System;
using System.Linq;
using System.IO;

using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;


/*
Interface: DurationSession
*/
namespace Ixvera.IFace.DurationI
{
    public static class DurationSessionMarshaller
    {
        /// <summary>
        /// The value is ignored because every session travels as a single int id.
        /// </summary>
        public static int SizeOf(IDurationSession value)
        {
            return sizeof(int);
        }

        public static void Encode(BinaryWriter toSend, IDurationSession durationSession, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            //If the client is sending a proxy, write the proxy ID
            if (ch.IsServer == false)
            {
                // On the client the value must be a proxy; its StubId names the server object that
                // it stands for.
                IProxy proxy = durationSession as IProxy;
                toSend.Write(proxy.StubId);
                return;
            }

            // On the server the real object is the key. The stub id written below is the id the
            // client will later send back to name this same object.
            IStub newStub =
                ch.GetOrCreateStub(
                    durationSession, 
                    typeof(IDurationSession), 
                    (key, id, handler) => { return brokers.DurationI.MakeDurationSessionStub(key, id, handler, brokers, durationSession); }
                );

            toSend.Write(newStub.Id);
        }

        public static IDurationSession Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IDurationSession retVal = null;

            // Reads the single int that Encode wrote.
            int stubId = data.ReadInt32();

            //The client should never get a stub
            if (ch.IsServer == false)
            {
                //Pass proper methods to GetOrCreateProxy
                retVal = ch.GetOrCreateProxy(stubId, (s, handler) => { return brokers.DurationI.MakeDurationSessionProxy(s, handler, brokers); }) as IDurationSession;
                return retVal;
            }

            //If we are a server, look up our pointer in the stub table
            IStub stubRetVal = ch.GetStub(stubId);
            // A server resolves the id through this connection's stub table and the broker, so a
            // session handed back by a client becomes the original server object again.
            retVal = brokers.DurationI.GetDurationSessionInstance(stubRetVal);

            return retVal;
        }
    }
    /// <summary>
    /// this class should not be directly used by user level code, rather it should be 
    /// automatically be called by the marshaller
    /// </summary>
    internal class DurationSessionProxy : IDurationSession, IProxy
    {
        /// <summary>
        /// Set by ReleaseReferences so that the finalizer does not send a second release for a
        /// proxy that was already released.
        /// </summary>
        bool mDisposed = false;
        ConnectionHandler mConnectionHandler;
        readonly IInterfaceBrokers mBrokers;
        byte mModuleId;
        /// <summary>
        /// Starts at 1 and is raised by IncreaseReferenceCount. The whole count is sent in one
        /// REMOVE_REF message, so the stub drops all of it at once.
        /// </summary>
        int mReferenceCount = 1;
        public int StubId { get; }

        internal DurationSessionProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;
            // The module byte is looked up by protocol name and goes into every request header
            // this proxy sends.
            mModuleId = mConnectionHandler.GetModuleId("durationi");
        }

        /// <summary>
        /// Any exception in the finalizer is swallowed, so a lost connection during garbage
        /// collection does not end the process.
        /// </summary>
        ~DurationSessionProxy()
        {
            //Our finalizer may be called even when 
            //we are disposed if we are within a using block.
            //That's why we keep track of disposed access.
            try
            {
                if (mDisposed == false)
                    ReleaseReferences();
            }
            catch (Exception)
            { 
                //Won't crash app even if we have connection error.
            }
        }

        /// <summary>
        /// The release message is 13 bytes: stub id, module byte, DURATIONSESSION__REMOVE_REF and
        /// the current count. It is sent only while the connection is up.
        /// </summary>
        public void ReleaseReferences()
        {
            mDisposed = true;

            //Notification for remote reference count if we are connected to remote server
            if (mConnectionHandler.IsConnected)
            {
                var buffer = mConnectionHandler.Allocate(4 + 1 + 4 + 4);

                IntMarshaller.Encode(buffer.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(buffer.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(buffer.Writer, (int)FunctionID.DURATIONSESSION__REMOVE_REF, mConnectionHandler);
                IntMarshaller.Encode(buffer.Writer, mReferenceCount, mConnectionHandler);

                var result = mConnectionHandler.Send(buffer, true);
                mConnectionHandler.Free(result);
            }

            // The proxy is removed from the handler's table even when nothing could be sent.
            mConnectionHandler.RemoveProxy(StubId);
        }

        public void IncreaseReferenceCount()
        {
            // The lock on this proxy guards the increment against concurrent callers.
            lock (this)
            {
                mReferenceCount++;
            }
        }

    #region Methods from DurationSession

    #region Method CreateJobDuration

        public IJobDuration CreateJobDuration(int copies, bool collate)
        {
            // 9 is the fixed header size (4 + 1 + 4); the argument sizes are added to it.
            int aSize = 9;

            aSize += IntMarshaller.SizeOf(copies);
            aSize += BoolMarshaller.SizeOf(collate);

            ByteStream aBuffer = mConnectionHandler.Allocate(aSize);
            IntMarshaller.Encode(aBuffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(aBuffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(aBuffer.Writer, (int)FunctionID.DURATIONSESSION_CREATE_JOB_DURATION, mConnectionHandler);
            // The arguments are written as copies and then collate, the order in which
            // DurationSessionStub decodes them.
            IntMarshaller.Encode(aBuffer.Writer, copies, mConnectionHandler);
            BoolMarshaller.Encode(aBuffer.Writer, collate, mConnectionHandler);

            ByteStream ret = mConnectionHandler.Send(aBuffer, true);

            // A null reply means the connection dropped, and this method cannot return without a
            // result.
            Dus.Assert(ret != null, "The connection was lost unexpectedly during method call but 'DurationSession.CreateJobDuration' has a return value or out params!");
            // The reply holds the id of a JobDuration stub on the server, which becomes a
            // JobDuration proxy here.
            IJobDuration retVal = JobDurationMarshaller.Decode(ret.Reader, mConnectionHandler, mBrokers);

            mConnectionHandler.Free(ret);

            // Keeps this proxy reachable until the reply is decoded, so its finalizer cannot
            // release the server-side reference while the call is still running.
            GC.KeepAlive(this);
            return retVal;
        }
    #endregion Method CreateJobDuration

    #region Method CloneJobDuration

        public IJobDuration CloneJobDuration(IJobDuration other)
        {
            int aSize = 9;

            aSize += JobDurationMarshaller.SizeOf(other);

            ByteStream aBuffer = mConnectionHandler.Allocate(aSize);
            IntMarshaller.Encode(aBuffer.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(aBuffer.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(aBuffer.Writer, (int)FunctionID.DURATIONSESSION_CLONE_JOB_DURATION, mConnectionHandler);
            // On the client, other must be a JobDuration proxy; only its stub id is written.
            JobDurationMarshaller.Encode(aBuffer.Writer, other, mConnectionHandler, mBrokers);

            ByteStream ret = mConnectionHandler.Send(aBuffer, true);

            Dus.Assert(ret != null, "The connection was lost unexpectedly during method call but 'DurationSession.CloneJobDuration' has a return value or out params!");
            IJobDuration retVal = JobDurationMarshaller.Decode(ret.Reader, mConnectionHandler, mBrokers);

            mConnectionHandler.Free(ret);

            // other's id is already on its way to the server; keeping other alive stops its
            // finalizer from releasing that server object before the call completes.
            GC.KeepAlive(other);
            GC.KeepAlive(this);
            return retVal;
        }
    #endregion Method CloneJobDuration

    #endregion Methods from DurationSession
    }
    /// <summary>
    /// Server-side end of a DurationSession. It holds the real IDurationSession and turns incoming
    /// requests into calls on it.
    /// </summary>
    internal class DurationSessionStub : IStub
    {
        readonly byte mModuleId;
        readonly ConnectionHandler mConnection;
        readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// Starts at 1 for the reference held by the client that first received this stub's id.
        /// </summary>
        int mReferenceCount = 1;

        //Methods
        internal DurationSessionStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IDurationSession instance)
        {
            mModuleId = ch.GetModuleId("durationi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;

            Instance = instance;
        }
            
        internal IDurationSession Instance { get; }
        public int Id { get; }
        public object Key { get; }
        public bool LogCall(int methodId) { return true; }

        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream retVal = null;
            // Reading starts at the module byte, which is read and then discarded; the function id
            // that follows selects the case.
            ByteMarshaller.Decode(data.Reader, ch);//ModuleID
            int methodId = IntMarshaller.Decode(data.Reader, ch);

            FunctionID functionId = (FunctionID)methodId;
            switch (functionId)
            {
                // The amount is the proxy's whole count. For example, a proxy raised twice from 1
                // sends 3, and a stub at 3 drops to 0.
                case FunctionID.DURATIONSESSION__REMOVE_REF:
                {
                    int amount = IntMarshaller.Decode(data.Reader, ch);
                    // The decrement goes through the connection handler rather than straight to
                    // DecreaseReferenceCount.
                    DecreaseReferenceCountLocked(amount);

                    // Count return size based on out and return parameters.
                    int aSize = 0;

                    // The reply carries no data, but a buffer is still returned.
                    retVal = ch.Allocate(aSize);

                    //We are done with receive memory, mark free
                    ch.Free(data);
                    break;
                }
                // The request buffer is freed only after every argument has been read and before
                // the real object is called.
                case FunctionID.DURATIONSESSION_CREATE_JOB_DURATION:
                {
                    //Now call function on the real object
                    IJobDuration result;

                    //Marshall in values
                    int copies = IntMarshaller.Decode(data.Reader, ch);
                    bool collate = BoolMarshaller.Decode(data.Reader, ch);

                    //We are done with receive memory, mark free
                    ch.Free(data);
                

                    // Any IJobDuration the real session returns is registered as a stub when it is
                    // encoded below.
                    result = Instance.CreateJobDuration(copies, collate);
                

                    //Count return size
                    int aSize = 0;
                    aSize += JobDurationMarshaller.SizeOf(result);
                

                    //Return values to client
                    retVal = ch.Allocate(aSize);
                    // On the server, Encode gets or creates a JobDuration stub for result and
                    // writes only that stub's id.
                    JobDurationMarshaller.Encode(retVal.Writer, result, ch, mBrokers);
                

                    break;
                }
                // other arrives as a stub id and is turned back into the server's own IJobDuration
                // before the call.
                case FunctionID.DURATIONSESSION_CLONE_JOB_DURATION:
                {
                    //Now call function on the real object
                    IJobDuration result;

                    //Marshall in values
                    IJobDuration other = JobDurationMarshaller.Decode(data.Reader, ch, mBrokers);

                    //We are done with receive memory, mark free
                    ch.Free(data);
                

                    result = Instance.CloneJobDuration(other);
                

                    //Count return size
                    int aSize = 0;
                    aSize += JobDurationMarshaller.SizeOf(result);
                

                    //Return values to client
                    retVal = ch.Allocate(aSize);
                    JobDurationMarshaller.Encode(retVal.Writer, result, ch, mBrokers);
                

                    break;
                }

                default:
                    // A function id with no case here ends in Dus.Fatal.
                    Dus.Fatal("Unsupported method: " + methodId);
                    break;
            }

            return retVal;
        }

        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }

        /// <summary>
        /// Subtracts the amount and asserts that the count has not gone below zero, then returns
        /// the count that remains.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;

            Dus.Assert(mReferenceCount >= 0, "Negative reference count");
            
            return mReferenceCount;
        }

        /// <summary>
        /// Passes this stub, the amount and the interface type to the connection handler.
        /// </summary>
        void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof(IDurationSession));
        }
    }
}
