using System.Diagnostics;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    /// <summary>
    /// It's for convenient results prepared by ProcessWorkingSet 
    /// calss - normally used with processes that can be multiplied.
    /// </summary>
    public class ProcessCounterValue : IProcessCounterValue
	{
        /// <summary>
        /// Stored unrounded; only the getter rounds.
        /// </summary>
        protected float _value;

        public int ProcessId { get; set; }

        /// <summary>
        /// Value of the associated process counter.
        /// </summary>
        public float Value
        {
            get
            {
                // Rounded on read, e.g. 12.3456 with DecimalPointDigit 2 gives 12.35; a negative
                // or above-15 digit count throws.
                return (float)System.Math.Round(_value, DecimalPointDigit);
            }

            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// Number of decimals to display/store for the value.
        /// </summary>
        public int DecimalPointDigit { get; set; }

        public PerformanceCounter Counter { get; set; }

        public override string ToString()
        {
            return string.Format("Process Id: {0}, Value: {1}", ProcessId, Value);
        }
    }
}
