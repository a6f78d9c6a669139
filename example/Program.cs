/*
 * Runs as either a server or a client. With the single argument server it serves an
 * ExampleDuration and blocks. With client it connects, builds one job of SHEETS sheets and COPIES
 * copies, and prints its duration. It then clones that job on the server, raises the clone's
 * copies by one and prints the clone's duration. ExampleJob's rule is sheets times copies. For
 * example, client 2 3 prints 6 and then 9. The client releases every proxy it got before it
 * unregisters and disconnects.
 */
using System;
using System.Threading;
using Ixvera.IFace.DurationI;
using Ixvera.Proglibs.Ipc2;

namespace DurationI.Example
{
    /// <summary>
    /// The caller's part: "server" serves an ExampleDuration; "client COPIES SHEETS [HOST]" runs
    /// one job and a clone of it there.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // Server mode needs exactly one argument. server with anything after it falls through
            // to the usage check and fails there.
            if (args.Length == 1 && args[0] == "server")
            {
                DurationConnector.RegisterServer(new ExampleDuration());
                Console.WriteLine("Serving; stop with Ctrl+C.");
                // Blocks the main thread for good, so the process keeps serving until it is
                // killed. The client code below never runs in server mode.
                Thread.Sleep(Timeout.Infinite);
            }
            // Accepts client plus COPIES and SHEETS, with HOST as an optional fourth argument.
            if (args.Length < 3 || args.Length > 4 || args[0] != "client")
            {
                Console.Error.WriteLine("usage: server | client COPIES SHEETS [HOST]");
                // Exit code 2 marks a usage error, and 0 marks a finished run.
                return 2;
            }
            // int.Parse throws on text that is not a whole number, so bad counts end the program
            // with an exception rather than the usage line.
            int copies = int.Parse(args[1]);
            int sheets = int.Parse(args[2]);
            // Without HOST the parameterless Connect is used, which reaches a server on this
            // machine.
            IDuration duration = args.Length == 4 ? DurationConnector.Connect(args[3]) : DurationConnector.Connect();

            IDurationSession session = duration.RegisterClient();
            IJobDuration job = session.CreateJobDuration(copies, true);
            job.OpenDeliver(1, FaceOrientation.FaceOrientationDown);
            var media = new Media { Name = "A4", Type = "plain", Width = 210, Length = 297, Weight = 80, ColorName = "white" };
            for (int i = 0; i < sheets; i++)
                job.AddSheet(media, "duplex", FeedingDirection.LongEdge, "tray 1", true, true, i, PunchType.PunchingNone, FoldType.FoldingNone, false, false);
            job.CloseDeliver("stacker", new StapleSettings { NumberOfStaples = 1, StaplePosition = StaplePosition.TopLeft }, new TrimSettings { Trimming = Trimming.None });
            // Against ExampleDuration this is sheets times copies, for example 3 sheets and 2
            // copies give 6.
            Console.WriteLine("duration: " + job.CalculateDuration());

            // The server clones the job behind the proxy and keeps its sheet count. After
            // UpdateCopies the clone has 3 sheets and 3 copies, giving 9, while the original job
            // stays at 6.
            IJobDuration clone = session.CloneJobDuration(job);
            clone.UpdateCopies(copies + 1, true);
            Console.WriteLine("clone duration (" + (copies + 1) + " copies): " + clone.CalculateDuration());

            ((IProxy)clone).ReleaseReferences();
            ((IProxy)job).ReleaseReferences();
            ((IProxy)session).ReleaseReferences();
            // The three proxies are released first, while the connection is still open, so the
            // server can drop their stubs. UnregisterClient still goes to the server, and
            // Disconnect comes last.
            duration.UnregisterClient();
            DurationConnector.Disconnect(duration);
            return 0;
        }
    }

    /// <summary>
    /// Each RegisterClient gives a fresh session, and UnregisterClient does nothing.
    /// </summary>
    class ExampleDuration : IDuration
    {
        public IDurationSession RegisterClient() { return new ExampleSession(); }

        public void UnregisterClient() { }
    }

    class ExampleSession : IDurationSession
    {
        /// <summary>
        /// A new job starts with zero sheets until AddSheet is called.
        /// </summary>
        public IJobDuration CreateJobDuration(int copies, bool collate) { return new ExampleJob { Copies = copies, Collate = collate }; }

        public IJobDuration CloneJobDuration(IJobDuration other)
        {
            // The cast works only because the server is handed its own job object rather than a
            // proxy. A job from another IJobDuration implementation would throw
            // InvalidCastException.
            var job = (ExampleJob)other;
            return new ExampleJob { Copies = job.Copies, Collate = job.Collate, Sheets = job.Sheets };
        }
    }

    class ExampleJob : IJobDuration
    {
        public int Copies;
        public bool Collate;
        public int Sheets;

        public void UpdateCopies(int copies, bool collate) { Copies = copies; Collate = collate; }

        /// <summary>
        /// Delivery and finishing settings are ignored. Only the sheet count and copies feed the
        /// result.
        /// </summary>
        public void OpenDeliver(int numberOfStaples, FaceOrientation faceOrientation) { }

        /// <summary>
        /// Counts the sheet and ignores every argument.
        /// </summary>
        public void AddSheet(Media media, string mediaPrintMode, FeedingDirection feedingDirection, string outputLocation, bool hasFrontImage, bool hasBackImage, int cyclicIndex, PunchType punchType, FoldType foldType, bool frontIsColor, bool backIsColor) { Sheets++; }

        public void CloseDeliver(string outputLocation, StapleSettings stapleSettings, TrimSettings trimSettings) { }

        // The rule: one time unit for each sheet of each copy, so the duration is sheets times copies.
        public int CalculateDuration() { return Sheets * Copies; }
    }
}
