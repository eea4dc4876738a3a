/*
 * Wires the wrapper converter into contract resolution: types it claims get a contract built here
 * with that converter attached, and every other type is resolved by the successor resolver.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Lantenix.Common.NewtonSoft
{
	public class FlattenJsonContractResolver<T> : DefaultContractResolver
	{
		readonly FlattenJsonConverter<T> _converter;
		readonly IContractResolver _successor;


		public FlattenJsonContractResolver (IContractResolver successor, Func<object, object> flattenValue) {
			_successor = successor;
			_converter = new FlattenJsonConverter<T> (flattenValue);
		}

		public override JsonContract ResolveContract(Type type)
		{
			// Types the converter does not claim go straight to the successor, so its settings and
			// any converters it applies still govern them.
			if (!_converter.CanConvert(type))
			{
				return _successor.ResolveContract(type);
			}


			var contract = base.ResolveContract(type);


			// Setting the converter on the contract makes the serializer use it for every value of
			// that wrapper type.
			contract.Converter = _converter;

			return contract;
		}



	}
}
