/*
 * Tracks a lifecycle of idle, started, paused and finished. Each public transition takes effect
 * only from its allowed state and then calls the matching virtual hook, which subclasses override.
 * A call made from the wrong state is ignored, so repeated start or finish calls run their hooks
 * only once.
 */
namespace Util
{

public class ActionDrivenObject : IFreeable
{
	private ActionState state_ = ActionState.IDLE;

	public ActionState getState()
	{
		return state_;
	}

    public void start()
    {
		if (state_ == ActionState.IDLE)
		{
            state_ = ActionState.STARTED;
			onStart();
		}
    }

    protected virtual void onStart()
    {
    }

    public void pause()
    {
        if (state_ == ActionState.STARTED)
        {
            state_ = ActionState.PAUSED;
            onPause();
        }
    }

	protected virtual void onPause()
    {
    }

    public void resume()
    {
        if (state_ == ActionState.PAUSED)
        {
            state_ = ActionState.STARTED;
            onResume();
        }
    }

	protected virtual void onResume()
    {
    }

    public void finish()
    {
        // Finish is allowed from idle, started or paused, so an object can be finished without
        // ever being started.
        if (state_ != ActionState.FINISHED)
        {
            state_ = ActionState.FINISHED;
            onFinish();
        }
    }

    protected virtual void onFinish()
    {
    }

	public bool isFinished()
	{
		return state_ == ActionState.FINISHED;
	}

	/// <summary>
	/// Returns to idle without calling any hook, so the object can be started again after
	/// finishing.
	/// </summary>
	public virtual void free()
	{
        state_ = ActionState.IDLE;
	}
}




public class ActionState : CustomEnum<ActionState>
{
	public static readonly ActionState IDLE = new ActionState("Idle");
	public static readonly ActionState STARTED = new ActionState("Started");
	public static readonly ActionState PAUSED = new ActionState("Paused");
	public static readonly ActionState FINISHED = new ActionState("Finished");

	public ActionState(string name) : base(name) {}
}

}
