/*
 * Keeps a reusable set of inactive copies of mObjectTemplate parented under the pool. Start calls
 * Reset, which builds defaultAmount copies. GetObj hands out the first free copy, still inactive,
 * or grows the array by one when none is free, and ReleaseObj deactivates the object and marks it
 * free again. When the array is longer than defaultAmount, the released object is instead
 * destroyed and its slot removed, so the pool shrinks back toward its default size. StayAlive
 * makes the pool and its copies, including ones created later, survive scene loads.
 */
using UnityEngine;

public class LolPool : MonoBehaviour
{
	[HideInInspector]
	public bool resistReleaseAll = false;

	private struct PoolObject
	{
		public GameObject obj;
		/// <summary>
		/// False while the object is handed out.
		/// </summary>
		public bool available;
	}
	
	
	
	public GameObject mObjectTemplate;
	public int defaultAmount = 10;
	private PoolObject[] poolObjects;
	
	private bool stayAlive = false;
	
	public void StayAlive()
	{
		stayAlive = true;
		DontDestroyOnLoad(this.gameObject);
		
		//If have pools, keep that alive too
		if (poolObjects != null)
		{
			for (int i = 0; i < poolObjects.Length; i++)
			{
				if (poolObjects[i].obj != null)
				{
					DontDestroyOnLoad(poolObjects[i].obj);
				}
			}
		}
	}
	
	public void Vanish()
	{
		if (poolObjects != null)
		{
			for (int i = 0; i < poolObjects.Length; i++)
			{
				if (poolObjects[i].obj != null)
				{
					Destroy(poolObjects[i].obj);
				}
			}
		}
		
		Destroy(this.gameObject);
	}
	
	void Start () 
	{
		Reset();
	}
	
	public void Reset()
	{
		// Destroys any existing copies before rebuilding, including ones currently handed out.
		if (poolObjects != null)
		{
			for (int i = 0; i < poolObjects.Length; i++)
			{
				if (poolObjects[i].obj != null)
				{
					Destroy(poolObjects[i].obj);
				}
			}
		}
		
		poolObjects = new PoolObject[defaultAmount];
		for (int i = 0; i < defaultAmount; i++)
		{
			poolObjects[i] = new PoolObject();
			poolObjects[i].available = true;
			poolObjects[i].obj = Instantiate(mObjectTemplate,Vector3.zero, Quaternion.identity) as GameObject;
			ActiveRecursively.Set(poolObjects[i].obj, false);
			poolObjects[i].obj.transform.parent = this.transform;
			
			//If should stay alive, make sure we set this on!
			if (stayAlive)
				DontDestroyOnLoad(poolObjects[i].obj);
			
		}
	}
	
	/// <summary>
	/// Callers receive the object inactive and must activate it themselves. For example, with
	/// defaultAmount 10 and all 10 handed out, an eleventh call adds an eleventh slot.
	/// </summary>
	public GameObject GetObj()
	{
		for (int i = 0; i < poolObjects.Length; i++)
		{
			if (poolObjects[i].available)
			{
				poolObjects[i].available = false;					
						return poolObjects[i].obj;
			}
		}

		//you haven't returned yet, that mean  pool is full! need to expand!
		PoolObject poolObj = new PoolObject();
		poolObj.available = false;
		poolObj.obj = Instantiate(mObjectTemplate,Vector3.zero, Quaternion.identity) as GameObject;
		ActiveRecursively.Set(poolObj.obj, false);
		poolObj.obj.transform.parent = this.transform;
			
		//If should stay alive, make sure we set this on!
		if (stayAlive)
			DontDestroyOnLoad(poolObj.obj);
		
		ArrayHelper.AddObjectToArray(poolObj, poolObjects, out poolObjects);
		
		return poolObj.obj;
	}
	
	public void ReleaseObj(GameObject obj)
	{
		bool cleanUp = false;
		
		for (int i = 0; i < poolObjects.Length; i++)
		{
			if (poolObjects[i].obj == obj)
			{
				ActiveRecursively.Set(poolObjects[i].obj, false);
				poolObjects[i].available = true;
				
				// For example, with 11 slots and defaultAmount 10, releasing any object destroys
				// that object and drops the array back to 10 slots.
				if (poolObjects.Length > defaultAmount)
				{
					Destroy(poolObjects[i].obj);
					ArrayHelper.RemoveIndexFromArray(i, poolObjects, out poolObjects);
					cleanUp  = true;
				}
				return;
			}
		}
		
		if (cleanUp)
			CleanUp();
			
	}
	
	/// <summary>
	/// Destroys and removes every handed-out slot. The index advances only past free slots, because
	/// a removal shifts the next slot into i.
	/// </summary>
	private void CleanUp()
	{
		for (int i = 0; i < poolObjects.Length; )
		{
			if (!poolObjects[i].available)
			{
				Destroy(poolObjects[i].obj);
				ArrayHelper.RemoveIndexFromArray(i, poolObjects, out poolObjects);
			} else 
				i++;
		}
	}
	
	public void ReleaseAll()
	{
		if (resistReleaseAll == false)
		{
			for (int i = 0; i < poolObjects.Length; i++)
			{
				ActiveRecursively.Set(poolObjects[i].obj, false);
				poolObjects[i].available = true;
			}
		}

	}
	
}
