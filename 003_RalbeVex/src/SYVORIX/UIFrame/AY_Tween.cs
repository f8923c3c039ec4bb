using System.Collections;

namespace SYVORIX.UIFrame
{
    public static class AY_Tween
    {
        /// <summary>
        /// Builds an argument table from key, value pairs: Hash("effect", AY_EffectType.FadeIn,
        /// "time", 0.4f) gives {effect: FadeIn, time: 0.4}. Values keep their type, so "time" must be
        /// passed as a float. A later pair with the same key replaces the earlier one.
        /// </summary>
        public static Hashtable Hash(params object[] args)
        {
            Hashtable table = new Hashtable(args.Length / 2);
            for (int i = 0; i < args.Length; i += 2)
            {
                table[args[i]] = args[i + 1];
            }
            return table;
        }
    }
}
