// Replacement for the polling WebSocket wrapper class (global namespace) used by WebSocketConnector,
// built on websocket-sharp (package WebSocketSharp-netstandard). Connect() is a coroutine that opens the
// socket on a background task; received text messages are queued by websocket-sharp's thread and
// taken one per call by RecvString(); `error` becomes non-null when connecting fails or the open
// socket errors, and `closed` holds the close event when the other side closes it. Server
// certificates are accepted as they are (the local game server stand-in uses a self-signed one).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;

public class WebSocket
{
	private Uri mUrl;
	private WebSocketSharp.WebSocket mSocket;
	private ConcurrentQueue<string> mMessages = new ConcurrentQueue<string>();
	private volatile bool mIsConnected;
	private volatile bool mConnectDone;
	private volatile bool mClosedByUs;
	private volatile string mError;
	private volatile WebSocketSharp.CloseEventArgs mClosed;

	public WebSocket(Uri url)
	{
		mUrl = url;
		string protocol = mUrl.Scheme;
		if (!protocol.Equals("ws") && !protocol.Equals("wss"))
			throw new ArgumentException("Unsupported protocol: " + protocol);
	}

	// null while everything is fine
	public string error
	{
		get { return mError; }
	}

	// The close the other side made (its close event), null while open or when closed by us.
	public WebSocketSharp.CloseEventArgs closed
	{
		get { return mClosed; }
	}

	public IEnumerator Connect()
	{
		mSocket = new WebSocketSharp.WebSocket(mUrl.ToString());
		mSocket.Log.Level = WebSocketSharp.LogLevel.Fatal;
		mSocket.Log.Output = (data, path) => { }; // failures are reported through error
		if (mUrl.Scheme == "wss")
		{
			mSocket.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13;
			mSocket.SslConfiguration.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
		}
		mSocket.OnOpen += (sender, e) =>
		{
			mIsConnected = true;
			if (mClosedByUs) ((WebSocketSharp.WebSocket)sender).CloseAsync(); // closed while still connecting
		};
		mSocket.OnMessage += (sender, e) =>
		{
			if (e.IsText) mMessages.Enqueue(e.Data);
			else if (e.IsBinary) mMessages.Enqueue(Encoding.UTF8.GetString(e.RawData));
		};
		mSocket.OnError += (sender, e) =>
		{
			if (!mClosedByUs && mError == null) mError = string.IsNullOrEmpty(e.Message) ? "WebSocket error" : e.Message;
		};
		mSocket.OnClose += (sender, e) =>
		{
			mIsConnected = false;
			if (!mClosedByUs) mClosed = e;
		};

		WebSocketSharp.WebSocket socket = mSocket;
		Task.Run(() =>
		{
			try
			{
				socket.Connect();
			}
			catch (Exception ex)
			{
				if (mError == null) mError = ex.Message;
			}
			mConnectDone = true;
		});

		while (!mIsConnected && mError == null && !mConnectDone && !mClosedByUs)
			yield return null;

		if (!mIsConnected && mError == null)
			mError = mClosedByUs ? "Connection closed" : "Connection failed: " + mUrl;
	}

	public void SendString(string str)
	{
		if (mSocket == null) return;
		try
		{
			mSocket.Send(str);
		}
		catch (Exception ex)
		{
			if (mError == null) mError = ex.Message;
		}
	}

	// The next received message, or null when none is waiting.
	public string RecvString()
	{
		string message;
		return mMessages.TryDequeue(out message) ? message : null;
	}

	public bool IsAlive()
	{
		return mSocket != null && mIsConnected && mSocket.ReadyState == WebSocketSharp.WebSocketState.Open;
	}

	public void Close()
	{
		mClosedByUs = true;
		mIsConnected = false;
		if (mSocket == null) return;
		try
		{
			mSocket.CloseAsync();
		}
		catch (Exception)
		{
		}
	}
}
