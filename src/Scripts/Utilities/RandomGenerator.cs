using System;
using System.Security.Cryptography;

namespace TarotCardGame.Utilities {
	/// <summary>
	/// Provides easy access to random numbers within any defined range
	/// </summary>
	public static class RandomGenerator {
		private static readonly RNGCryptoServiceProvider _generator = new();

        /// <summary>
        /// Return an int between the minimum and maximum values inclusively
        /// </summary>
        public static int NumberBetween(int minimumValue, int maximumValue) {
			// One byte gives only 256 possible inputs, 0 to 255.
			var randomNumber = new byte[1];
			_generator.GetBytes(randomNumber);
			var asciiValueOfRandomCharacter = Convert.ToDouble(randomNumber[0]);

			// We are using Math.Max, and substracting 0.00000000001, 
			// to ensure "multiplier" will always be between 0.0 and .99999999999
			// Otherwise, it's possible for it to be "1", which causes problems in our rounding.
			var multiplier = Math.Max(0, (asciiValueOfRandomCharacter / 255d) - 0.00000000001d);

			// Because we are calculating the possiblity for each number based on how many numbers are incldued in the range,
			// we dont need to subtract one, before adding one. They basically cancel out.
			var range = maximumValue - minimumValue + 1;

			// For 1..6, range is 6. Byte 0 gives 0, so the result is 1. Byte 255 gives a
			// multiplier just under 1, so floor(5.99...) is 5 and the result is 6.
			var randomValueInRange = Math.Floor(multiplier * range);

			return (int)(minimumValue + randomValueInRange);
		}

        /// <summary>
        /// Returns a float between the minimum and maximum values inclusively
        /// Generally should use an int instead.
        /// </summary>
		public static float NumberBetween(float minimumValue, float maximumValue) {
			var randomNumber = new byte[1];
			_generator.GetBytes(randomNumber);
			var asciiValueOfRandomCharacter = Convert.ToDouble(randomNumber[0]);

			// We are using Math.Max, and substracting 0.00000000001, 
			// to ensure "multiplier" will always be between 0.0 and .99999999999
			// Otherwise, it's possible for it to be "1", which causes problems in our rounding.
			var multiplier = Math.Max(0, (asciiValueOfRandomCharacter / 255d) - 0.00000000001d);

			// Because we are calculating the possiblity for each number based on how many numbers are incldued in the range,
			// we dont need to subtract one, before adding one. They basically cancel out.
			var range = maximumValue - minimumValue + 1;

			// Floored, so the result is always minimumValue plus a whole number. NumberBetween(0f,
			// 1f) returns only 0 or 1.
			double randomValueInRange = Math.Floor(multiplier * range);

			return (float)(minimumValue + randomValueInRange);
		}
	}
}
