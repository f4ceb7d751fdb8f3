/*
 * Base for server requests. A subclass sets an entry path, query parameters and an optional body
 * through SetData. NetworkClient sends the request and then calls OnAnswer, which either throws or
 * hands the decoded answer to the subclass's OnData.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using CyvoVia.Core;
using CyvoVia.Core.Serialization;

namespace CyvoVia.Gourmania.Model.Network
{
    internal abstract class Operation
    {
        private readonly string mEntry;
        private readonly NameValueCollection mParameters = new NameValueCollection();
        private object mData;
        private object mAnswer;

        protected Operation(string pEntry, string pAction)
        {
            mEntry = pEntry;
            // A null or empty action adds no action parameter.
            if (!string.IsNullOrEmpty(pAction))
                mParameters.Set("action", pAction);
        }

        internal NameValueCollection Parameters
        {
            get { return mParameters; }
        }

        internal string Entry
        {
            get { return mEntry; }
        }

        internal object Data
        {
            get { return mData; }
        }

        internal void OnAnswer(object pAnswer)
        {
            mAnswer = pAnswer;
            var answer = mAnswer as IDictionary<string, object>;
            object error;
            // An answer dictionary with an error key becomes a ModelException carrying that text.
            // Any other answer goes to OnData, and one that is not a dictionary arrives there as
            // null.
            if (answer != null && answer.TryGetValue("error", out error))
                OnError(System.Convert.ToString(error));
            else
                OnData(answer);
        }

        protected virtual void OnData(IDictionary<string, object> pData) { }

        private void OnError(string pError)
        {
            throw new ModelException(pError);
        }

        protected void SetParameter(string pKey, object pParameter)
        {
            // Set replaces any earlier values of the key, and a null value is stored as an empty
            // string.
            mParameters.Set(pKey, pParameter != null ? pParameter.ToString() : string.Empty);
        }

        protected void SetData(object pData)
        {
            mData = pData;
        }

        public override string ToString()
        {
            // For example, AuthOperation gives "Auth".
            return GetType().Name.Replace("Operation", string.Empty);
        }
    }
}
