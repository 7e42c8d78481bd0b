/// <summary>
/// The game's button: an EZ GUI UIButton (label, tint through SetColor, methodToInvoke on tap).
/// </summary>
public class BTButton : UIButton
{
}
