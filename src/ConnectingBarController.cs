using UnityEngine;

public class Timer {
	private float startTime;
	private float numSeconds;

	public Timer(float _seconds) {
		startTime = Time.time;
		numSeconds = _seconds;
	}

	/// <summary>
	/// Not clamped, so this passes 1 after the duration. A zero duration divides by zero.
	/// </summary>
	public float GetPercentComplete() {
		return (Time.time - startTime) / numSeconds;
	}

	public bool IsFinished() {
		return Time.time - startTime > numSeconds;
	}
}

public class ConnectingBarController : MonoBehaviour {
	private Timer timer;

	// Start is called before the first frame update
	void Start() {
	}

	// Update is called once per frame
	void Update() {
		// Unity names an instantiated prefab with a "(Clone)" suffix, so the bar hides once the
		// spawned game state object exists.
		if (GameObject.Find("GameStateInterface(Clone)") != null) {
			this.gameObject.SetActive(false);
		}
	}
}
