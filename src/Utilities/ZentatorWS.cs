using System.Threading;

namespace DalriZo.Utilities
{
    /// <summary>
    /// Timing helper for the configuration editor.
    /// </summary>
    public class ZentatorWS
    {
        public ZentatorWS()
        {
        }

        /// <summary>
        /// Waits the given number of milliseconds.
        /// </summary>
        public void Delay(int ms)
        {
            Thread.Sleep(ms);
        }
    }
}
