using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Interface that the finder should follow, will make finder framework generic enough.
/// </summary>
public interface IFinder
{
    // find all valid components
    void Find(Transform root, List<Transform> findResult);
}
