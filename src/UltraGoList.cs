/*
 * Stores GameObjects along a line addressed by a signed integer index: index 0 lives in zero[0], a
 * negative n in down[-n], a positive n in up[n], so slot 0 of up and down stays unused. Add grows
 * the side lists on demand, but Get does not, so reading past the grown range throws. SpawnTile
 * records a pooled object placed at a 90-unit grid cell.
 */
using System.Collections.Generic;

using MarchingBytes;
using UnityEngine;
using System;


public class UltraGoList {
	Transform prefab;
	public List<GameObject> up;
	public List<GameObject> down;
	public List<GameObject> zero;
	
	public UltraGoList() {
		up = new List<GameObject>();
		down = new List<GameObject>();
		zero = new List<GameObject>();
		
		zero.Add(null);
		
		down.Add(null);
		up.Add(null);
		
		down.Add(null);
		up.Add(null);
		
		down.Add(null);
		up.Add(null);
		
		down.Add(null);
		up.Add(null);
	}
	
	public void Add(GameObject obj, int xx) {
		if (xx == 0){
			zero[0] = obj;
		}
		if (xx < 0){
			this.ResizeDown(-xx);
			down[-xx] = obj;
		}
		if (xx > 0){
			this.ResizeUp(xx);
			up[xx] = obj;
		}

	}
	
	public GameObject Get(int xx) {
		if (xx == 0){
			return zero[0];
		}
		if (xx < 0){
			return down[-xx];
		}
		return up[xx];
	}
	
	public void ResizeUp(int xx) {
		// Keeps three spare slots past xx; for example, xx=5 grows Count to 9, so indices up to 8
		// are valid.
		while (up.Count <= xx+3) {
			up.Add(null);
		}
	}
	
	public void ResizeDown(int xx) {
		while (down.Count <= xx+3) {
			down.Add(null);
		}
	}

	public void SpawnTile(string TileName, int xx, int yy, float rt){

		Add(EasyObjectPool.instance.GetObjectFromPool("Tile"+TileName+"Prefab", new Vector3((float)xx*90, 0.0f, (float)yy*90), Quaternion.Euler(0, rt, 0)),xx);
	}
	public void SpawnAsNull(string TileName, int xx, int yy, float rt) {
		Add(null, xx);
		GameObject vv = MonoBehaviour.Instantiate((Resources.Load ("Tile"+TileName+"Prefab")) as GameObject, new Vector3((float)xx*90, 0.0f, (float)yy*90), Quaternion.Euler(0, rt, 0)) as GameObject;
	}
	
	public int UpCount() {
		return up.Count;
	}
	
	public int DownCount() {
		return down.Count;
	}
}
