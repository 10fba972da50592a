/*
 * Base class that starts a 180000 ms (three-minute) timer on construction; subclasses handle each
 * tick by overriding m_timer_Elapsed.
 */
using System;
using System.Timers;


namespace Veltelio.Postprocessor.Main.Connector
{
    public abstract class conRemotingPinger : MarshalByRefObject
    {
        public conRemotingPinger()
        {
            m_timer.Elapsed += new ElapsedEventHandler(m_timer_Elapsed);
            m_timer.Start();
        }
        protected abstract void m_timer_Elapsed(object sender, ElapsedEventArgs e);
        protected Timer m_timer = new Timer(180000);
    }
}
