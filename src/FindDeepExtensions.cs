using UnityEngine;

/// <summary>
/// FindDeep: the first object of that name in the subtree (itself included), inactive ones too
/// unless includeInactive is false.
/// </summary>
public static class FindDeepExtensions
{
    public static GameObject FindDeep(this GameObject self, string name, bool includeInactive = true)
    {
        return self.transform.FindDeep(name, includeInactive);
    }

    public static GameObject FindDeep(this Transform self, string name, bool includeInactive = true)
    {
        if (self.name == name)
        {
            return self.gameObject;
        }

        foreach (Transform child in self)
        {
            if (!includeInactive && !child.gameObject.activeSelf)
            {
                continue;
            }

            var found = child.FindDeep(name, includeInactive);
            if (found != null)
            {
                return found;
            }
        }

        return null;
    }
}
