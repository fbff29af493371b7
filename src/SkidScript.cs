/*
 * Pooled skid trail: it returns to the pool when off screen and enables its trail two physics
 * steps after activation.
 */
using UnityEngine;

public class SkidScript : MonoBehaviour {

	private bool f;//first frame
	private bool z;//second frame

	void Start(){
	
	}
	
	void Update(){
	
	}
	
	void OnBecameInvisible(){
		// A negative time clears the trail before reuse.
		GetComponent<TrailRenderer>().time = -1;
		MarchingBytes.EasyObjectPool.instance.ReturnObjectToPool(gameObject);
	}

	void OnEnable(){
		f = true;
	}

	void FixedUpdate(){
		if(f){
			f = false;
			z = true;
		}else if(z){
			GetComponent<TrailRenderer>().time = 20;
			z = false;
		}
	}
}
