/*
 * Checks that a SequenceTask runs its steps in order and reports the outcome through its
 * completion or failure callback. Each step logs its name with the count of active Step tasks, so
 * the log also records registration.
 */
using System.Collections.Generic;
using Xunit;

public class TaskSequenceTests
{
	class Step : Core.SubscribableTask<Step>
	{
		readonly List<string> log;
		readonly string name;
		readonly bool fails;
		public Step(List<string> log, string name, bool fails = false) { this.log = log; this.name = name; this.fails = fails; }

		public override void Activate()
		{
			base.Activate();
			// an earlier step of the sequence is still registered while later steps run
			log.Add(name + ":" + (Core.Manager.FindActive(Core.Task.GetTypeId<Step>())?.Count ?? 0));
			// Each step ends inside Activate, and the tests assert right after Launch, expecting
			// the whole run to be over by then.
			if (fails) Fail("broken"); else Complete();
		}
	}

	[Fact]
	public void StepsRunInOrderAndTheSequenceCompletesAfterTheLast()
	{
		var log = new List<string>();
		var sequence = new SequenceTask();
		sequence.Add(new Step(log, "a"));
		sequence.Add(new Step(log, "b"));
		sequence.AddOnComplete(s => log.Add("done"));
		sequence.AddOnFail(s => log.Add("failed"));
		sequence.Launch();

		Assert.Equal(new[] { "a:1", "b:2", "done" }, log);
		// Once every step has ended, none is registered as active.
		Assert.Null(Core.Manager.FindActive(Core.Task.GetTypeId<Step>()));
	}

	[Fact]
	public void TheFirstFailureFailsTheSequenceAndStopsIt()
	{
		var log = new List<string>();
		var sequence = new SequenceTask();
		sequence.Add(new Step(log, "a"));
		sequence.Add(new Step(log, "b", fails: true));
		sequence.Add(new Step(log, "c"));
		sequence.AddOnComplete(s => log.Add("done"));
		sequence.AddOnFail(s => log.Add("failed"));
		sequence.Launch();

		// c never activates and done is never logged, because b's failure ends the sequence.
		Assert.Equal(new[] { "a:1", "b:2", "failed" }, log);
		Assert.Null(Core.Manager.FindActive(Core.Task.GetTypeId<Step>()));
	}
}
