// Stand-in for the maker's Ipc2 framework, which no registry serves: the base of a module's
// connector, serving and reaching one registered object over TCP on this machine.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Ixvera.Proglibs.Ipc2
{
    public class Connector
    {
        /// <summary>
        /// The environment variable that sets the TCP port of server and client, and its default.
        /// </summary>
        const string PortSetting = "IPC2_PORT";
        const int DefaultPort = 47017;

        #region private members

        string mProtocolChksum;
        TcpListener mListener;
        readonly List<ConnectionHandler> mServerConnections = new List<ConnectionHandler>();

        #endregion

        static int Port
        {
            get { return int.TryParse(Environment.GetEnvironmentVariable(PortSetting), out int port) ? port : DefaultPort; }
        }

        protected void SetProtocolChksum(string chksum)
        {
            mProtocolChksum = chksum;
        }

    #region Server

        /// <summary>
        /// Listens on the port, on loopback only unless allowRemote, and serves each connection on
        /// its own thread. The instance's stub is stub 0 of every connection.
        /// </summary>
        protected void RegisterServerImpl(string name, bool allowRemote, Type type, object instance,
            Func<object, int, ConnectionHandler, IStub> stubFactory, List<string> protocols)
        {
            var listener = new TcpListener(allowRemote ? IPAddress.Any : IPAddress.Loopback, Port);
            listener.Start();
            mListener = listener;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ch = new ConnectionHandler(listener.AcceptTcpClient(), true, protocols);
                        ch.GetOrCreateStub(instance, type, stubFactory);
                        lock (mServerConnections)
                            mServerConnections.Add(ch);
                        new Thread(() =>
                        {
                            ch.Serve();
                            lock (mServerConnections)
                                mServerConnections.Remove(ch);
                        }) { IsBackground = true }.Start();
                    }
                }
                catch (Exception e) when (e is SocketException || e is InvalidOperationException)
                {
                    // The listener was stopped.
                }
            }) { IsBackground = true }.Start();
        }

        protected void UnregisterServerImpl()
        {
            mListener.Stop();
            lock (mServerConnections)
            {
                foreach (var ch in mServerConnections)
                    ch.Close();
            }
        }

    #endregion

    #region Client

        /// <summary>
        /// Connects to the server on host, or on this machine when host is null.
        /// </summary>
        protected ConnectionHandler ConnectImpl(string name, string host, List<string> protocols)
        {
            return new ConnectionHandler(new TcpClient(host ?? "localhost", Port), false, protocols);
        }

        protected void DisconnectImpl(ConnectionHandler ch)
        {
            ch.Close();
        }

    #endregion
    }
}
