/*
 * Lists the loadable asset kinds, SpriteFont as 0 and SpriteAsset as 1.
 */
namespace VelroNor
{
	public enum AssetType
	{
		SpriteFont,
		SpriteAsset,
	}
}
