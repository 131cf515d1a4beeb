/*
 * Collects compile-time settings shared across the program: build flags, product and version
 * strings, a machine limit of three for the base licence, unit labels, a setup password and two
 * numeric thresholds.
 */
namespace Norrozo
{
    using System;

    /// <summary>
    /// Const values are copied into every assembly that uses them at compile time, so changing one
    /// takes effect only after those assemblies are rebuilt.
    /// </summary>
    public class RunnerConstants
    {
        public const int BaseLicenseMaxMachines = 3;

        public const bool InBeta    = false;
        public const bool InDemo    = true;
        

        public const bool NoSplash  = false;
        public const bool DebugSuFile = false;
        public const bool DebugPingSuFile = false;

        public const string Version = "3.3.41";
        public const string ReleaseDate = "03/02/2017";

        public const string ProductName = "RunnerConnect";
        public const string LicensePrefix = "RUN2";

        public static DateTime StartTimeZero = new DateTime(2000, 1, 1, 0, 0, 0);

        public const string UdmKmh = "Km/h";
        public const string UdmMph = "Mph";
        public const string UdmKCal = "kcal";

        public const string MachineSetupPassword = "58610";

        public const int BpmMinimiPerAllarme = 40;

        public const double BpmMinimiPerGrafico = 30;

    }
}
