/*
 * Gives each subclass one shared component, found by a scene search on first use and found again
 * once destroyed.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // 씬이 바뀌어 파괴되었으면 다시 찾는다
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
