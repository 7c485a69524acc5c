// Stand-in for NGUI's UILocalize (small working replacement): shows the localized text of its key
// on the label of its object, at start and on the OnLocalize message.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;

	void Start()
	{
		OnLocalize();
	}

	void OnLocalize()
	{
		if (string.IsNullOrEmpty(key)) return;
		UILabel label = GetComponent<UILabel>();
		if (label != null) label.text = Localization.instance.Get(key);
	}
}
