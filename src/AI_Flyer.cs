/*
 * Steers a flying Actor by casting two feeler rays from its position each physics step, one angled
 * above its heading and one below. It turns their hit distances into a target lift and ramps the
 * actor's LiftInput toward that target. A timer gives the flyer a random chance of a short
 * take-off boost while it senses ground and no ceiling. A facing-angle limit snaps the rotation
 * back into range and sets lift at once. Awake must run first, because it caches the Actor and
 * sizes the hit buffers that the raycasts write into.
 */
using System;
using UnityEngine;

public class AI_Flyer : AI
{
    private const int MaxWhiskerRaycastResultCount = 1;

    public LayerMask whiskerLayerMask;
    public float ceilingWhiskerAngle=30f;
    public float ceilingWhiskerLength=20f;
    public float ceilingWhiskerMaxCompression=0.3f;
    public float groundWhiskerAngle=-30f;
    public float groundWhiskerLength=20f;
    public float groundWhiskerMaxCompression=0.3f;
    public float increaseLiftInputDuration=0.2f;
    public float decreaseLiftInputDuration=0.2f;

    public float randomTakeOffInterval=2f;
    public float randomTakeOffChance=0.3f;
    public FloatRange randomTakeOffStrength=new FloatRange(0.1f, 0.3f);
    public FloatRange randomTakeOffDuration=new FloatRange(0.3f, 0.6f);
    public FloatRange facingAngleRange=new FloatRange(-75f, 60f);

    private Actor m_actor;
    private AI_Flyer.Whisker m_ceilingWhisker=new AI_Flyer.Whisker();
    private AI_Flyer.Whisker m_groundWhisker=new AI_Flyer.Whisker();
    private float m_targetLiftInput;
    private float m_takeOffStrength;
    private float m_takeOffDuration;
    private float m_takeOffCheckTimer;

    private void RaycastWhisker(AI_Flyer.Whisker whisker, Vector2 origin, float angleFromRight, float length)
    {
        float angle=angleFromRight*Mathf.Deg2Rad;
        whisker.direction=new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        // RaycastNonAlloc fills the preallocated buffer, so with its one slot hitCount is 0 or 1
        // and results[0] is the nearest hit; the zero depth bounds limit hits to colliders at z
        // depth 0.
        whisker.hitCount=Physics2D.RaycastNonAlloc(origin, whisker.direction, whisker.results, length, whiskerLayerMask, 0f, 0f);
    }

    private void AvoidTerrain(float deltaTime)
    {
        Terrain instance=Singleton<Terrain>.Instance;
        // Steering is skipped entirely while no Terrain singleton exists, leaving LiftInput
        // unchanged.
        if(!instance)
        {
            return;
        }

        // When set, the target lift is written straight to the actor instead of being ramped.
        bool flag=false;
        // The heading angle in degrees is the base for both whisker angles and for the facing
        // limits below.
        float num=GeometryUtils.RotationFromRight(base.transform.right);
        this.RaycastWhisker(this.m_ceilingWhisker, base.transform.position, num+this.ceilingWhiskerAngle, this.ceilingWhiskerLength);
        this.RaycastWhisker(this.m_groundWhisker, base.transform.position, num+this.groundWhiskerAngle, this.groundWhiskerLength);
        if(this.m_groundWhisker.hitCount>0)
        {
            float num2=0f;
            if(this.m_ceilingWhisker.hitCount>0)
            {
                // fraction is hit distance over whisker length, so 1 - fraction is how far the
                // whisker is compressed; dividing by max compression gives the full response at
                // 30% compression by default.
                num2=Mathf.Clamp01((1f-this.m_ceilingWhisker.results[0].fraction)/this.ceilingWhiskerMaxCompression);
            }

            float num3=Mathf.Clamp01((1f-this.m_groundWhisker.results[0].fraction)/this.groundWhiskerMaxCompression);
            // Ground pressure minus ceiling pressure, squared so that small readings give little
            // lift, e.g. ground fraction 0.85 with no ceiling gives 0.15/0.3 = 0.5, target 0.25; a
            // ceiling fraction of 0.9 as well gives 0.5 - 0.333 = 0.167, target about 0.028.
            float num4=Mathf.Clamp01(num3-num2);
            this.m_targetLiftInput=num4*num4;
        }
        else if(this.m_ceilingWhisker.hitCount>0)
        {
            // Ceiling seen without ground drops lift to zero immediately rather than ramping down.
            this.m_targetLiftInput=0f;
            flag=true;
        }
        else
        {
            this.m_targetLiftInput=0f;
        }

        this.m_takeOffCheckTimer-=deltaTime;
        if(this.m_takeOffCheckTimer<=0f)
        {
            // The roll happens once per randomTakeOffInterval; a failed roll or a sensed ceiling
            // cancels any boost still running.
            if(this.m_groundWhisker.hitCount>0&&this.m_ceilingWhisker.hitCount<=0&&UnityEngine.Random.value<=this.randomTakeOffChance)
            {
                this.m_takeOffStrength=this.randomTakeOffStrength.GetRandomValue();
                this.m_takeOffDuration=this.randomTakeOffDuration.GetRandomValue();
            }
            else
            {
                this.m_takeOffStrength=0f;
                this.m_takeOffDuration=0f;
            }

            this.m_takeOffCheckTimer=this.randomTakeOffInterval;
        }

        if(this.m_takeOffDuration>0f)
        {
            this.m_takeOffDuration=Mathf.Max(0f, this.m_takeOffDuration-deltaTime);
            // During a boost the target is at least the rolled strength, so a boost can override a
            // low terrain reading.
            this.m_targetLiftInput=Mathf.Max(this.m_targetLiftInput, this.m_takeOffStrength);
        }

        // Past the upper limit the rotation is clamped and lift cut at once; below the lower limit
        // it is clamped and lift raised to at least 0.5.
        if(num>this.facingAngleRange.max)
        {
            this.m_targetLiftInput=0f;
            flag=true;
            this.m_actor.Rotation=this.facingAngleRange.max;
        }
        else if(num<this.facingAngleRange.min)
        {
            this.m_targetLiftInput=Mathf.Max(this.m_targetLiftInput, 0.5f);
            flag=true;
            this.m_actor.Rotation=this.facingAngleRange.min;
        }

        if(flag)
        {
            this.m_actor.LiftInput=this.m_targetLiftInput;
        }
        else if(this.m_actor.LiftInput<this.m_targetLiftInput)
        {
            // The ramp rate is 1 / duration per second, e.g. a 0.2 s duration with a 0.02 s step
            // adds 0.1 per step and reaches the target without overshooting.
            this.m_actor.LiftInput=Mathf.Min(this.m_actor.LiftInput+deltaTime/this.increaseLiftInputDuration, this.m_targetLiftInput);
        }
        else if(this.m_actor.LiftInput>this.m_targetLiftInput)
        {
            this.m_actor.LiftInput=Mathf.Max(this.m_actor.LiftInput-deltaTime/this.decreaseLiftInputDuration, this.m_targetLiftInput);
        }
    }

