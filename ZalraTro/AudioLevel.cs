/*
 * Holds the latest left and right peak levels for a meter.
 */
namespace ZalraTro
{
    public class AudioLevel
    {
        public float left = 0;
        public float right = 0;
    }
}
