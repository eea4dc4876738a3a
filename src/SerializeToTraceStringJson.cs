/*
 * Renders any value as indented JSON through JsonConvert, so the default settings and converters
 * apply.
 */
using Newtonsoft.Json;

namespace Lantenix.Common.NewtonSoft
{
	public class SerializeToTraceStringJson : Lantenix.Common.Utilities.ISerializeToTraceString
	{
		public string Serialize<T>(T value)
		{
			return JsonConvert.SerializeObject(value, Formatting.Indented);
		}
	}
}
