/*
 * Declares playback, seeking and device queries for a player; the Boolean results signal success
 * or refusal.
 */
using System;

namespace ZalraTro
{
    interface IAudioPlayer
    {
        Boolean Play();
        Boolean Stop();
        
        Boolean SeekForward(int hours, int minutes, int seconds, int milliseconds);
        Boolean SeekBackward(int hours, int minutes, int seconds, int milliseconds);
        Boolean SetPosition(TimeSpan tcIn);
        Guid? GetDevice();
    }
}
