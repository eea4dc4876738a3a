/*
 * Stand-in for the Conditions NuGet package, which is not served here: only the argument check
 * that the library calls, Condition.Requires(value, name).IsNotNull().
 */
using System;

namespace Conditions
{
    public static class Condition
    {
        public static ConditionValidator<T> Requires<T>(T value, string argumentName)
        {
            return new ConditionValidator<T>(value, argumentName);
        }
    }

    public class ConditionValidator<T>
    {
        private readonly T _value;
        private readonly string _argumentName;

        public ConditionValidator(T value, string argumentName)
        {
            _value = value;
            _argumentName = argumentName;
        }

        public ConditionValidator<T> IsNotNull()
        {
            if (_value == null)
                throw new ArgumentNullException(_argumentName);

            return this;
        }
    }
}
