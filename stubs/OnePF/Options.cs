// Stand-in for the OpenIAB billing plug-in: the set-up options the game hands to OpenIAB.init.
using System.Collections.Generic;

namespace OnePF
{
    public enum OptionsVerifyMode
    {
        VERIFY_EVERYTHING
    }

    public enum SearchStrategy
    {
        INSTALLER_THEN_BEST_FIT
    }

    public class Options
    {
        public string[] availableStoreNames;
        public string[] prefferedStoreNames;
        public Dictionary<string, string> storeKeys;
        public bool checkInventory;
        public OptionsVerifyMode verifyMode;
        public SearchStrategy storeSearchStrategy;
    }
}
