using UnityEngine;

/// <summary>
/// For those scene structure that can be easily look-up based on code logic. E.g.
/// when we wants to find a specific component in the children/chilren's children. 
/// </summary>
public interface IFinderByIteration
{
    // check whether current node is the target we looking for
    bool isVaild(Transform node);
}
