// Stand-in for the postprocessor library processor.dll, an outside program of the product's maker that
// cannot be had here. It holds only the members the connector calls and does plain work on its input:
// each record (non-empty line) of the source file goes to the output file after a comment line for
// each parameter set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Veltelio.Postprocessor.Main.Processor
{
	public class prcProcessor
	{
		protected const int c_iStage = 1;
		protected Dictionary<String, String> m_parameters = new Dictionary<String, String>();
		protected bool m_bFailOnV48;

		public event Action<int, int, int> OnProgress;
		public event Action<int, String> OnMessage;
		public event Action<int, String, int> OnError;
		public event Action<int, int, int, int> OnCompleted;

		public String OptionFile { get; set; }
		public String SourceFile { get; set; }
		public String OutputFile { get; set; }

		public void SetParameter(String a_sName, String a_sValue)
		{
			m_parameters[a_sName] = a_sValue;
		}

		public void Process(object a_oArguments)
		{
			if (!File.Exists(OptionFile))
			{
				OnError(1, "Option file not found: " + OptionFile, c_iStage);
				return;
			}
			if (m_bFailOnV48 && File.ReadLines(OptionFile).FirstOrDefault() == "V48")
			{
				OnError(2, "V48 option file refused: " + OptionFile, c_iStage);
				return;
			}
			String[] arrRecords = File.ReadAllLines(SourceFile).Where(a => a.Trim().Length > 0).ToArray();
			OnMessage(0, "Option file " + Path.GetFileName(OptionFile));
			using (StreamWriter writer = new StreamWriter(OutputFile))
			{
				foreach (KeyValuePair<String, String> pair in m_parameters)
					writer.WriteLine("({0} {1})", pair.Key, pair.Value);
				for (int i = 0; i < arrRecords.Length; i++)
				{
					writer.WriteLine(arrRecords[i]);
					OnProgress(i + 1, arrRecords.Length, c_iStage);
				}
			}
			OnCompleted(arrRecords.Length, arrRecords.Length, c_iStage, 0);
		}
	}

	public class prcProcessorTestingAppWrapper : prcProcessor
	{
		public prcProcessorTestingAppWrapper()
		{
			m_bFailOnV48 = true;
		}

		public bool FailOnV48Optfiles { get { return m_bFailOnV48; } set { m_bFailOnV48 = value; } }
	}
}
