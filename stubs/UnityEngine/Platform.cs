// Stand-in for UnityEngine Android JNI (a device with a settable android_id), Social and UnityEngine.Rendering.
using System;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>Stand-in addition: the device behind AndroidJavaClass.</summary>
    public static class AndroidDevice
    {
        private static string _id;

        /// <summary>ANDROID_ID if set, else this setting, else an id made once and kept in persistentDataPath.</summary>
        public static string Id
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("ANDROID_ID");
                if (!string.IsNullOrEmpty(env)) return env;
                if (_id != null) return _id;
                string file = Path.Combine(Application.persistentDataPath, "android_id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
                return File.ReadAllText(file).Trim();
            }
            set { _id = value; }
        }
    }

    public class AndroidJavaObject
    {
        protected readonly string _name;

        public AndroidJavaObject(string className) { _name = className; }

        public T Call<T>(string methodName, params object[] args) { return (T)(object)new AndroidJavaObject(_name + "." + methodName + "()"); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName) { return (T)(object)new AndroidJavaObject(_name + "." + fieldName); }

        /// <summary>Knows Settings.Secure.getString(resolver, "android_id").</summary>
        public T CallStatic<T>(string methodName, params object[] args)
        {
            bool androidId = _name == "android.provider.Settings$Secure" && methodName == "getString" && args.Length == 2 && (string)args[1] == "android_id";
            return androidId ? (T)(object)AndroidDevice.Id : default;
        }
    }

    public static class Social
    {
        public static ILocalUser localUser { get; } = new LocalUser();

        private sealed class LocalUser : ILocalUser
        {
            public string userName => Environment.UserName;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>No value is used; it keeps the namespace that BiomeSelector names.</summary>
    public enum ShadowCastingMode
    {
    }
}
