// Error reporting used by the chip definition, application data and thermal compensation
// readers, written from those callers: each error is written to the trace listeners.
using System;
using System.Diagnostics;

namespace Pelmemex.VelnoRia.ErrorHandle
{
	public enum eAcqERROR
	{
		AppDataLogicErr,
		AppDataFileRetrieveErr,
		ACQUISITION_PARSECFGFILE_FAILED,
		ACQUISITION_LOADCFGFILE_FAILED,
		en_ACQ_ERR_THERMAL_COMPENSATION_PARSE_FILE_FAIL
	}

	public static class ErrorHandlingManager
	{
		public static void ErrorLog(eAcqERROR error, string message)
		{
			Trace.WriteLine(string.Format("{0}: {1}", error, message));
		}
	}
}
