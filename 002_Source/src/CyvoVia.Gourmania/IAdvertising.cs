using System;
using CyvoVia.Gourmania.Model;

namespace CyvoVia.Gourmania
{
  /// <summary>
  /// Rewarded advertising and the "more games" offer.
  /// </summary>
  public interface IAdvertising
  {
    /// <summary>
    /// Whether an ad of this type is to be offered; the ad itself is shown by ShowGiftAdvertising.
    /// </summary>
    bool IsNeedGiftAdvertising(GiftAdvertisingType pType);

    /// <summary>
    /// Shows an ad; pReward is called when it has been watched.
    /// </summary>
    void ShowGiftAdvertising(GiftAdvertisingType pType, Action pReward);

    bool IsNeedMoreGames();

    void ShowMoreGames();
  }
}
