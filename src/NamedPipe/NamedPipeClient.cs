using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace NamedPipe
{
    /// <summary>
    /// Client end of one exchange with a service's pipe: connect, send a message, read the reply,
    /// disconnect. The pipe runs in byte mode, so each message goes as a 4-byte little-endian
    /// length followed by its text in the client's encoding (UTF-8 unless SetEncoding changes it).
    /// </summary>
    public class NamedPipeClient
    {
        public const NPCode SF_G_OK = NPCode.NP_OK;

        /// <summary>
        /// How long Connect waits for a server before it gives up.
        /// </summary>
        private const int CONNECT_TIMEOUT = 2000;

        private NamedPipeClientStream pipe = null;
        private Encoding encoding = new UTF8Encoding(false);

        public void SetEncoding(Encoding enc)
        {
            encoding = enc;
        }

        /// <summary>
        /// Takes a Win32 pipe path, \\server\pipe\name.
        /// </summary>
        public NPCode Connect(string sPipePath)
        {
            string[] saParts = (sPipePath ?? "").Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            if (saParts.Length != 3 || !saParts[1].Equals("pipe", StringComparison.OrdinalIgnoreCase))
                return NPCode.NP_ERR_INVALIDARGS;

            Disconnect();
            pipe = new NamedPipeClientStream(saParts[0], saParts[2], PipeDirection.InOut);
            try
            {
                pipe.Connect(CONNECT_TIMEOUT);
            }
            catch (Exception)
            {
                Disconnect();
                return NPCode.NP_ERR_NOCONNECTION;
            }
            return NPCode.NP_OK;
        }

        public NPCode SendMessage(string sMessage)
        {
            if (pipe == null)
                return NPCode.NP_ERR_INVALIDCALL;
            try
            {
                byte[] abMessage = encoding.GetBytes(sMessage);
                pipe.Write(BitConverter.GetBytes(abMessage.Length), 0, 4);
                pipe.Write(abMessage, 0, abMessage.Length);
                pipe.Flush();
            }
            catch (IOException)
            {
                return NPCode.NP_ERR_GENERIC;
            }
            return NPCode.NP_OK;
        }

        /// <summary>
        /// Blocks until the whole reply is read; on any failure the reply is empty.
        /// </summary>
        public string ReceiveMessageSynch(out byte[] abResponse, out uint dwSize)
        {
            abResponse = new byte[0];
            dwSize = 0;
            try
            {
                byte[] abLength = read(4);
                abResponse = read(BitConverter.ToInt32(abLength, 0));
                dwSize = (uint)abResponse.Length;
            }
            catch (Exception)
            {
                return "";
            }
            return encoding.GetString(abResponse);
        }

        public void Disconnect()
        {
            if (pipe != null)
            {
                pipe.Dispose();
                pipe = null;
            }
        }

        private byte[] read(int iCount)
        {
            byte[] ab = new byte[iCount];
            int iRead = 0;
            while (iRead < iCount)
            {
                int n = pipe.Read(ab, iRead, iCount - iRead);
                if (n <= 0)
                    throw new EndOfStreamException();
                iRead += n;
            }
            return ab;
        }
    }
}
