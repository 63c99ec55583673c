/*
 * Controls a swimming Actor by scaling its max speed through a multiplier and by setting LiftInput
 * to make it leap. After it is enabled while a Mission exists, it swims at a reduced speed ratio
 * until a timer runs out and then at full speed. Each physics step it sets full lift when the
 * water is shallower than its minimum height above ground and it is heading steeply enough toward
 * the water's surface normal.
 */
using UnityEngine;

public class AI_Swimmer : AI
{
    public float initialSpeedRatio=0.5f;
    public float initialSpeedRatioDuration=3f;
    public float closeDistance=10f;
    public float farDistance=100f;
    public float speedRatioWhenFar=0.5f;
    private Actor m_actor;
    private float m_initialSpeedRatioTimer;
    private float m_speedMultiplier;

    private void ModifyMaxSpeed(ref float val)
    {
        val*=this.m_speedMultiplier;
    }

    private void Awake()
    {
        this.m_actor=base.GetComponent<Actor>();
        // The actor's max speed gets this object's multiply callback, so the multiplier chosen in
        // FixedUpdate takes effect on maxSpeed.
        this.m_actor.basePhysics.maxSpeed.multiplyCallback+=new ModifiableFloat.CallbackDelegate(this.ModifyMaxSpeed);
    }

    private void OnEnable()
    {
        if(Mission.Instance)
        {
            // Without a Mission the slow start is skipped, because the timer begins at zero.
            this.m_initialSpeedRatioTimer=this.initialSpeedRatioDuration;
        }
        else
        {
            this.m_initialSpeedRatioTimer=0f;
        }

        this.m_speedMultiplier=1f;
    }

    protected override void FixedUpdate()
    {
        // The countdown is clamped at zero, so the slow ratio holds for initialSpeedRatioDuration
        // seconds and then stops.
        this.m_initialSpeedRatioTimer=Mathf.Max(0f, this.m_initialSpeedRatioTimer-Time.deltaTime);
        if(this.m_initialSpeedRatioTimer>0f)
        {
            this.m_speedMultiplier=this.initialSpeedRatio;
        }
        else if(Player.Instance)
        {
            float num=base.transform.position.x-Player.Instance.transform.position.x;
            float t=Mathf.Clamp01((num-this.closeDistance)/(this.farDistance-this.closeDistance));
            this.m_speedMultiplier=this.speedRatioWhenFar*t;
            this.m_speedMultiplier=1;
        }
        else
        {
            this.m_speedMultiplier=1f;
        }

        float num2=30f;
        // A leap needs all four conditions: in water; last water depth below MinHeightAboveGround;
        // a positive dot product between the facing and the water normal; and more than 30 degrees
        // between the facing and the normal rotated by RotateRight.
        if(this.m_actor.InWater&&this.m_actor.LastWaterDepth<this.m_actor.MinHeightAboveGround&&UnityEngine.Vector3.Dot(base.transform.right, (UnityEngine.Vector3)m_actor.LastWaterNormal)>0f&&UnityEngine.Vector3.Angle(base.transform.right, (UnityEngine.Vector3)GeometryUtils.RotateRight(this.m_actor.LastWaterNormal))>num2)
        {
            this.m_actor.LiftInput=1f;
        }
        else
        {
            this.m_actor.LiftInput=0f;
        }

        base.FixedUpdate();
    }
}
