using UnityEngine;

// The prefabs the game opens as uGUI screens.
public enum PrefabData
{
	uGUIMenu,
	TextInput,
}

// Opens a uGUI screen: a new scene object named after the prefab, carrying the screen T.
public static class uGUIObject
{
	public static T Create<T>(PrefabData prefab) where T : MonoBehaviour
	{
		GameObject obj = new GameObject(prefab.ToString());
		return obj.AddComponent<T>();
	}
}
