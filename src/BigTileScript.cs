/*
 * Streams ground tiles around the player on a grid of 360-unit cells. Each active tile works out
 * its cell from its position. It clears and pools itself once the player is more than 350 units
 * from that cell's point. It asks the shared TilesBase for a random tile in each of the four
 * neighbour cells whose point comes within 330 units. Per-side flags keep each neighbour to one
 * spawn per approach, and OnEnable resets them because tiles are reused from the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BigTileScript : MonoBehaviour 
{

	private float DespawnDistance = 350f;

	private float SpawnDistance = 330f;

	public float distance;

	public bool rare;

	private Transform pt;

	private Vector3 pp;

	public int x;
	public int z;

	private int i;

	private Transform lamps;

	private int tile;

	private int r;

	private TilesBase tiles;

	#region sides
	bool xp1 = false;
	bool xm1 = false;
	bool zp1 = false;
	bool zm1 = false;
	#endregion

	/// <summary>
	/// r runs from 1 to 100, so values 1 to 54 pick one of the plain tiles "1" to "3" and the rest
	/// pick one of four special tiles; rare forces a plain tile.
	/// </summary>
	private void SpawnRandomTile(int x, int z)
	{
		r = UnityEngine.Random.Range(1, 101);
		if (r < 55 || rare)
		{
			tile = UnityEngine.Random.Range(1, 4);
			tiles.SpawnTile(tile.ToString(), x, z);
		}
		else
		{
			r = UnityEngine.Random.Range(1, 5);
			switch (r)
			{
				case 1: tiles.SpawnTile("Airport", x, z); break;
				case 2: tiles.SpawnTile("MB", x, z); break;
				case 3: tiles.SpawnTile("Lake", x, z); break;
				case 4: tiles.SpawnTile("Sea", x, z); break;
				default: tiles.SpawnTile("Airport", x, z); break;
			}
		}
	}
	/// <summary>
	/// Collects this tile's parts and combines them for static batching under this object; every
	/// child needs a first child with at least three children of its own.
	/// </summary>
	private void Batch()
	{

		List<GameObject> list = new List<GameObject>();

		foreach (Transform child in transform)
		{

			if (child.gameObject.isStatic)
			{
				list.Add(child.gameObject);
			}
			list.Add(child.GetChild(0).GetChild(0).gameObject);
			list.Add(child.GetChild(0).GetChild(1).gameObject);
			list.Add(child.GetChild(0).GetChild(2).gameObject);

			for (int i = 1; i < child.childCount; i++)
			{
				if (child.GetChild(i).gameObject.name[0] == 'P')
				{
					list.Add(child.gameObject);
				}
				// Children on layers 11 or 12 are added, and their parent is added again when
				// their own first child's name starts with 'P'.
				if (child.GetChild(i).gameObject.layer == 11 || child.GetChild(i).gameObject.layer == 12)
				{
					list.Add(child.GetChild(i).gameObject);
					if (child.GetChild(i).childCount != 0 && child.GetChild(i).GetChild(0).gameObject.name[0] == 'P')
					{
						list.Add(child.GetChild(i).gameObject);
					}
				}
			}
		}
		StaticBatchingUtility.Combine(list.ToArray(), this.gameObject);
	}

	private void Start()
	{

		pt = GameObject.FindGameObjectWithTag("Player").transform;
		tiles = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Main>().tiles;
		// The cast truncates toward zero, so any coordinate from -359 to 359 maps to cell 0.
		x = (int)(transform.position.x / 360f);
		z = (int)(transform.position.z / 360f);
	}
	void OnEnable()
	{
		x = (int)(transform.position.x / 360f);
		z = (int)(transform.position.z / 360f);
		xp1 = xm1 = zp1 = zm1 = false;
	}

	private void Update()
	{
		x = (int)(transform.position.x / 360f);
		z = (int)(transform.position.z / 360f);
		pp = pt.position;

		// GetDistance returns a squared distance; the square root is taken only for the public
		// field, while the checks below compare against squared thresholds.
		distance = Mathf.Sqrt(GetDistance(x * 360, z * 360, pp.x, pp.z));

		if (GetDistance(x * 360, z * 360, pp.x, pp.z) > DespawnDistance * DespawnDistance)
		{
			tiles.Clean(x, z);
			MarchingBytes.EasyObjectPool.instance.ReturnObjectToPool(gameObject);
		}

		// xp1 stays set while this neighbour is in range so it is spawned once, and clears when
		// the player moves away, allowing a new spawn on return.
		if (GetDistance((x + 1) * 360, z * 360, pp.x, pp.z) < SpawnDistance * SpawnDistance)
		{
			if (!xp1)
			{
				SpawnRandomTile(x + 1, z);
				xp1 = true;
			}
		}
		else
		{
			xp1 = false;
		}
		if (GetDistance((x - 1) * 360, z * 360, pp.x, pp.z) < SpawnDistance * SpawnDistance)
		{
			if (!xm1)
			{
				SpawnRandomTile(x - 1, z);
				xm1 = true;
			}
		}
		else
		{
			xm1 = false;
		}
		if (GetDistance(x * 360, (z + 1) * 360, pp.x, pp.z) < SpawnDistance * SpawnDistance)
		{
			if (!zp1)
			{
				SpawnRandomTile(x, z + 1);
				zp1 = true;
			}
		}
		else
		{
			zp1 = false;
		}
		if (GetDistance(x * 360, (z - 1) * 360, pp.x, pp.z) < SpawnDistance * SpawnDistance)
		{
			if (!zm1)
			{
				SpawnRandomTile(x, z - 1);
				zm1 = true;
			}
		}
		else
		{
			zm1 = false;
		}

		
	}

	/// <summary>
	/// Returns the squared distance on the XZ plane, so range checks need no square root.
	/// </summary>
	private float GetDistance(float x, float z, float x1, float z1)
	{
		float dx = x - x1;
		float dz = z - z1;
		return (dx * dx + dz * dz);
	}
}
