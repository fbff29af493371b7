/*
 * Floats a UI text upward while fading it, then deactivates it; re-enabling restores full opacity
 * and the position recorded in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ETextScript : MonoBehaviour {
	RectTransform rtransform;
	Text txt;
	bool started;
	Vector2 startpos;
	public float t = 1;
	public float h = 50;
	public int dir = 1;
	void OnEnable ()
	{
		// Skipped before Start has cached the components and the start position.
		if (started)
        {
			txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 1);
			rtransform.localPosition = startpos;
		}
	}

	// Use this for initialization
	void Start ()
    {
		txt = GetComponent<Text>();
		rtransform = GetComponent<RectTransform>();
		startpos = rtransform.localPosition;
		started = true;
	}
	
	// Update is called once per frame
	void Update ()
    {
		// Rises h units per t seconds along dir, with z pinned at -50.
		rtransform.localPosition = new Vector3(rtransform.localPosition.x, rtransform.localPosition.y + (h / t) * Time.deltaTime * dir, -50);
		// Starting from alpha 1, the object hides itself after about 0.95 t seconds.
		txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, txt.color.a - (1 / t) * Time.deltaTime);
		if (txt.color.a < 0.05f)
			gameObject.SetActive(false);
	}
}
