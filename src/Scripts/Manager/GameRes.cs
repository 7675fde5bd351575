/*
 * Loads protobuf-serialized data tables from Resources and keeps each table's item list in a
 * dictionary keyed by item type, where other code reads it back by type. Init creates the
 * singleton once and then has the localization manager load its tables through LoadData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using ProtoBuf;

public class GameRes : LMMonoSignleton<GameRes>
{
	/// <summary>
	/// Dictionary<数据结构名，列表>  例如：Dictionary<LocalizationItem,List<LocalizationItem>>
	/// </summary>
	Dictionary<System.Type, object> mGameResDataBase = new Dictionary<System.Type, object>();
	
	public static void Init()
	{
		// If a GameRes already exists, including one placed in the scene, Initlize is skipped.
		if (LMMonoSignleton<GameRes>.GetInstanceWithoutCreate() == null)
		{
			LMMonoSignleton<GameRes>.GetInstance().Initlize();
		}
	}

	void Initlize()
	{
      
		LMMonoSignleton<LocManager>.GetInstance().Initlize();
	}

	/// <summary>
	/// 加载某一数据表
	/// </summary>
    /// mergeSameKey： true =同一数据类型的数据项合并成一个；false = 不合并
	/// <param name="strTableName"></param>
	public void LoadData<T, U>(string strTableName, bool mergeSameKey = false)
	{
		UnityEngine.Object asset = Resources.Load(strTableName);
		TextAsset binAsset = asset as TextAsset;
		if (binAsset != null)
		{
			byte[] binBuffer = binAsset.bytes; 
			MemoryStream ms = new MemoryStream(binBuffer);
			T t = Serializer.Deserialize<T>(ms);
			// T must expose a public property named mSzDataList that holds a List<U>; that list is
			// what gets stored.
			PropertyInfo listProperty = typeof(T).GetProperty("mSzDataList");
			object objList = listProperty.GetValue(t, null);
            // With merging on and a list already stored, the new items are appended to it;
            // otherwise the new list replaces any earlier one stored for U.
            if (this.mGameResDataBase.ContainsKey(typeof(U)) && mergeSameKey)
            {
                List<U> dataList = null;
                object tempData = null;
                List<U> tempDataList = objList as List<U>;
                if (this.mGameResDataBase.TryGetValue(typeof(U), out tempData))
                {
                    dataList = tempData as List<U>;
                    if (null != dataList)
                    {
                        dataList.AddRange(tempDataList);
                    }
                }
            }
            else
            {
                mGameResDataBase[typeof(U)] = objList;
            }
		}
		else
		{
			Debug.LogWarning("LoadData " + strTableName + " Error !!!  Please Check FileName!!!");
		}
	}


	// 查询某一类型的数据列表
	public List<T> GetData<T>()
	{
		// Returns null when nothing of this type was loaded or the stored object is not a List<T>.
		if (mGameResDataBase.ContainsKey(typeof(T)))
		{
			return mGameResDataBase[typeof(T)] as List<T>;
		}

		return null;
	}
}
