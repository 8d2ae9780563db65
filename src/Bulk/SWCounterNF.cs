/*
 * A shared stopwatch: Start, AddLap and StopIt record the elapsed time, GetText lists the laps.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace _cyneVo.Bulk
{
    /// <summary>
    /// Each lap stores the milliseconds elapsed since Start, not the time since the previous lap.
    /// swg is one shared instance, so every caller that uses it adds to the same lap list.
    /// </summary>
    public class SWCounterNF
    {
        public static SWCounterNF swg = new SWCounterNF();

        Stopwatch sw = new Stopwatch();
        List<KeyValuePair<string, long>> laps = new List<KeyValuePair<string, long>>();

        public void Start()
        {
            // Clearing the laps makes GetText list one run only. Laps at 5 and 12 ms mean the
            // second step took 7 ms.
            laps.Clear();
            sw.Restart();
        }

        public void AddLap(string name)
        {
            laps.Add(new KeyValuePair<string, long>(name, sw.ElapsedMilliseconds));
        }

        public void StopIt()
        {
            sw.Stop();
            // The watch is stopped first, so the Stop lap holds the final total.
            AddLap("Stop");
        }

        public string GetText()
        {
            var sb = new StringBuilder();
            foreach (var lap in laps)
                sb.AppendLine(lap.Key + ": " + lap.Value + " ms");
            return sb.ToString();
        }
    }
}
