/*
 * Holds values shared by the Eline translators. It maps analog range names to the codes stored in
 * binary records, defines two ElineType values that select device-specific records, and provides
 * Error, which writes a prefixed message to Trace and does not throw.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace ElveRo.PG5.SourceCodeCreater
{
	internal class ElineFileGeneratorHelper
	{
        /// <summary>
        /// Every code in this table is distinct, so the Rd methods can look up a name from its
        /// code. The keys are matched exactly, with the default comparer.
        /// </summary>
        internal readonly static Dictionary<string, int> AnalogRangeDictionary = new Dictionary<string, int>
        {
            {"0..10000",    0},
            {"-10000..10000",   1},
            {"-20000..20000",   2},
            {"pt1000",  4},
            {"ni1000",  5},
            {"ni1000ls",    6},
            {"r2500",   3},
            {"r7500",   7},
            {"r300k",   8}
        };

        internal const int ELINE_TYPE_PCD1F2611 = 11;
        internal const int ELINE_TYPE_PCD1G1100 = 2;

		internal static void Error(string msg)
		{
			msg = "Error in ElineCpuFilesGenerator: " + msg;
			Trace.WriteLine(msg);
		}
	}
}
