/*
 * Chooses the constructor to use for a type: a single constructor carrying this attribute wins
 * regardless of its visibility; otherwise the type must have exactly one public or protected
 * instance constructor, and anything else throws InvalidOperationException.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace GarlaTro.Contracts.Builders
{
    [AttributeUsage(AttributeTargets.Constructor, Inherited = false, AllowMultiple = false)]
    public sealed class RegistrationConstructorAttribute : Attribute
    {
        public static ConstructorInfo GetConstructorInfo(Type type)
        {
            // Non-public constructors are included so a marked private constructor can be chosen;
            // static constructors are excluded by the Instance flag.
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            var registrationConstructors = constructors
                .Where(constructor => constructor.GetCustomAttributes(typeof(RegistrationConstructorAttribute), false).Length > 0)
                .ToList();

            if (registrationConstructors.Count == 1)
            {
                return registrationConstructors[0];
            }

            if (registrationConstructors.Count > 1)
            {
                throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "There can be just one constructor with RegistrationConstructorAttribute in type {0}.",
                        type));
            }

            // Without a marked constructor, only public and protected (IsFamily) constructors
            // qualify; private and internal ones are ignored. Example: one public and one private
            // constructor, none marked, selects the public one.
            var candidates = constructors.Where(constructor => constructor.IsPublic || constructor.IsFamily).ToArray();

            if (candidates.Length > 1)
            {
                throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "There should be exactly one public or internal constructor in type {0}.",
                        type));
            }

            // Reaching here means zero or one candidate, so SingleOrDefault returns null only for
            // zero, which throws with the same message as the too-many case.
            var result = candidates.SingleOrDefault();
            if (result == null)
            {
                throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "There should be exactly one public or internal constructor in type {0}.",
                        type));
            }

            return result;
        }
    }
}
