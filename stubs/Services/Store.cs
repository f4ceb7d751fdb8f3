// Stands in for the platform's in-app store (IBilling): lists the coin packs and the day of infinite lives that the bank
// and lives windows offer, with prices. No purchase is paid, unless a test's own call to Pay says the next one is; each
// purchase writes a line to the game's log.
using System.Collections.Generic;
using CyvoVia.Core;

namespace CyvoVia.Gourmania.Stubs
{
    public sealed class Store : IBilling
    {
        private const string LogTag = "Store";

        // Store product ids in the form BankProduct reads: "{type}_{item id}_{count}".
        private static readonly Dictionary<string, string> Prices = new Dictionary<string, string>
        {
            { "life_3_10", "$0.99" },
            { "life_3_25", "$1.99" },
            { "life_3_60", "$3.99" },
            { "life_3_150", "$7.99" },
            { "days_32_1", "$2.99" }
        };

        private readonly HashSet<string> mPaid = new HashSet<string>();

        public bool IsLoaded { get; private set; }

        public IEnumerable<string> Products
        {
            get { return Prices.Keys; }
        }

        public void Initialize()
        {
            IsLoaded = true;
        }

        public string GetPrice(string pProduct)
        {
            return Prices[pProduct];
        }

        public bool Purchase(string pProduct)
        {
            bool lPaid;
            lock (mPaid)
                lPaid = mPaid.Remove(pProduct);
            Log.Info(LogTag, string.Format("Purchase {0}: {1}", pProduct, lPaid ? "paid" : "refused"));
            return lPaid;
        }

        /// <summary>
        /// The next purchase of pProduct is paid.
        /// </summary>
        public void Pay(string pProduct)
        {
            lock (mPaid)
                mPaid.Add(pProduct);
        }
    }
}
