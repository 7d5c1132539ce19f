/*
 * Pairs an output device's GUID with the description that ToString shows.
 */
using System;

namespace ZalraTro
{
    public class SoundDevice
    {
        public Guid guid;
        public string description;

        public override string ToString()
        {
            return description;
        }
    }
}
