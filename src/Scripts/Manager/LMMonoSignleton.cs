/*
 * Generic singleton base: each component type T gets one static instance, either found in the
 * scene or created on a new persistent object, and it can later be destroyed together with any
 * object created for it.
 */
using UnityEngine;

public class LMMonoSignleton<T> : MonoBehaviour where T : Component
{ 
    private static T _instance;
    
    // 检查单例是否已经存在
	public static bool HasInstance()
	{
		return null != _instance;
	}

	// 获取单例，如果不存在则创建
	public static T GetInstance()
	{
		if (null == _instance)
		{
			// Reuse a T already present in the scene before creating a new one.
			_instance = UnityEngine.GameObject.FindObjectOfType(typeof(T)) as T;
			if (null == _instance)
			{
				GameObject objSys = new GameObject(typeof(T).Name);
				GameObject.DontDestroyOnLoad(objSys);
				_instance = objSys.AddComponent<T>();

				//防止自动生成的GameObject太乱
				GameObject objRoot = GameObject.Find("MonoSingletonRoot");
				if (null != objRoot)
				{
					objSys.transform.parent = objRoot.transform;
				}

				// Only auto-created objects are recorded here, so DestroyInstance can remove them
				// as well.
				LMMonoSignleton<T>._attachGameObject = objSys;
			}
		}
		return _instance;
	}

    // 仅仅返回已经存在的单例
    public static T GetInstanceWithoutCreate()
    {
        if (null == _instance)
        {
            _instance = GameObject.FindObjectOfType(typeof(T)) as T;
        }
        return _instance;
    }

	//销毁自动创建的单例
	static GameObject _attachGameObject = null;
	public static void DestroyInstance()
	{
		if (null != _instance)
		{
			GameObject.Destroy(_instance.gameObject);

		}
		_instance = null;
		if (null != _attachGameObject)
		{
			GameObject.Destroy(_attachGameObject);
		}
		_attachGameObject = null;
	}
}
