/*
 * Bridges from C# to Android through Unity's Java interop. Both methods fetch the current Activity
 * from UnityPlayer's static currentActivity field. One posts a long Toast onto the Android UI
 * thread; the other invokes a named void method on that Activity. These calls only work in an
 * Android player.
 */
using UnityEngine;

public class AndroidMgr
{
    /// <summary>
    /// Android显示Toast弹窗
    /// </summary>
    /// <param name="message"></param>
    public static void ShowAndroidMessage(string message)
    {
        //使用Unity调用Android
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        //当前安卓的Activity
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        //显示Toast弹窗
        AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
        //谷歌推荐的异步UI主线程进行弹窗
        AndroidJavaObject context = jo.Call<AndroidJavaObject>("getApplicationContext");
        // The delegate runs later on the Android UI thread, so message, context and toast are
        // captured here and the method returns before the Toast appears.
        jo.Call("runOnUiThread", new AndroidJavaRunnable(delegate ()
        {
            toast.CallStatic<AndroidJavaObject>("makeText", context, message, toast.GetStatic<int>("LENGTH_LONG")).Call("show");
        }));
    }

    /// <summary>
    /// 调用Android的方法
    /// </summary>
    /// <param name="methodName">Android方法名</param>
    /// <param name="args">参数可写可不写 追加方式</param>
    public static void CallAndroidMethod(string methodName, params object[] args)
    {
        //使用Unity调用Android
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        //当前安卓的Activity
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // The Java method is resolved by name and by the runtime types of args; with no args the
        // zero-argument overload is called.
        jo.Call(methodName,args);
    }
}
