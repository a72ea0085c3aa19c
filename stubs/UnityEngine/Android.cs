// Stand-in for the Unity engine's Java bridge and the Android device's side of it (not Unity,
// not a device): the current activity, its toasts, and the ad library's device data.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        internal readonly string className;
        internal readonly object[] state;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            state = args;
        }

        public void Call(string methodName, params object[] args) => Call<object>(methodName, args);

        public T Call<T>(string methodName, params object[] args)
        {
            switch (className + "." + methodName)
            {
                case "com.unity3d.player.UnityPlayerActivity.getApplicationContext":
                    return (T)(object)new AndroidJavaObject("android.content.Context");
                case "com.unity3d.player.UnityPlayerActivity.runOnUiThread":
                    ((AndroidJavaRunnable)args[0])();
                    return default;
                case "android.widget.Toast.show":
                    Console.WriteLine("Toast: " + state[1]);
                    return default;
                case "com.selviro.adunitylib.Unity2AndroidAD.GetPhoneBaseData":
                    // Device id, then the device's make and system version.
                    string id = Environment.GetEnvironmentVariable("ANDROID_ID") ?? "5f0c3a9e21d4b786";
                    return (T)(object)(id + ",stand-in," + Environment.OSVersion.Version);
                default:
                    Console.WriteLine("Android " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
                    return default;
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            if (fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
            // Toast.LENGTH_LONG
            return (T)(object)1;
        }

        /// <summary>Toast.makeText(context, text, duration): a toast holding its text.</summary>
        public T CallStatic<T>(string methodName, params object[] args) => (T)(object)new AndroidJavaObject(className, args);
    }
}
