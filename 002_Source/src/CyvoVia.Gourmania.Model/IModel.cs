using System;
using CyvoVia.Gourmania.Model.Static;
using CyvoVia.Gourmania.Model.User;
using CyvoVia.Gourmania.View.Localization;

namespace CyvoVia.Gourmania.Model
{
  /// <summary>
  /// The game model: static and user data, loaded and changed on the model thread.
  /// </summary>
  public interface IModel : IDisposable
  {
    UserData UserData { get; }

    StaticData StaticData { get; }

    /// <summary>
    /// Game time in unix seconds.
    /// </summary>
    long Time { get; }

    bool IsTest { get; }

    bool IsInternetReachable { get; }

    /// <summary>
    /// Queues the action on the model thread.
    /// </summary>
    void Run(Action pAction);

    void LoadLocalization(ILocalization pLocalization, Action<float> pProgress);

    /// <summary>
    /// The preloader calls this after localization and before LoadUserData, passing its per-step
    /// progress callback.
    /// </summary>
    void LoadStaticData(Action<float> pProgress);

    void LoadUserData(Action<float> pProgress);
  }
}
