/*
 * These integration tests start the connector executable and check the events it sends back over
 * IPC and the files it writes. Each test builds a conTestPostTester, which registers a channel for
 * a fresh guid and installs its recorder as the shared conPostTesterProxy.PostTester. Because that
 * proxy is shared, test parallelization is turned off for the assembly. Tests drive the connector
 * through conConnectorMethods and compare the ordered event strings that WaitFor returns. Input
 * files go into the test output folder, which is also the library folder passed to Initialize.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Veltelio.Postprocessor.Main.Connector.Tests
{
	public class conConnectorTests
	{
		protected static readonly String s_sFolder = conTestPostTester.s_sFolder;

		/// <summary>
		/// Overwrites any earlier file of that name, so tests can reuse names.
		/// </summary>
		protected static String WriteFile(String a_sName, String a_sText)
		{
			String sPath = Path.Combine(s_sFolder, a_sName);
			File.WriteAllText(sPath, a_sText);
			return sPath;
		}

		[Fact]
		public void StartTellsThePostTesterItHasLoaded()
		{
			using (conTestPostTester tester = new conTestPostTester())
			{
				tester.Start();
				Assert.False(tester.Connector.HasExited);
			}
		}

		[Fact]
		public void StartEndsWhenNoPostTesterListens()
		{
			// No channel listens for a fresh guid, so the connector is expected to exit by itself
			// within 20 seconds.
			Assert.True(conTestPostTester.StartConnector(Guid.NewGuid().ToString("N")).WaitForExit(20000));
		}

		[Fact]
		public void LogWindowShowsTheNewestLineFirstAndTheLibraryInItsTitle()
		{
			using (conTestPostTester tester = new conTestPostTester())
			{
				conMainForm form = new conMainForm();
				// This runs a conManager inside the test process so that its form can be
				// inspected; it reaches the tester's channel by guid.
				conManager manager = new conManager();
				manager.MainForm = form;
				manager.Initialize(tester.Guid);
				tester.WaitFor("OnLoad");
				tester.Methods.Initialize(s_sFolder, eExternalProcessorType.V60);
				manager.WriteLog("Line {0}", "one");
				tester.Methods.Ping();

				Assert.Equal("Connector to " + s_sFolder, form.Text);
				// The lines run newest first, so the first message, Loading..., comes last; the
				// trailing empty string comes from the final line break.
				Assert.Equal(new[] { "Connector is Ready", "Line one", "Loaded Library: " + s_sFolder + ".",
					"conProcessorV60 created.", "Loading...", "" }, form.TextBox.Lines);
				manager.Dispose();
			}
		}

		[Fact]
		public void InitializeIsAnsweredByIsReady()
		{
			using (conTestPostTester tester = new conTestPostTester())
			{
				tester.Start().Initialize(s_sFolder, eExternalProcessorType.V60);
				// WaitFor returns every event up to IsReady, and Start has already taken OnLoad.
				// So this also checks that nothing else arrived in between.
				Assert.Equal(new[] { "IsReady " + s_sFolder }, tester.WaitFor("IsReady"));
			}
		}

		[Fact]
		public void ProcessOptfileRelaysProgressAndCompletionAndWritesTheOutput()
		{
			using (conTestPostTester tester = new conTestPostTester())
			{
				String sOptfile = WriteFile("two.opt", "OPT\n");
				String sOutput = Path.Combine(s_sFolder, "two.out");
				conConnectorMethods connector = tester.Initialize(eExternalProcessorType.V60);
				// The blank middle line of the source is not counted, so progress runs 1 of 2 and
				// then 2 of 2.
				connector.ProcessOptfile(sOptfile, WriteFile("two.cl", "GOTO/1,2,3\n\nGOTO/4,5,6\n"), sOutput);

				Assert.Equal(new[] { "OnMessage 0 Option file " + Path.GetFileName(sOptfile),
					"OnProgress 1 2 1", "OnProgress 2 2 1", "OnCompleted 2 2 1 0" }, tester.WaitFor("OnCompleted"));
				// Four parenthesised parameter lines are expected ahead of the two records.
				Assert.Equal(new[] { "(PM 1.1.1111.1)", "(CD 01/01/01)", "(CT 00:00)", "(UC User)", "GOTO/1,2,3", "GOTO/4,5,6" },
					File.ReadAllLines(sOutput));
			}
		}

		[Fact]
		public void ProcessOptfileReportsAnExceptionAsAnError()
		{
			using (conTestPostTester tester = new conTestPostTester())
			{
				conConnectorMethods connector = tester.Initialize(eExternalProcessorType.V60);
				// The source file does not exist.
				connector.ProcessOptfile(WriteFile("missing.opt", "OPT\n"), Path.Combine(s_sFolder, "missing.cl"),
					Path.Combine(s_sFolder, "missing.out"));

				// The recorder writes OnError's arguments in the order first, third, second. So
				// this expects 0 in the first and third arguments and leaves the message free.
				Assert.StartsWith("OnError 0 0 ", Assert.Single(tester.WaitFor("OnError")));
			}
		}

		[Theory]
		[InlineData(eExternalProcessorType.V64, "OnError 2 1 ", null)]
		[InlineData(eExternalProcessorType.V66, "OnCompleted 1 1 1 0", "GOTO/1,2,3\n")]
		public void V64RefusesAndV66ProcessesAV48Optfile(eExternalProcessorType a_mode, String a_sEnd, String a_sOutput)
		{
			using (conTestPostTester tester = new conTestPostTester())
			{
				String sOutput = Path.Combine(s_sFolder, "v48.out");
				// The file is deleted first so that the null case can prove no output was written.
				File.Delete(sOutput);
				conConnectorMethods connector = tester.Initialize(a_mode);
				connector.ProcessOptfile(WriteFile("v48.opt", "V48\n"), WriteFile("v48.cl", "GOTO/1,2,3\n"), sOutput);

				// Splitting takes the event name from the expected text; Last is the event that
				// ended the wait.
				Assert.StartsWith(a_sEnd, tester.WaitFor(a_sEnd.Split(' ')[0]).Last());
				// A null expectation means no output file exists.
				Assert.Equal(a_sOutput, File.Exists(sOutput) ? File.ReadAllText(sOutput) : null);
			}
		}

		[Fact]
		public void InitializeWithAnUnsupportedModeEndsTheConnector()
		{
			using (conTestPostTester tester = new conTestPostTester())
			{
				// V40 is not a mode the connector accepts, so it is expected to exit.
				tester.Start().Initialize(s_sFolder, eExternalProcessorType.V40);
				Assert.True(tester.Connector.WaitForExit(20000));
			}
		}

		[Fact]
		public void DestroyEndsTheConnector()
		{
			using (conTestPostTester tester = new conTestPostTester())
			{
				tester.Initialize(eExternalProcessorType.V60).Destroy();
				Assert.True(tester.Connector.WaitForExit(20000));
			}
		}

		[Fact]
		public void PostTesterIsNotReadyWithoutAPredicate()
		{
			// A fresh conPostTester has no IsReady delegate; the proxy methods are called
			// in-process here, not over IPC.
			conPostTesterProxy.PostTester = new conPostTester();
			Assert.False(new conPostTesterMethods().IsReady(s_sFolder));
		}
	}
}
