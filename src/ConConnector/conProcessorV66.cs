/*
 * Extends the V64 adapter: once the events are bound, it sets FailOnV48Optfiles to false when the
 * processor type has that property.
 */
using System.Linq;

namespace Veltelio.Postprocessor.Main.Connector
{
	public class conProcessorV66 : conProcessorV64
	{
        protected override void PostInit()
        {
            if (m_procType.GetProperties().Any(a => a.Name == "FailOnV48Optfiles"))
                m_procType.GetProperty("FailOnV48Optfiles").GetSetMethod().Invoke(m_processor, new object[] { false });
            
        }
    }
}
