/*
 * Collects timestamped lines for exceptions, messages and sent or received packets in a list, and
 * writes them out on request. Both adding and writing hold a lock on the list, so logging threads
 * and the writer do not interleave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ImageViewer;

namespace SquadManagerRemoteViewer
{
    /*
     * Records the network traffic of the client, so that the player can save the protocol.
     */
    public class ClientLogger : INetworkLogger
    {
        private List<string> entries = new List<string>();

        private void add(string kind, string text)
        {
            lock (entries)
            {
                // Entries carry only the time of day, and the kind is left-aligned in nine
                // characters, the width of RECEIVED plus one.
                entries.Add(String.Format("{0:HH:mm:ss.fff} {1,-9} {2}", DateTime.Now, kind, text));
            }
        }

        public void logException(Exception ex)
        {
            add("ERROR", String.Format("{0}: {1}", ex.GetType(), ex.Message));
        }

        public void logMessage(string message)
        {
            add("INFO", message);
        }

        public void logRcvdPacket(NetworkIDs packetType, string packetInfo)
        {
            add("RECEIVED", String.Format("{0} {1}", packetType, packetInfo));
        }

        public void logSentPacket(NetworkIDs packetType, string packetInfo)
        {
            add("SENT", String.Format("{0} {1}", packetType, packetInfo));
        }

        // writes the whole log to the stream, which is left open
        public void writeToStream(Stream output)
        {
            // The last constructor argument leaves the stream open when the writer is disposed;
            // Flush before Dispose pushes the buffered lines into it.
            StreamWriter writer = new StreamWriter(output, new UTF8Encoding(false), 1024, true);
            lock (entries)
            {
                foreach (string entry in entries)
                {
                    writer.WriteLine(entry);
                }
            }
            writer.Flush();
            writer.Dispose();
        }
    }
}
