/*
 * Resolves contracts so that F# union types get the case-name converter attached, and every other
 * type is handed to the successor resolver.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace Lantenix.Common.NewtonSoft
{
	public class FSharpCaseContractResolver : DefaultContractResolver
	{
		readonly FSharpCaseConverter _converter = new FSharpCaseConverter();
		readonly IContractResolver _successor;


		public FSharpCaseContractResolver(IContractResolver successor)
		{
			_successor = successor;
		}

		public override JsonContract ResolveContract(Type type)
		{
			// Only union types use this resolver's own base resolution.
			if (!_converter.CanConvert(type))
			{
				return _successor.ResolveContract(type);
			}


			var contract = base.ResolveContract(type);


			contract.Converter = _converter;

			return contract;
		}

	}
}
