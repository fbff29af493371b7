/*
 * Manages a pooled traffic parent whose first child stays inactive until the parent becomes
 * visible. The parent returns to the pool once the child is far from the player on the ground
 * plane.
 */
using UnityEngine;

public class TrafficParentScript : MonoBehaviour
{
    private Transform player;
    private GameObject child;
    private bool ChildEnabled;
    public float distance;
    private float DespawnDistance = 170;
    public bool unmoved;
    public bool visible;
    private bool beenvisible;

    void OnBecameVisible()
    {
        visible = true;
        beenvisible = true;
        DespawnDistance = 70;
    }

    void OnBecameInvisible()
    {
        visible = false;
    }
    private void OnEnable()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        child = transform.GetChild(0).gameObject;
        child.SetActive(false);
        ChildEnabled = false;
        unmoved = false;
        visible = false;
        beenvisible = false;
        DespawnDistance = 150;
    }
    private void Update()
    {
        distance = GetDistance(child.transform.position,player.position);
        // GetDistance returns a squared horizontal distance, so the radius is squared to match.
        // The radius of 150 becomes 22500, or 4900 once the object has been seen and the radius
        // has dropped to 70.
        if (distance > DespawnDistance * DespawnDistance)
        {
            MarchingBytes.EasyObjectPool.instance.ReturnObjectToPool(gameObject);
        }
        if (visible && !ChildEnabled)
        {
            child.SetActive(true);
            ChildEnabled = true;
        }
    }
    private float GetDistance(Vector3 a, Vector3 b)
    {
        Vector3 v = new Vector3(a.x - b.x, 0, a.z - b.z);
        return v.sqrMagnitude;
    }
}
