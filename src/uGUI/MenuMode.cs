// The first screen uGUIMenu shows (ModeChange).
public enum MenuMode
{
	Status_Main,
	GrowthBoard_TOP,
	Soubi_Main,
	Zukan_Main,
}
