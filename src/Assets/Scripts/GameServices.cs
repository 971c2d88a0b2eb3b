/*
 * Keeps one persistent object alive across scenes and starts GameServicesManager once, when that
 * object first wakes.
 */
using UnityEngine.SocialPlatforms;
using UnityEngine;

namespace Assets.Scripts
{
	public class GameServices : MonoBehaviour
	{
	
		public static GameServices instance;

		void Awake ()
		{
			if(instance != null && instance != this) {
				Destroy (this.gameObject);
				return;
			} else {
				instance = this;
			}
			DontDestroyOnLoad (this.gameObject);
			GameServicesManager.Start();

		}
	}
}
