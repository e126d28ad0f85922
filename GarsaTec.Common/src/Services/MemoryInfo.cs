/*
 * Holds memory figures, with used memory taken as total minus free and two usage ratios.
 */
namespace GarsaTec.Common.Services
{
    public class MemoryInfo
    {
        public long FreeMemory { get; set; }
        public long MaxMemory { get; set; }

        public long TotalMemory { get; set; }

        public long UsedMemory
        {
            get
            {
                return TotalMemory - FreeMemory;
            }
        }

        /// <summary>
        /// A zero divisor gives NaN or infinity here, not an exception.
        /// </summary>
        public double HeapUsage() { return (double)UsedMemory / (double)TotalMemory; }
        public double Usage() { return (double)UsedMemory / (double)MaxMemory; }
    }
}
