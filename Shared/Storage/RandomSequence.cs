using System;
using System.Globalization;

namespace Shared.Storage
{
	/// <summary>
	/// Ordered id that starts at a random value, so independently started sequences hardly ever
	/// meet; Next gives the following id.
	/// </summary>
	public sealed class RandomSequence : IComparable<RandomSequence>, IEquatable<RandomSequence>
	{
		static readonly Random Random = new Random();

		public long Value { get; }

		public RandomSequence(long value)
		{
			Value = value;
		}

		public static RandomSequence CreateNew()
		{
			lock (Random)
				return new RandomSequence((long)Random.Next(1, int.MaxValue) << 16);
		}

		public RandomSequence Next()
		{
			return new RandomSequence(Value + 1);
		}

		public int CompareTo(RandomSequence other)
		{
			return other == null ? 1 : Value.CompareTo(other.Value);
		}

		public bool Equals(RandomSequence other)
		{
			return other != null && other.Value == Value;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as RandomSequence);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
