/*
 * Holds a serializable pair of float bounds and tests values against them.
 */
using System;


namespace MeltaRa.Utillities {
    /// <summary>
    /// A container for min and max float values
    /// </summary>
	[Serializable]
	public class Range
	{
        /// <summary>
        /// Minimum of the range
        /// </summary>
        public float Min;

        /// <summary>
        /// Maximum of the range
        /// </summary>
        public float Max;


        /// <summary>
        /// Default constructor with empty Min and Max.
        /// </summary>
        public Range()
		{
		}
        
        /// <summary>
        /// Both ends are inclusive: with Min 2 and Max 5, the value 5 passes. If Min is greater
        /// than Max, nothing passes, and a new Range passes only 0.
        /// </summary>
        public bool WithinRange(float value)
        {
            return (Min <= value & Max >= value);
        }
	}
}
