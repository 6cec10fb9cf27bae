/*
 * Declares contracts for logging network activity, meaning exceptions, messages and sent or
 * received packets by type, and for handling an actor received as XML from a named client.
 */
namespace ImageViewer
{
    using System;

    public interface INetworkLogger
    {
        void logException(Exception ex);
        void logMessage(string message);
        void logRcvdPacket(NetworkIDs packetType, string packetInfo);
        void logSentPacket(NetworkIDs packetType, string packetInfo);
    }

    public interface ITransferredActorHandler
    {
        void handleActor(string xmlTree, string sourceClientName);
    }
}
