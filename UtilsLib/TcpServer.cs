/*
 * Runs an abstract TCP request server. Start launches a background thread that starts a listener
 * and repeatedly posts an asynchronous accept, then waits on an event that the accept callback or
 * Stop sets. Each accepted client gets a state object and a chain of asynchronous reads, and every
 * read hands its bytes to the overridable ProcessMessage, which returns a body. The per-thread
 * Header text and the body are joined and sent either on the same socket or as a UDP datagram to
 * the client's address, and the client is then closed. Stop ends both the listener and the accept
 * thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LogUtilLib;
using UtilsLib;
using UtilsLib.Common;

namespace UtilsLib
{
	public abstract class TcpServer
	{
		/// <summary>
		/// Both socket buffer sizes are set to this value, and the read buffer is sized from the
		/// resulting receive buffer size, which limits how many bytes one read passes to
		/// ProcessMessage.
		/// </summary>
		protected const int BufferSize = 40240;

		/// <summary>
		/// Start sets this to false and Stop sets it to true; the accept loop checks it after each
		/// wake-up to decide whether to post another accept.
		/// </summary>
		private bool IsStopped;

		/// <summary>
		/// Created and started on the listener thread and stopped by Stop; the accept callback uses
		/// its own copy taken from the async state.
		/// </summary>
		private TcpListener listener;

		/// <summary>
		/// One header per thread: a read callback clears, fills and sends it on its own thread, so
		/// concurrent reads on different clients do not share it.
		/// </summary>
		protected HTTPHeader Header { get { return header.Value; } }

		private readonly ThreadLocal<HTTPHeader> header = new ThreadLocal<HTTPHeader>(() => new HTTPHeader());

		private Thread ListenerThread { get; set; }

		private string IPAddress { get; set; }

		private int Port { get; set; }

		/// <summary>
		/// Holds the accept loop between accepts: the loop resets it, AcceptCallback sets it once a
		/// connection arrives, and Stop sets it to wake the loop so that the loop sees IsStopped.
		/// </summary>
		private ManualResetEvent allDone = new ManualResetEvent(false);

		public TcpServer(string ipaddress, int port)
		{
			SetDefaultValues(ipaddress, port);
		}

		private void SetDefaultValues(string ipaddress, int port)
		{
			IPAddress = ipaddress;
			Port = port;
			listener = null;
		}

		public void Start()
		{
			ILog logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());

			logger.Debug("TCP Server starting...");
			// The listener runs on its own background thread, so Start returns at once and this
			// thread does not keep the process alive.
			ListenerThread = new Thread(ListenerThreadFunction);
			ListenerThread.IsBackground = true;
			logger.Debug("TCP Listener Thread starting...");
			IsStopped = false;
			ListenerThread.Start();
			logger.Debug("TCP Server started");
		}

		public void Stop()
		{
			ILog logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());
			logger.Debug("TCP Server stoping...");
			// IsStopped is set before the event so the woken loop exits instead of posting another
			// accept.
			IsStopped = true;
			allDone.Set();
			try
			{
				if (listener != null)
				{
					// Stopping the listener completes any pending accept; EndAcceptTcpClient then
					// throws, and AcceptCallback catches that and treats it as no client.
					listener.Stop();
				}
				if (ListenerThread != null)
				{
					logger.Debug("Abort TCP Listener Thread...");
					ListenerThread.Abort();
				}

				ListenerThread = null;
			}
			catch
			{
				// If Abort throws, the thread reference is still dropped, so a later Start creates
				// a new thread.
				ListenerThread = null;
			}
			try
			{
				listener = null;
			}
			catch { }

			logger.Debug("TCP Server stopped");
		}

		private void ListenerThreadFunction()
		{
			ILog logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());
			logger.Debug("TCP Listener Thread started");

			try
			{
				// A malformed address throws here and is logged below, ending only this thread.
				IPAddress serverIP = System.Net.IPAddress.Parse(IPAddress);
				listener = new TcpListener(serverIP, Port);
				// The argument is the backlog: the number of connections the system may queue
				// before they are accepted.
				listener.Start(1000);
				do
				{
					// Each pass resets the event, posts one asynchronous accept and blocks until
					// the callback or Stop sets the event, so only one accept is pending at a
					// time.
					allDone.Reset();
					logger.Debug("Waiting for a connection...");
					listener.BeginAcceptTcpClient(AcceptCallback, listener);
					allDone.WaitOne();
				}
				while (!IsStopped); // true until terminated through command
			}
			catch (Exception ex)
			{
				logger.Error("TCP Listener Thread Unexpected Error : " + ex.ToString());
			}
		}

		public void AcceptCallback(IAsyncResult ar)
		{
			ILog logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());

			// Signal the main thread to continue.
			allDone.Set();

			// Signalling first lets the loop accept the next client while this one is being set
			// up. The listener comes from the async state, so it is still available after Stop
			// clears the field.
			TcpListener listener = (TcpListener)ar.AsyncState;
			TcpClient client = null;
			// Get the client that sent the request
			if (listener != null)
			{
				try
				{
					// This call fails once the listener has been stopped, and no client is handled
					// in that case.
					client = listener.EndAcceptTcpClient(ar);
				}
				catch
				{
					client = null;
				}
			}

			if (client == null)
				return;

			try
			{
				string IPaddress = ((IPEndPoint)client.Client.RemoteEndPoint).Address.ToString();
				logger.Debug("Connection accepted: Client IP address:" + IPaddress);
			}
			catch
			{
			}
			client.ReceiveBufferSize = TcpServer.BufferSize;
			client.SendBufferSize = TcpServer.BufferSize;
			StateObject state = new StateObject();

			if (client.Client != null)
			{
				var handle = client.Client.Handle;
				// The socket handle, written as text, becomes the ID passed to ProcessMessage for
				// every request on this connection; the ID is empty when there is no socket.
				state.ID = client.Client.Handle.ToString();
			}
			else
			{
				state.ID = "";
			}
			state.workClient = client;
			logger.Debug("Begin Receiving...");

			try
			{
				NetworkStream readStream = client.GetStream();
				state.buffer = new byte[client.ReceiveBufferSize];
				state.DataStream = readStream;
				// Starts the read chain: each completed read is handled by ReadCallback, which
				// posts the next read with the same state object.
				readStream.BeginRead(state.buffer, 0, state.buffer.Length, ReadCallback, state);
			}
			catch (Exception ex)
			{
				logger.Error("Exception in reading data from stream: " + ex.Message);
			}
		}

		public void ReadCallback(IAsyncResult ar)
		{
			ILog logger = new LogManager(System.Reflection.MethodBase.GetCurrentMethod());

			StateObject state = (StateObject)ar.AsyncState;
			TcpClient client = state.workClient;
			NetworkStream stream = state.DataStream;
			string uniqueConnectionId = state.ID;
			int bytesRead = -1;

			try
			{
				if (stream != null)
				{
					// EndRead returns 0 when the client has closed its side, which leads to the
					// else branch below; a read error closes the client and ends the chain.
					bytesRead = stream.EndRead(ar);
				}
			}
			catch (Exception ex)
			{
				logger.Error("Network Stream read failed. Unexpected error " + ex.Message);
				client.Close();
				return;
			}

			logger.Debug("Data Received...");

			if (bytesRead > 0)
			{
				logger.Debug(string.Format("Data Received length: {0}",
						UtilsLib.Common.Convert.ToString(bytesRead)));


				logger.Debug("Message processing...");
				byte[] responseData = null;
				int responseLength = 0;
				bool isUnicastEx = false;
				// Cleared before processing so that a header left by an earlier request handled on
				// this thread is not sent with this response.
				Header.Clear();

				if (bytesRead > 0)
				{
					logger.Debug("Message processing started.");
					// Passes a copy trimmed to the bytes actually read, so the override never sees
					// leftover buffer bytes.
					this.ProcessMessage(state.ID,
						UtilsLib.Common.Convert.ToSubArray(state.buffer, 0, bytesRead),
						bytesRead, out responseData, out responseLength, out isUnicastEx);
					logger.Debug("Message processing completed.");

					logger.Debug(string.Format("Response Message length : {0}",
									UtilsLib.Common.Convert.ToString(responseLength)));

					string responseHeader = "";
					// Takes the header text from this thread's Header, which ProcessMessage may
					// have filled.
					responseHeader = this.Header.Get();

					byte[] response = null;

					// When there is no body, a header alone is sent only on local port 631 and
					// only when the header contains Forbidden; any other empty response sends
					// nothing.
					if (responseLength > 0)
					{
						// The header, encoded with the platform's default encoding, goes before
						// the body. The whole responseData array is appended, so responseLength
						// only decides whether a body exists.
						response = UtilsLib.Common.Common.CombineByteArrays(Encoding.Default.GetBytes(responseHeader), responseData);
					}
					else if (((IPEndPoint)client.Client.LocalEndPoint).Port == 631 &&
						responseHeader.IndexOf("Forbidden") != -1)
					{
						// in case of error 403, no response data we sent only header part for response
						response = Encoding.Default.GetBytes(responseHeader);
					}

					if (response != null && response.Length > 0)
					{
						// isUnicastEx chooses the reply path: the accepted TCP socket when it is
						// true, otherwise a UDP datagram to the client's remote address and port.
						if (isUnicastEx == true)
						{
							try
							{
								if (client != null && client.Client != null && client.Connected == true)
								{
									this.SendUnicastEx(response, client.Client);
								}
							}
							catch (Exception ex)
							{
								logger.Error("TCP Listener's Thread Function failed to send unicast extension(With same connection) data. Unexpected Error : " + ex.Message);
							}
						}
						else
						{
							try
							{
								if (client != null && client.Client != null && client.Connected == true)
								{
									this.SendUnicast(response, ((IPEndPoint)
										   client.Client.RemoteEndPoint).Address.ToString(),
										   ((IPEndPoint)client.Client.RemoteEndPoint).Port);
								}
							}
							catch (Exception ex)
							{
								logger.Error("TCP Listener's Thread Function failed to send unicast(With new connection) data. Unexpected Error : " + ex.Message);
							}
						}

						if (client != null)
						{
							// The client is closed after any reply, so no further read is posted
							// on this connection.
							client.Close();
						}
					}
					else if (((IPEndPoint)client.Client.LocalEndPoint).Port == 9100 && client.Available < 1)
					{
						// On local port 9100, when a request produced no response and no more
						// bytes are waiting, the client is given one second before it is closed.
						Thread.Sleep(1000);
						client.Close();
					}
				}

				logger.Debug("Again receive request data...");
				// Posts the next read on the same state with a new buffer only while the client is
				// still connected, which keeps the read chain going.
				if (client != null && client.Connected == true)
				{
					state.buffer = new byte[client.ReceiveBufferSize];
					state.DataStream = client.GetStream();
					stream.BeginRead(state.buffer, 0, state.buffer.Length, ReadCallback, state);
				}
			}
			else
			{
				// The client closed its side, so the connection is closed here too.
				client.Close();
			}
		}


		/// <summary>
		/// The default handler returns no response. Here length equals recievedData's length,
		/// because the caller passes a copy trimmed to the bytes read.
		/// </summary>
		protected virtual void ProcessMessage(string uniqueConnectionId, byte[] recievedData, int length,
			out byte[] responseData, out int responseLength, out bool isUnicastEx)
		{
			responseData = null;
			responseLength = 0;
			isUnicastEx = false;
			return;
		}

		protected void SendUnicast(byte[] bytesToSend, String ipaddress, int port)
		{
			// Sends the bytes as one UDP datagram from a new client aimed at the given address and
			// port, then disposes that client.
			using (System.Net.Sockets.UdpClient client = new System.Net.Sockets.UdpClient(ipaddress, port))
			{
				client.Send(bytesToSend, bytesToSend.Length);
			}
		}
	   
		protected void SendUnicastEx(byte[] bytesToSend, Socket connection)
		{
			// Sends on the accepted TCP socket itself, so the reply travels over the client's own
			// connection.
			connection.Send(bytesToSend);
		}
	}
}
