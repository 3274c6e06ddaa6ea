/*
 * Holds a process-wide volatile telemetry flag, which BeginTelemetry sets to true.
 */
namespace Argon
{
    public static class TelemetryState
    {
        public static volatile bool Enabled = false;

        public static void BeginTelemetry()
        {
            Enabled = true;
        }
    }
}
