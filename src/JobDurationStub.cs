/*
 * Server side of the job-duration interface: wraps a local IJobDuration and turns each incoming
 * request into a call on it. Receive begins reading at the module byte, skips it, reads the
 * function id and then decodes that method's arguments in the order the proxy encoded them. The
 * request buffer is freed once its arguments are read, the local method runs, and a reply buffer
 * is allocated, empty except for CalculateDuration's integer. Remove-ref requests go through the
 * connection handler, which is given this stub, the amount and the IJobDuration type.
 */
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.DurationI
{
    /// <summary>
    /// Generated dus stub file
    /// </summary>
    internal class JobDurationStub : IStub
    {
        #region private members

        /// <summary>
        /// Starts at 1, matching the single reference a new proxy holds.
        /// </summary>
        private int mReferenceCount = 1;

        private readonly byte mModuleId;
        private readonly ConnectionHandler mConnection;
        private readonly IInterfaceBrokers mBrokers;
        #endregion //private members

        internal JobDurationStub(object key, int id,
            ConnectionHandler ch, IInterfaceBrokers brokers,
            IJobDuration instance)
        {
            // Resolved from the same module string the proxy uses.
            mModuleId = ch.GetModuleId("durationi");
            Key = key;
            Id = id;
            mConnection = ch;
            mBrokers = brokers;
            Instance = instance;
        }

        /// <summary>
        /// The local object every supported request is forwarded to.
        /// </summary>
        internal IJobDuration Instance { get; }

        #region IStub

        public int Id { get; }

        public object Key { get; }

        /// <summary>
        /// Returns true for every method id.
        /// </summary>
        public bool LogCall(int methodId)
        {
            return true;
        }

        /// <summary>
        /// Returns the reply buffer for the handler to send back; the default branch allocates no
        /// reply.
        /// </summary>
        public ByteStream Receive(ByteStream data, ConnectionHandler ch)
        {
            ByteStream returnStream = null;
            // The module byte is read only to move the reader past it.
            ByteMarshaller.Decode(data.Reader, ch);
            int calledMethodId = IntMarshaller.Decode(data.Reader, ch);
            FunctionID methodId = (FunctionID)calledMethodId;
            switch (methodId)
            {
                // Reads the amount the proxy sent as its whole reference count; the reply is
                // empty.
                case FunctionID.JOBDURATION__REMOVE_REF:
                {
                    //get parameters to call the function with, before freeing memory
                    int amount = IntMarshaller.Decode(data.Reader, ch);

                    // Routed through the connection handler rather than changing the count
                    // directly.
                    DecreaseReferenceCountLocked(amount);
                    returnStream = ch.Allocate(0);
                    ch.Free(data);
                    break;
                }
                case FunctionID.JOBDURATION_UPDATE_COPIES:
                {
                    //get parameters to call the function with, before freeing memory
                    int copies = IntMarshaller.Decode(data.Reader, ch);

                    bool collate = BoolMarshaller.Decode(data.Reader, ch);

                    // Every argument is already decoded, so the request buffer is freed before the
                    // local call.
                    ch.Free(data);

                    Instance.UpdateCopies(copies, collate);
                    int size = 0;
                    returnStream = ch.Allocate(size);
                    break;
                }
                case FunctionID.JOBDURATION_OPEN_DELIVER:
                {
                    //get parameters to call the function with, before freeing memory
                    int numberOfStaples = IntMarshaller.Decode(data.Reader, ch);

                    FaceOrientation faceOrientation = FaceOrientationMarshaller.Decode(data.Reader, ch);

                    ch.Free(data);

                    Instance.OpenDeliver(numberOfStaples, faceOrientation);
                    int size = 0;
                    returnStream = ch.Allocate(size);
                    break;
                }
                // Eleven arguments read in the exact order the proxy's AddSheet writes them; a
                // mismatch shifts every later field.
                case FunctionID.JOBDURATION_ADD_SHEET:
                {
                    //get parameters to call the function with, before freeing memory
                    Media media = MediaMarshaller.Decode(data.Reader, ch, mBrokers);

                    string mediaPrintMode = StringMarshaller.Decode(data.Reader, ch);

                    FeedingDirection feedingDirection = FeedingDirectionMarshaller.Decode(data.Reader, ch);

                    string outputLocation = StringMarshaller.Decode(data.Reader, ch);

                    bool hasFrontImage = BoolMarshaller.Decode(data.Reader, ch);

                    bool hasBackImage = BoolMarshaller.Decode(data.Reader, ch);

                    int cyclicIndex = IntMarshaller.Decode(data.Reader, ch);

                    PunchType punchType = PunchTypeMarshaller.Decode(data.Reader, ch);

                    FoldType foldType = FoldTypeMarshaller.Decode(data.Reader, ch);

                    bool frontIsColor = BoolMarshaller.Decode(data.Reader, ch);

                    bool backIsColor = BoolMarshaller.Decode(data.Reader, ch);

                    ch.Free(data);

                    Instance.AddSheet(media, mediaPrintMode, feedingDirection, outputLocation, hasFrontImage, hasBackImage, cyclicIndex, punchType, foldType, frontIsColor, backIsColor);
                    int size = 0;
                    returnStream = ch.Allocate(size);
                    break;
                }
                case FunctionID.JOBDURATION_CLOSE_DELIVER:
                {
                    //get parameters to call the function with, before freeing memory
                    string outputLocation = StringMarshaller.Decode(data.Reader, ch);

                    // Struct settings are decoded with the brokers, mirroring the proxy's encode.
                    StapleSettings stapleSettings = StapleSettingsMarshaller.Decode(data.Reader, ch, mBrokers);

                    TrimSettings trimSettings = TrimSettingsMarshaller.Decode(data.Reader, ch, mBrokers);

                    ch.Free(data);

                    Instance.CloseDeliver(outputLocation, stapleSettings, trimSettings);
                    int size = 0;
                    returnStream = ch.Allocate(size);
                    break;
                }
                // No arguments follow the header, so the request buffer is freed right away.
                case FunctionID.JOBDURATION_CALCULATE_DURATION:
                {

                    ch.Free(data);
                    var returnValue_CALCULATEDURATION = Instance.CalculateDuration();
                    

                    int size = 0;
                    // The reply is sized for exactly the returned integer before it is written.
                    size += IntMarshaller.SizeOf(returnValue_CALCULATEDURATION);
                    
                    returnStream = ch.Allocate(size);
                    IntMarshaller.Encode(returnStream.Writer, returnValue_CALCULATEDURATION, ch);
                    break;
                }
                default:
                    // An unknown function id is treated as fatal.
                    Dus.Fatal("Unsupported method: " + calledMethodId, "DUS");
                    break;
            }
            return returnStream;
        }

        public void IncreaseReferenceCount()
        {
            mReferenceCount++;
        }

        /// <summary>
        /// Subtracts the amount and returns what is left, e.g. 3 minus 3 gives 0; a result below
        /// zero trips the assertion.
        /// </summary>
        public int DecreaseReferenceCount(int amount)
        {
            mReferenceCount -= amount;
            Dus.Assert(mReferenceCount >= 0, "Negative reference count", "DUS");
            return mReferenceCount;
        }
        #endregion
        /// <summary>
        /// Hands the decrease to the connection handler with this stub and the IJobDuration type.
        /// </summary>
        private void DecreaseReferenceCountLocked(int amount)
        {
            mConnection.DecreaseStubReferenceCount(this, amount, typeof (IJobDuration));
        }
    }
}
