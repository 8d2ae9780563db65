/*
 * Hands out increasing numbers per sequence name from a static in-memory dictionary.
 */
using System.Collections.Generic;

namespace _cyneVo
{
    public class NetSequence
    {
        static Dictionary<string, int> Sequences = new Dictionary<string, int>();

        /// <summary>
        /// The first call for a name returns 1 and the next returns 2. Counts are lost when the
        /// process ends.
        /// </summary>
        public static int GetNextValue(string SequenceName)
        {
            if (!Sequences.ContainsKey(SequenceName))
                Sequences.Add(SequenceName, 0);

            int value = Sequences[SequenceName];

            Sequences[SequenceName] = ++value;

            return value;
        }
    }
}
