/// <summary>
/// Map sprite whose UV window is moved by script (SetUVs) so that the visible part of the map
/// texture follows the player; sizing and drawing are those of the EZ GUI ManualSprite.
/// </summary>
public class ManualUVSprite : ManualSprite
{
}
