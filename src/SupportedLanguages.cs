/*
 * Six language values, numbered 0 to 5 in declaration order.
 */
namespace VelroNor
{
	public enum SupportedLanguages
	{
		English,
		EnglishUS,
		German,
		Espaniol,
		French,
		Japanise
	}
}
