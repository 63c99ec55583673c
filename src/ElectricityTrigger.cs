/*
 * Each physics step, checks how far every actor is from this trigger and keeps at most one pooled
 * arc per actor. Arcs start inside the inner radius and fade out past the outer radius or inside a
 * cave. They are despawned once they report ready. The static Disabled event tells listeners when
 * the trigger shuts down, after all its arcs have been despawned.
 */
using UnityEngine;

public class ElectricityTrigger : MonoBehaviour
{
    public delegate void ElectricityTriggerDisableDelegate(ElectricityTrigger trigger);

    public Transform parentNode;
    public FXElectricityArc arcPrefab;
    public float arcRootDistanceOffset = 1f;
    public int maxArcCount = 4;
    public FloatRange distance = new FloatRange(16f, 18f);

    public static ElectricityTriggerDisableDelegate Disabled;

    private FloatRange m_distanceSqr;

    private PoolList<FXElectricityArc> m_arcs;

    private void Awake()
    {
        // Squares the range once so FixedUpdate can compare squared distances without a square
        // root; the default 16 to 18 becomes 256 to 324.
        m_distanceSqr = new FloatRange(distance.min * distance.min, distance.max * distance.max);
        m_arcs = new PoolList<FXElectricityArc>(arcPrefab, parentNode, maxArcCount);
    }

    private void OnDisable()
    {
        m_arcs.DespawnAll();
        if (Disabled != null)
        {
            Disabled(this);
        }
    }

    private void FixedUpdate()
    {
        Vector3 position = transform.position;
        for (int i = 0; i < Actor.AllActors.Count; i++)
        {
            Actor actor = Actor.AllActors[i];
            float sqrMagnitude = Vector3.SqrMagnitude(actor.transform.position - position);
            FXElectricityArc fXElectricityArc = ListUtils.Find(m_arcs, (FXElectricityArc a) => a.Target == actor);
            if (fXElectricityArc && (sqrMagnitude > m_distanceSqr.max || Singleton<PhysicsManager>.Instance.IsPointInCave(actor.transform.position)))
            {
                fXElectricityArc.FadeOut();
            }
            else
            {
                // Between the two radii nothing changes: an actor at 17 units (289) gets no new
                // arc, and an existing arc is neither refreshed nor faded.
                if (sqrMagnitude > m_distanceSqr.min)
                {
                    continue;
                }
                if (!fXElectricityArc && !Singleton<PhysicsManager>.Instance.IsPointInCave(actor.transform.position))
                {
                    fXElectricityArc = m_arcs.Spawn();
                    fXElectricityArc.ElecTrigger = this;
                    fXElectricityArc.Target = actor;
                    fXElectricityArc.RootDistanceOffset = arcRootDistanceOffset;
                }
                else if (fXElectricityArc)
                {
                    fXElectricityArc.Refresh();
                }
            }
        }
        // The index advances only when an arc is kept, so after a despawn the same slot is checked
        // again.
        for (int j = 0; j < m_arcs.Count; )
        {
            FXElectricityArc fXElectricityArc2 = m_arcs[j];
            if (fXElectricityArc2.IsReadyToDespawn())
            {
                m_arcs.Despawn(fXElectricityArc2);
            }
            else
            {
                j++;
            }
        }
    }
}
