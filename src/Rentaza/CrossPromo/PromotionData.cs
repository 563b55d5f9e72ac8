using UnityEngine;

namespace Rentaza.CrossPromo
{
    /// <summary>
    /// One pop-up promotion with three versions of its content: the default shipped with the game
    /// (set in the inspector), the one read back from the cache and the one just downloaded.
    /// prefsKey prefixes its PlayerPrefs keys and cachePath names its image file in the cache
    /// folder; both are set in the inspector.
    /// </summary>
    [System.Serializable]
    public class PromotionData
    {
        /// <summary>
        /// Names are sent to analytics through ToString.
        /// </summary>
        public enum Type
        {
            Rating,
            Upsell,
            Instant,
            Email
        }

        /// <summary>
        /// A class, not a struct, so the cache and the parser fill the instance the promotion
        /// holds.
        /// </summary>
        [System.Serializable]
        public class Info
        {
            public int id;
            public bool shouldUse;
            public PopUpView.DisplayMode displayMode;
            public string imageURL;
            public Texture2D imageTexture;
            /// <summary>
            /// Button texts are localization keys.
            /// </summary>
            public string button1Text;
            public string button2Text;
            public string button1URL;
            public string button2URL;
        }

        public string prefsKey;
        public string cachePath;

        public Info defaultInfo = new Info ();
        public Info cachedInfo = new Info ();
        public Info downloadedInfo = new Info ();

        /// <summary>
        /// Set by CacheManager once the downloaded info has been offered to the cache this run.
        /// </summary>
        [System.NonSerialized]
        public bool hasCachedDownload;
    }
}
