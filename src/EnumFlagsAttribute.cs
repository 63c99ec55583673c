using UnityEngine;

/// Allows a variable to become an enum flag, which allows for
// selection of multiple enum types in the Editor.
public class EnumFlagsAttribute : PropertyAttribute
{
}
