using UnityEngine;

namespace SelbeRix.IAP {
    public class IAPService {
        /// <summary>
        /// Public static fields shared process-wide; nothing here resets them, so totals persist
        /// across Init calls and scene loads.
        /// </summary>
        public static int IAPSuccessCount = 0;
        public static double IAPSuccessRevenue = 0;

        /// <summary>
        /// Initializes the IAP module.
        /// </summary>
        /// <param name="autoTrack">If set to <c>true</c> auto track.</param>
        public static void Init(bool autoTrack) {
            // Init can be called again and silently overwrites the setting; AutoTrack stays false
            // until the first call.
            AutoTrack = autoTrack;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IAPService"/> auto track.
        /// </summary>
        /// <value><c>true</c> if auto track; otherwise, <c>false</c>.</value>
        public static bool AutoTrack { get; private set; }
    }
}
