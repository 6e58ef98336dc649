// Stand-in for Xamarin.Forms as the app uses it: Device (main-thread queue, OpenUri, Idiom), Forms.Init and DependencyService over [assembly: Dependency] registrations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }

    public static class Device
    {
        public static TargetIdiom Idiom => TargetIdiom.Phone;
        public static void BeginInvokeOnMainThread(Action action) => Android.App.UiThread.Post(action);
        public static void OpenUri(Uri uri)
        {
            // Xamarin.Forms has no platform services to open a link with until Forms.Init.
            if (!Forms.IsInitialized) throw new InvalidOperationException("You must call Xamarin.Forms.Forms.Init() prior to using it.");
            Console.WriteLine("open uri: " + uri);
        }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static void Init(Android.Content.Context activity, Android.OS.Bundle bundle) => IsInitialized = true;
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; }
    }

    // One instance per implementing type, found through the loaded assemblies' [assembly: Dependency(typeof(X))].
    public static class DependencyService
    {
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static T Get<T>() where T : class
        {
            lock (instances)
            {
                if (instances.TryGetValue(typeof(T), out var known)) return (T)known;
                var type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>())
                    .Select(d => d.Implementor)
                    .FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                if (type == null) return null;
                if (!instances.TryGetValue(type, out var instance)) instances[type] = instance = Activator.CreateInstance(type);
                instances[typeof(T)] = instance;
                return (T)instance;
            }
        }
    }
}
