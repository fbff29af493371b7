/*
 * MonoBehaviour component carrying two public fields, a pool name and isPooled.
 */
namespace MarchingBytes {
using UnityEngine;

public class PoolObject : MonoBehaviour {
	public string poolName;
	public bool isPooled;
}

}
