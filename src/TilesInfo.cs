using UnityEngine;
using System.Collections.Generic;
using MarchingBytes;

// a dictionary saves all existing tiles "on field" 
// with their name, lock type, parent tile and rotation as well as its game object
public class TilesInfo
{
		/// <summary>
		/// All dictionaries share one key, x and y joined as text with a comma: cell (3,12) gives
		/// "3,12".
		/// </summary>
		public Dictionary<string,int> RotationDictionary; 
		public Dictionary<string,string> NameDictionary;
		public Dictionary<string,GameObject> ObjectDictionary; 
		public Dictionary<string,bool> LockedDictionary;
		public Dictionary<string,string> ParentDictionary;
		
		/// <summary>
		/// Scratch state shared by SpawnTile and SumTiles; SumTiles hands back its result through
		/// sn, srt and SpawnNew.
		/// </summary>
		private int sabjrt;
		private string sabjname;
		private string parentkey;
		private string key;
		private string sn;
		private int srt;
		private bool SpawnNew;
		
		public TilesInfo ()
		{
				RotationDictionary = new Dictionary<string, int> ();
				NameDictionary = new Dictionary<string, string> ();
				ObjectDictionary = new Dictionary<string, GameObject> ();
				LockedDictionary = new Dictionary<string, bool> ();
				ParentDictionary = new Dictionary<string, string> ();
		}
		
		// gives the name of the tile at certain position
		public string GetName (int xx, int yy)
		{
				key = xx.ToString () + "," + yy.ToString ();
				if (NameDictionary.ContainsKey (key)) {
						return NameDictionary [key];
				} else {
						return null;
				}
		}
		
		// gives its rotation
		public int GetRotation (int xx, int yy)
		{
				key = xx.ToString () + "," + yy.ToString ();
				if (RotationDictionary.ContainsKey (key)) {
						return RotationDictionary [key];
				} else {
						// Rotations are stored in degrees (0, 90, 180, 270), so -1 marks a cell
						// with no tile.
						return -1;
				}
		}
		// spawn new tile at certain position and rotation
		// but it will first check if there are existing tiles there, so that it knows whether combining two into one is needed
		public void SpawnTile (string TileName, int px, int py, int xx, int yy, int rt)
		{
				
				// if we think we need to spawn
				SpawnNew = true;
				
				key = xx.ToString () + "," + yy.ToString ();
				parentkey = px.ToString () + "," + py.ToString ();
				
				if (NameDictionary.ContainsKey (key)) {
						
						// get the name and rotation of the existing tile
						sabjname = NameDictionary [key];
						// SpawnRawTile always writes name and rotation together, so this key
						// exists whenever the name does.
						sabjrt = RotationDictionary [key];
						
						// dont need to really spawn anything
						if (TileName == "Empty") {
								SpawnNew = false;
								// obstructing tile is empty, then just spawn what we want as it is
						} else if (sabjname == "Empty") {
								sn = TileName;
								srt = rt;
								// see what we need to spawn by using the function below
								// we give it the name and rotation of the tile to be building on (saneighbour whatever)
								// and the name and rotation of the tile we are going to place
						} else {
								SumTiles (TileName, rt, sabjname, sabjrt);
						}
						
						// Ok, we determined at least we need to spawn something
						if (SpawnNew) {
								
								// record the "parent to be" of this tile, used by the spell mechanism
								if (!ParentDictionary.ContainsKey (key)) {
										// The parent is recorded only when something is actually
										// spawned; a rejected merge leaves the old parent.
										ParentDictionary.Add (key, parentkey);
								} else {
										ParentDictionary [key] = parentkey;
								}
								
								// return the existing tile back to pool and record the new information in the dictionary
								// so that it is "killed"
								EasyObjectPool.instance.ReturnObjectToPool (ObjectDictionary [key]);
								// The old object goes back to the pool first, because SpawnRawTile
								// overwrites its ObjectDictionary entry.
								SpawnRawTile (sn, xx, yy, srt);
						}

						// if there is no existing tile here, this is much easier
				} else {
						if (!ParentDictionary.ContainsKey (key)) {
								ParentDictionary.Add (key, parentkey);
						} else {
								ParentDictionary [key] = parentkey;
						}
						SpawnRawTile (TileName, xx, yy, rt);
				}
		}
		
