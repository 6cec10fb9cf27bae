using System;
using System.Net.Sockets;
using MeshManager;

namespace Squad_Manager.General
{
    public class Server
    {
        public string Name;
        public string Host;
        public string Password;
        public string Username;

        private uint _port;

        public System.Drawing.Color Col
        {
            get;
            set;
        }

        public const uint defaultPort = 23000;
        
        public uint Port
        {
            get { return _port; }
            // Accepts only 1024 through 65535; any other value is silently dropped, so setting 80
            // leaves the previous port in place.
            set { if (value > 1023 && value < 65536) _port = value; }
        }

        public Server(string name, string host, string user)
        {
            Name = name;
            Host = host;
            Username = user;
            // Goes through Port so the range check applies; 23000 passes it.
            Port = defaultPort;
            Password = "";
            Random r = new Random();
            // Each channel is drawn from 0 to 255, giving a random opaque colour.
            Col = System.Drawing.Color.FromArgb(r.Next(256),r.Next(256),r.Next(256));
        }
    }
}
