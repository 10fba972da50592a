/*
 * Entry point: reads -guid and -window from the command line, initializes the manager, then runs a
 * message loop until Application.Exit.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Veltelio.Postprocessor.Main.Connector
{
    public class conProgram
    {
        [STAThread]
        public static void Main(String[] a_args)
        {
            string guid = GetGuid(a_args);
            bool bWindow = a_args.Contains("-window");
            conManager manager = new conManager();
            // With -window, the form is attached before Initialize so that its first log lines
            // appear; without it, an empty ApplicationContext keeps the process alive with no
            // window.
            if (bWindow)
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                conMainForm form = new conMainForm();
                manager.MainForm = form;
                manager.Initialize(guid);

                Application.Run(form);

            }
            else
            {
                manager.Initialize(guid);
                Application.Run(new ApplicationContext());
            }
        }

        /// <summary>
        /// Stops one short of the end, so a trailing -guid has no value; for example,
        /// {"-guid","abc"} returns abc.
        /// </summary>
        private static String GetGuid(String[] a_args)
        {
            for (int i = 0; i < a_args.Length - 1; i++)
            {
                if (a_args[i].Equals("-guid"))
                    return a_args[i + 1];
            }
            return String.Empty;
        }
    }
}
