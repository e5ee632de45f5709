using System;

namespace CalypsoEngine
{
    /// <summary>
    /// Keeps the byte budget of a recording. Reserve counts bytes in and Free counts them out.
    /// Past nine tenths of the budget LowMemory is raised with the number of bytes that would
    /// bring the total back under that line; at the budget itself IsCritical refuses more.
    /// </summary>
    public static class MemoryManager
    {
        public delegate void LowMemoryEventHandler(int numBytes);

        public static event LowMemoryEventHandler LowMemory;

        public const int MaxMB = 200;

        const long maxBytes = MaxMB * 1024L * 1024L;
        const long warningBytes = maxBytes / 10 * 9;

        static long usedBytes;

        /// <summary>
        /// Starts the count again from the size of a song that was just set.
        /// </summary>
        public static void Reset(int numBytes)
        {
            usedBytes = Math.Max(0, numBytes);
        }

        public static void Reserve(int numBytes)
        {
            usedBytes += numBytes;

            if (usedBytes > warningBytes && LowMemory != null)
                LowMemory((int)(usedBytes - warningBytes));
        }

        public static void Free(int numBytes)
        {
            usedBytes = Math.Max(0, usedBytes - numBytes);
        }

        public static bool IsCritical
        {
            get { return usedBytes >= maxBytes; }
        }

        /// <summary>
        /// Whether numBytes more, not yet reserved, would reach the budget.
        /// </summary>
        public static bool WillBeCritical(int numBytes)
        {
            return usedBytes + numBytes >= maxBytes;
        }
    }
}
