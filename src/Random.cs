#region Using Statements
using System;
#endregion

namespace ParticleManLibrary
{
    // A version of the Random class that is thread safe
    public class Random
    {
        // The default Random
        private static readonly System.Random random = new System.Random();

        // Synchronization lock for the default Random
        private static readonly object syncLock = new object();

        // Returns a random number between min and max, both included
        public static int Next(int min, int max)
        {
            // System.Random isn't thread-safe, so the shared instance is only used under this
            // lock.
            lock (syncLock) // synchronize
            {
                // Next's upper bound is exclusive, so max + 1 makes max reachable. max =
                // int.MaxValue wraps, and Next then throws.
                return random.Next(min, max + 1);
            }
        }
    }
}
