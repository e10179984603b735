using UnityEngine;
using System;
using System.Collections.Generic;

public static class TaskManager
{
	class Runner : MonoBehaviour
	{
		public readonly List<KeyValuePair<int, Action>>	tasks = new List<KeyValuePair<int, Action>>();

		void Update()
		{
			// Tasks booked during this frame (their frame is not yet past) wait for the next one.
			List<KeyValuePair<int, Action>> due = tasks.FindAll(t => t.Key < Time.frameCount);
			tasks.RemoveAll(t => t.Key < Time.frameCount);
			foreach(KeyValuePair<int, Action> task in due)
				task.Value();
		}
	}

	static Runner				runner;

	/// <summary>
	/// Runs the action on the next frame, never on the current one.
	/// </summary>
	public static void			DoNextFrame(Action action)
	{
		if(runner == null)
			runner = new GameObject("TaskManager").AddComponent<Runner>();
		runner.tasks.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
	}
}
