using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using ZalraTro;
using ERR_ThreadSafeLogger;

namespace BelraRia
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class AudioPlayerWS : IAudioPlayerWS
    {
        private static string baseDir = Settings.Default.WavFileBaseDirectory;
        private static TimeSpan tcFailover = TimeSpan.Zero;
        private static AudioLevel alFailover = new AudioLevel { left = 0, right = 0 };

        //Persistant audioplayer object, continues playing through client reconnects
        private AudioPlayer player = null;

        public List<SoundDevice> getDevices()
        {
            return AudioPlayer.getDevices();
        }
        public bool play(string filename, Guid device, TimeSpan tcIn)
        {
            if (!IsInsideBaseDirectory(baseDir, filename))
            {
                return false;
            }
            if (player != null && player.IsPlaying == true)
            {
                player.Stop();
            }
            player = new AudioPlayer(baseDir + filename, tcIn, device, 50,false);

            return player.Play();
        }

        private static bool IsInsideBaseDirectory(string baseDirectory, string filename)
        {
            string root = string.IsNullOrEmpty(baseDirectory)
                ? Directory.GetCurrentDirectory().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar
                : Path.GetFullPath(baseDirectory);
            string fullPath = Path.GetFullPath(root + filename);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        public TimeSpan getTime()
        {
            if (player != null)
            {
                return player.CurrentPosition;
            }
            else
            {
                return tcFailover;
            }
        }

        public bool stop()
        {
            if (player != null)
            {
                player.Stop();
                player = null; //Reset persistant audioplayer object
            }
            return true;
        }

        public AudioLevel getLevels()
        {
            if (player != null)
            {
                return player.level;
            }
            else
            {
                return alFailover;
            }
        }

        public bool seekForward(int hours, int minutes, int seconds, int milliseconds)
        {
            return player != null && player.SeekForward(hours, minutes, seconds, milliseconds);
        }

        public bool seekBackward(int hours, int minutes, int seconds, int milliseconds)
        {
            return player != null && player.SeekBackward(hours, minutes, seconds, milliseconds);
        }

        public Guid? getDevice()
        {
            return player?.GetDevice();
        }
    }

    public class AudioPlayerWSHost : ServiceBase
    {
        public class dataPacket
        {
            public string TagName1 { get; set; }
            public string TagText1 { get; set; }
            public string TagName2 { get; set; }
            public string TagText2 { get; set; }
            public string TagName3 { get; set; }
            public string TagText3 { get; set; }
            public string TagName4 { get; set; }
            public string TagText4 { get; set; }
            public string TagName5 { get; set; }
            public string TagText5 { get; set; }
            public string TagName6 { get; set; }
            public string TagText6 { get; set; }
            public string ip { get; set; }
            public int port { get; set; }
        }

        static Uri baseAddress = new Uri(Settings.Default.ServiceBaseAddress);
        static ServiceHost host = new ServiceHost(typeof(AudioPlayerWS), baseAddress);
        static Log log = new Log("log\\AudioPlayerWSETV2");
        static NetTcpBinding binding = new NetTcpBinding();
        static Thread listenerThread;
        static TcpListener listener;
        static bool tcpListenerEnabled = true;
        static ChyronDataPacket cachedPacket = new ChyronDataPacket();
        static string cachedFilename = string.Empty;
        static string cachedAudioDevice = string.Empty;
        static TimeSpan cachedInPoint = new TimeSpan(0, 0, 0, 1, 0); //1 sec default
        static byte[] start = Encoding.Unicode.GetBytes(">>!START!<<");
        static byte[] stop = Encoding.Unicode.GetBytes(">>!STOP!<<");

        static void Main()
        {
            // Set working Directory to the application directory
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            // Catch startup errors and log them
            try
            {
                ServiceMetadataBehavior metadataBehavior = new ServiceMetadataBehavior
                {
                    HttpGetEnabled = true,
                    HttpGetUrl = new Uri(Settings.Default.ServiceBaseMetadataAddress),
#if !MONO
                    MetadataExporter = { PolicyVersion = PolicyVersion.Policy15 }
#endif
                };
                host.Description.Behaviors.Add(metadataBehavior);

#if !MONO
                //Set Binding security
                binding.Security.Mode = SecurityMode.Message; //binding mode to use message security
                binding.Security.Message.ClientCredentialType = MessageCredentialType.Windows; //use windows credentials as client identity used for authentication
#endif

                //Add Endpoint to host
                host.AddServiceEndpoint(typeof(IAudioPlayerWS), binding, "netTCPBinding", baseAddress); //add a TCP endpoint to the host.

                bool debugging = Settings.Default.Debugging;

                //Open the host and display it
                if (Debugger.IsAttached || debugging) //Also start if debugging
                {
                AudioPlayerWSHost testService = new AudioPlayerWSHost();
                testService.OnStart(new string[0]);

                    Console.Read(); //Keep alive until keypress in debug mode

                    //stop listener thread
                    testService.OnStop();

                }
                else
                {
                    Run(new ServiceBase[] { new AudioPlayerWSHost() });
                }
            }
            catch (Exception ex)
            {
                log.Write(ex.ToString());

            }
        }

        public AudioPlayerWSHost()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            log.Write("OPEN");
            try
            {
                host.Open();
                log.Write("Service hosted @ " + Settings.Default.ServiceBaseAddress + "  Service Description @ " + Settings.Default.ServiceBaseMetadataAddress);

                //Start listening for incoming tcp connections
                log.Write("STARTING LISTENER THREAD");
                listenerThread = new Thread(tcpListen) { IsBackground = true }; //a background thread: blocked in Accept or Read, it does not keep the process alive
                listenerThread.Start();
            }
            catch (Exception ex)
            {
                log.Write(ex.ToString());
                throw; //the service fails to start instead of running without its host
            }
        }

        protected override void OnStop()
        {
            log.Write("CLOSE");
            tcpListenerEnabled = false;
            listener?.Stop(); //ends a wait in AcceptTcpClient
            Thread.Sleep(100); //let the listener thread see the flag
            try
            {
                host.Close();
            }
            catch (Exception ex)
            {
                log.Write(ex.ToString());
            }
        }

        static private void tcpListen()
        {
            log.Write("TCP LISTENING @ " + Settings.Default.tcpHostIp + ":" + Settings.Default.tcpHostPort);
            IPAddress serverIpAddress = IPAddress.Parse(Settings.Default.tcpHostIp);
            IPEndPoint ipEnd = new IPEndPoint(IPAddress.Any, Settings.Default.tcpHostPort); //doesnt work with IP addresses, assigned by windows, need IPAddress.Any;
            listener = new TcpListener(ipEnd);
            listener.Start();

            //client
            while (tcpListenerEnabled)
            {
                try
                {
                    log.Write("TCP WAITING FOR CONNECTION");
                    using (TcpClient clientSocket = listener.AcceptTcpClient())
                    {
                        log.Write("TCP CONNECTED");
                        NetworkStream stream = clientSocket.GetStream();
                        using (BinaryWriter writer = new BinaryWriter(stream))
                        {
                            using (BinaryReader reader = new BinaryReader(stream))
                            {
                                while (tcpListenerEnabled)
                                {
                                    //stream data from client
                                    byte[] data = new byte[clientSocket.ReceiveBufferSize];
                                    int read = reader.Read(data, 0, clientSocket.ReceiveBufferSize);
                                    if (read != 0)
                                    {
                                        ChannelFactory<IAudioPlayerWS> wcfClientChannelFactory = new ChannelFactory<IAudioPlayerWS>(binding, new EndpointAddress(Settings.Default.ServiceBaseAddress + "netTCPBinding"));
                                        IAudioPlayerWS proxy = wcfClientChannelFactory.CreateChannel();
                                        try
                                        {
                                            if(data.Take(start.Length).SequenceEqual(start))
                                            {
                                                log.Write("START " + cachedFilename + "  " + cachedAudioDevice + "\n");
                                                writer.Write(Guid.TryParse(cachedAudioDevice, out Guid device) && proxy.play(cachedFilename, device, cachedInPoint));
                                            }
                                            else
                                            {
                                                if (data.Take(stop.Length).SequenceEqual(stop))
                                                {
                                                    log.Write("STOP" + "\n");
                                                    writer.Write(proxy.stop());
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        //deserialize to array and or class
                                                        XmlSerializer serializer = new XmlSerializer(typeof(ChyronDataPacket));
                                                        List<byte> received = data.Take(read).ToList();
                                                        string text = Encoding.Unicode.GetString(received.ToArray());
                                                        //a packet can arrive over several reads: read on until its root element is closed
                                                        while (text.Contains("<dataPacket") && !text.Contains("</dataPacket>") && (read = reader.Read(data, 0, data.Length)) != 0)
                                                        {
                                                            received.AddRange(data.Take(read));
                                                            text = Encoding.Unicode.GetString(received.ToArray());
                                                        }
                                                        StringReader sr = new StringReader(text);
                                                        cachedPacket = (ChyronDataPacket) serializer.Deserialize(sr);
                                                        sr.Close();
                                                        cachedFilename = cachedPacket.TagName1;
                                                        if(Settings.Default.isGuardService == false) {
                                                            cachedAudioDevice = cachedPacket.TagText1;
                                                        }
                                                        else {
                                                            cachedAudioDevice = cachedPacket.TagText2;
                                                        }

                                                        if (!TimeSpan.TryParseExact(cachedPacket.TagName2, "hh':'mm':'ss':'FFF", CultureInfo.InvariantCulture, out cachedInPoint))
                                                        {
                                                            cachedInPoint = new TimeSpan(0, 0, 0, 1, 0); //If parse fails, do a 1 sec cachedInPoint, and log
                                                            log.Write("ERROR: Failed to parse TagName2(InPoint)");
                                                        }

                                                        log.Write("TagName1(Filename):" + cachedPacket.TagName1 + "\nTagText1(Audio device GUID):" + cachedPacket.TagText1 + "\nTagName2(InPoint):" + cachedPacket.TagName2 + "\nTagText2(Audio device GUID(GUARD)):" + cachedPacket.TagText2
                                                        );
                                                        //check is file exists
                                                        writer.Write(IsInsideBaseDirectory(Settings.Default.WavFileBaseDirectory, cachedFilename) && new FileInfo(Settings.Default.WavFileBaseDirectory + cachedFilename).Exists);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        log.Write("PARSER FAILURE: RECEIVED DATA: " + Encoding.Unicode.GetString(data) + "\n");
                                                        log.Write("ERR: MSG: "+ex.ToString()+ "\n");
                                                        writer.Write(false);
                                                    }
                                                }
                                            }
                                            
                                            wcfClientChannelFactory.Close();
                                        }
                                        catch (Exception ex)
                                        {
                                            log.Write("Service inner communication failure: " +ex.ToString());
                                            wcfClientChannelFactory.Abort();
                                        }

                                    }
                                    else
                                    {
                                        writer.Write(false);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Write(ex.ToString());
                }
            }
        }

        private static bool IsInsideBaseDirectory(string baseDirectory, string filename)
        {
            string root = string.IsNullOrEmpty(baseDirectory)
                ? Directory.GetCurrentDirectory().TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar
                : Path.GetFullPath(baseDirectory);
            string fullPath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? root + (filename ?? string.Empty) : baseDirectory + filename);
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }
    }
}
