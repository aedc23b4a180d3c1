/*
 * On wake, shows every mesh-renderer object beneath this one and marks it static when the season
 * is Christmas, and hides them otherwise. It then sets each direct child to active or inactive by
 * the same test.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChristmasEnvironment : MonoBehaviour
{
    void Awake()
    {
        // By default this returns renderers on this object too, and only those that are active.
        var list = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < list.Length; i++)
        {
            if (SeasonsManager.Instance.Season == Seasons.Christmas)
            {
                list[i].gameObject.SetActive(true);
                list[i].gameObject.isStatic = true;
            }
            else
            {
                list[i].gameObject.SetActive(false);
            }
        }
        for(int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(SeasonsManager.Instance.Season == Seasons.Christmas);
        }
    }
}
