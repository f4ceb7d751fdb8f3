/*
 * Central model object. It owns a single worker TaskThread, the network client, static data and
 * user data, and holds settings supplied by the host: storage back ends, documents path, server
 * address and language. LoadLocalization and LoadStaticData read compressed AMF files through
 * DataStorage and must run on the model thread, for instance through Run. Server time is kept as
 * an offset from the local clock. Dispose marks the model dead, so a load in progress returns
 * null, and then disposes the thread.
 */
using System;
using System.IO;
using CyvoVia.Core;
using CyvoVia.Core.Serialization;
using CyvoVia.Core.Threading;
using CyvoVia.Gourmania.Model.Network;
using CyvoVia.Gourmania.Model.Static;
using CyvoVia.Gourmania.Model.Storage;
using CyvoVia.Gourmania.Model.User;
using CyvoVia.Gourmania.View.Localization;
using Ionic.Zlib;

namespace CyvoVia.Gourmania.Model
{
    public sealed class MobileModel : IModel, IDisposable
    {
        internal const string LogTag = "Model";

        private readonly TaskThread mThread;
        private readonly NetworkClient mNetworkClient;
        private readonly StaticData mStaticData;
        private readonly MobileUserData mUserData;
        private long mTimeOffset;
        private string mUniqueIdentifier;

        public MobileModel()
        {
            mThread = new TaskThread("Model Thread");
            // Exceptions the thread reports through CatchException are logged under the model's
            // tag.
            mThread.CatchException += CatchException;
            mNetworkClient = new NetworkClient(this);
            mStaticData = new StaticData();
            mUserData = new MobileUserData(this);
            IsAlive = true;
        }

        public StaticData StaticData
        {
            get { return mStaticData; }
        }

        public UserData UserData
        {
            get { return mUserData; }
        }

        internal TaskThread Thread
        {
            get { return mThread; }
        }

        internal NetworkClient NetworkClient
        {
            get { return mNetworkClient; }
        }

        public bool IsInternetReachable
        {
            get { return NetworkStorage.IsInternetReachable; }
        }

        public bool IsTest { get; set; }

        public long Time
        {
            get { return Utils.UnixTime + mTimeOffset; }
            // Stores the difference to the local clock: setting 1000 when UnixTime is 990 keeps an
            // offset of 10, so later reads give UnixTime + 10.
            internal set { mTimeOffset = value - Utils.UnixTime; }
        }

        public IDataStorage DataStorage { get; set; }

        public INetworkStorage NetworkStorage { get; set; }

        public string UniqueIdentifier
        {
            get { return mUniqueIdentifier; }
        }

        public string DocumentsPath { get; set; }

        public string ServerAddress { get; set; } = "https://game-api.example/";

        public string Language { get; set; }

        internal bool IsAlive { get; private set; }

        internal bool IsModelThread
        {
            get { return mThread.IsCurrent; }
        }

        public void Run(Action pAction)
        {
            // A null action is ignored.
            if (pAction != null)
                mThread.Run(pAction);
        }

        public void LoadLocalization(ILocalization pLocalization, Action<float> pProgress)
        {
            pLocalization.Language = Language;
            // The language is set on the localization first; with Language "en" the file read is
            // data/lang_en.amf.z.
            pLocalization.UpdateCommon(GetData(string.Format("data/lang_{0}.amf.z", Language), pProgress));
        }

        public void LoadStaticData(Action<float> pProgress)
        {
            mStaticData.Load(GetData("data/data.amf.z", pProgress));
        }

        public void LoadUserData(Action<float> pProgress)
        {
            // The identifier is read before the user data loads, so DocumentsPath must already be
            // set, since Path.Combine rejects null.
            mUniqueIdentifier = GetUniqueIdentifier();
            mUserData.Load();
        }

        public void Dispose()
        {
            IsAlive = false;
            mThread.Dispose();
        }

        private object GetData(string pPath, Action<float> pProgress)
        {
            if (!mThread.IsCurrent)
                throw new Exception("Read data avalible only in model thread");
            if (DataStorage == null)
                throw new Exception("DataLoader is missing");
            var data = DataStorage.Load(pPath, null);
            // A Dispose during the load makes the result null rather than an error.
            if (IsAlive == false) return null;
            if (data == null)
                throw new Exception(pPath + " not found");

            using (var memoryStream = new MemoryStream(data))
            using (var progressStream = new ProgressStream(memoryStream))
            {
                if (pProgress != null)
                    progressStream.BytesRead +=
                        (pSender, pArgs) => { pProgress((float)pArgs.StreamPosition / pArgs.StreamLength); };
                using (var compressionStream = new DeflateStream(progressStream, CompressionMode.Decompress))
                    return AmfSerializer.Deserialize(compressionStream);
            }
        }

        // The key of this install's user data: made once, kept beside it.
        private string GetUniqueIdentifier()
        {
            var path = Path.Combine(DocumentsPath, "unique_identifier");
            if (!File.Exists(path))
                File.WriteAllText(path, Guid.NewGuid().ToString("N"));
            return File.ReadAllText(path);
        }

        private void CatchException(Exception pException)
        {
            Log.Exception(LogTag, pException);
        }
    }
}
