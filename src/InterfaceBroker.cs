/*
 * InterfaceBroker is the one place where proxies and stubs for IDuration, IDurationSession and
 * IJobDuration are built, and where a stub is turned back into its server object. The marshallers
 * and the connector reach it through IInterfaceBrokers.DurationI. Each method is virtual, so a
 * subclass passed in through IInterfaceBrokers can supply its own proxy or stub types.
 * InterfaceBrokers holds a single broker.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.DurationI
{
    public class InterfaceBroker
    {

        /// <summary>
        /// Called with a stub id received from the server, to build a client-side proxy bound to
        /// that connection.
        /// </summary>
        public virtual IProxy MakeDurationProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) 
        { 
            return new DurationProxy(id, ch, brokers); 
        }

        public virtual IStub MakeDurationStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IDuration instance)
        {
            return new DurationStub(key, id, ch, brokers, instance);
        }

        public virtual IDuration GetDurationInstance(IStub stub)
        {
            // The stub must be a DurationStub; the 'as' cast yields null for any other stub type.
            return (stub as DurationStub).Instance;
        }

        public virtual IProxy MakeDurationSessionProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) 
        { 
            return new DurationSessionProxy(id, ch, brokers); 
        }

        public virtual IStub MakeDurationSessionStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IDurationSession instance)
        {
            return new DurationSessionStub(key, id, ch, brokers, instance);
        }

        public virtual IDurationSession GetDurationSessionInstance(IStub stub)
        {
            // The stub must be a DurationSessionStub, which is the kind MakeDurationSessionStub
            // builds.
            return (stub as DurationSessionStub).Instance;
        }

        public virtual IProxy MakeJobDurationProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) 
        { 
            return new JobDurationProxy(id, ch, brokers); 
        }

        public virtual IStub MakeJobDurationStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IJobDuration instance)
        {
            return new JobDurationStub(key, id, ch, brokers, instance);
        }

        public virtual IJobDuration GetJobDurationInstance(IStub stub)
        {
            return (stub as JobDurationStub).Instance;
        }

    }

    public class InterfaceBrokers : IInterfaceBrokers
    {

        public InterfaceBrokers()
        {
            // Every overload that takes no brokers builds a new InterfaceBrokers, and so a new
            // broker.
            DurationI = new InterfaceBroker();
        }

        public InterfaceBroker DurationI { get; }

    }
}
