/*
 * Tracks which big grid cells already hold a pooled tile, keyed by "x,y" text. SpawnTile takes a
 * "BigTile"+name+"Prefab" object, placed 360 units per cell, only when the cell is unmarked, and
 * Clean unmarks it so it can spawn again.
 */
using UnityEngine;
using System.Collections.Generic;
using MarchingBytes;

public class TilesBase
{	
	private Dictionary<string,bool> dict;
	private string key;
	
	public TilesBase ()
	{
		dict=new Dictionary<string, bool> ();	
	}
	
	public void SpawnTile (string name, int xx, int yy)
	{
		key=xx.ToString () + "," + yy.ToString ();
		
		if (dict.ContainsKey (key)) {
			if (!dict [key]) {
				dict [key] = true;		
				EasyObjectPool.instance.GetObjectFromPool("BigTile" + name + "Prefab",new Vector3(xx*360, 0f, yy*360), Quaternion.Euler(0f, 0f, 0f));
			}
		} else {
			dict.Add (key, true);
			EasyObjectPool.instance.GetObjectFromPool("BigTile" + name + "Prefab",new Vector3(xx*360, 0f, yy*360), Quaternion.Euler(0f, 0f, 0f));
		}
	}
	
	public void Clean(int xx, int zz)
	{
		key=xx.ToString () + "," + zz.ToString ();
		
		// The indexer adds the key when it is absent, so cleaning a cell that was never spawned
		// just marks it free.
		dict[key]=false;
	}
	
	public void ClearBase()
	{
	}
	
}
