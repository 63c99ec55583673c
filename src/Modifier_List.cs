/*
 * Keeps a static list of enabled instances for each T, in enable order; T must be the subclass
 * itself.
 */
using System.Collections.Generic;

public class Modifier_List<T> : Modifier where T : Modifier_List<T>
{
    protected static List<T> Instances
    {
        get { return s_instances; }
    }

    protected override void OnEnable()
    {
        s_instances.Add((T)this);
    }

    protected override void OnDisable()
    {
        s_instances.Remove((T)this);
    }

    static List<T> s_instances = new List<T>();
}
