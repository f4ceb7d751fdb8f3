using System.Collections.Generic;

namespace CyvoVia.Gourmania
{
  /// <summary>
  /// The in-app store; a product is the store's product id (see BankProduct).
  /// </summary>
  public interface IBilling
  {
    /// <summary>
    /// Whether the products are known.
    /// </summary>
    bool IsLoaded { get; }

    IEnumerable<string> Products { get; }

    /// <summary>
    /// Loads the products, blocking.
    /// </summary>
    void Initialize();

    /// <summary>
    /// pProduct is one of the ids in Products.
    /// </summary>
    string GetPrice(string pProduct);

    /// <summary>
    /// Buys the product, blocking; true when paid.
    /// </summary>
    bool Purchase(string pProduct);
  }
}
