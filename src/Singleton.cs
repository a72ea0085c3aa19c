/*
 * Two singleton bases: Singleton<T> lazily creates a plain object with double-checked locking, and
 * UnitySingleton<T> finds or creates a component that survives scene loads. Each closed generic
 * type has its own static instance.
 */
using UnityEngine;

public abstract class Singleton<T> where T : new()
{
    private static T _instance;
    private static object mutex = new object();

    public static T instance
    {
        get
        {
            // The outer check skips the lock once the instance exists; the inner check stops a
            // thread that waited on the lock from creating a second instance.
            if (_instance == null)
            {
                //加锁保证只创建一次
                lock (mutex)
                {
                    if (_instance == null)
                    {
                        _instance = System.Activator.CreateInstance<T>();
                    }
                }
            }
            return _instance;
        }
    }

    protected Singleton()
    {
    }
}

public class UnitySingleton<T> : MonoBehaviour where T:Component
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // Lookup order: the instance cached by Awake or a previous get, then any active object
            // of type T in the scene, then a new object named after T.
            if (_instance == null)
            {
                // 在场景中查找(如果进入场景忘记插入该脚本的预制体，此处会默认插入该脚本的预制体)
                _instance = FindObjectOfType(typeof(T)) as T;
                if (_instance == null)
                {
                    //如果没有检测到 就动态创建一个在场景中查找
                    GameObject go = new GameObject();
                    _instance = (T) go.AddComponent(typeof(T));
                    //物体不会再删除
                    DontDestroyOnLoad(go);
                    //获取脚本的名称 并给物体取名
                    go.name = typeof(T).Name;
                }
            }
            return _instance;
        }
    }

    public virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // The first instance to wake keeps itself; any later copy destroys its whole object, so
        // other components on it go too.
        if (_instance == null)
        {
            _instance = this as T;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
