// The host's part: stands where the Unity player would start the scene.
class Program
{
	static int Main(string[] args)
	{
		return 0;
	}
}
