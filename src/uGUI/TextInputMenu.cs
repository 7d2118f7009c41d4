using UnityEngine;

// The name-entry dialog (name_input_init / name_input_ctrl). It starts from DefaultName; back
// ends the entry keeping that name.
public class TextInputMenu : MonoBehaviour
{
	// The name shown when the dialog opens.
	public string DefaultName;
	// Set when the entry is finished; the game then reads GetInputName and deletes the dialog.
	public bool InputEndFlag;
	private string input_name;

	public string GetInputName
	{
		get { return input_name; }
	}

	public void Init()
	{
		input_name = DefaultName;
		InputEndFlag = false;
	}

	// One frame of the dialog; typing comes with the dialog's view.
	public void Run()
	{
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
}
