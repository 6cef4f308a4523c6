using UnityEngine;

/// <summary>
/// Keeps defaultAmount inactive copies of mObjectTemplate and grows on demand; extra objects beyond
/// defaultAmount are destroyed on release.
/// </summary>
public class LolPool : MonoBehaviour
{
	[HideInInspector]
	public bool resistReleaseAll = false;

	private struct PoolObject
	{
		public GameObject obj;
		public bool available;
	}
	
	
	
	public GameObject mObjectTemplate;
	public int defaultAmount = 10;
	private PoolObject[] cats;
	
	private bool stayAlive = false;
	
	/// <summary>
	/// Each pooled object has to be marked separately because DontDestroyOnLoad does not cover
	/// later-created copies; GetObj and Reset check stayAlive for that.
	/// </summary>
	public void StayAlive()
	{
		stayAlive = true;
		DontDestroyOnLoad(this.gameObject);
		
		//If have pools, keep that alive too
		if (cats != null)
		{
			for (int i = 0; i < cats.Length; i++)
			{
				if (cats[i].obj != null)
				{
					DontDestroyOnLoad(cats[i].obj);
				}
			}
		}
	}
	
	public void Vanish()
	{
		if (cats != null)
		{
			for (int i = 0; i < cats.Length; i++)
			{
				if (cats[i].obj != null)
				{
					Destroy(cats[i].obj);
				}
			}
		}
		
		Destroy(this.gameObject);
	}
	
	void Start () 
	{
		Reset();
	}
	
	/// <summary>
	/// Destroys whatever was pooled before and rebuilds exactly defaultAmount inactive copies under
	/// this transform.
	/// </summary>
	public void Reset()
	{
		if (cats != null)
		{
			for (int i = 0; i < cats.Length; i++)
			{
				if (cats[i].obj != null)
				{
					Destroy(cats[i].obj);
				}
			}
		}
		
		cats = new PoolObject[defaultAmount];
		for (int i = 0; i < defaultAmount; i++)
		{
			cats[i] = new PoolObject();
			cats[i].available = true;
			cats[i].obj = Instantiate(mObjectTemplate,Vector3.zero, Quaternion.identity) as GameObject;
			ActiveRecursively.Set(cats[i].obj, false);
			cats[i].obj.transform.parent = this.transform;
			
			//If should stay alive, make sure we set this on!
			if (stayAlive)
				DontDestroyOnLoad(cats[i].obj);
			
		}
	}
	
	/// <summary>
	/// Returns the first free object, still inactive; the caller must activate it. When none are
	/// free a new one is added and the pool grows by one.
	/// </summary>
	public GameObject GetObj()
	{
		for (int i = 0; i < cats.Length; i++)
		{
			if (cats[i].available)
			{
				cats[i].available = false;					
						return cats[i].obj;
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
		
		ArrayHelper.AddObjectToArray(poolObj, cats, out cats);
		
		return poolObj.obj;
	}
	
	public void ReleaseObj(GameObject cat)
	{
		bool cleanUp = false;
		
		for (int i = 0; i < cats.Length; i++)
		{
			if (cats[i].obj == cat)
			{
				ActiveRecursively.Set(cats[i].obj, false);
				cats[i].available = true;
				
				// Once the pool is above defaultAmount, a released object is destroyed and removed
				// instead of kept, shrinking the pool back.
				if (cats.Length > defaultAmount)
				{
					Destroy(cats[i].obj);
					ArrayHelper.RemoveIndexFromArray(i, cats, out cats);
					cleanUp  = true;
				}
				return;
			}
		}
		
		if (cleanUp)
			CleanUp();
			
	}
	
	private void CleanUp()
	{
		for (int i = 0; i < cats.Length; )
		{
			if (!cats[i].available)
			{
				Destroy(cats[i].obj);
				ArrayHelper.RemoveIndexFromArray(i, cats, out cats);
			} else 
				i++;
		}
	}
	
	public void ReleaseAll()
	{
		if (resistReleaseAll == false)
		{
			for (int i = 0; i < cats.Length; i++)
			{
				ActiveRecursively.Set(cats[i].obj, false);
				cats[i].available = true;
			}
		}

	}
	
}
