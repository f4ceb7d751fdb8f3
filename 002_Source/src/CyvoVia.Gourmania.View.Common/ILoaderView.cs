/*
 * Loading view contract with LoadAssets, readable and writable Progress and ErrorMessage, and
 * Ready and Error events.
 */
using System;

namespace CyvoVia.Gourmania.View.Common
{
    public interface ILoaderView : IView
    {
        event Action Ready;
        event Action Error;

        float Progress { get; set; }
        string ErrorMessage { get; set; }

        void LoadAssets();
    }
}
