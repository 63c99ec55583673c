/*
 * Ignites the player at ignitionLevel once per enable, retrying every frame until Player.Instance
 * exists.
 */
using UnityEngine;

public class Modifier_Ignition : Modifier
{
    public FlamePowerup.Level ignitionLevel = FlamePowerup.Level.Yellow;

    bool m_hasTriggered = false;

    protected override void OnEnable()
    {
        m_hasTriggered = false;
    }

    protected override void OnDisable()
    {
    }

    void Update()
    {
        if (!m_hasTriggered && Player.Instance)
        {
            Player.Instance.Ignite(ignitionLevel);
            m_hasTriggered = true;
        }
    }
}
