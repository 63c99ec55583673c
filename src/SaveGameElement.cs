/*
 * Base for save-data records that turn into a Hashtable and can be merged with another record of
 * the same type. Subclasses supply the typed copy, merge, save and load steps. The base keeps the
 * raw table it loaded, so keys that Save does not overwrite remain when the record is saved again.
 */
using System.Collections;

public abstract class SaveGameElement<T> where T : SaveGameElement<T>, new()
{
    protected abstract void CopyFrom(T other);
    protected abstract bool MergeFrom(T other);
    protected abstract void Save(Hashtable data);
    protected abstract void Load(Hashtable data);

    private Hashtable m_data = new Hashtable();

    public T Copy()
    {
        var copy = new T();
        copy.CopyFrom(this as T);
        return copy;
    }

    public bool Merge(T other)
    {
        // The typed merge runs first. Then raw keys missing here are copied from other, and keys
        // already present keep their own values.
        bool changed = MergeFrom(other);

        if (m_data == null)
        {
            // Reached only when FromHashtable was given null.
            m_data = new Hashtable(other.m_data);
            changed = true;
        }
        else if (other.m_data != null)
        {
            foreach (DictionaryEntry entry in other.m_data)
            {
                if (!m_data.ContainsKey(entry.Key))
                {
                    m_data.Add(entry.Key, entry.Value);
                    changed = true;
                }
            }
        }
        else
        {
            // No data from the other side, so no change
        }

        return changed;
    }

    public Hashtable ToHashtable()
    {
        if (m_data == null)
        {
            m_data = new Hashtable();
        }

        // Save writes into the same table that Load read, so the live table is returned, not a
        // copy.
        Save(m_data);

        return m_data;
    }

    public void FromHashtable(Hashtable data)
    {
        // The caller's table is kept by reference, not copied.
        m_data = data;
        Load(m_data);
    }
}
