/*
 * Sound effect identifiers; None is -1, so real sounds count up from zero.
 */
namespace VelroNor
{
	public enum SFX
	{
		None = -1,
		Click = 0,
		MapOpen,
		MapClose,
		Gold,
		Sakiewka,
		Scroll,
		Skrzyp_1,
		Skrzyp_2,
		Diament,
		Bazar,
		Karczma,
		Bandyci,
		Drzewo,
		Kraken,
		MokraDroga,
		Most,
		Niedzwiedz,
		Sztorm,
		Wiatr,
		Wyjazd
	}
}
