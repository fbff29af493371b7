/*
 * Flashes a siren by swapping its first (blue) and second (red) child every 0.28 seconds; the
 * reset to 0 drops any time past the interval.
 */
using UnityEngine;

public class SirenScript : MonoBehaviour
{
	private GameObject blue;
	private GameObject red;

	private float time;

	private float stime = 0.28f;

	private void Start()
	{
		blue = transform.GetChild(0).gameObject;
		red = transform.GetChild(1).gameObject;
	}
	private void Update()
	{
		time += Time.deltaTime;
		if (!(time > stime))
		{
			return;
		}
		SwitchColor();
		time = 0f;
	}
	private void SwitchColor()
	{
		if (blue.activeSelf)
		{
			blue.SetActive(value: false);
			red.SetActive(value: true);
		}
		else
		{
			blue.SetActive(value: true);
			red.SetActive(value: false);
		}
	}
}
