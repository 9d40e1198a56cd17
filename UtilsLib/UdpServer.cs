/*
 * Runs an abstract UDP request server. Start binds an IPv4 datagram socket and then starts a
 * background thread that loops forever, receiving one datagram at a time and passing it to the
 * overridable ProcessMessage under a lock shared by all instances. A response with a positive
 * length goes back to the sender, either from the listening socket or from a new UDP client, as
 * the override chooses. Static helpers open system-wide named events, so separate processes can
 * wait for an exit signal or announce start and success. Stop aborts the thread and closes the
 * socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using LogUtilLib;
using UtilsLib.Common;

namespace UtilsLib
{
	public abstract class UdpServer
	{
		/// <summary>
		/// Length of the buffer that each receive fills, 10 × 1024 = 10240 bytes; ProcessMessage
		/// never sees more than this from one datagram.
		/// </summary>
		protected const int MaxMessageSize = 1024*10;

		/// <summary>
		/// The Global prefix puts these events in the machine-wide kernel namespace, so processes
		/// in different sessions open the same event.
		/// </summary>
		protected const string EventExitAgents = "Global\\EXIT_QUALALOR_AGENTS";

		protected const string EventAgentsStarted = "Global\\QUALALOR_AGENTS_Started";

		protected const string EventAgentsSuccess = "Global\\QUALALOR_AGENTS_Success";

		public int SleepTime { get; set; }

		protected string EVENT_UDP_EXIT { get; set; }

		protected string EVENT_UDP_STARTED { get; set; }

		protected string EVENT_UDP_SUCCESS { get; set; }

		private Thread ListenerThread { get; set; }

		private Socket listenerSocket { get; set; }

		private string IPAddress { get; set; }

		private int Port { get; set; }

		private static readonly object MessageLock = new object();

		public UdpServer(string ipaddress, int port)
		{
			// Without a sleep time argument, SleepTime defaults to 600.
			this.SetDefaultValues(ipaddress, port, 600);
		}

		public UdpServer(string ipaddress, int port, int sleepTime)
		{
			this.SetDefaultValues(ipaddress, port, sleepTime);
		}

		private void SetDefaultValues(string ipaddress, int port, int sleeptime)
		{
			this.IPAddress = ipaddress;
			this.Port = port;
			this.listenerSocket = null;
			SleepTime = sleeptime;
		}

		/// <summary>
		/// Blocks the caller until Exit sets the shared exit event; because the event auto-resets,
		/// each Set releases one waiter.
		/// </summary>
		public static void Wait()
		{
			using (EventWaitHandle ExitCollectorEvent = new EventWaitHandle(false, EventResetMode.AutoReset,
				EventExitAgents))
			{
				ExitCollectorEvent.WaitOne();
			}
		}

		/// <summary>
		/// Opens or creates the same named event and sets it. A kernel event lasts only while some
		/// handle to it is open, so this reaches a process already inside Wait, not one that starts
		/// waiting later.
		/// </summary>
		public static void Exit()
		{
			using (EventWaitHandle ExitCollectorEvent = new EventWaitHandle(false, EventResetMode.AutoReset,
				EventExitAgents))
			{
				ExitCollectorEvent.Set();
			}
		}

		/// <summary>
		/// SignalStarted and SignalSuccess set their named events the same way Exit does, so only a
		/// process holding that event open at that moment sees the signal.
		/// </summary>
		public static void SignalStarted()
		{
			using (EventWaitHandle AgentsStartedEvent = new EventWaitHandle(false, EventResetMode.AutoReset,
				EventAgentsStarted))
			{
				AgentsStartedEvent.Set();
			}
		}

		public static void SignalSuccess()
		{
			using (EventWaitHandle AgentsSuccessEvent = new EventWaitHandle(false, EventResetMode.AutoReset,
				EventAgentsSuccess))
			{
				AgentsSuccessEvent.Set();
			}
		}


		public void Start()
		{
			ILog logger = new LogManager(MethodBase.GetCurrentMethod());

			logger.Debug("UDP Server starting...");
			// Binding happens on the calling thread before the listener thread starts, so a bad
			// address or a port in use throws from Start and no thread is started.
			this.Bind();
			this.ListenerThread = new Thread(ListenerThreadFunction);
			this.ListenerThread.IsBackground = true;
			logger.Debug("UDP Listener Thread starting...");
			this.ListenerThread.Start();
			logger.Debug("UDP Server started");
		}

		public void Stop()
		{
			ILog logger = new LogManager(MethodBase.GetCurrentMethod());

			logger.Debug("UDP Server stoping...");
			try
			{
				// IsAlive is checked first so a thread that has already ended is not aborted; if
				// Abort throws, the reference is still cleared.
				if (this.ListenerThread != null && this.ListenerThread.IsAlive == true)
				{
					logger.Debug("Abort UDPListener Thread...");
					this.ListenerThread.Abort();
				}

				this.ListenerThread = null;
			}
			catch
			{
				this.ListenerThread = null;
			}
			// Closing the socket frees the port and ends a receive that is still blocked.
			if (this.listenerSocket != null)
			{
				this.listenerSocket.Close();
			}
		}

		protected virtual void Bind()
		{
			ILog logger = new LogManager(MethodBase.GetCurrentMethod());
			logger.Debug("UDP Server binding...");

			// The address must be IPv4 text, because the socket below is InterNetwork; a malformed
			// string throws FormatException from Parse.
			IPEndPoint localEndPoint = new IPEndPoint(System.Net.IPAddress.Parse(IPAddress), Port);

			this.listenerSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram,
												ProtocolType.Udp);
			// ReuseAddress must be set before Bind; it lets this socket bind to an address and
			// port that another socket already uses.
			this.listenerSocket.SetSocketOption(SocketOptionLevel.Socket,
												SocketOptionName.ReuseAddress, 1);
			this.listenerSocket.Bind(localEndPoint);
			logger.Debug("UDP Server binded to the endpoint");
		}

        /// <summary>
        /// The default handler returns no response. The sender endpoint is passed by ref, so an
        /// override can also change where the reply goes.
        /// </summary>
        protected virtual void ProcessMessage(byte[] receivedData, int length,
		ref EndPoint tempReceivePoint, out byte[] responseData,
			out int responseLength, out bool isUnicastEx)
		{
			responseData = null;
			responseLength = 0;
			isUnicastEx = false;
			return;
		}

		protected void SendUnicast(byte[] bytesToSend, String ipaddress, int port)
		{
			// Replies from a new UDP client with its own local port, unlike SendUnicastEx.
			using (System.Net.Sockets.UdpClient client = new System.Net.Sockets.UdpClient(ipaddress, port))
			{
				client.Send(bytesToSend, bytesToSend.Length);
			}
		}




		/// <summary>
		/// Replies from the listening socket itself, so the reply's source port is the server's
		/// bound port.
		/// </summary>
		protected void SendUnicastEx(byte[] bytesToSend, EndPoint vSender)
		{
			listenerSocket.SendTo(bytesToSend, vSender);
		}



		private void ListenerThreadFunction()
		{
			ILog logger = new LogManager(MethodBase.GetCurrentMethod());
			logger.Debug("UDP Listener Thread started");
			// ReceiveFrom needs an endpoint of the matching address family to fill in; it is
			// overwritten with each datagram's sender.
			EndPoint vTempReceivePoint = new IPEndPoint(
												System.Net.IPAddress.Any, 0);

			while (true)
			{
				// A new buffer on each pass means data handed to ProcessMessage is not overwritten
				// by the next receive.
				byte[] recivedData = new byte[UdpServer.MaxMessageSize];
				int receivedDataLength = 0;

				try
				{
					receivedDataLength = listenerSocket.ReceiveFrom(recivedData, 0,
								UdpServer.MaxMessageSize, SocketFlags.None, ref vTempReceivePoint);
				}
				catch (Exception ex)
				{
					logger.Error("UDP Listener's Thread Function failed to recieve data from remote connection. Unexpected Error : " + ex.Message);
				}

				// Skips both a failed receive, which leaves the length at 0, and an empty
				// datagram. The loop has no exit, so only Abort ends it.
				if (receivedDataLength == 0)
					continue;

				// The lock is static, so handling of one datagram never overlaps another in any
				// UdpServer in the process; it is taken after the receive so a server waiting for
				// a datagram does not block the others.
				lock (MessageLock)
				{
					byte[] responseData = null;
					int responseLength = 0;
					bool isUnicastEx = false;

					this.ProcessMessage(recivedData, receivedDataLength, ref vTempReceivePoint,
						out responseData, out responseLength, out isUnicastEx);

					// Only a positive responseLength triggers a reply, and the whole responseData
					// array is sent whatever that length is.
					if (responseLength > 0)
					{
						try
						{
							if (isUnicastEx == true)
							{
								this.SendUnicastEx(responseData, vTempReceivePoint);
							}
							else
							{
								// The listening socket is not connected, so the reply goes to the
								// sender's endpoint from the receive.
								this.SendUnicast(responseData, ((IPEndPoint)
									vTempReceivePoint).Address.ToString(),
									((IPEndPoint)vTempReceivePoint).Port);
							}
						}
						catch (Exception ex)
						{
							logger.Error("UDP Listener's Thread Function failed to send data to remote connection. Unexpected Error : " + ex.Message);
						}
					}
				}
			}
		}
	}
}
