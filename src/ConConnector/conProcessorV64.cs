/*
 * Same reflection adapter, except that it creates prcProcessorTestingAppWrapper and leaves the
 * parameter map empty, so PreProcess sends no SetParameter calls.
 */
using System;

namespace Veltelio.Postprocessor.Main.Connector
{
	public class conProcessorV64 : conProcessorV60
	{
		protected override String ProcessorFullType
        {
            get 
            {
                return "Veltelio.Postprocessor.Main.Processor.prcProcessorTestingAppWrapper"; 
            }
        }

		protected override void FillReplacedMap()
        {
        }
    }
}
