using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ImageViewer;

namespace Squad_Manager.UI
{
    /// <summary>
    /// Keeps the network log of the presentation server (read by the status window and the error report).
    /// </summary>
    public class NetworkLogger : INetworkLogger
    {
        private readonly List<string> m_lines = new List<string>();

        private void add(string kind, string text)
        {
            lock (m_lines)
                m_lines.Add(String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}", DateTime.Now, kind, text));
        }

        public void logException(Exception ex) { add("EXC ", ex.GetType() + ": " + ex.Message); }
        public void logMessage(string message) { add("MSG ", message); }
        public void logRcvdPacket(NetworkIDs packetType, string packetInfo) { add("RCVD", packetType + " " + packetInfo); }
        public void logSentPacket(NetworkIDs packetType, string packetInfo) { add("SENT", packetType + " " + packetInfo); }

        public void Clear()
        {
            lock (m_lines)
                m_lines.Clear();
        }

        /// <summary> Keeps only the newest maxLines entries. </summary>
        public void Trim(int maxLines)
        {
            lock (m_lines)
                if (m_lines.Count > maxLines)
                    m_lines.RemoveRange(0, m_lines.Count - maxLines);
        }

        /// <summary> Writes the log to the stream; the stream stays open. </summary>
        public void writeToStream(Stream output)
        {
            using (StreamWriter w = new StreamWriter(output, new UTF8Encoding(false), 1024, true))
            {
                lock (m_lines)
                    foreach (string line in m_lines)
                        w.WriteLine(line);
            }
        }
    }
}