		// recombine tile at the certain position according to
		// existing tiles and tile types
		public void SpawnTileInstead (string TileName, int xx, int yy, int rt)
		{
				// Replaces the tile as given, without merging and without touching the parent
				// record.
				key = xx.ToString () + "," + yy.ToString ();
				
				// better have something to replace though
				if (NameDictionary.ContainsKey (key)) {
						EasyObjectPool.instance.ReturnObjectToPool (ObjectDictionary [key]);
						SpawnRawTile (TileName, xx, yy, rt);
				}
		}
		
		// given the name and rotation of the tile to be building on and the name and rotation of the tile we are going to place
		// return what we need to spawn through assigning http://forum.unity3d.com/threads/156889-Returning-multiple-results-from-function
		// and "not spawn" (thus, SpawnNew = false)
		public void SumTiles (string TileName, int rt, string sabjname, int sabjrt)
		{

				if (sabjname == "Empty") {
						sn = TileName;
						srt = rt;
				} else if (TileName == "Empty") {
						SpawnNew = false;
				} else if (TileName == "Forward") {
						if (sabjname == "Forward") {
								// Two straights on the same axis (rotations 0 or 180 apart) add no
								// exit, so nothing is spawned.
								if (rt == sabjrt || rt == sabjrt - 180 || rt == sabjrt + 180) {
										SpawnNew = false;
								} else {
										sn = "Crossroad";
										srt = rt;
								}
						} else if (sabjname == "Turn") {
								sn = "Tripleroad";
								// Straight over a turn gives a three-way piece: rt 0 on a turn at
								// 90 yields rotation 0, at 0 yields 180.
								if (rt == 0 || rt == 180) {
										if (sabjrt == 90 || sabjrt == 180) {
												srt = 0;
										} else {
												srt = 180;
										}
								} else if (sabjrt == 0 || sabjrt == 90) {
										srt = 270;
								} else {
										srt = 90;
								}
						} else if (sabjname == "Crossroad") {
								// A crossroad already has every exit, so nothing is spawned.
								SpawnNew = false;
						} else if (sabjname == "Tripleroad") {
								if (rt == sabjrt || rt == sabjrt - 180 || rt == sabjrt + 180) {
										SpawnNew = false;
								} else {
										sn = "Crossroad";
										srt = rt;
								}
						}
				} else if (TileName == "Turn") {
						if (sabjname == "Forward") {
								sn = "Tripleroad";
								if (sabjrt == 0 || sabjrt == 180) {
										if (rt == 90 || rt == 180) {
												srt = 0;
										} else {
												srt = 180;
										}
								} else if (rt == 90 || rt == 0) {
										srt = 270;
								} else {
										srt = 90;
								}
						} else if (sabjname == "Turn") {
								// The same turn adds no side; turns 180 apart cover all four sides and
								// make a crossroad.
								if (rt == sabjrt) {
										SpawnNew = false;
								} else if (rt == sabjrt - 180 || rt == sabjrt + 180) {
										sn = "Crossroad";
										srt = rt;
								} else {
										sn = "Tripleroad";
										if (sabjrt == 90 && rt == 180 || rt == 90 && sabjrt == 180) {
												srt = 0;
										} else if (sabjrt == 180 && rt == 270 || rt == 180 && sabjrt == 270) {
												srt = 90;
										} else if (sabjrt == 0 && rt == 270 || rt == 0 && sabjrt == 270) {
												srt = 180;
										} else if (sabjrt == 0 && rt == 90 || rt == 0 && sabjrt == 90) {
												srt = 270;
										}
								}
						} else if (sabjname == "Crossroad") {
								SpawnNew = false;
						} else if (sabjname == "Tripleroad") {
								// E.g. a turn at 90 or 180 over a three-way piece at 180 gives a
								// crossroad.
								if (rt == sabjrt || rt == sabjrt + 270 || rt == sabjrt - 90) {
										sn = "Crossroad";
										srt = rt;
								} else {
										SpawnNew = false;
								}
						}
				} else if (TileName == "Crossroad") {
						// A placed crossroad always replaces what is there, keeping its own
						// rotation.
						sn = "Crossroad";
						srt = rt;
				} else if (TileName == "Tripleroad") {
						if (sabjname == "Forward") {
								// A straight 90 or 270 degrees off the three-way piece fills the
								// open side.
								if (sabjrt == rt - 90 || sabjrt == rt + 90 || sabjrt == rt - 270 || sabjrt == rt + 270) {
										sn = "Crossroad";
										srt = rt;
								} else {
										sn = "Tripleroad";
										srt = rt;
								}
						} else if (sabjname == "Turn") {
								if (sabjrt == rt || sabjrt == rt + 270 || sabjrt == rt - 90) {
										sn = "Crossroad";
										srt = rt;
								} else {
										sn = "Tripleroad";
										srt = rt;
								}
						} else if (sabjname == "Crossroad") {
								SpawnNew = false;
						} else if (sabjname == "Tripleroad") {
								// Two three-way pieces with different rotations together open all
								// four sides.
								if (rt != sabjrt) {
										sn = "Crossroad";
										srt = rt;
								} else {
										SpawnNew = false;
								}
						}
				}
		}
		
