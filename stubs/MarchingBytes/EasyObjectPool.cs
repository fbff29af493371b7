// Replaces the Easy Object Pool asset: named pools of inactive copies of a prefab, written from
// the game's calls to it.
using System.Collections.Generic;
using UnityEngine;

namespace MarchingBytes {

	[System.Serializable]
	public class PoolInfo {
		public string poolName;
		public GameObject prefab;
	}

	public class EasyObjectPool : MonoBehaviour {
		public static EasyObjectPool instance;
		public PoolInfo[] poolInfo = new PoolInfo[0];

		void Awake() {
			instance = this;
		}

		/// <summary>
		/// An inactive object of the pool, or a new copy of its prefab, placed at the root at the
		/// given pose and activated.
		/// </summary>
		public GameObject GetObjectFromPool(string poolName, Vector3 position, Quaternion rotation) {
			foreach (Transform child in transform) {
				PoolObject po = child.GetComponent<PoolObject>();
				if (po.poolName == poolName && po.isPooled && !child.gameObject.activeSelf) {
					child.parent = null;
					child.position = position;
					child.rotation = rotation;
					po.isPooled = false;
					child.gameObject.SetActive(true);
					return child.gameObject;
				}
			}
			foreach (PoolInfo info in poolInfo) {
				if (info.poolName == poolName) {
					GameObject go = (GameObject)Instantiate(info.prefab, position, rotation);
					PoolObject po = go.GetComponent<PoolObject>() ?? go.AddComponent<PoolObject>();
					po.poolName = poolName;
					po.isPooled = false;
					return go;
				}
			}
			Debug.Log("No pool named " + poolName);
			return null;
		}

		public void ReturnObjectToPool(GameObject go) {
			PoolObject po = go.GetComponent<PoolObject>();
			if (po == null || po.isPooled) {
				Debug.Log(go.name + " is already in its pool");
				return;
			}
			go.SetActive(false);
			go.transform.parent = transform;
			po.isPooled = true;
		}
	}
}
