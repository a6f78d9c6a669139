/*
 * Provides the server-side test doubles. RecordingDuration, RecordingSession and RecordingJob log
 * every call with its arguments, so tests can compare what reached the server with what the client
 * sent. Loopback registers a server around a RecordingDuration and connects a client for the span
 * of a using block. RecordingBroker wraps the default brokers and keeps every Duration and job
 * stub or proxy they make, in order.
 */
using System;
using System.Collections.Generic;
using Ixvera.IFace.DurationI;
using Ixvera.Proglibs.Ipc2;
using Xunit;

// The connector is one per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DurationI.Tests
{
    /// <summary>
    /// The server's object of the tests: RegisterClient always gives the same session, and every
    /// job records the calls it gets.
    /// </summary>
    class RecordingDuration : IDuration
    {
        /// <summary>
        /// One shared session means the server exports the same object on every RegisterClient.
        /// </summary>
        public readonly RecordingSession Session = new RecordingSession();
        public int Unregistered;

        public IDurationSession RegisterClient() { return Session; }

        public void UnregisterClient() { Unregistered++; }
    }

    class RecordingSession : IDurationSession
    {
        public readonly List<RecordingJob> Jobs = new List<RecordingJob>();
        /// <summary>
        /// Holds the job given to the latest CloneJobDuration call.
        /// </summary>
        public IJobDuration ClonedFrom;

        public IJobDuration CreateJobDuration(int copies, bool collate)
        {
            var job = new RecordingJob();
            job.Calls.Add(("CreateJobDuration", new object[] { copies, collate }));
            Jobs.Add(job);
            return job;
        }

        public IJobDuration CloneJobDuration(IJobDuration other)
        {
            ClonedFrom = other;
            // The clone is logged as CreateJobDuration(0, false) and appended to Jobs, so after
            // one clone Jobs[1] is the clone.
            return CreateJobDuration(0, false);
        }
    }

    class RecordingJob : IJobDuration
    {
        public readonly List<(string Name, object[] Args)> Calls = new List<(string Name, object[] Args)>();

        public void UpdateCopies(int copies, bool collate) { Calls.Add(("UpdateCopies", new object[] { copies, collate })); }

        public void OpenDeliver(int numberOfStaples, FaceOrientation faceOrientation) { Calls.Add(("OpenDeliver", new object[] { numberOfStaples, faceOrientation })); }

        public void AddSheet(Media media, string mediaPrintMode, FeedingDirection feedingDirection, string outputLocation, bool hasFrontImage, bool hasBackImage, int cyclicIndex, PunchType punchType, FoldType foldType, bool frontIsColor, bool backIsColor)
        {
            Calls.Add(("AddSheet", new object[] { media, mediaPrintMode, feedingDirection, outputLocation, hasFrontImage, hasBackImage, cyclicIndex, punchType, foldType, frontIsColor, backIsColor }));
        }

        public void CloseDeliver(string outputLocation, StapleSettings stapleSettings, TrimSettings trimSettings) { Calls.Add(("CloseDeliver", new object[] { outputLocation, stapleSettings, trimSettings })); }

        /// <summary>
        /// The result shows how many calls reached this job, for example 1001 for a job that only
        /// saw its creation.
        /// </summary>
        public int CalculateDuration() { return 1000 + Calls.Count; }
    }

    /// <summary>
    /// A server registered around a RecordingDuration, and a client connected to it.
    /// </summary>
    class Loopback : IDisposable
    {
        public readonly RecordingDuration Server = new RecordingDuration();
        public readonly IDuration Client;

        public Loopback()
        {
            // Registering first lets the parameterless Connect find the server on this machine.
            DurationConnector.RegisterServer(Server);
            Client = DurationConnector.Connect();
        }

        public void Dispose()
        {
            // The client disconnects before the server is unregistered, and each test gets a fresh
            // pair.
            DurationConnector.Disconnect(Client);
            DurationConnector.UnregisterServer();
        }
    }

    /// <summary>
    /// Brokers that record the stubs and proxies they make for the Duration and its jobs.
    /// </summary>
    class RecordingBroker : InterfaceBroker, IInterfaceBrokers
    {
        public readonly List<object> Made = new List<object>();

        /// <summary>
        /// The broker returns itself, so the Duration interface's stubs and proxies all come from
        /// the overrides below.
        /// </summary>
        public InterfaceBroker DurationI { get { return this; } }

        /// <summary>
        /// Each override lets the base class build the object and only records it, so behaviour
        /// stays that of the default broker.
        /// </summary>
        public override IStub MakeDurationStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IDuration instance) { return Record(base.MakeDurationStub(key, id, ch, brokers, instance)); }

        public override IStub MakeJobDurationStub(object key, int id, ConnectionHandler ch, IInterfaceBrokers brokers, IJobDuration instance) { return Record(base.MakeJobDurationStub(key, id, ch, brokers, instance)); }

        public override IProxy MakeDurationProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) { return Record(base.MakeDurationProxy(id, ch, brokers)); }

        public override IProxy MakeJobDurationProxy(int id, ConnectionHandler ch, IInterfaceBrokers brokers) { return Record(base.MakeJobDurationProxy(id, ch, brokers)); }

        T Record<T>(T made)
        {
            // The list is locked while adding, and the object comes back unchanged.
            lock (Made)
                Made.Add(made);
            return made;
        }
    }
}
