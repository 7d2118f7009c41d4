using System.Collections.Generic;
using UnityEngine;

// The uGUI menu (status, growth boards, equipment, monster book). One is open at a time, made
// by uGUIObject.Create; the game talks to it through the static members. Its screens come with
// the menu views.
public class uGUIMenu : MonoBehaviour
{
	// The open menu, null when none.
	private static uGUIMenu menu;
	// The screen shown (ModeChange).
	private static MenuMode mode;

	// true while a menu is open.
	public static bool ActiveFlag
	{
		get { return menu != null; }
	}
	// Whether the time and gold bar is drawn over the open menu.
	public static bool CockDrawFlag;
	// A sound the menu asks the game to play (1 to 5); the game clears it after playing.
	public static int SoundID;
	// Key (pad) operation rather than touch.
	public static bool KeyMode;
	// Keeps key operation on whatever the save says.
	public static bool KeyLock;
	// The menu takes input.
	public static bool Enabled;
	// The on-screen back button is shown.
	public static bool BackButtonFlag;
	// A swipe is in progress (back input waits for it).
	public static bool SwaipeFlag;
	// One entry per party slot, for the status and growth-board screens.
	public static List<CharaParam> CharaParam;

	private void Awake()
	{
		menu = this;
	}

	public static void ModeChange(MenuMode next)
	{
		mode = next;
	}

	// One frame of the menu; the screens' input and drawing come with the menu views.
	public static void Run()
	{
	}

	// Back on the first screen closes the menu: true tells the caller to delete it.
	public static bool OnBackButton()
	{
		return true;
	}

	public static void Delete()
	{
		if (menu != null) {
			Object.Destroy(menu.gameObject);
		}
		menu = null;
	}

	// Frees the screens' images; none are loaded yet.
	public static void UnloadResources()
	{
	}
}
