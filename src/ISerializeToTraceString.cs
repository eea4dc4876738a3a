/*
 * Renders a value as a string for trace output.
 */
namespace Lantenix.Common.Utilities
{
	public interface ISerializeToTraceString
	{
		string Serialize<T>(T value);
	}
}
