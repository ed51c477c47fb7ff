using System;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;

namespace QUADARIO.EikonDM.Communication
{
    /// <summary>
    /// Messages over a named pipe given as \\.\pipe\name (or the bare name). A message is UTF-8 text
    /// that ends with '\0' or with the end of the stream; the '\0' is not part of the text read.
    /// The reading side answers every message with "OK".
    /// </summary>
    public static class Pipe
    {
        private const int ConnectTimeout = 5000;
        private const string Acknowledge = "OK";
        private const int Failure = -1;

        /// <summary>
        /// Sends message to the pipe server and reads its answer into response. On failure response
        /// holds the error text and the result is not 0.
        /// </summary>
        public static int SendData(string pipePath, string message, ref string response)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", GetPipeName(pipePath), PipeDirection.InOut))
                {
                    client.Connect(ConnectTimeout);
                    Write(client, message);
                    response = Read(client);
                }
                return (int)Error.SUCCESS;
            }
            catch (Exception e)
            {
                response = e.Message;
                return Failure;
            }
        }

        /// <summary>
        /// Creates the pipe, waits for one client, reads its message into message and answers it.
        /// </summary>
        public static int ReadData(string pipePath, ref string message)
        {
            try
            {
                // The update service (LocalSystem) reads requests of processes without admin rights
                // (not Windows: pipes take no security).
                PipeSecurity security = null;
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    security = new PipeSecurity();
                    security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), PipeAccessRights.ReadWrite, AccessControlType.Allow));
                }
                using (var server = new NamedPipeServerStream(GetPipeName(pipePath), PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.None, 0, 0, security))
                {
                    server.WaitForConnection();
                    message = Read(server);
                    Write(server, Acknowledge);
                    try
                    {
                        server.WaitForPipeDrain();
                    }
                    catch (PlatformNotSupportedException)
                    {
                        // without a drain (not Windows) the answer stays readable after close
                    }
                }
                return (int)Error.SUCCESS;
            }
            catch (Exception e)
            {
                message = e.Message;
                return Failure;
            }
        }

        private static string GetPipeName(string pipePath)
        {
            const string prefix = @"\\.\pipe\";
            return pipePath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? pipePath.Substring(prefix.Length) : pipePath;
        }

        private static void Write(Stream stream, string text)
        {
            if (!text.EndsWith("\0"))
            {
                text += '\0';
            }
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        private static string Read(Stream stream)
        {
            var bytes = new MemoryStream();
            int b;
            while ((b = stream.ReadByte()) > 0)
            {
                bytes.WriteByte((byte)b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }
}
