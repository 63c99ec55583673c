/// <summary>
/// Base for modifiers, requiring every subclass to define OnEnable and OnDisable.
/// </summary>
public abstract class Modifier : UnityEngine.MonoBehaviour
{
    protected abstract void OnEnable();

    protected abstract void OnDisable();
}
