/*
 * Advances a particle system by unscaled frame time each frame, so it keeps animating while
 * Time.timeScale is slowed or zero. It pauses normal playback and moves the system forward through
 * Simulate instead.
 */
using UnityEngine;

public class RealTimeParticle : MonoBehaviour {

    ParticleSystem _ps;

	void Awake () {
        _ps = GetComponent<ParticleSystem>();
	}

    void Update() {
        if (_ps == null) {
            return;
        }
        // Once the system has died or stopped, it is no longer stepped.
        if (!_ps.IsAlive() || _ps.isStopped) {
            Debug.Log("stot");
            return;
        }
        if (_ps.isPlaying) {
            _ps.Pause();
        }
        // Advances children too, continuing from the current state rather than restarting.
        _ps.Simulate(Time.unscaledDeltaTime, true, false);
    }

}
