using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.User;
using CyvoVia.Gourmania.Model.User.Items;

namespace CyvoVia.Gourmania
{
  /// <summary>
  /// The platform's achievements, with their own sign-in.
  /// </summary>
  public interface IAchievements
  {
    /// <summary>
    /// Set by GamePresenter when it is created, if achievements exist.
    /// </summary>
    UserData UserData { set; }

    bool IsAuth { get; }

    void Initialize();

    void OpenBoost(Item pItem);

    void UseBoost(UserItem pItem);

    /// <summary>
    /// Coins gained (positive) or spent (negative).
    /// </summary>
    void ChangeCurrency(int pDelta);

    void UpdateProgress();
  }
}
