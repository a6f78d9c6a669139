/*
 * Client side of a job-duration object living in another process: each IJobDuration method packs
 * its arguments into a buffer allocated from the connection handler and sends it to the stub named
 * by StubId. Every request starts with a header of stub id, module id and function id, for which
 * the 9 in each size count is reserved, followed by the arguments in the exact order the stub
 * decodes them. After sending, each call frees the returned buffer, and only CalculateDuration
 * reads a value from it first. The proxy holds a reference count on the stub that
 * ReleaseReferences hands back in one message, either when called or from the finalizer.
 */
using System;
using Ixvera.Proglibs.Ipc2;
using Ixvera.Proglibs.Dus;

namespace Ixvera.IFace.DurationI
{
    /// <summary>
    /// Generated dus proxy file
    /// </summary>
    internal class JobDurationProxy : IJobDuration, IProxy
    {
        #region private members

        /// <summary>
        /// Set by the first ReleaseReferences so the finalizer does not release a second time.
        /// </summary>
        bool mDisposed;
        private ConnectionHandler mConnectionHandler;
        /// <summary>
        /// Passed to the marshallers of Media, StapleSettings and TrimSettings, the only arguments
        /// encoded with brokers.
        /// </summary>
        private readonly IInterfaceBrokers mBrokers;
        /// <summary>
        /// References this proxy holds on the remote stub; it starts at 1 for the reference made
        /// with the proxy, and release sends the whole count.
        /// </summary>
        private int mReferenceCount = 1;
        /// <summary>
        /// Resolved once from the handler and written into every request header.
        /// </summary>
        private byte mModuleId;

        #endregion //private members

        #region IProxy

        /// <summary>
        /// Get a stub id, a reference to object owner by another process
        /// </summary>
        public int StubId { get; }
        #endregion //IProxy

        /// <summary>
        /// Only stores its inputs and looks up the module id; nothing is sent to the stub here.
        /// </summary>
        internal JobDurationProxy(int stubId, ConnectionHandler connectionHandler, IInterfaceBrokers brokers)
        {
            StubId = stubId;
            mConnectionHandler = connectionHandler;
            mBrokers = brokers;

            mModuleId = mConnectionHandler.GetModuleId("durationi");
        }

        /// <summary>
        /// Releases the stub's references if nobody did, as a fallback for proxies dropped without
        /// release.
        /// </summary>
        ~JobDurationProxy()
        {
            try
            {
                if (!mDisposed)
                    ReleaseReferences();
            }
            catch (Exception)
            {
                //ignore all exceptions in the finalizer - the stub 
                //might already be destroyed
            }
        }
        #region IProxy
        /// <summary>
        /// Marks the proxy disposed, tells the stub to drop all held references while still
        /// connected, and then deregisters the proxy from the handler even when disconnected.
        /// </summary>
        public void ReleaseReferences()
        {
            //mark it as disposed, so the finalizer does nothing
            mDisposed = true;

            if (mConnectionHandler.IsConnected)
            {
                // 13 covers the header plus the reference-count integer.
                var dataToSend = mConnectionHandler.Allocate(13);

                IntMarshaller.Encode(dataToSend.Writer, StubId, mConnectionHandler);
                ByteMarshaller.Encode(dataToSend.Writer, mModuleId, mConnectionHandler);
                IntMarshaller.Encode(dataToSend.Writer, (int)FunctionID.JOBDURATION__REMOVE_REF, mConnectionHandler);
                
                // Sending the full count lets one message undo every IncreaseReferenceCount, e.g.
                // a count of 3 removes 3 references at the stub.
                IntMarshaller.Encode(dataToSend.Writer, mReferenceCount, mConnectionHandler);
                
                var result = mConnectionHandler.Send(dataToSend, true);
                
                
                mConnectionHandler.Free(result);
            }
            mConnectionHandler.RemoveProxy(StubId);
        }
        public void IncreaseReferenceCount()
        {
            // The lock keeps concurrent increments from losing updates.
            lock (this)
            {
                ++mReferenceCount;
            }
        }
        #endregion //IProxy

