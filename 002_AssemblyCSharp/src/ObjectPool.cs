/*
 * Reuses inactive copies of one prefab. Instantiate takes a pooled object when one is available
 * and otherwise creates a new one. Recycle deactivates an object and parks it under the pool.
 * Awake must run before either call.
 */
using System;
using UnityEngine;

public class ObjectPool : MonoBehaviour{
	
	public GameObject Prefab{
		get{return prefab;}
		set{prefab = value;}
	}
	
	public int Count{
        get{
		    return pool.Count;
        }
		//here for outside peeking
	}
	
	private GameObject prefab;
	private CustomQueue<GameObject> pool;

	public void Awake(){
		pool = new CustomQueue<GameObject>( 100 );
	}
	
	public GameObject Instantiate(Vector3 position, Quaternion rotation){
		GameObject obj;
		if(pool.Count < 1){
			obj = UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject;
		} else {
			obj = pool.Dequeue();
			obj.transform.parent = null;
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			obj.SetActive(true);
			// Unity runs Start only once per component, so the message is sent again to reset a
			// reused object.
			obj.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
		}

		return obj;
	}
	
	public void Recycle(GameObject obj){
		obj.SetActive(false);
		obj.transform.parent = transform;
		pool.Enqueue(obj);
	}
}
