/*
 * Window contract that lists user requests and raises Send with one request.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.User.Requests;

namespace CyvoVia.Gourmania.View.Viral
{
    public interface IRequestsWindow : IWindow
    {
        event Action<UserRequest> Send;

        void UpdateRequests(IList<UserRequest> pRequests);
    }
}
