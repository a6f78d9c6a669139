/*
 * Sets up both ends of the durationi protocol through one shared connector instance, sInstance.
 * The server side registers an IDuration object together with a factory that wraps it in a
 * DurationStub for each connection. The client side opens a connection and sends a connect
 * request, then decodes the returned IDuration proxy and the server's version string. It asserts
 * that the server's version equals its own. The shorter overloads pass allowRemote as false, a
 * null host or a newly built InterfaceBrokers.
 */
using System.Collections.Generic;
using System.Linq;

using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;


/*Interface: Duration
description: "Duration is a facility that produces new Duration Sessions."
*/
namespace Ixvera.IFace.DurationI
{
    public class DurationConnector : Connector
    {

        private const string CLIENT_VERSION = "1.1.0";


    #region Server methods

        public static void RegisterServer(IDuration instance)
        {
            RegisterServerUsingBrokers(instance, false, new InterfaceBrokers());
        }

        public static void RegisterServer(IDuration instance, bool allowRemote)
        {
            RegisterServerUsingBrokers(instance, allowRemote, new InterfaceBrokers());
        }

        public static void RegisterServerUsingBrokers(IDuration instance, IInterfaceBrokers brokers)
        {
            RegisterServerUsingBrokers(instance, false, brokers);
        }

        /// <summary>
        /// The protocol checksum is set on the shared connector before the server is registered.
        /// </summary>
        public static void RegisterServerUsingBrokers(IDuration instance, bool allowRemote, IInterfaceBrokers brokers)
        {
            //DURATIONI_CHKSUM
            sInstance.SetProtocolChksum("EAD7712BEF302936B1427E05A7D965AF");

            // "durationi" is the same protocol name that proxies and stubs pass to GetModuleId.
            var clientProtocols = new List<string>();
            clientProtocols.Add("durationi");

            // The factory captures both instance and brokers, so every stub created for this
            // registration wraps the same registered object and uses the same broker set.
            sInstance.RegisterServerImpl(
                Defines.ModuleName, allowRemote, typeof(IDuration), instance,
                (key, id, ch) => { return brokers.DurationI.MakeDurationStub(key, id, ch, brokers, instance); },
                clientProtocols
            );
        }

        public static void UnregisterServer()
        {
            sInstance.UnregisterServerImpl();
        }
    #endregion

    #region Client methods

        public static IDuration Connect()
        {
            return ConnectUsingBrokers(null, new InterfaceBrokers());
        }

        public static IDuration Connect(string host)
        {
            return ConnectUsingBrokers(host, new InterfaceBrokers());
        }

        public static IDuration ConnectUsingBrokers(IInterfaceBrokers brokers)
        {
            return ConnectUsingBrokers(null, brokers);
        }

        public static IDuration ConnectUsingBrokers(string host, IInterfaceBrokers brokers)
        {
            var serverProtocols = new List<string>();
            serverProtocols.Add("durationi");
            ConnectionHandler ch = sInstance.ConnectImpl(Defines.ModuleName, host, serverProtocols);

            //Immediately check the servers version
            ByteStream connectBuffer = ch.Allocate(4 + 1 + 4);

            // The connect request is a 9-byte header (4 + 1 + 4). No proxy exists yet, so the stub
            // id and module byte are written as 0, and only the function id selects
            // DURATION__CONNECT.
            IntMarshaller.Encode(connectBuffer.Writer, 0, ch);
            ByteMarshaller.Encode(connectBuffer.Writer, 0, ch);
            IntMarshaller.Encode(connectBuffer.Writer, (int)FunctionID.DURATION__CONNECT, ch);

            ByteStream serverResponse = ch.Send(connectBuffer, true);
        
            // The reply must be read in the order DurationStub writes it: first the IDuration id,
            // which becomes a proxy on this non-server side, then the version string. The buffer
            // is freed only after both reads.
            IDuration durationRetVal = DurationMarshaller.Decode(serverResponse.Reader, ch, brokers);
            var version = StringMarshaller.Decode(serverResponse.Reader, ch);
            ch.Free(serverResponse);

            // The versions are compared as exact strings.
            Dus.Assert(version==CLIENT_VERSION, "Server version differs from client version (" + version + " != " + CLIENT_VERSION + ")");

            return durationRetVal;
        }

        public static void Disconnect(IDuration connectorProxy)
        {

            // Only the connection handler held by the DurationProxy is used, so the argument is
            // expected to be a proxy returned by Connect.
            sInstance.DisconnectImpl((connectorProxy as DurationProxy).GetConnectionHandler());
        }

    #endregion

        static DurationConnector sInstance = new DurationConnector();
    }
}
