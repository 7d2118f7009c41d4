using UnityEngine;

namespace Glb
{
	// Global work shared with code that has no gameSystem at hand.
	public static class Wk
	{
		// The running gameSystem (set in Start).
		public static gameSystem game_system;
		// The main camera (set in Start); set_screen_size reads its pixel size.
		public static Camera main_camear;
		// play_movie sets this to 1 while a movie is requested.
		public static int mv_req_flg;
		// play_movie fits the movie with AspectFill while this is 0, else with Fill.
		public static int mv_nexus_flg;
	}
}
