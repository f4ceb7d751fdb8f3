namespace CyvoVia.Gourmania.Model
{
  /// <summary>
  /// Where a rewarded advertising is offered; it names the reward taken by UserData.TakeAdvertisingGift.
  /// </summary>
  public enum GiftAdvertisingType
  {
    /// <summary>
    /// Bank: one coin.
    /// </summary>
    Bank,
    /// <summary>
    /// A boost window: the boost's AdvertisingCount (data: the UserItem).
    /// </summary>
    Boost,
    /// <summary>
    /// A locked episode: a help to open it (data: the UserEpisode).
    /// </summary>
    Episode,
    /// <summary>
    /// The lives window: one life.
    /// </summary>
    Life,
    /// <summary>
    /// Its reward and data argument are decided by the subclass's TakeAdvertisingGift.
    /// </summary>
    Stars
  }
}
