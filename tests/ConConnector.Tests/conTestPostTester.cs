/*
 * Records, in order, the events the connector sends to the PostTester side, so that tests can wait
 * for them. The static constructor registers conPostTesterMethods once per process as a singleton
 * service. Each instance then installs its recorder delegates as the shared
 * conPostTesterProxy.PostTester and registers its own IPC channel named after a fresh guid. That
 * guid is passed to the connector as -guid and also names the connector's endpoint in Methods.
 * Dispose kills a connector that is still running and unregisters the channel.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace Veltelio.Postprocessor.Main.Connector.Tests
{
	// Plays the PostTester's part as a PostTester does: its own channel for one guid, with the events it receives in order.
	public class conTestPostTester : IDisposable
	{
		public static readonly String s_sFolder = AppDomain.CurrentDomain.BaseDirectory;
		public readonly String Guid = System.Guid.NewGuid().ToString("N");
		public Process Connector;
		protected BlockingCollection<String> m_events = new BlockingCollection<String>();
		protected IpcChannel m_channel;

		/// <summary>
		/// A static constructor runs once, so the well-known type is registered once for all
		/// instances.
		/// </summary>
		static conTestPostTester()
		{
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(conPostTesterMethods),
				"conPostTesterMethods.rem", WellKnownObjectMode.Singleton);
		}

		public conTestPostTester()
		{
			conPostTester postTester = new conPostTester();
			postTester.OnLoad = () => m_events.Add("OnLoad");
			postTester.IsReady = a => { m_events.Add("IsReady " + a); return true; };
			postTester.OnProgress = (a, b, c) => m_events.Add(String.Format("OnProgress {0} {1} {2}", a, b, c));
			postTester.OnMessage = (a, b) => m_events.Add(String.Format("OnMessage {0} {1}", a, b));
			// Arguments are written first, third, second.
			postTester.OnError = (a, b, c) => m_events.Add(String.Format("OnError {0} {2} {1}", a, b, c));
			postTester.OnCompleted = (a, b, c, d) => m_events.Add(String.Format("OnCompleted {0} {1} {2} {3}", a, b, c, d));
			conPostTesterProxy.PostTester = postTester;

			IDictionary channelProperties = new Hashtable();
			// A distinct channel name as well as port lets this channel register while another
			// instance's channel is still registered.
			channelProperties["portName"] = channelProperties["name"] = "Veltelio.PostTester" + Guid;
			m_channel = new IpcChannel(channelProperties, null, null);
			ChannelServices.RegisterChannel(m_channel, false);
		}

		public static Process StartConnector(String a_sGuid)
		{
			String sExe = Path.Combine(s_sFolder, "ConConnector.exe");
			// Under Mono the exe runs through the mono runtime, with its path quoted in case it
			// contains spaces.
			return Type.GetType("Mono.Runtime") == null
				? Process.Start(sExe, "-guid " + a_sGuid)
				: Process.Start("mono", "\"" + sExe + "\" -guid " + a_sGuid);
		}

		// Starts the connector for this guid and waits until it has loaded.
		public conConnectorMethods Start()
		{
			Connector = StartConnector(Guid);
			WaitFor("OnLoad");
			return Methods;
		}

		// Starts the connector, initializes it with the library in a_mode and waits until it is ready.
		public conConnectorMethods Initialize(eExternalProcessorType a_mode)
		{
			conConnectorMethods connector = Start();
			connector.Initialize(s_sFolder, a_mode);
			WaitFor("IsReady");
			return connector;
		}

		public conConnectorMethods Methods
		{
			get
			{
				// GetObject only builds a proxy; calls through it fail until the connector has
				// opened its channel.
				return (conConnectorMethods)Activator.GetObject(typeof(conConnectorMethods),
					"ipc://Veltelio.Connector" + Guid + "/conConnectorMethods.rem");
			}
		}

		// Takes the events received until one that starts with a_sPrefix, and returns them all.
		public List<String> WaitFor(String a_sPrefix)
		{
			List<String> taken = new List<String>();
			String sEvent;
			// Each next event may take up to 20 seconds; on timeout the exception lists what did
			// arrive.
			while (m_events.TryTake(out sEvent, 20000))
			{
				taken.Add(sEvent);
				if (sEvent.StartsWith(a_sPrefix))
					return taken;
			}
			throw new TimeoutException(a_sPrefix + " not received, only: " + String.Join(", ", taken));
		}

		public void Dispose()
		{
			// Killing a connector left running keeps it from outliving the test.
			if (Connector != null && !Connector.HasExited)
				Connector.Kill();
			ChannelServices.UnregisterChannel(m_channel);
		}
	}
}
