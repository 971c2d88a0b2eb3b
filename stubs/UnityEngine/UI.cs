// Stand-in for Unity's UI, EventSystems and SceneManagement namespaces: widgets keep their state;
// the host taps them and loads the scenes it built.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = string.Empty;
		public Color color = new Color(1f, 1f, 1f, 1f);
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
	}

	/// <summary>onValueChanged is the method the scene wires to the toggle; the host fires it.</summary>
	public class Toggle : Behaviour
	{
		public bool isOn;
		public Action onValueChanged;
	}

	public class Slider : Behaviour
	{
		public float value;
		public Action onValueChanged;
	}

	public class RawImage : Behaviour
	{
		public Texture2D texture;
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData { }

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
		public int buildIndex;
	}

	/// <summary>The load happens at the end of the frame, as in Unity.</summary>
	public static class SceneManager
	{
		public static Scene GetActiveScene() { return Engine.activeScene; }
		public static void LoadScene(string sceneName) { Engine.RequestLoad(Engine.SceneIndex(sceneName)); }
		public static void LoadScene(int sceneBuildIndex) { Engine.RequestLoad(sceneBuildIndex); }
	}
}
