using System;
using System.Collections.Generic;
using System.ServiceModel;
using ZalraTro;

namespace BelraRia
{
    // This is the WCF service contract.
    [ServiceContract]
    public interface IAudioPlayerWS
    {
        /// <summary>
        /// Returns list of audio devices on this machine
        /// </summary>
        [OperationContract]
        List<SoundDevice> getDevices();
        /// <summary>
        /// Plays file, from pointed time, on specific audio device
        /// </summary>
        [OperationContract]
        bool play(String filename, Guid device, TimeSpan tcIn);

        /// <summary>
        /// Gets current time of audiofile
        /// </summary>
        [OperationContract]
        TimeSpan getTime();

        /// <summary>
        /// Stops the player
        /// </summary>
        [OperationContract]
        bool stop();

        /// <summary>
        /// Gets current audio levels of audioplayer
        /// </summary>
        [OperationContract]
        AudioLevel getLevels();

        [OperationContract]
        bool seekForward(int hours, int minutes, int seconds, int milliseconds);

        [OperationContract]
        bool seekBackward(int hours, int minutes, int seconds, int milliseconds);

        [OperationContract]
        Guid? getDevice();
    }
}
