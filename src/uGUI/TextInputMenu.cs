using UnityEngine;

// The name-entry dialog (name_input_init / name_input_ctrl). It shows DefaultName until a name is
// typed. Run takes the frame's typed text (Input.inputString): characters add to the name, a
// backspace takes one off, Enter ends the entry (with nothing typed the entry keeps DefaultName).
// Back ends the entry keeping DefaultName. The view is drawn over the game's frame, as a uGUI
// canvas is, with the game's own text calls.
public class TextInputMenu : MonoBehaviour
{
	// The longest name taken: the message name command prints at most 10 characters.
	private const int NAME_MAX = 10;
	private const int COL_TEXT = 0xffffff;
	private const int COL_HINT = 0x909090;

	// The name shown when the dialog opens.
	public string DefaultName;
	// Set when the entry is finished; the game then reads GetInputName and deletes the dialog.
	public bool InputEndFlag;
	private string input_name;
	// The text typed so far.
	private string typed;

	public string GetInputName
	{
		get { return input_name; }
	}

	public void Init()
	{
		input_name = DefaultName;
		typed = string.Empty;
		InputEndFlag = false;
	}

	// One frame of the dialog: the text typed in this frame.
	public void Run()
	{
		if (InputEndFlag) {
			return;
		}
		foreach (char c in Input.inputString) {
			if (c == '\b') {
				if (typed.Length > 0) {
					typed = typed.Substring(0, typed.Length - 1);
				}
			} else if (c == '\n' || c == '\r') {
				input_name = typed.Length > 0 ? typed : DefaultName;
				InputEndFlag = true;
				uGUIMenu.SoundID = 1;
				return;
			} else if (!char.IsControl(c) && typed.Length < NAME_MAX) {
				typed += c;
			}
		}
	}

	public void OnBackButton()
	{
		input_name = DefaultName;
		InputEndFlag = true;
	}

	public void Delete()
	{
		Object.Destroy(gameObject);
	}

	// Unity runs this after the game's Update: the view goes on a layer of its own over the frame.
	private void Update()
	{
		gameSystem gs = Glb.Wk.game_system;
		if (gs == null || gs.gameLibWork == null || InputEndFlag) {
			return;
		}
		gameSystem.GameLib app = gs.gameLibWork;
		gs.g2d_req_init(1f);
		int font = gs.setFont(0, 24);
		gs.fillRectRGB(0, 0, 640, 960, unchecked((int)0xe0102030), 0, 1);
		gs.__setColor(app, COL_TEXT);
		gs.drawString_sub(app, "Enter a name", 320, 360, 1);
		gs.fillRectRGB(120, 420, 400, 56, unchecked((int)0xff000000), 0, 1);
		if (typed.Length > 0) {
			gs.drawString_sub(app, typed, 320, 432, 1);
		} else {
			gs.__setColor(app, COL_HINT);
			gs.drawString_sub(app, DefaultName, 320, 432, 1);
		}
		gs.setFont(0, font);
		gs.req_flush(1);
	}
}
