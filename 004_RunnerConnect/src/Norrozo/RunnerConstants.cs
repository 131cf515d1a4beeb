/*
 * Compile-time settings for the runner application: licence limit, build flags, product identity,
 * unit labels and heart-rate thresholds.
 */
using System;

namespace Norrozo
{
	public class RunnerConstants{		
		public const int BaseLicenseMaxMachines = 3;
		
		public const bool InBeta = false;
		public const bool InDemo = true;
		public const bool NoSplash = false;
		public const bool DebugSuFile = false;
		public const bool DebugPingSuFile = false;
		
		public const string Version = "3.3.52";
		public const string ReleaseDate = "16/08/2017";
		public const string ProductName = "RunnerConnect";
		public const string LicensePrefix = "RUN2";
		
		//Udm
		public const string UdmKmh = "Km/h";
		public const string UdmMph = "Mph";
		public const string UdmKCal = "kcal";

		public const string MachineSetupPassword = "<MACHINE_SETUP_PASSWORD>";
		
		/// <summary>
		/// A DateTime cannot be a const, so this is a static field; because it is not readonly
		/// either, it can be reassigned at run time.
		/// </summary>
		public static DateTime StartTimeZero = new DateTime(2000,01,01,0,0,0);
		
		public const int BpmMinimiPerAllarme = 40;  //Allarme se frequenza cardiaca è minore di
		/// <summary>
		/// Kept apart from the alarm threshold of 40; this one is 30 and typed as double.
		/// </summary>
		public const double BpmMinimiPerGrafico = 30;
	}

}
