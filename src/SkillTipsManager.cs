/*
 * Toggles a single tips object, and on start runs a coroutine that waits one frame at a time until
 * ObjectManager returns the local player's action controller.
 */
using UnityEngine;
using System.Collections;

public class SkillTipsManager: MonoBehaviour {

    public GameObject _skillTips;
    
    void Start () {
        StartCoroutine(StartMonitor());
	}

    public void EnableTips(string skillName, bool toEnable) {
        // Shows or hides the one shared tips object.
        _skillTips.SetActive(toEnable);
    }

    IEnumerator StartMonitor() {
        while (ObjectManager.Instance.GetMyActionController() == null) {
            yield return null;
        }

        

    }

    
}
