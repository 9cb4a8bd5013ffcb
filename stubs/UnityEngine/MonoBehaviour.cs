// Stand-in for the engine's MonoBehaviour, coroutines, Invoke and the yield instructions.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine {

public class MonoBehaviour : Behaviour {
	internal bool awakened, started, onEnabled;

	public bool useGUILayout { get; set; } = true;

	internal override void ResetForCopy(GameObject owner) {
		base.ResetForCopy(owner);
		awakened = started = onEnabled = false;
	}

	public static void print(object message) { Debug.Log(message); }

	public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
	public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
	public Coroutine StartCoroutine(string methodName, object value) {
		MethodInfo m = Engine.FindMethod(GetType(), methodName, value != null);
		if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}
		object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
		return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
	}

	public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
	public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
	public void CancelInvoke() { Engine.CancelInvoke(this, null); }
	public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
}

public class YieldInstruction { }

public sealed class Coroutine : YieldInstruction {
	internal MonoBehaviour owner;
	internal IEnumerator routine;
	internal string methodName;
	internal bool done;
	internal object wait;
	internal int yieldFrame;
	internal double resumeAt;
}

public sealed class WaitForSeconds : YieldInstruction {
	internal float seconds;
	public WaitForSeconds(float seconds) { this.seconds = seconds; }
}
public sealed class WaitForFixedUpdate : YieldInstruction { }
public sealed class WaitForEndOfFrame : YieldInstruction { }

public class AsyncOperation : YieldInstruction {
	internal bool done;
	public bool isDone { get { return done; } }
	public int priority { get; set; }
}

}
