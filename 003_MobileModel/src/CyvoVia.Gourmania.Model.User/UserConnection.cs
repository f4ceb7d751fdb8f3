/*
 * Wraps one sqlite-net connection to user_data.sqlite in the model's documents folder. Each public
 * operation throws when called outside the model thread, and each data operation also throws when
 * the connection is closed. Calls to the connection are made under a lock on this instance.
 * UpdateEntry and DeleteEntry change the caller's in-memory dictionary first and then write the
 * same change to its table, so the two stay in step. Reset deletes the file and opens a new, empty
 * one.
 */
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Network.Serialization.Binary;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;

namespace CyvoVia.Gourmania.Model.User
{
    internal sealed class UserConnection : IDisposable
    {
        public UserConnection(MobileModel pModel)
        {
            mModel = pModel;

            if (mModel.IsModelThread == false)
            {
                throw new ModelException("UserConnection can not be used out of model thread");
            }

            Open(mModel.DocumentsPath, mModel.UniqueIdentifier);
        }

        /// <summary>
        /// Safe to call more than once; only the first call closes the connection.
        /// </summary>
        public void Dispose()
        {
            if (mModel.IsModelThread == false)
            {
                throw new ModelException("UserConnection can not be used out of model thread");
            }

            lock (this)
            {
                if (mConnection != null)
                {
                    mConnection.Dispose();
                    mConnection = null;
                }
            }
        }

        /// <summary>
        /// The file is deleted only after Dispose has released the connection to it. Opening the
        /// path again then creates an empty database.
        /// </summary>
        public void Reset()
        {
            Dispose();

            lock (this)
            {
                Delete(Path.Combine(mModel.DocumentsPath, DataPathPlain));

                Open(mModel.DocumentsPath, mModel.UniqueIdentifier);
            }
        }

        private void Delete(String pPath)
        {
            if (File.Exists(pPath))
            {
                File.Delete(pPath);
            }
        }

        private void Open(String pPath, String pKey)
        {
            String lDatabasePath = Path.Combine(pPath, DataPathPlain);
            mConnection = new SQLiteConnection(lDatabasePath, false);
        }

        public void RunTransaction(Action pAction)
        {
            if (mConnection == null)
            {
                throw new ModelException("UserConnection not alive");
            }

            if (mModel.IsModelThread == false)
            {
                throw new ModelException("UserConnection can not be used out of model thread");
            }

            lock (this)
            {
                mConnection.RunInTransaction(pAction);
            }
        }

        /// <summary>
        /// sqlite-net creates the table if it is missing. The returned query is not run until the
        /// caller enumerates it.
        /// </summary>
        public TableQuery<TValue> CreateStorage<TValue>() where TValue : new()
        {
            if (mConnection == null)
            {
                throw new ModelException("UserConnection not alive");
            }

            if (mModel.IsModelThread == false)
            {
                throw new ModelException("UserConnection can not be used out of model thread");
            }

            TableQuery<TValue> lTable;
            lock (this)
            {
                mConnection.CreateTable<TValue>();
                lTable = mConnection.Table<TValue>();
            }
            return lTable;
        }

        /// <summary>
        /// A missing key gets a new entry, which is added to the dictionary before pAction runs,
        /// and is then inserted. An existing entry is changed in place and then updated. The
        /// in-memory change stays even if the connection closed before the lock.
        /// </summary>
        public void UpdateEntry<TKey, TValue>(IDictionary<TKey, TValue> pStorage, TKey pKey, Action<TValue> pAction) where TValue : new()
        {
            if (mConnection == null)
            {
                throw new ModelException("UserConnection not alive");
            }

            if (mModel.IsModelThread == false)
            {
                throw new ModelException("UserConnection can not be used out of model thread");
            }

            TValue lEntry;
            Boolean lExist = pStorage.TryGetValue(pKey, out lEntry);
            if (lExist == false)
            {
                pStorage.Add(pKey, lEntry = new TValue());
            }
            if (pAction != null)
            {
                pAction(lEntry);
            }

            lock (this)
            {
                if (mConnection != null)
                {
                    if (lExist)
                    {
                        mConnection.Update(lEntry);
                    }
                    else
                    {
                        mConnection.Insert(lEntry);
                    }
                }
            }
        }

        /// <summary>
        /// A key that is not in the dictionary is a no-op. Otherwise the entry leaves the
        /// dictionary first and is then deleted from its table.
        /// </summary>
        public void DeleteEntry<TKey, TValue>(IDictionary<TKey, TValue> pStorage, TKey pKey)
        {
            if (mConnection == null)
            {
                throw new ModelException("UserConnection not alive");
            }

            if (mModel.IsModelThread == false)
            {
                throw new ModelException("UserConnection can not be used out of model thread");
            }

            TValue lEntry;
            if (pStorage.TryGetValue(pKey, out lEntry))
            {
                pStorage.Remove(pKey);

                lock (this)
                {
                    if (mConnection != null)
                    {
                        mConnection.Delete(lEntry);
                    }
                }

            }
        }

        private readonly MobileModel mModel;
        private SQLiteConnection mConnection;

        private const String LogTag = "UserConnection";
        private const String DataPathPlain = "user_data.sqlite";
    }
}
