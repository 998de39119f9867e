// Stand-ins, not the services themselves:
// - Facebook SDK (Facebook.Unity, Facebook.MiniJSON), a sign-in stand-in: Init succeeds; login signs in the
//   user that GAME_FB_USER names ("id:First Last") and is cancelled when it is empty; the Graph calls answer
//   that user's name and a file:// blank picture; sharing succeeds; an app request is logged.
// - Unity IAP (UnityEngine.Purchasing), a billing stand-in: it sells nothing; every purchase fails
//   (OnPurchaseFailed) unless a test's own call approves purchases.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IShareResult : IResult { }
    public interface IAppRequestResult : IResult { }

    class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult
    {
        public bool Cancelled { get; set; }
        public string Error { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary => RawResult == null ? new Dictionary<string, object>() : MiniJSON.Json.Deserialize(RawResult) as IDictionary<string, object>;
    }

    public class AccessToken
    {
        public string UserId;
        public static AccessToken CurrentAccessToken { get; internal set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;
        public static List<string> requests = new List<string>();
        static string[] User => (Environment.GetEnvironmentVariable("GAME_FB_USER") ?? "").Split(':', 2);

        /// <summary>
        /// onInitComplete runs before Init returns, and onHideUnity is never called.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null) { IsInitialized = true; onInitComplete?.Invoke(); }
        public static void ActivateApp() { }
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // The requested permissions are ignored; only whether GAME_FB_USER names an id decides
            // the outcome.
            bool ok = User[0] != "";
            AccessToken.CurrentAccessToken = ok ? new AccessToken { UserId = User[0] } : null;
            callback?.Invoke(new Result { Cancelled = !ok, RawResult = ok ? JsonSerializer.Serialize(new { user_id = User[0] }) : null });
        }
        public static void LogOut() => AccessToken.CurrentAccessToken = null;

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            var names = (User.Length > 1 ? User[1] : "").Split(' ', 2);
            // Answers come only from GAME_FB_USER and never from a network: any query other than
            // one starting with /me/picture gets the user's id and names, and the method is
            // ignored.
            string raw = query.StartsWith("/me/picture")
                ? JsonSerializer.Serialize(new { data = new { url = new Uri(Path.Combine(AppContext.BaseDirectory, "Resources", "Blank.png")).AbsoluteUri } })
                : JsonSerializer.Serialize(new { id = User[0], first_name = names[0], last_name = names.Length > 1 ? names[1] : "" });
            callback?.Invoke(new Result { RawResult = raw });
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // Recipients, filters, exclusions and data are ignored, and nothing is sent; the
            // callback always gets the same request id.
            requests.Add(title + ": " + message);
            Debug.Log("App request sent: " + title + ": " + message);
            callback?.Invoke(new Result { RawResult = "{\"request\":\"1\"}" });
        }

        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null) =>
            callback?.Invoke(new Result { RawResult = JsonSerializer.Serialize(new { postId = "1", url = contentURL.ToString() }) });

        internal static void Reset() { IsInitialized = false; AccessToken.CurrentAccessToken = null; requests.Clear(); }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            if (dictionary != null && dictionary.TryGetValue(key, out var o) && o is T t) { value = t; return true; }
            value = default; return false;
        }
    }
}

namespace Facebook.MiniJSON
{
    /// <summary>Parses JSON into Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double and bool, with System.Text.Json.</summary>
    public static class Json
    {
        public static object Deserialize(string json) => json == null ? null : Convert(JsonDocument.Parse(json).RootElement);
        static object Convert(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value)),
            JsonValueKind.Array => e.EnumerateArray().Select(Convert).ToList(),
            JsonValueKind.String => e.GetString(),
            JsonValueKind.Number => e.TryGetInt64(out var l) ? l : e.GetDouble(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            _ => null,
        };
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
    public interface IStoreExtension { }
}

namespace UnityEngine.Purchasing
{
    using UnityEngine.Purchasing.Extension;

    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition { public string id, storeSpecificId; public ProductType type; }
    /// <summary>
    /// The price string is fixed, not one a store supplies.
    /// </summary>
    public class ProductMetadata { public string localizedPriceString = "Not for sale"; }
    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata = new ProductMetadata();
        public bool availableToPurchase = true;
        public bool hasReceipt;
    }
    public class ProductCollection
    {
        public Product[] all;
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }
    public class PurchaseEventArgs { public Product purchasedProduct; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }
    public interface IStoreController { ProductCollection products { get; } void InitiatePurchase(Product product); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public class StandardPurchasingModule : IPurchasingModule { public static StandardPurchasingModule Instance() => new StandardPurchasingModule(); }

    public class ConfigurationBuilder
    {
        internal List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance(IPurchasingModule first) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id, type = type } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Set only by a test's own call: the stand-in then completes purchases instead of declining them.</summary>
        internal static bool approvePurchases;
        /// <summary>
        /// Initialization succeeds at once, inside this call, and never reaches OnInitializeFailed;
        /// the extension provider is a separate Store with no listener or products.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) =>
            listener.OnInitialized(new Store { listener = listener, products = new ProductCollection { all = builder.products.ToArray() } }, new Store());

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener listener;
            public ProductCollection products { get; set; }
            public void InitiatePurchase(Product product)
            {
                // When approved, the value ProcessPurchase returns is ignored, and hasReceipt is
                // never set.
                if (approvePurchases) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
            }
            /// <summary>
            /// Only IAppleExtensions is implemented, so asking for any other extension throws an
            /// InvalidCastException.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;
            /// <summary>
            /// Restoring always reports failure.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) => callback(false);
        }
    }
}
