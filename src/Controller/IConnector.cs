/*
 * Declares operations to connect to a server by address and port, send commands, receive data and
 * disconnect.
 */
namespace Informatik3.Controller
{
    public interface IConnector
    {
        void ConnectToSRV(string ipAdress, int port);

        void DisconnectSRV();

        void MessageToBuffer();

        void SendCmdToSRV(string command);

        bool ServerCheckConnected();

        void ReceiveFromSRV();
    }
}
