// Stand-in for the native plugins' callbacks from the device: answers are queued and delivered on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class PluginDevice : MonoBehaviour
{
	static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();
	static PluginDevice runner;

	// Queues an answer; it runs on a frame after this one, from a hidden object kept across scenes.
	public static void Later(Action answer)
	{
		queue.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
		if (runner == null) {
			GameObject go = new GameObject("PluginDevice");
			go.hideFlags = HideFlags.HideInHierarchy;
			DontDestroyOnLoad(go);
			runner = go.AddComponent<PluginDevice>();
		}
	}

	void Update()
	{
		List<Action> due = new List<Action>();
		for (int i = 0; i < queue.Count; i++)
			if (queue[i].Key < Time.frameCount) due.Add(queue[i].Value);
		queue.RemoveAll(q => q.Key < Time.frameCount);
		foreach (Action a in due) a();
	}
}
