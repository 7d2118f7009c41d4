// Stand-in for the sound driver plug-ins `Slb.SndDrv`/`Slb.AudioTable` and `Velroren.SndDrv`:
// no sound output; calls are accepted and ignored (last_snd_no just holds what it is given).
namespace Slb
{
	public static class AudioTable
	{
		// Channel of the background music.
		public const int CH_BGM = 0;
	}

	public static class SndDrv
	{
		public static int last_snd_no = -1;

		public static void snd_drv_ctrl()
		{
		}

		public static void se_play(int ch, int no)
		{
		}

		public static void se_stop(int ch)
		{
		}
	}
}

namespace Velroren
{
	public static class SndDrv
	{
		public static void vol_set(float main_vol, float bgm_vol, float se_vol)
		{
		}

		public static void se_stop(int ch)
		{
		}
	}
}
