/*
 * While a player car stays in this trigger, sets its bridge1 flag when value is 1 and its bridge2
 * flag for any other value.
 */
using UnityEngine;

public class BridgeTriggerScript : MonoBehaviour
{
	public int value = 1;

	private void OnTriggerStay(Collider col)
	{
		if (col.GetComponent<PlayerCarScript>())
		{
			if (value == 1)
			{
				col.GetComponent<PlayerCarScript>().bridge1 = true;
			}
			else
			{
				col.GetComponent<PlayerCarScript>().bridge2 = true;
			}
		}
	}
}
