/*
 * Login-aware view contract that adds Login and Logout events.
 */
using System;

namespace CyvoVia.Gourmania.View.Viral
{
    public interface IViralLoginView : ILoggedChangeView
    {
        event Action Login;
        event Action Logout;
    }
}
