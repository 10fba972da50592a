// Stand-in for the PostTester, the test application of the product's maker that starts the connector and
// drives it over IPC; it cannot be had here. It plays the PostTester's side with the project's own
// conPostTester, conPostTesterMethods and conPostTesterProxy, and prints each event it receives.
// Arguments: connector exe, library folder, mode (V60, V62, V64, V66 or another), then option, source and
// output file triples; -window anywhere starts the connector with its log window.
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using Veltelio.Postprocessor.Main.Connector;

namespace Veltelio.Postprocessor.PostTester
{
	public class ptPostTester
	{
		public static int Main(String[] a_args)
		{
			bool bWindow = a_args.Contains("-window");
			String[] arrArgs = a_args.Where(a => a != "-window").ToArray();
			String sGuid = Guid.NewGuid().ToString("N");
			AutoResetEvent signal = new AutoResetEvent(false);

			conPostTester postTester = new conPostTester();
			postTester.OnLoad = () => { Print("OnLoad"); signal.Set(); };
			postTester.IsReady = a => { Print("IsReady {0}", a); signal.Set(); return true; };
			postTester.OnProgress = (a, b, c) => Print("OnProgress {0} {1} {2}", a, b, c);
			postTester.OnMessage = (a, b) => Print("OnMessage {0} {1}", a, b);
			postTester.OnError = (a, b, c) => { Print("OnError {0} {1} {2}", a, b, c); signal.Set(); };
			postTester.OnCompleted = (a, b, c, d) => { Print("OnCompleted {0} {1} {2} {3}", a, b, c, d); signal.Set(); };
			conPostTesterProxy.PostTester = postTester;

			IDictionary channelProperties = new Hashtable();
			channelProperties["portName"] = "Veltelio.PostTester" + sGuid;
			ChannelServices.RegisterChannel(new IpcChannel(channelProperties, null, null), false);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(conPostTesterMethods),
				"conPostTesterMethods.rem", WellKnownObjectMode.Singleton);

			String sArgs = "-guid " + sGuid + (bWindow ? " -window" : "");
			Process connector = Type.GetType("Mono.Runtime") == null
				? Process.Start(arrArgs[0], sArgs)
				: Process.Start("mono", "\"" + arrArgs[0] + "\" " + sArgs);
			if (Wait(signal, connector))
			{
				conConnectorMethods methods = (conConnectorMethods)Activator.GetObject(typeof(conConnectorMethods),
					"ipc://Veltelio.Connector" + sGuid + "/conConnectorMethods.rem");
				Call(() => methods.Initialize(arrArgs[1], (eExternalProcessorType)Enum.Parse(typeof(eExternalProcessorType), arrArgs[2])));
				if (Wait(signal, connector))
				{
					for (int i = 3; i + 2 < arrArgs.Length; i += 3)
					{
						Call(() => methods.ProcessOptfile(arrArgs[i], arrArgs[i + 1], arrArgs[i + 2]));
						Wait(signal, connector);
					}
					Call(methods.Ping);
					Call(methods.Destroy);
				}
			}
			connector.WaitForExit();
			Print("Connector ended");
			return 0;
		}

		private static bool Wait(AutoResetEvent a_signal, Process a_connector)
		{
			while (!a_signal.WaitOne(100))
				if (a_connector.HasExited)
					return false;
			return true;
		}

		private static void Call(Action a_call)
		{
			try
			{
				a_call();
			}
			catch (Exception e)
			{
				Print("Call failed: {0}", e.Message);
			}
		}

		private static void Print(String a_sFormat, params object[] a_arrParams)
		{
			Console.WriteLine(a_sFormat, a_arrParams);
		}
	}
}
