/*
 * Writes F# union values as a JSON string taken from ToString, and reads them back by matching
 * that string against the public static properties of the target type.
 */
using Microsoft.FSharp.Core;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;

namespace Lantenix.Common.NewtonSoft
{
    public class FSharpCaseConverter : JsonConverter
    {
        public static void AddToDefaultSettings()
        {
            var toDecorate = JsonConvert.DefaultSettings ?? (() => new JsonSerializerSettings());

            JsonConvert.DefaultSettings = () =>
            {
                var settings = toDecorate();

                if (!settings.Converters.OfType<FSharpCaseConverter>().Any())
                {

                    settings.Converters.Add(new FSharpCaseConverter());
                }

                return settings;
            };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The value's ToString output is written as a plain JSON string.
            writer.WriteValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null reads as null.
            if (reader.TokenType == JsonToken.Null)
                return null;

            var unionCase = reader.Value.ToString();

            // Returns the value of the public static property whose name equals the string read.
            // First throws when no property has that name.
            return objectType.GetProperties(BindingFlags.Public | BindingFlags.Static).First(prop => prop.Name == unionCase).GetValue(null);
        }

        public override bool CanConvert(Type objectType)
        {
            // Generic types are never claimed, so generic unions go through the serializer's usual
            // handling.
            if (objectType.IsGenericType)
                return false;


            // A type is claimed only if its CompilationMapping attribute carries a flag argument
            // exactly equal to SumType. Any other flag value does not match.
            return objectType.CustomAttributes.Any(attr => attr.AttributeType == typeof(CompilationMappingAttribute) && attr.ConstructorArguments.Any(arg => arg.ArgumentType == typeof(SourceConstructFlags) && SourceConstructFlags.SumType == (SourceConstructFlags)arg.Value));
        }
    }
}
