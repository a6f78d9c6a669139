using System.IO;

using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;


/*
Interface: JobDuration
*/
namespace Ixvera.IFace.DurationI
{
    public static class JobDurationMarshaller
    {
        public static int SizeOf(IJobDuration value)
        {
            // Only a 4-byte stub id is sent, whatever the value.
            return sizeof(int);
        }

        public static void Encode(BinaryWriter toSend, IJobDuration jobDuration, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            //If the client is sending a proxy, write the proxy ID
            if (ch.IsServer == false)
            {
                IProxy proxy = jobDuration as IProxy;
                toSend.Write(proxy.StubId);
                return;
            }

            // The server reuses the stub for an object already exported on this connection, so the
            // same job always gets the same id.
            IStub newStub =
                ch.GetOrCreateStub(
                    jobDuration, 
                    typeof(IJobDuration), 
                    (key, id, handler) => { return brokers.DurationI.MakeJobDurationStub(key, id, handler, brokers, jobDuration); }
                );

            toSend.Write(newStub.Id);
        }

        public static IJobDuration Decode(BinaryReader data, ConnectionHandler ch, IInterfaceBrokers brokers)
        {
            IJobDuration retVal = null;

            int stubId = data.ReadInt32();

            //The client should never get a stub
            if (ch.IsServer == false)
            {
                //Pass proper methods to GetOrCreateProxy
                retVal = ch.GetOrCreateProxy(stubId, (s, handler) => { return brokers.DurationI.MakeJobDurationProxy(s, handler, brokers); }) as IJobDuration;
                return retVal;
            }

            //If we are a server, look up our pointer in the stub table
            IStub stubRetVal = ch.GetStub(stubId);
            retVal = brokers.DurationI.GetJobDurationInstance(stubRetVal);

            return retVal;
        }
    }
}
