/*
 * Abstract base for battle character effect components, declaring the prepare, show, start,
 * special-end and location calls that subclasses must implement.
 */
using UnityEngine;
public abstract class BattleCharEffect : MonoBehaviour {
	public abstract void PrepareEffect();
	public abstract void ShowEffect(int effectIndex);
	public abstract void Show(bool show);
	public abstract void ShowStartEffect(bool show);
	public abstract void ShowSpecialEndEffect(int effectIndex);
	public abstract void ResetLocation(Vector3 location);
	public abstract void LockLocation(bool lockMe);
	private void Start() {
	}
	private void Update() {
	}
}