    private void Awake()
    {
        this.m_actor=base.GetComponent<Actor>();
        this.m_ceilingWhisker.results=new RaycastHit2D[1];
        this.m_groundWhisker.results=new RaycastHit2D[1];
    }

    private void OnEnable()
    {
        // The check timer starts at zero, so a take-off roll happens on the first step after
        // enabling.
        this.m_targetLiftInput=0f;
        this.m_takeOffStrength=0f;
        this.m_takeOffCheckTimer=0f;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
        this.AvoidTerrain(Time.deltaTime);
    }

    /// <summary>
    /// Draws the whiskers from the current heading and marks their last hits. It also draws a
    /// 2-unit gauge above the body with a green tick at the target lift and a tick at the actual
    /// lift, drawn yellow while a take-off boost runs.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color=Color.yellow;
        float num=GeometryUtils.RotationFromRight(base.transform.right);
        float num2=(num+this.ceilingWhiskerAngle)*Mathf.Deg2Rad;
        float num3=(num+this.groundWhiskerAngle)*Mathf.Deg2Rad;
        Vector3 a=(Vector3)new Vector2(Mathf.Cos(num2), Mathf.Sin(num2));
        Gizmos.DrawLine(base.transform.position, base.transform.position+a*this.ceilingWhiskerLength);
        Vector3 a2=(Vector3)new Vector2(Mathf.Cos(num3), Mathf.Sin(num3));
        Gizmos.DrawLine(base.transform.position, base.transform.position+a2*this.groundWhiskerLength);
        if(this.m_ceilingWhisker!=null&&this.m_groundWhisker!=null)
        {
            for(int i=0;i<this.m_ceilingWhisker.hitCount;i++)
            {
                Gizmos.DrawWireSphere(this.m_ceilingWhisker.results[i].point, 0.5f);
            }

            for(int j=0;j<this.m_groundWhisker.hitCount;j++)
            {
                Gizmos.DrawWireSphere(this.m_groundWhisker.results[j].point, 0.5f);
            }
        }

        // m_actor is only assigned in Awake, so the gauge is skipped before that.
        if(this.m_actor!=null)
        {
            Vector3 a3=new Vector3(0f, 2.5f);
            Vector3 a4=new Vector3(0f, 2f);
            Gizmos.color=((this.m_takeOffDuration>0f)?Color.yellow:Color.blue);
            Gizmos.DrawLine(base.transform.position+a3, base.transform.position+a3+a4);
            Gizmos.color=Color.green;
            Gizmos.DrawLine(base.transform.position+a3+a4*this.m_targetLiftInput, base.transform.position+a3+a4*this.m_targetLiftInput+new Vector3(0.8f, 0f));
            Gizmos.color=((this.m_takeOffDuration>0f)?Color.yellow:Color.blue);
            Gizmos.DrawLine(base.transform.position+a3+a4*this.m_actor.LiftInput, base.transform.position+a3+a4*this.m_actor.LiftInput+new Vector3(0.8f, 0f));
        }
    }

    /// <summary>
    /// Per-ray scratch state that each step overwrites: the last cast direction, its hit count and
    /// the reused hit buffer.
    /// </summary>
    private class Whisker
    {
        public Vector2 direction;
        public int hitCount;
        public RaycastHit2D[] results;
    }
}
