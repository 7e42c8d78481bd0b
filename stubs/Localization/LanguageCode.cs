// Stand-in for the localisation plug-in's LanguageCode enum (global namespace), written for this project: the two
// languages the game is shown in, English and Japanese (the code compares with JA; anything else is English).

public enum LanguageCode
{
	EN,
	JA
}
