/*
 * Switches between tab pages: _groupContent and _buttons are parallel lists, so showing page i
 * also disables button i and re-enables every other button.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITab : MonoBehaviour {
	public List<GameObject> _groupContent = new List<GameObject>();
	public List<UIButton> _buttons = new List<UIButton>();
	
	// Use this for initialization
	void Start () {
		SetGrouptActive(0);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void SetGrouptActive(int index) {
		foreach(GameObject gameObj in _groupContent) {
			gameObj.SetActive(false);
		}
		
		_groupContent[index].SetActive(true);
		
		foreach(UIButton uibtn in _buttons) {
			uibtn.enabled = true;
		}
		
		_buttons[index].enabled = false;
	}
	
	public void OnTabButtonClicked(GameObject groupContent) {
		// groupContent must be an entry of _groupContent; otherwise FindIndex gives -1, which the
		// list indexer rejects.
		int index = _groupContent.FindIndex((GameObject obj) => {
			return groupContent == obj;
		});
		SetGrouptActive(index);
		
	}
}
