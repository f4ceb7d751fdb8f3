namespace CyvoVia.Gourmania
{
  /// <summary>
  /// Local notifications of the device.
  /// </summary>
  public interface INotifications
  {
    /// <summary>
    /// Shows the message in pDelay seconds.
    /// </summary>
    void Schedule(string pMessage, int pDelay);

    /// <summary>
    /// The number shown on the application icon.
    /// </summary>
    void SetBadgeNumber(int pNumber);

    void Clear();
  }
}
