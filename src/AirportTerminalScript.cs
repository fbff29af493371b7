/*
 * Spawns pooled jets at two offsets from this terminal, +450 and -430 on Z, on a repeating timer
 * or once for each frame the public s1 or s2 flag is set.
 */
using UnityEngine;

public class AirportTerminalScript : MonoBehaviour
{
	private Vector3 pos1;
	private Vector3 pos2;

	public bool s1;
	public bool s2;

	private float s;
	private float prevs;
	private float c;
	private float c1 = 7f;
	private float c2 = 10f;
	private float cc;

	private bool prev1;

	private void Start()
	{
		pos1 = new Vector3(49f, 43f, 450f);
		pos2 = new Vector3(49f, 43f, -430f);
	}
	private void Update()
	{
		if (cc > c)
		{
			if (s == 1f)
			{
				SpawnJet(pos1);
			}
			else
			{
				SpawnJet(pos2);
			}

			cc = 0f;
			s = Random.Range(1, 3);
			// prevs still holds the side used last time, so repeating a side waits c1 (7 s) and
			// switching waits c2 (10 s); for example, side 2 after side 2 gives 7 s.
			if (s == prevs)
			{
				c = c1;
			}
			else
			{
				c = c2;
			}
		}
		else
		{
			cc += Time.deltaTime;
		}

		if (s1)
		{
			SpawnJet(pos1); 
		}
		if (s2)
		{
			SpawnJet(pos2);
		}

		s1 = false;
		s2 = false;
		prevs = s;
	}
	private void SpawnJet(Vector3 pos)
	{
		int num = Random.Range(1, 3);
		// The jet on the negative-Z side keeps zero yaw and the one on the positive side is turned
		// 180 degrees, so both face toward the terminal.
		if (pos.z < 0f)
		{
			MarchingBytes.EasyObjectPool.instance.GetObjectFromPool("Jet" + num + "Prefab", base.transform.position + pos, Quaternion.Euler(0f, 0f, 0f));
		}
		else
		{
			MarchingBytes.EasyObjectPool.instance.GetObjectFromPool("Jet" + num + "Prefab", base.transform.position + pos, Quaternion.Euler(0f, 180f, 0f));
		}
	}
}
