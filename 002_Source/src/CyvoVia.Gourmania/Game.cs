/*
 * Top-level game object. The host assigns its service and view properties, then calls Start to
 * wire up the view tools and user-data services and create the presenter. Pause changes are
 * forwarded to the presenter, and Dispose tears everything down.
 */
using System;

using CyvoVia.Core;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.View.Tools;
using CyvoVia.Gourmania.Presentation;
using CyvoVia.Gourmania.View;

namespace CyvoVia.Gourmania
{
  public sealed class Game : IDisposable
  {
    internal const string LogTag = "Game";

    private readonly GamePresenter mGamePresenter = new GamePresenter();
    private readonly WindowQueue mWindowQueue = new WindowQueue();

    public Game()
    {

    }

    public IModel Model { get; set; }
    public Model.Viral.IViral Viral { get; set; }
    public IBilling Billing { get; set; }
    public IAnalytics Analytics { get; set; }
    public IAdvertising Advertising { get; set; }
    public IAchievements Achievements { get; set; }
    public INotifications Notifications { get; set; }
    public IViewController View { get; set; }

    internal WindowQueue WindowQueue { get { return mWindowQueue; } }
    internal ViewTools ViewTools { get; private set; }
    internal bool IsAlive { get; private set; }

    #region Methods
    public void Start()
    {
      Log.Debug(LogTag, "Start");

      IsAlive = true;

      // View and Model must be set before Start, because both are dereferenced here without
      // checks.
      View.Tools = ViewTools = new ViewTools { Game = this };

      // The service references are copied into the model's user data, so assigning these
      // properties after Start does not reach the model.
      Model.UserData.Viral = Viral;
      Model.UserData.Analytics = Analytics;
      Model.UserData.Achievements = Achievements;

      mGamePresenter.Create(this);
    }

    public void Pause(bool pPause)
    {
      Log.Debug(LogTag, "Pause: " + pPause);

      mGamePresenter.Pause(pPause);
    }
    #endregion

    #region IDisposable Members
    public void Dispose()
    {
      Log.Debug(LogTag, "Stop");

      // IsAlive is cleared before the presenter is disposed, and Model may be null here, unlike in
      // Start.
      IsAlive = false;

      mGamePresenter.Dispose();

      if (Model != null)
        Model.Dispose();
    }
    #endregion
  }
}
