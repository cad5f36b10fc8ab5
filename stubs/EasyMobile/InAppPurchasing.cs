// Stand-in for EasyMobile's in-app purchasing: the products of the settings data file, a store that answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Host;

namespace EasyMobile
{
    public enum IAPProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public class IAPProduct
    {
        public string Name { get; }
        public IAPProductType Type { get; }

        public IAPProduct(string name, IAPProductType type)
        {
            Name = name;
            Type = type;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Always initialized; its products come from Resources/EasyMobileSettings (a line per product: name and type). Every
    /// purchase fails, a restore completes with nothing restored, and nothing is owned unless a test calls
    /// SetProductOwnedByTest. The events and owned products are cleared on Engine.Resetting.
    /// </summary>
    public static class InAppPurchasing
    {
        public static event Action<IAPProduct> PurchaseCompleted;
        public static event Action<IAPProduct> PurchaseFailed;
        public static event Action RestoreCompleted;
        public static event Action RestoreFailed;

        private static readonly HashSet<string> owned = new HashSet<string>();
        private static List<IAPProduct> products;

        static InAppPurchasing()
        {
            Engine.Resetting += () =>
            {
                PurchaseCompleted = null;
                PurchaseFailed = null;
                RestoreCompleted = null;
                RestoreFailed = null;
                owned.Clear();
                products = null;
            };
        }

        public static bool IsInitialized()
        {
            return true;
        }

        /// <summary>null when the settings hold no product of that name.</summary>
        public static IAPProduct GetIAPProductByName(string productName)
        {
            return Products.Find(p => p.Name == productName);
        }

        /// <summary>Unpaid: answered at once with PurchaseFailed.</summary>
        public static void Purchase(IAPProduct product)
        {
            PurchaseFailed?.Invoke(product);
        }

        public static void RestorePurchases()
        {
            RestoreCompleted?.Invoke();
        }

        public static bool IsProductOwned(string productName)
        {
            return owned.Contains(productName);
        }

        /// <summary>The only way a product becomes owned.</summary>
        public static void SetProductOwnedByTest(string productName)
        {
            owned.Add(productName);
        }

        private static List<IAPProduct> Products
        {
            get
            {
                if (products == null)
                {
                    products = new List<IAPProduct>();
                    var settings = Resources.Load<TextAsset>("EasyMobileSettings");
                    foreach (var line in settings == null ? new string[0] : settings.text.Split('\n'))
                    {
                        var parts = line.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 2)
                        {
                            products.Add(new IAPProduct(parts[0], (IAPProductType)Enum.Parse(typeof(IAPProductType), parts[1])));
                        }
                    }
                }

                return products;
            }
        }
    }
}
