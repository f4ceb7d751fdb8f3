/*
 * Receives telemetry events from the game: loading, windows opening and closing, level start,
 * progress and stop, boost and item use, item purchases, payments, the daily bonus, rewarded ads,
 * and requests sent to friends.
 */
using System.Collections.Generic;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Static.Bank;
using CyvoVia.Gourmania.Model.Static.Drops;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.User;
using CyvoVia.Gourmania.Model.User.Episodes;
using CyvoVia.Gourmania.Model.User.Items;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Model.User.Requests;
using CyvoVia.Gourmania.View;

namespace CyvoVia.Gourmania
{
  /// <summary>
  /// Game telemetry.
  /// </summary>
  public interface IAnalytics
  {
    /// <summary>
    /// Write-only: the implementation is handed the user's data rather than reading it from
    /// elsewhere.
    /// </summary>
    UserData UserData { set; }

    void OnGameLoaded();

    void OnWindowOpen(IWindow pWindow);

    void OnWindowClose(IWindow pWindow);

    void OnLevelStart(UserLevel pLevel, int pBossHelp);

    void OnBoostUse(UserLevel pLevel, UserItem pItem);

    /// <summary>
    /// Reported at the level's end with the field's statistics; pWin tells a win from a loss.
    /// </summary>
    void OnLevelStop(UserLevel pLevel, PlayFieldStatistics pStatistics, bool pWin);

    void OnLevelProgress(UserLevel pLevel);

    void OnEpisodeOpen(UserEpisode pEpisode, bool pBuy);

    void OnItemBuy(UserItem pItem, ItemPrice pPrice, int pCount);

    void OnItemUse(UserItem pItem, int pCount);

    void OnPay(BankProduct pProduct);

    void OnTakeDailyBonus(int pDay, Drop pDrop);

    void OnGiftAdvertising(GiftAdvertisingType pType, object pData = null);

    void OnRequest(UserRequest pRequest, IList<string> pFriends);
  }
}
