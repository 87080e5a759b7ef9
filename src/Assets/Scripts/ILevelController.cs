/// <summary>
/// Lets menus find the active level's index, start it, and try to resume it.
/// </summary>
public interface ILevelController
{
    int GetLevelIndex();
    void StartGame();
    bool ResumeGame();
}
