/*
 * Plays the gacha sequence's sound, mask colour and gate animation, and reports the end through
 * onGachaAnimFinished.
 */
using UnityEngine;

public class UIGachaAnim : MonoBehaviour {

	public delegate void OnGachaAnimNotification();
	
	public Animation _gate;

	public OnGachaAnimNotification onGachaAnimFinished;

	public Color maskColor;
	
	public MeshRenderer mask;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Copied every frame, so animating maskColor recolours the mask material.
		mask.material.SetColor("_MainColor", maskColor);
	}

	#region TimeLine Callbacks
	void OnTimeLineStart() 
	{
		SoundManager.Instance.PlaySoundEffect("sfx_gacha_anim");
	}
	
	void OnGateOpenStart() 
	{
		_gate.Play();
	}
	
	void OnTimeLineFinish() 
	{
		// The finish delegate is optional; when none is assigned, the end passes silently.
		if(onGachaAnimFinished!=null) 
		{
			onGachaAnimFinished();
		}
	}
	#endregion
}
