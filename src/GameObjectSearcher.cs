using System.Collections.Generic;
using UnityEngine;

public class GameObjectSearcher : MonoBehaviour {

    private static GameObjectSearcher _instance = null;
    public static GameObjectSearcher Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject container = new GameObject("GameObjectSearcher");
                // AddComponent runs Awake at once, which sets _instance, so the new component is
                // returned.
                container.AddComponent<GameObjectSearcher>();
            }
            return _instance;
        }
    }

    public List<GameObject> actors = new List<GameObject>();

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Fills actors with the objects under this one that carry the tag, in hierarchy order.
    /// </summary>
    public void FindObjectwithTag(string _tag)
    {
        // Cleared first, so a tag with no matches leaves actors empty.
        actors.Clear();
        AddChildrenWithTag(transform, _tag);
    }

    void AddChildrenWithTag(Transform parent, string _tag)
    {
        foreach (Transform child in parent)
        {
            // Only descendants are tested, never this object itself.
            if (child.tag == _tag)
            {
                actors.Add(child.gameObject);
            }
            AddChildrenWithTag(child, _tag);
        }
    }
}
