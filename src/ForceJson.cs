/*
 * Holds one value, converts implicitly back to it, and prints it, or an empty string for null.
 */
namespace Lantenix.Common.NewtonSoft
{
	public class ForceJson<T>
	{
		public ForceJson(T value)
		{
			this.Value = value;
		}

		public T Value { get; }

		public static implicit operator T(ForceJson<T> forced)
		{
			return forced.Value;
		}

		public override string ToString()
		{
			return Value?.ToString() ?? string.Empty;
		}
	}
}
