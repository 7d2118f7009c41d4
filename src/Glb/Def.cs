namespace Glb
{
	// Shared constants.
	public static class Def
	{
		// Stages of map_img_set (the reload after a resume), in the order it loads them: the font,
		// the regular images, then the map's own images.
		public const int IMG_MAP_SET_FONT = 0;
		public const int IMG_MAP_SET_JYOU = 1;
		public const int IMG_MAP_SET_HIJYOU = 2;

		// Blend modes. They go straight into the request flags (drawLine), where req_flush reads
		// bits 0xf0 as the blend mode and 16 as additive (Glb/gameSystem.cs req_flush).
		public const int SPR_BLEND_NORMAL = 0;
		public const int SPR_BLEND_ADD = 16;
	}
}
