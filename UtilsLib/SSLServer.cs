/*
 * Runs a TLS server that accepts TCP clients and authenticates each one as server with a
 * certificate shared by all instances. It then reads from each client through a chain of
 * asynchronous callbacks. A background thread starts the listener and waits for the first accept;
 * from then on, AcceptCallback re-arms itself, does the handshake and starts the first read, while
 * StartSSLSession handles each read and starts the next. Reads shorter than 37 bytes are held in
 * the connection's SSlStateObject and joined to the next read. Other reads go to the virtual
 * ProcessMessage; a non-empty response is sent after Header's text, and the connection is then
 * closed.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LogUtilLib;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UtilsLib.Common;
using static UtilsLib.Common.Common;
using Convert = UtilsLib.Common.Convert;

namespace UtilsLib
{
    /// <summary>
    /// Per-connection state passed as AsyncState from one read to the next. It holds the socket
    /// state, the authenticated stream, and any short read held back in sslBuffer while
    /// IncompleteDataFound is set.
    /// </summary>
    public class SSlStateObject
    {
        public StateObject StateObject;
        public SslStream sslStream;
        public bool IncompleteDataFound = false;
        public byte[] sslBuffer = new byte[0];
    }

    /// <summary>
    /// Abstract TCP Server Class
    /// </summary>
    public abstract class SSLServer
    {
        #region Constants

        /// <summary>
        /// Buffer size for reading data
        /// </summary>
        protected const int BufferSize = 22048;

        #endregion
        static object sslDataLock = new object();
        #region Members

        /// <summary>
        /// Set by Stop; AcceptCallback checks it before starting another accept.
        /// </summary>
        private bool IsStopped;
        
        /// <summary>
        /// TCP Listener
        /// </summary>
        private TcpListener listener;

        /// <summary>
        /// Gets or Sets ip Address
        /// </summary>
        private string IPAddress { get; set; }

        /// <summary>
        /// Gets or sets Port
        /// </summary>
        private int Port { get; set; }

        /// <summary>
        /// Gets or sets Header
        /// </summary>
        protected HTTPHeader Header { get; private set; }

        /// <summary>
        /// Gets or Sets Listener Thread
        /// </summary>
        private Thread ListenerThread { get; set; }

        /// <summary>
        /// Reset before the first accept and set by AcceptCallback or Stop. Once it is set, the
        /// listener thread's wait ends and that thread returns, while accepts continue through the
        /// callbacks.
        /// </summary>
        ManualResetEvent allDone = new ManualResetEvent(false);


        /// <summary>
        /// Reads from a connection whose ID equals this value skip the short-read hold-back in
        /// StartSSLSession.
        /// </summary>
        public static string dataConnectionID;

        /// <summary>
        /// Static, so every constructor call replaces the certificate used by all instances.
        /// </summary>
        private static X509Certificate serverCertificate = null;

        /// <summary>
        /// Read by ReadSSLData, which treats job data as complete only once this pattern appears.
        /// </summary>
        static byte[] EndDelimiter = new byte[] { 48, 13, 10, 13, 10 };

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor for Server class
        /// </summary>
        /// <param name="ipaddress">IP Address to connect</param>
        /// <param name="port">Port to connect</param>
        public SSLServer(string ipaddress, int port)
        {
            SetDefaultValues(ipaddress, port);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Set default values
        /// </summary>
        /// <param name="ipaddress">IP Address to connect</param>
        /// <param name="port">Port to connect</param>
        private void SetDefaultValues(string ipaddress, int port)
        {
            this.IPAddress = ipaddress;
            this.Port = port;
            this.listener = null;
            this.Header = new HTTPHeader();
            serverCertificate =  new X509Certificate(@"C:\Program Files\ExampleVendor\PrintService\ServerCert.pfx", "<certificate-password>");
        }

        /// <summary>
        /// Start Server
        /// </summary>
        /// 
        public void Start()
        {
            var log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug("TCP Server starting...");

            // A background thread doesn't keep the process alive. IsStopped is cleared before the
            // thread starts so the accept chain can re-arm.
            this.ListenerThread = new Thread(new ThreadStart(ListenerThreadFunction));
            this.ListenerThread.IsBackground = true;
            log.Debug("TCP Listener Thread starting...");
            IsStopped = false;
            this.ListenerThread.Start();
            log.Debug("TCP Server started");
        }
        

        /// <summary>
        /// Stop Server
        /// </summary>
        public void Stop()
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());

            log.Debug("TCP Server stoping...");
            // Setting IsStopped first stops AcceptCallback from re-arming, and allDone releases a
            // listener thread still waiting for its first client.
            IsStopped = true;
            allDone.Set();

            try
            {

                // Stopping the listener completes any pending accept. AcceptCallback then returns
                // through one of its checks or catches.
                if (this.listener != null)
                    this.listener.Stop();

                if (this.ListenerThread != null)
                {
                    log.Debug("Abort TCP Listener Thread...");
                    // Any exception from Abort is caught, and the thread reference is cleared
                    // either way.
                    this.ListenerThread.Abort();
                }

                this.ListenerThread = null;
            }
            catch
            {
                this.ListenerThread = null;
            }
            try
            {
                this.listener = null;
            }
            catch { }
            log.Debug("TCP Server stopped");
        }

        /// <summary>
        /// Listener Thread Function
        /// </summary>
        private void ListenerThreadFunction()
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());

            log.Debug("TCP Listener Thread started");

            try
            {
                IPAddress ipAddr = System.Net.IPAddress.Parse(this.IPAddress);
                listener = new TcpListener(ipAddr, this.Port);
                // Up to 1000 pending connections may queue. An address that fails to parse or bind
                // is only logged, and the thread ends without a listener.
                listener.Start(1000);//Max queue backlog 1000


                allDone.Reset();
                log.Debug("Waiting for a connection...");
                listener.BeginAcceptTcpClient(new AsyncCallback(AcceptCallback), listener);
                // Only the first accept is awaited here; later accepts are started from
                // AcceptCallback.
                allDone.WaitOne();
            }
            catch (Exception ex)
            {
                log.Error("TCP Listener Thread Unexpected Error : " + ex.ToString());
            }
        }

        private SslStream AuthenticateClient(NetworkStream networkStream)
        {
            SslStream clientSslStream = null;
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            
            // leaveInnerStreamOpen is true, so closing this stream leaves the NetworkStream open;
            // connections are shut through TcpClient.Close instead.
            clientSslStream =  new SslStream(networkStream, true, ValidateCert);

            if (!clientSslStream.IsAuthenticated)
            {
                try
                {
                    // These ServicePointManager settings are process-wide and are set again on
                    // every handshake.
                    System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
                    System.Net.ServicePointManager.Expect100Continue = true;
                    System.Net.ServicePointManager.UseNagleAlgorithm = false;
                    log.Debug(" Autheticating Certificate..");

                    // A failed handshake is only logged, and the unauthenticated stream is still
                    // returned. The first BeginRead on it then throws into AcceptCallback's catch,
                    // which closes the connection.
                    clientSslStream.AuthenticateAsServer(serverCertificate);
                }
                catch (Exception ex)
                {
                    log.Debug("Error : " + ex.Message);
                }
            }
            return clientSslStream;
        }
        private void AcceptCallback(IAsyncResult ar)
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            // Releases the listener thread at once, before this accept is even checked.
            allDone.Set();
            // Signal the main thread to continue.

            // Get the socket that handles the client request.
            TcpListener listener = (TcpListener)ar.AsyncState;
            TcpClient handler = null;
            if (listener.Server == null || !listener.Server.IsBound)
                return;
            if (listener != null)
            {
                try
                {
                    // The next accept starts right after this one ends, so other clients can be
                    // accepted while this handshake runs synchronously on the callback thread.
                    handler = listener.EndAcceptTcpClient(ar);
                    if (!IsStopped)
                    {
                        listener.BeginAcceptTcpClient(new AsyncCallback(AcceptCallback), listener);
                    }
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch
                {
                    handler = null;
                }
            }
            if (handler == null)
                return;

            try
            {
                string sourceAddress = ((System.Net.IPEndPoint)(handler.Client.RemoteEndPoint)).Address.ToString();
                log.Debug("Connection accepted: Client IP address:" + sourceAddress);
            }
            catch (Exception ex)
            {
                log.Debug("Unable to get the IP address from the client." + ex.Message);
            }


            // The read buffer below is sized from ReceiveBufferSize after it is set here.
            handler.ReceiveBufferSize = BufferSize;
            handler.SendBufferSize = BufferSize;

            // Create the state object.
            SSlStateObject sState = new SSlStateObject();

            StateObject state = new StateObject();
            if (handler.Client != null)
            {
                IntPtr handle = handler.Client.Handle;
                // The text of the socket handle becomes the connection ID passed to ProcessMessage
                // and compared with dataConnectionID.
                state.ID = handler.Client.Handle.ToString();
            }
            else
                state.ID = "";
            state.workClient = handler;
            sState.StateObject = state;

            try
            {
                log.Debug("Started SSL session..");
                state.DataStream = handler.GetStream();
                state.buffer = new byte[handler.ReceiveBufferSize];
                sState.sslStream = AuthenticateClient(state.DataStream);
                if (sState.sslStream != null)
                {
                    // The first read hands sState to StartSSLSession, which keeps re-arming the
                    // read with the same state.
                    sState.sslStream.BeginRead(state.buffer, 0, state.buffer.Length, new AsyncCallback(StartSSLSession), sState);
                }
            }
            catch (Exception ex)
            {
                log.Debug("Error while SSL Data receiving..." + ex.Message);
                if (sState.sslStream != null)
                    sState.sslStream.Close();
                handler.Close();
            }
        }
        private void StartSSLSession(IAsyncResult ar)
        {
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug("Message processing...");
            SSlStateObject sslState = (SSlStateObject)ar.AsyncState;
            SslStream sslStream = sslState.sslStream;
            StateObject state = sslState.StateObject;
            TcpClient handler = state.workClient;
            byte[] responseArray = null;
            int responselength = 0;
            bool isUniCastExempt = false;
            int bytes = -1;
            try
            {
                // EndRead returns 0 at end of stream. A read error closes both streams and ends
                // this connection's callback chain.
                bytes = sslStream.EndRead(ar);
            }
            catch (Exception ex)
            {
                log.Error("Network Stream read failed. Unexpected error " + ex.Message);
                sslStream.Close();
                if (handler != null)
                    handler.Close();
                return;
            }
           
            // Example: a 20-byte read is held with IncompleteDataFound set. A following 100-byte
            // read is joined into 120 bytes, the flag is cleared, and the 120 bytes go on to
            // processing. If the following read were 10 bytes instead, the joined 30 bytes are
            // still under 37 and are held again.
            if (dataConnectionID != sslState.StateObject.ID)
            {
                // A short chunk held back is put in front of the next one and then dropped, so it
                // is handed on only once; at end of stream there is nothing to join it with.
                if (sslState.IncompleteDataFound && bytes > 0)
                {
                    sslState.StateObject.buffer = Combine(Convert.ToSubArray(sslState.sslBuffer, 0, sslState.sslBuffer.Length), Convert.ToSubArray(sslState.StateObject.buffer, 0, bytes));
                    sslState.sslBuffer = new byte[0];
                    sslState.IncompleteDataFound = false;
                    bytes = sslState.StateObject.buffer.Length;
                }

                // At end of stream, bytes is 0 and the flag is set here too, which only affects
                // the close path below.
                if (bytes < 37)
                {
                    if (!sslState.IncompleteDataFound)
                    {
                        sslState.sslBuffer = Combine(Convert.ToSubArray(sslState.sslBuffer, 0, sslState.sslBuffer.Length), Convert.ToSubArray(sslState.StateObject.buffer, 0, bytes));
                    }
                    else
                    {
                        if (sslState.sslBuffer.Length==0)
                        {
                            sslState.sslBuffer = sslState.StateObject.buffer.Skip(0).Take(bytes).ToArray();
                        }
                    } 
                   
                    sslState.IncompleteDataFound = true;
                }
            }

            try
            {
                // Zero bytes means the client closed its side, so the else branch closes both
                // streams.
                if (bytes > 0)
                {
                    
                    log.Debug("Received data length: " + bytes.ToString());

                    // A chunk held back as incomplete waits for the next read.
                    if (!sslState.IncompleteDataFound)
                    {
                        log.Debug("IPP Message processing started.");
                        ProcessMessage(state.ID, Convert.ToSubArray(sslState.StateObject.buffer, 0, bytes), bytes, out responseArray, out responselength, out isUniCastExempt);
                        log.Debug("IPP Message processing completed.");
                        log.Debug(string.Format("Response Message length : {0}", Convert.ToString(responselength)));
                    }

                    // A held-back read leaves responselength at 0, so nothing is sent for it.
                    if (responselength > 0)
                    {
                        string header = "";
                        header = this.Header.Get();

                        var sendData = new byte[0];
                        // The response goes out as Header's ASCII text followed by the response
                        // bytes, in a single write.
                        sendData = Common.Common.CombineByteArrays(System.Text.Encoding.ASCII.GetBytes(header), responseArray);

                        sslStream.Write(sendData,0,sendData.Length);
                        sslStream.Flush();
                    }
                }
                else
                {
                    //Close all unwanted connections
                    if (sslStream != null)
                        sslStream.Close();//closes the sslstream
                    if (handler != null)
                        handler.Close();//closes TCPconn
                }

            }
            catch (Exception ex)
            {
                // Any exception while processing or writing, not only a handshake problem, closes
                // both streams and ends the read chain.
                log.Debug("Error : " + ex.Message);
                if (ex.InnerException != null)
                    log.Debug("Error : " + ex.InnerException.Message);
                log.Debug("Authentication failed - closing the connection.");
                if (sslStream != null)
                    sslStream.Close();
                if (handler != null)
                    handler.Close();
                return;
            }
            // The connection is closed after a response is sent, so each connection yields at most
            // one response.
            if (responselength > 0)
            {
                if (sslStream != null)
                    sslStream.Close();

                if (handler != null)
                    handler.Close();
            }

            try
            {
                if (handler != null && handler.Connected)
                {
                    // A fresh buffer of ReceiveBufferSize replaces one that may have grown when a
                    // held read was joined.
                    state.buffer = new byte[handler.ReceiveBufferSize];
                    state.DataStream = handler.GetStream();

                    // The same SSlStateObject carries any held-back bytes into the next callback.
                    sslStream.BeginRead(state.buffer, 0, state.buffer.Length, new AsyncCallback(StartSSLSession), sslState);

                }
            }
            catch (Exception)//close all unwatned connections
            {
                log.Debug("SSl read failed - closing the connection.");
            }
        }
        public static bool ValidateCert(
                    object sender, X509Certificate certificate, 
                    X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a remote certificate only when the platform reports no policy errors at all.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Returns how many leading bytes to skip before the message. It returns 0 when byte 9 is
        /// 'H', when the four-byte pattern sits at index 9, or when the pattern isn't found.
        /// Otherwise it returns the pattern's index minus 9, so a match at 30 gives 21.
        /// </summary>
        private static int CheckLJHeader(byte[] encodedData)
        {
            int index = Common.Common.SearchBytePattern(new byte[] { (byte)'G', 0, 18, (byte)'a' }, encodedData, 0);
            if (encodedData.Length > 9 && encodedData[9] == (byte)'H')
                index = 0;
            if (index == 9)
            {
                index = 0;
            }
            else if (index > 0)
            {
                index -= 9;
                Convert.ToSubArray(encodedData, 0, index - 2);
            }
            else
            {
                index = 0;
            }
            return index;
        }
        private static byte[] GetFormatedIPPMessage(byte[] arrIppData, out int ippDataSize)
        {
            ippDataSize = 0;
            byte[] arrTempIppData = new byte[0];
            int extMessageOffset=0;
            try
            {

                // checkAscii's entries are keyed by position in the original data. They are
                // written back below, because ASCII decoding turns every byte above 127 into '?'.
                Dictionary<int, int> asciiBytes = Common.Common.checkAscii(arrIppData);

                string ippText = System.Text.Encoding.ASCII.GetString(arrIppData);

                // Everything up to and including the first blank line is dropped, but only when
                // the blank line isn't at position 0 and something follows it. With a blank line
                // at 120 in 500 bytes, 124 bytes go and 376 remain.
                int offset = ippText.IndexOf("\r\n\r\n");
                if (offset > 0)
                {
                    if ((offset + 4) != arrIppData.Length)
                        ippText = ippText.Remove(0, offset + 4);
                }

                arrTempIppData = System.Text.Encoding.Default.GetBytes(ippText);
                //Append the Characters back in the proper indexes

                extMessageOffset = CheckLJHeader(arrTempIppData);
                // ippDataSize is the length after the CheckLJHeader skip; the returned array is
                // that many bytes starting at the skip point.
                ippDataSize = arrTempIppData.Length - extMessageOffset;
                if (asciiBytes.Any())
                {
                    foreach (var keyvalue in asciiBytes)
                    {
                        try
                        {
                            int key = keyvalue.Key;
                            // Keys are shifted by the removed header so they land on the same
                            // byte, so key 130 becomes 6 after a 124-byte removal. A key that
                            // falls outside the array is skipped by the per-entry catch.
                            if (offset > 0)
                                key -= offset + 4;
                            int value = keyvalue.Value;
                            arrTempIppData[key] = Byte.Parse(value.ToString());
                        }
                        catch
                        { }
                    }
                }
            }
            catch (Exception)
            {
            }
            return Convert.ToSubArray(arrTempIppData, extMessageOffset, ippDataSize);
        }
        /// <summary>
        /// Joins newReadlength bytes of readArray onto the held buffer and reports through bytes
        /// whether the result is complete. bytes stays -1 until the last byte is ETX or the text
        /// holds "attributes-charset". After that it is the full length, except for a print-job or
        /// send-document message while the job is processing that still lacks EndDelimiter, which
        /// keeps -1. The joined array is returned but not stored back into sslState.
        /// </summary>
        private static byte[] ReadSSLData(SSlStateObject sslState, out int bytes, int dataRead, byte[] readArray, int newReadlength)
        {
            bytes = -1;
            
            byte[] sslStateBuffer = sslState.sslBuffer;

            byte[] endDelm = new byte[] { 48, 13, 10, 13, 10 };

            StateObject objState = sslState.StateObject;
            ILog log = new LogManager(MethodInfo.GetCurrentMethod());
            log.Debug("Reading SSL Data ffrom client...");
            try
            {
                sslStateBuffer = Combine(Convert.ToSubArray(sslStateBuffer, 0, sslStateBuffer.Length), Convert.ToSubArray(readArray, 0, newReadlength));
                string encodedIpp = System.Text.Encoding.ASCII.GetString(sslStateBuffer);
                if (sslStateBuffer[sslStateBuffer.Length - 1] == (byte)Common.Common.ASCIIValues.ETX || encodedIpp.Contains("attributes-charset"))
                {
                    bool differentjobMessageFound = false;
                    // A print-job operation switches the shared job status to processing before
                    // the checks below.
                    if (CheckOperationType(sslStateBuffer, OperationTypeId.PrintJob))
                    {
                        PrintJobManager.Jobstatus = PrintJobManager.PrintJobStatus.JobStatusProcessing;
                        differentjobMessageFound = true;
                    }

                    if (PrintJobManager.Jobstatus == PrintJobManager.PrintJobStatus.JobStatusProcessing)
                    {
                        if (!differentjobMessageFound)
                        {
                            differentjobMessageFound = CheckOperationType(sslStateBuffer, OperationTypeId.SendDocument);
                        }

                        if (differentjobMessageFound)
                        {
                            if (Common.Common.SearchBytePattern(EndDelimiter, sslStateBuffer, 0) >= 0 )
                            {
                                
                                bytes = sslStateBuffer.Length;
                                return sslStateBuffer;
                            }
                        }
                    }
                    else// then this must be the get-jobattr or whatever message, we don't expect any data after that.
                    {
                        bytes = sslStateBuffer.Length;
                        return sslStateBuffer;
                    }
                    if (!differentjobMessageFound)
                    {
                        bytes = sslStateBuffer.Length;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                log.Debug("Failed SSL Data from client..." + ex.Message);
                bytes = -1;
            }
            return sslStateBuffer;
        }
        /// <summary>
        /// Print-job data sets the status to processing and counts as a data request. While the job
        /// is processing, any data mentioning "last-document" also counts; everything else doesn't.
        /// </summary>
        private bool IsDataRequest(byte[] receivedData)
        {
            if (CheckOperationType(receivedData, OperationTypeId.PrintJob))
            {
                PrintJobManager.Jobstatus = PrintJobManager.PrintJobStatus.JobStatusProcessing;
                return true;
            }
            if (PrintJobManager.Jobstatus == PrintJobManager.PrintJobStatus.JobStatusProcessing)
                return System.Text.Encoding.ASCII.GetString(receivedData).Contains("last-document");
            return false;
        }

        private string GetStringFromASCII(byte[] receivedData)
        {
            return System.Text.Encoding.ASCII.GetString(receivedData);
        }
        /// <summary>
        /// Bytes 2 and 3 of the formatted message are the big-endian operation id. A match needs
        /// the high byte to be 0 and the low byte to equal operationId. Any failure while
        /// formatting or slicing returns false.
        /// </summary>
        private static bool CheckOperationType(byte[] arryIppData, OperationTypeId operationId)
        {
            var ippHeader = new byte[0];
            try
            {
                int ippDataSize;
                byte[] formattedArryIppData = GetFormatedIPPMessage(arryIppData, out ippDataSize);

                int offset = 0;
                var version = Convert.ToSubArray(formattedArryIppData, offset, 2);
                offset += 2;
                //Operation ID
                ippHeader =  Convert.ToSubArray(formattedArryIppData, offset, 2);
                offset += 2;
            }
            catch
            {
                return false;
            }
            if (ippHeader[1] == (byte) operationId)
            {
                return (ippHeader[0] == 0);
            }
            return false;
        }
        /// <summary>
        /// Returns a new array holding baseArray followed by toCombine; neither input is changed.
        /// </summary>
        static byte[] Combine(byte[] baseArray, byte[] toCombine)
        {
            byte[] outputBytes = new byte[baseArray.Length + toCombine.Length];
            System.Buffer.BlockCopy(baseArray, 0, outputBytes, 0, baseArray.Length);
            System.Buffer.BlockCopy(toCombine, 0, outputBytes, baseArray.Length, toCombine.Length);

            return outputBytes;
        }
        /// <summary>
        /// Process Message
        /// This method has to be overridden by derived classes
        /// </summary>
        /// <param name="uniqueConnectionId">Unique Connection Id</param>
        /// <param name="recievedData">Recieved Data</param>
        /// <param name="length">Length of recieved Data</param>    
        /// <param name="responseData">Output parameter - Response Data</param>
        /// <param name="responseLength">Output parameter - Response Length</param>
        /// <param name="isUnicastEx">Output paramete - Is Unicast Exempt</param>
        protected virtual void ProcessMessage(string uniqueConnectionId, byte[] recievedData, int length, out byte[] responseData, out int responseLength, out bool isUnicastEx)
        {
            // The base version produces no response, so StartSSLSession sends nothing and keeps
            // the connection open for the next read.
            responseData = null;
            responseLength = 0;
            isUnicastEx = false;

        }
        #endregion
    }
}
