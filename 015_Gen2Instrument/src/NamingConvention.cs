/*
 * Keeps a forward map from current names to new names, and a reverse map from new names back. The
 * reverse map is built lazily from the forward map on first read, and Map then keeps it in step.
 */
using System.Collections.Generic;

namespace Gen2Instrument
{
    public class NamingConvention
    {
        private Dictionary<string, string> mapping = new Dictionary<string, string>();
        private Dictionary<string, string> reverseMapping;

        public Dictionary<string, string> Mapping
        {
            get { return mapping; }
        }

        public Dictionary<string, string> ReverseMapping
        {
            get
            {
                // Built once only: entries later added directly through Mapping are not copied
                // over, and two keys sharing one value make Add throw ArgumentException.
                if (reverseMapping == null)
                {
                    reverseMapping = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, string> pair in mapping)
                    {
                        reverseMapping.Add(pair.Value, pair.Key);
                    }
                }
                return reverseMapping;
            }
        }

        /// <summary>
        /// Example: Map("A","X") then Map("A","Y") leaves A→Y and Y→A, with X dropped from the
        /// reverse map. A later Map("B","Y") repoints Y to B, while A still maps forward to Y.
        /// </summary>
        public void Map
           (
            string currentName,
            string newName)
        {
            if (Mapping.ContainsKey(currentName))
            {
                string oldName = Mapping[currentName];
                // The old reverse entry is removed only if it still points back to this current
                // name, so a name since claimed by another pair is kept.
                if (reverseMapping != null && reverseMapping.ContainsKey(oldName) && reverseMapping[oldName] == currentName)
                    reverseMapping.Remove(oldName);
                Mapping[currentName] = newName;
            }
            else
                Mapping.Add(currentName, newName);

            // Remapping an existing current name removes its previous new name from the reverse map
            // above, so only the current pair points to that current name.
            if (ReverseMapping.ContainsKey(newName))
                ReverseMapping[newName] = currentName;
            else
                ReverseMapping.Add(newName, currentName);
        }


    }
}
