/*
 * Loads the scene named in its serialized field; FileUtils loads a LevelInfo from Resources/Levels
 * by name, giving null when none exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameCore
{
public class ScreenTransition : MonoBehaviour
{
    [SerializeField] private string sceneName;

    public void PerformTransition()
    {
        SceneManager.LoadScene(sceneName);
    }
}

public static class FileUtils
{
    public static LevelInfo LoadLevel(string name)
    {
        return Resources.Load<LevelInfo>("Levels/" + name);
    }
}
}
