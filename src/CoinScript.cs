/*
 * A spinning pickup: any collider entering adds main.coinB to the pending cash, then a pooled coin
 * returns to the pool and a custom one is only deactivated.
 */
using UnityEngine;

public class CoinScript : MonoBehaviour
{
	private Main main;

	public bool custom;

	private void OnTriggerEnter(Collider other)
	{
		main.plusCash += main.coinB;
		Debug.Log(main.coinB);
		if (!custom)
		{
			MarchingBytes.EasyObjectPool.instance.ReturnObjectToPool(gameObject);
		}
		else
		{
			gameObject.SetActive(value: false);
		}
	}
	private void Start()
	{
		main = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Main>();
	}
	private void Update()
	{
		transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y + Time.deltaTime * 228f, 0f);
	}
}
