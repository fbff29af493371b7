using UnityEngine;

using System.Collections.Generic;
using MarchingBytes;

public class Example : MonoBehaviour {
	//Used to hold all GOs spawn on this example scene
	private List<GameObject> goList = new List<GameObject>();
	public string poolName; 

	// Example action to get the GO from the pool
	public void CreateFromPoolAction(){
		GameObject MyNewGO = EasyObjectPool.instance.GetObjectFromPool(poolName, Vector3.zero, Quaternion.identity);
		
		// Unity objects test false when null or destroyed, so only live ones are tracked.
		if(MyNewGO){
			goList.Add(MyNewGO);
		}
	}
	
	// Example action to return the GO back to the pool
	public void ReturnToPoolAction(){
		for (int i=0; i<goList.Count; i++){
			EasyObjectPool.instance.ReturnObjectToPool(goList[i]);
		}
		
		// Prevents returning the same objects twice.
		goList.Clear();
	}
}