		// directly add a object to dictionary
		// but the position and rotation is related to xx and yy in a way
		public void SpawnRawTile (string TileName, int xx, int yy, int rt)
		{
				key = xx.ToString () + "," + yy.ToString ();
				
				if (!NameDictionary.ContainsKey (key)) {
						NameDictionary.Add (key, TileName);
						RotationDictionary.Add (key, rt);
						// xx maps to world z and yy to world x, 90 units per cell: (2,3) lands at
						// (270, 0, 180).
						ObjectDictionary.Add (key, EasyObjectPool.instance.GetObjectFromPool ("Tile" + TileName + "Prefab", new Vector3 (yy * 90, 0f, xx * 90), Quaternion.Euler (0f, rt, 0f)));
				} else {
						NameDictionary [key] = TileName;
						RotationDictionary [key] = rt;
						ObjectDictionary [key] = EasyObjectPool.instance.GetObjectFromPool ("Tile" + TileName + "Prefab", new Vector3 (yy * 90, 0f, xx * 90), Quaternion.Euler (0f, rt, 0f));
				}
		}
		
		// clean the tile information
		public void Clean (int xx, int yy)
		{
				key = xx.ToString () + "," + yy.ToString ();
				
				// Lock and parent entries are kept, and the object is not returned to the pool
				// here.
				NameDictionary.Remove (key);
				RotationDictionary.Remove (key);
				ObjectDictionary.Remove (key);
		}
		
		// lock, unlock, IsLocked are used to determine is a certain tile is locked, if it is, it can not move/rotate
		public void Lock (int xx, int yy)
		{
				key = xx.ToString () + "," + yy.ToString ();
				
				if (!LockedDictionary.ContainsKey (key)) {
						LockedDictionary.Add (key, true);
				} else {
						LockedDictionary [key] = true;
				}
		}
		
		public void Unlock (int xx, int yy)
		{
				key = xx.ToString () + "," + yy.ToString ();
				
				if (!LockedDictionary.ContainsKey (key)) {
						LockedDictionary.Add (key, false);
				} else {
						LockedDictionary [key] = false;
				}
		}
		
		public bool IsLocked (int xx, int yy)
		{
				key = xx.ToString () + "," + yy.ToString ();
				
				// A cell never locked or unlocked counts as unlocked.
				if (!LockedDictionary.ContainsKey (key)) {
						return false;
				} else {
						return LockedDictionary [key];
				}
		}
		
		// check whether the two tiles is one's child or parent
		public bool IsMyChild (int x1, int y1, int x2, int y2)
		{
				// True when the recorded parent of (x2,y2) is (x1,y1); IsMyParent is the same test
				// with the pairs swapped.
				if (ParentDictionary.ContainsKey (x2.ToString () + "," + y2.ToString ())) {
						return ParentDictionary [x2.ToString () + "," + y2.ToString ()] == x1.ToString () + "," + y1.ToString ();
				} else {
						return false;
				}
		}
		
		public bool IsMyParent (int x1, int y1, int x2, int y2)
		{
				if (ParentDictionary.ContainsKey (x1.ToString () + "," + y1.ToString ())) {
						return ParentDictionary [x1.ToString () + "," + y1.ToString ()] == x2.ToString () + "," + y2.ToString ();
				} else {
						return false;
				}
		}
}
