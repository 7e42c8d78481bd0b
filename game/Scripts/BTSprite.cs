/// <summary>
/// The game's tinted sprite (locked stage cells, lock-on glow): an EZ GUI PackedSprite.
/// </summary>
public class BTSprite : PackedSprite
{
}