        /// <summary>
        /// Reserves the header plus one int and one bool, then sends copies followed by collate.
        /// </summary>
        public void UpdateCopies(int copies, bool collate)
        {
            int toReserve = 9;
            toReserve += IntMarshaller.SizeOf(copies);
            toReserve += BoolMarshaller.SizeOf(collate);
            
            var dataToSend = mConnectionHandler.Allocate(toReserve);
            
            IntMarshaller.Encode(dataToSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(dataToSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(dataToSend.Writer, (int)FunctionID.JOBDURATION_UPDATE_COPIES, mConnectionHandler);

            IntMarshaller.Encode(dataToSend.Writer, copies, mConnectionHandler);
            BoolMarshaller.Encode(dataToSend.Writer, collate, mConnectionHandler);
            
            var result = mConnectionHandler.Send(dataToSend, true);
            
            
            mConnectionHandler.Free(result);

            // Keeps the proxy reachable until the call is done, so the finalizer cannot release
            // the stub while a request using StubId is still in flight.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sends the staple count and face orientation after the header; the orientation always
        /// takes four bytes.
        /// </summary>
        public void OpenDeliver(int numberOfStaples, FaceOrientation faceOrientation)
        {
            int toReserve = 9;
            toReserve += IntMarshaller.SizeOf(numberOfStaples);
            toReserve += FaceOrientationMarshaller.SizeOf(faceOrientation);
            
            var dataToSend = mConnectionHandler.Allocate(toReserve);
            
            IntMarshaller.Encode(dataToSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(dataToSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(dataToSend.Writer, (int)FunctionID.JOBDURATION_OPEN_DELIVER, mConnectionHandler);

            IntMarshaller.Encode(dataToSend.Writer, numberOfStaples, mConnectionHandler);
            FaceOrientationMarshaller.Encode(dataToSend.Writer, faceOrientation, mConnectionHandler);
            
            var result = mConnectionHandler.Send(dataToSend, true);
            
            
            mConnectionHandler.Free(result);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Each argument is sized with its marshaller's SizeOf and then encoded in the same order;
        /// the stub decodes in this order, so reordering either list alone misaligns every later
        /// field.
        /// </summary>
        public void AddSheet(Media media, string mediaPrintMode, FeedingDirection feedingDirection, 
                string outputLocation, bool hasFrontImage, bool hasBackImage, int cyclicIndex, PunchType punchType, 
                FoldType foldType, bool frontIsColor, bool backIsColor)
        {
            int toReserve = 9;
            toReserve += MediaMarshaller.SizeOf(media);
            toReserve += StringMarshaller.SizeOf(mediaPrintMode);
            toReserve += FeedingDirectionMarshaller.SizeOf(feedingDirection);
            toReserve += StringMarshaller.SizeOf(outputLocation);
            toReserve += BoolMarshaller.SizeOf(hasFrontImage);
            toReserve += BoolMarshaller.SizeOf(hasBackImage);
            toReserve += IntMarshaller.SizeOf(cyclicIndex);
            toReserve += PunchTypeMarshaller.SizeOf(punchType);
            toReserve += FoldTypeMarshaller.SizeOf(foldType);
            toReserve += BoolMarshaller.SizeOf(frontIsColor);
            toReserve += BoolMarshaller.SizeOf(backIsColor);
            
            var dataToSend = mConnectionHandler.Allocate(toReserve);
            
            IntMarshaller.Encode(dataToSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(dataToSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(dataToSend.Writer, (int)FunctionID.JOBDURATION_ADD_SHEET, mConnectionHandler);

            // Media is encoded field by field by MediaMarshaller and, like the settings structs,
            // is handed the brokers.
            MediaMarshaller.Encode(dataToSend.Writer, media, mConnectionHandler, mBrokers);
            StringMarshaller.Encode(dataToSend.Writer, mediaPrintMode, mConnectionHandler);
            FeedingDirectionMarshaller.Encode(dataToSend.Writer, feedingDirection, mConnectionHandler);
            StringMarshaller.Encode(dataToSend.Writer, outputLocation, mConnectionHandler);
            BoolMarshaller.Encode(dataToSend.Writer, hasFrontImage, mConnectionHandler);
            BoolMarshaller.Encode(dataToSend.Writer, hasBackImage, mConnectionHandler);
            IntMarshaller.Encode(dataToSend.Writer, cyclicIndex, mConnectionHandler);
            PunchTypeMarshaller.Encode(dataToSend.Writer, punchType, mConnectionHandler);
            FoldTypeMarshaller.Encode(dataToSend.Writer, foldType, mConnectionHandler);
            BoolMarshaller.Encode(dataToSend.Writer, frontIsColor, mConnectionHandler);
            BoolMarshaller.Encode(dataToSend.Writer, backIsColor, mConnectionHandler);
            
            var result = mConnectionHandler.Send(dataToSend, true);
            
            
            mConnectionHandler.Free(result);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sends the output location, then staple settings, then trim settings; the stub reads them
        /// back in that order.
        /// </summary>
        public void CloseDeliver(string outputLocation, StapleSettings stapleSettings, TrimSettings trimSettings)
        {
            int toReserve = 9;
            toReserve += StringMarshaller.SizeOf(outputLocation);
            toReserve += StapleSettingsMarshaller.SizeOf(stapleSettings);
            toReserve += TrimSettingsMarshaller.SizeOf(trimSettings);
            
            var dataToSend = mConnectionHandler.Allocate(toReserve);
            
            IntMarshaller.Encode(dataToSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(dataToSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(dataToSend.Writer, (int)FunctionID.JOBDURATION_CLOSE_DELIVER, mConnectionHandler);

            StringMarshaller.Encode(dataToSend.Writer, outputLocation, mConnectionHandler);
            StapleSettingsMarshaller.Encode(dataToSend.Writer, stapleSettings, mConnectionHandler, mBrokers);
            TrimSettingsMarshaller.Encode(dataToSend.Writer, trimSettings, mConnectionHandler, mBrokers);
            
            var result = mConnectionHandler.Send(dataToSend, true);
            
            
            mConnectionHandler.Free(result);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The only request with no arguments: just the header is sent, and the reply carries one
        /// integer.
        /// </summary>
        public int CalculateDuration()
        {
            int toReserve = 9;
            var dataToSend = mConnectionHandler.Allocate(toReserve);
            
            IntMarshaller.Encode(dataToSend.Writer, StubId, mConnectionHandler);
            ByteMarshaller.Encode(dataToSend.Writer, mModuleId, mConnectionHandler);
            IntMarshaller.Encode(dataToSend.Writer, (int)FunctionID.JOBDURATION_CALCULATE_DURATION, mConnectionHandler);

            var result = mConnectionHandler.Send(dataToSend, true);
            // A null reply would leave no duration to decode, so a lost connection is reported
            // here.
            Dus.Assert(result != null, "The connection was lost unexpectedly during method call but 'JobDuration.CalculateDuration' has a return value or out params!", "DUS");


            // Decoded before Free releases the reply buffer it reads from.
            int returnValue_CALCULATEDURATION = IntMarshaller.Decode(result.Reader, mConnectionHandler);

            mConnectionHandler.Free(result);

            GC.KeepAlive(this);
            return returnValue_CALCULATEDURATION;
        }
    }
}
