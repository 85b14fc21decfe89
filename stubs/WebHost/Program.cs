// Stand-in for xsp4, Mono's ASP.NET web server: Debian's mono-xsp4 4.2 aborts at start on Mono 6.8
// (TypeLoadException: Mono.Security no longer has the Mono.Security.Protocol.Tls types it names).
// It takes xsp4's arguments (--port, --root, --address, --nonstop) and serves the application
// folder over HTTP through System.Web's own hosting, as xsp4 does: the .ashx directives, Web.config
// and the assemblies in bin\. Plain HTTP only.
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace WebHost
{
	/// <summary>
	/// One request, answered into memory.
	/// </summary>
	public class Request : SimpleWorkerRequest
	{
		public readonly MemoryStream Body = new MemoryStream();
		public readonly ManualResetEvent Done = new ManualResetEvent( false );
		public int Status = 200;
		public string ContentType;

		public Request( string page, string query ) : base( page, query, new StringWriter() )
		{
		}

		public override void SendStatus( int statusCode, string statusDescription )
		{
			Status = statusCode;
		}

		public override void SendKnownResponseHeader( int index, string value )
		{
			if ( index == HeaderContentType )
				ContentType = value;
		}

		public override void SendResponseFromMemory( byte[] data, int length )
		{
			Body.Write( data, 0, length );
		}

		public override void EndOfRequest()
		{
			Done.Set();
		}
	}

	/// <summary>
	/// Lives in the application's domain and runs its requests.
	/// </summary>
	public class Host : MarshalByRefObject
	{
		public byte[] Process( string page, string query, out int status, out string contentType )
		{
			Request request = new Request( page, query );
			// The runtime may answer on another thread: wait for the end of the request.
			HttpRuntime.ProcessRequest( request );
			request.Done.WaitOne();
			status = request.Status;
			contentType = request.ContentType;
			return request.Body.ToArray();
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}

	public static class Program
	{
		public static int Main( string[] args )
		{
			int port = 8080;
			string root = ".";
			string address = "127.0.0.1";
			for ( int i = 0; i < args.Length; i++ )
			{
				switch ( args[i] )
				{
					case "--port": port = int.Parse( args[++i] ); break;
					case "--root": root = args[++i]; break;
					case "--address": address = args[++i]; break;
					case "--nonstop": break;
					default:
						Console.Error.WriteLine( "usage: WebHost.exe [--port N] [--root DIR] [--address A] [--nonstop]" );
						return 1;
				}
			}
			root = Path.GetFullPath( root );
			// The application's domain loads the host from the application's bin\, as xsp4 is
			// found in the GAC.
			string bin = Path.Combine( root, "bin" );
			Directory.CreateDirectory( bin );
			File.Copy( typeof( Program ).Assembly.Location, Path.Combine( bin, "WebHost.exe" ), true );
			Host host = (Host)ApplicationHost.CreateApplicationHost( typeof( Host ), "/", root );

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add( "http://" + address + ":" + port + "/" );
			listener.Start();
			Console.WriteLine( "Listening on address: " + address + ", port: " + port + ", root: " + root );
			while ( true )
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					int status;
					string contentType;
					byte[] body = host.Process( context.Request.Url.AbsolutePath.TrimStart( '/' ),
						context.Request.Url.Query.TrimStart( '?' ), out status, out contentType );
					context.Response.StatusCode = status;
					if ( contentType != null )
						context.Response.ContentType = contentType;
					context.Response.OutputStream.Write( body, 0, body.Length );
				}
				catch ( Exception e )
				{
					Console.Error.WriteLine( e );
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}
	}
}
