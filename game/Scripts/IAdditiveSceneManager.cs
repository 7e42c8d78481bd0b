/// <summary>
/// Manager of a menu scene that is loaded additively on top of MyPage. DisplayByLevelName shows
/// an already loaded scene through Display, or loads it, and Hide takes it away again.
/// </summary>
public interface IAdditiveSceneManager
{
	void Display();
	void Hide();
}
