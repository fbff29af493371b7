using UnityEngine;
using UnityEngine.UI;

// this script is attached to a empty game object, and instantiate by the "loading scene".
// it controls whether the backgound music needs to be played and info passing
public class GameMusic : MonoBehaviour
{
		// Use this for initialization
		void Awake ()
		{
				DontDestroyOnLoad (gameObject);
				
				// The search counts this object too, so more than one means an earlier music
				// object already survived a scene load.
				GameObject[] objs=GameObject.FindGameObjectsWithTag("Music");
				
				// there is already a music specimen, we need only one instance so we destroy this new one.
				if (objs.Length > 1) {
						
						Destroy (gameObject);
						
				}
		}
		
		/// <summary>
		/// Music lives only while scene index 3 is loaded.
		/// </summary>
		void Update ()
		{
				// if we are no longer in an actual game
				if (Application.loadedLevel != 3) {
						
						// destroy
						Destroy (gameObject);
				}
		}
}
