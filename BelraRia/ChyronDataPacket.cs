/*
 * A plain data holder for a packet that XmlSerializer can read and write under the "dataPacket"
 * root: six tag name and text pairs plus an ip string and a port number. No values are checked, so
 * an element missing from the XML leaves its string null and port at 0.
 */
namespace BelraRia
{
    [System.Xml.Serialization.XmlRoot("dataPacket")] // the root element that senders use
    public class ChyronDataPacket
    {
        /// <summary>
        /// The fields form six numbered pairs; pair n is exposed through TagNamen and TagTextn.
        /// </summary>
        private string _TagName1;
        private string _TagText1;
        private string _TagName2;
        private string _TagText2;
        private string _TagName3;
        private string _TagText3;
        private string _TagName4;
        private string _TagText4;
        private string _TagName5;
        private string _TagText5;
        private string _TagName6;
        private string _TagText6;
        /// <summary>
        /// The ip is kept as text and never parsed here; port accepts any int, negative included.
        /// </summary>
        private string _ip;
        private int _port;

        /// <summary>
        /// XmlSerializer only maps public properties with both get and set, so removing a setter
        /// drops that element from reading.
        /// </summary>
        public string TagName1
        {
            get { return _TagName1; }
            set { _TagName1 = value; }
        }

        public string TagText1
        {
            get { return _TagText1; }
            set { _TagText1 = value; }
        }

        public string TagName2
        {
            get { return _TagName2; }
            set { _TagName2 = value; }
        }

        public string TagText2
        {
            get { return _TagText2; }
            set { _TagText2 = value; }
        }

        public string TagName3
        {
            get { return _TagName3; }
            set { _TagName3 = value; }
        }

        public string TagText3
        {
            get { return _TagText3; }
            set { _TagText3 = value; }
        }

        public string TagName4
        {
            get { return _TagName4; }
            set { _TagName4 = value; }
        }

        public string TagText4
        {
            get { return _TagText4; }
            set { _TagText4 = value; }
        }

        public string TagName5
        {
            get { return _TagName5; }
            set { _TagName5 = value; }
        }

        public string TagText5
        {
            get { return _TagText5; }
            set { _TagText5 = value; }
        }

        public string TagName6
        {
            get { return _TagName6; }
            set { _TagName6 = value; }
        }

        public string TagText6
        {
            get { return _TagText6; }
            set { _TagText6 = value; }
        }

        /// <summary>
        /// Element names follow property names, so renaming ip or port changes the XML that senders
        /// must produce.
        /// </summary>
        public string ip
        {
            get { return _ip; }
            set { _ip = value; }
        }

        public int port
        {
            get { return _port; }
            set { _port = value; }
        }

    }
}
