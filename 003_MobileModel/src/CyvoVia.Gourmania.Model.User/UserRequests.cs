/*
 * Keeps the mobile user's list of episode and life requests in step with the server. Request sends
 * one request on the model thread, then drops it locally or merges what the operation returns;
 * Update merges a server batch. Both go through AddRequests, and each mutation ends with OnChange.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Network.Operations.Wishes;
using CyvoVia.Gourmania.Model.Profile;
using CyvoVia.Gourmania.Model.User.Requests;
using System.Threading;

namespace CyvoVia.Gourmania.Model.User
{
	internal sealed class UserRequests : CyvoVia.Gourmania.Model.User.Requests.UserRequests
	{
		public UserRequests(UserData pUserData) : base(pUserData)
		{
		}

		/// <summary>
		/// Any other request type is filtered out of Requests by AddRequests.
		/// </summary>
		private static readonly UserRequestType[] ValidTypes = new UserRequestType[] { UserRequestType.RequestEpisode, UserRequestType.RequestLife };

		public MobileUserData UserData
		{
			get { return (MobileUserData)base.UserData; }
		}

		internal void Logout()
		{
			// Null rather than empty, so the next Update allocates a fresh list.
			Requests = null;
			OnChange();
		}

		public override void Request(UserRequest pRequest, params String[] pFriends)
		{
			// workaround for wp chat hackers
			if (!UserData.Viral.IsLogged)
				return;

			// Polls every 10 ms until an auth key arrives, so the operation is never built without
			// one; a logout meanwhile ends the wait.
			while ((UserData.IsLogged && String.IsNullOrEmpty(UserData.AuthKey)))
			{
				Thread.Sleep(10);
			}

			if (!UserData.IsLogged || String.IsNullOrEmpty(UserData.AuthKey))
				return;

			if (!UserData.Model.Thread.IsCurrent)
				throw new Exception("UserRequests.Request avalible only in model thread");

			var vFriends = new List<String> ();
			if (pRequest.FriendId != null) vFriends.Add(pRequest.FriendId);
			if (pFriends != null) vFriends.AddRange (pFriends);

			var vOperation = new RequestOperation (UserData.Id, UserData.AuthKey, pRequest.Status, pRequest.Type, pRequest.Data, vFriends);

			UserData.Network.Request (vOperation);

			if (UserData.Analytics != null)
			{
				UserData.Analytics.OnRequest(pRequest, vFriends);
			}

			// An outgoing request merges the server's reply; any other status removes the local
			// copy.
			if (pRequest.Status != UserRequestStatus.Out)
			{
				if (Requests != null)
					Requests.Remove(pRequest);
			}
			else
				AddRequests(vOperation.Requests);
			if (pRequest.Status == UserRequestStatus.Helped)
				UserData.TakeRequest(pRequest);

			OnChange();
		}
		
		internal void Update(IList<UserRequest> pRequests)
		{
			if (pRequests == null)
				return;

			if (Requests == null)
				Requests = new List<UserRequest>();

			AddRequests(pRequests);
			OnChange ();
		}
		
		private void AddRequests(IList<UserRequest> pRequests)
		{
			// Data marks keep or remove: incoming A(Data 2) and B(Data 0) appends A and removes B.
			Requests.AddRange(pRequests.Where(i => i.Data > 0));
			foreach (var vRequest in pRequests.Where(i => i.Data <= 0))
				Requests.Remove(vRequest);
			// Distinct uses UserRequest equality, so repeated batches do not duplicate entries.
			Requests = Requests.Where(i => Array.IndexOf(ValidTypes, i.Type) != -1).Distinct().ToList();
			foreach (var vRequest in Requests)
				if (vRequest.Friend == null && vRequest.FriendId != null)
					vRequest.Friend = UserData.Viral.GetProfile(vRequest.FriendId);
		}
	}
}
