/*
 * Writes values whose type closes the same generic definition as T as the inner value returned by
 * the flatten delegate, and reads them back by deserializing the inner value and passing it to the
 * wrapper's constructor. The generic definition is taken from T once, when the converter is built,
 * and CanConvert compares every type against it. On read, an object shape around a simple inner
 * value is stepped into before deserializing.
 */
using Conditions;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;

namespace Lantenix.Common.NewtonSoft
{
    public class FlattenJsonConverter<T> : JsonConverter
    {
        private readonly Func<object, object> _flattenValue;
        private readonly JsonToken[] _tokensToSkip = { JsonToken.StartObject, JsonToken.PropertyName };
        /// <summary>
        /// GetGenericTypeDefinition throws for a non-generic T, so building the converter fails at
        /// once when T is not generic.
        /// </summary>
        private readonly Type _genericTypeDefinition = typeof(T).GetGenericTypeDefinition();

        public FlattenJsonConverter(Func<object, object> flattenValue)
        {
            _flattenValue = flattenValue;
            Condition.Requires(flattenValue, nameof(flattenValue)).IsNotNull();
        }

        public static void AddToDefaultSettings(Func<object, object> flattenValue)
        {
            // Any existing DefaultSettings factory is kept and called first, so earlier
            // configuration survives. A converter is added only when none of this closed type is
            // already present, so registering twice does not add a second one.
            var toDecorate = JsonConvert.DefaultSettings ?? (() => new JsonSerializerSettings());

            JsonConvert.DefaultSettings = () =>
            {
                var settings = toDecorate();

                if (!settings.Converters.OfType<FlattenJsonConverter<T>>().Any())
                {

                    settings.Converters.Add(new FlattenJsonConverter<T>(flattenValue));
                }

                return settings;
            };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {

            var flatVal = _flattenValue(value);
            // The first generic argument becomes the declared type, so for Wrapper<int> the
            // flattened value is written as an int.
            var underlying = value.GetType().GetGenericArguments().First();

            serializer.Serialize(writer, flatVal, underlying);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Exactly one argument is passed later, so the first constructor that has parameters
            // must take just the inner value.
            var constructor = objectType.GetConstructors().First(constructor => constructor.GetParameters().Any());

            var underlying = objectType.GetGenericArguments().First();

            // IConvertible types, Guid and F# unions of several cases (they have a nested type named
            // "Tags") count as simple.
            var isSimpleType = typeof(IConvertible).IsAssignableFrom(underlying) || underlying == typeof(Guid) || IsFSharpUnionType(underlying);

            // For simple inner types, leading StartObject and PropertyName tokens are skipped, so
            // both 5 and {"Value":5} read as the inner value 5.
            var steppedIntoObject = isSimpleType && reader.TokenType == JsonToken.StartObject;
            while (isSimpleType && _tokensToSkip.Contains(reader.TokenType))
                reader.Read();

            var value = serializer.Deserialize(reader, underlying);

            // After stepping into an object, its EndObject is read, so the reader is left on the
            // last token of the wrapper's own JSON.
            if (steppedIntoObject)
                reader.Read();

            return constructor.Invoke(new[] { value });
        }

        private bool IsFSharpUnionType(Type type)
        {
            return type.GetNestedType("Tags") != null;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType.IsGenericType && objectType.GetGenericTypeDefinition() == _genericTypeDefinition;
        }

    }
}
