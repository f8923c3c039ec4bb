// Stand-in for the Unity engine's UI: shared copies of materials with stencil settings, counted by use.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.UI
{
    public static class StencilMaterial
    {
        private class Entry
        {
            public Material baseMaterial;
            public Material customMaterial;
            public int count;
            public int stencilId;
            public StencilOp operation;
            public CompareFunction compareFunction;
            public ColorWriteMask colorMask;
            public int readMask;
            public int writeMask;
        }

        private static readonly List<Entry> s_Entries = new List<Entry>();

        /// <summary>
        /// A copy of baseMat carrying the stencil settings; asking again with the same material and
        /// settings gives the same copy and counts one more use. A null baseMat gives null.
        /// </summary>
        public static Material Add(Material baseMat, int stencilID, StencilOp operation, CompareFunction compareFunction,
            ColorWriteMask colorWriteMask, int readMask, int writeMask)
        {
            if (baseMat == null)
            {
                return null;
            }
            foreach (Entry e in s_Entries)
            {
                if (e.baseMaterial == baseMat && e.stencilId == stencilID && e.operation == operation
                    && e.compareFunction == compareFunction && e.colorMask == colorWriteMask
                    && e.readMask == readMask && e.writeMask == writeMask && e.customMaterial != null)
                {
                    e.count++;
                    return e.customMaterial;
                }
            }
            Material copy = new Material();
            copy.color = baseMat.color;
            copy.name = "Stencil Id:" + stencilID + ", Op:" + operation + ", Comp:" + compareFunction
                + ", WriteMask:" + writeMask + ", ReadMask:" + readMask + ", ColorMask:" + colorWriteMask
                + " (" + baseMat.name + ")";
            copy.SetFloat("_Stencil", stencilID);
            copy.SetFloat("_StencilOp", (int)operation);
            copy.SetFloat("_StencilComp", (int)compareFunction);
            copy.SetFloat("_StencilReadMask", readMask);
            copy.SetFloat("_StencilWriteMask", writeMask);
            copy.SetFloat("_ColorMask", (int)colorWriteMask);

            Entry entry = new Entry();
            entry.baseMaterial = baseMat;
            entry.customMaterial = copy;
            entry.count = 1;
            entry.stencilId = stencilID;
            entry.operation = operation;
            entry.compareFunction = compareFunction;
            entry.colorMask = colorWriteMask;
            entry.readMask = readMask;
            entry.writeMask = writeMask;
            s_Entries.Add(entry);
            return copy;
        }

        /// <summary>Counts one use less of a copy made by Add; the copy is destroyed when no use is left.</summary>
        public static void Remove(Material customMat)
        {
            if (customMat == null)
            {
                return;
            }
            for (int i = 0; i < s_Entries.Count; i++)
            {
                Entry e = s_Entries[i];
                if (e.customMaterial != customMat)
                {
                    continue;
                }
                e.count--;
                if (e.count <= 0)
                {
                    Object.Destroy(e.customMaterial);
                    s_Entries.RemoveAt(i);
                }
                return;
            }
        }
    }
}
