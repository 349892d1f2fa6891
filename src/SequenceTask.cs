using System.Collections.Generic;

/// <summary>
/// Runs its tasks one after another, each launched when the previous completes. The first failure
/// fails the sequence and the rest are not run; it completes after the last. Finished steps stay
/// active until the sequence ends, so a step can read an earlier one through Core.Manager.
/// </summary>
public class SequenceTask : Core.SubscribableTask<SequenceTask>
{
	private List<Core.Task> _tasks = new List<Core.Task>();
	private int _current = -1;

	public void Add<T>(T task) where T : Core.SubscribableTask<T>
	{
		task.AddOnComplete(OnStepComplete);
		task.AddOnFail(OnStepFail);
		_tasks.Add(task);
	}

	public override void Activate()
	{
		base.Activate();
		RunNext();
	}

	private void RunNext()
	{
		_current++;
		if (_current >= _tasks.Count)
		{
			Complete();
			return;
		}

		Core.Task task = _tasks[_current];
		task.KeepActiveWhenDone = true;
		task.Launch();
	}

	private void OnStepComplete(Core.Task task)
	{
		RunNext();
	}

	/// <summary>
	/// The failed step is passed on as the failure reason.
	/// </summary>
	private void OnStepFail(Core.Task task)
	{
		Fail(task);
	}

	public override void Complete()
	{
		ReleaseSteps();
		base.Complete();
	}

	public override void Fail(object failReason = null)
	{
		ReleaseSteps();
		base.Fail(failReason);
	}

	private void ReleaseSteps()
	{
		for (int i = 0; i <= _current && i < _tasks.Count; i++)
		{
			Core.Manager.Unregister(_tasks[i]);
		}
	}
}
