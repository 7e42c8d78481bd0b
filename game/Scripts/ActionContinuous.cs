using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionContinuous (base class)")]
public class ActionContinuous : Action
{

    protected float accumulator;
    public float gracePeriodSeconds = 1.5f;
    protected float gracePeriod;
    public float intervalSeconds = 1.0f;
    protected Agent actingAgent;

    public bool actOnIntervals = false;

    protected int actTimeout = -1;


    protected virtual void Start()
    {
	 	actTimeout = -1;
     
      if (intervalSeconds <= 0f)
			{
            Debug.Log("ActionContinuous interval propery must be greater than 0");
			}
			accumulator = 0.0f;

    }

    // This is the effect called once when action begins
    //   (override in subclasses to change effect)
    public override void Act(Agent subject)
    {
				// Act only arms the effect; Update applies it while actTimeout counts down, so the
				// effect keeps running only while Act is called again within about two frames.
				actingAgent = subject;
        actTimeout = 2;
    }

    // This is the effect called repeatedly from the Update function
    //   (override in subclasses to change effect)
    public virtual void DoEffect() { }

    // This is called when GracePeriodSeconds have elapsed
	  //   (override in subclasses to change effect)
										      
    public virtual void ResetEffect() {}

    void Update()
    {
        if (intervalSeconds <= 0)
        {
            this.enabled = false;
            return;
        }
        // While armed, the grace period is refilled every frame, so it counts down only after Act
        // stops being called.
        if (actTimeout >= 0)
        {
            gracePeriod = gracePeriodSeconds;
            actTimeout--;

            if (actOnIntervals)
            {
                accumulator += Time.deltaTime;
                // Interval mode runs DoEffect once per whole interval elapsed, so a long frame can
                // run it several times.
                while (accumulator >= intervalSeconds)
                {
                    accumulator -= intervalSeconds;
                    DoEffect();
                }
            }
            else
            {
                // Otherwise accumulator is the fraction of intervals elapsed, e.g. 0.5 s at
                // intervalSeconds 2 gives 0.25, and DoEffect runs every frame.
                accumulator += (Time.deltaTime / intervalSeconds);
                DoEffect();
            }
            
        }
        else if (gracePeriod > 0f)
        {
            gracePeriod -= Time.deltaTime;
            // Once the grace period runs out, the accumulated progress is dropped and ResetEffect
            // is called.
            if (gracePeriod <= 0f)
            {
                actingAgent = null;
                accumulator = 0.0f;
                ResetEffect();
            }
        }
    }
}
