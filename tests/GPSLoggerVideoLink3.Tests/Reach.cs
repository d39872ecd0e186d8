/*
 * Reflection helpers that read a field or call a method by name on any object, including
 * non-public instance members. Tests use them to fire the mouse handlers of a control directly.
 */
using System;
using System.Reflection;

namespace GPSLoggerVideoLink3.Tests
{
    /// <summary>
    /// Reaches the private fields and handlers of the windows, as their events do.
    /// </summary>
    public static class Reach
    {
        private const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, ANY).GetValue(target);
        }

        public static object call(object target, string name, params object[] arguments)
        {
            Type type = target.GetType();
            // DeclaredOnly hides inherited members, so the search walks up from the runtime type
            // to the first class that declares the name. This is how protected handlers such as
            // OnMouseMove on a base control are reached.
            while (type.GetMethod(name, ANY | BindingFlags.DeclaredOnly) == null)
            {
                type = type.BaseType;
            }
            return type.GetMethod(name, ANY | BindingFlags.DeclaredOnly).Invoke(target, arguments);
        }
    }
}
